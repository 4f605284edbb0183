using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace fenberel.Controls
{
    public partial class ucAddress : System.Web.UI.UserControl
    {
        private string _validationGroup;

        protected void Page_Load(object sender, EventArgs e)
        {
            ImageButtonMyAddress.Visible = fenberel.Classes.CurrentUser.Login != null; // "Use my address" for a logged-in client only
        }

        /// <summary>
        /// A null address is ignored. Only street and postcode are copied over the stored address,
        /// and its other fields are kept.
        /// </summary>
        private void selectAddress_CopyAddress(TransportEntities.address a)
        {
            if (a != null)
            {
                TransportEntities.address address = GetAddress();
                address.Street = a.Street;
                address.Postcode = a.Postcode;

                SetAddress(address);
            }
        }


        public void SetAddress(TransportEntities.address adress)
        {
            ViewState["address"] = adress;
        }

        public String ValidationGroup
        {
            get { return _validationGroup; }
            set { _validationGroup = value;
            }
        }
        
        /// <summary>
        /// The stored address, or a new empty one when nothing is stored, with the street and
        /// postcode shown in the control.
        /// </summary>
        public TransportEntities.address GetAddress()
        {
            TransportEntities.address address;
            if (ViewState["address"] != null)
            {
                address = ViewState["address"] as TransportEntities.address;
            }
            else
            {
                address = new TransportEntities.address();
            }
            address.Street = txtStreet.Text;
            address.Postcode = txtZip.Text;
            return address;
        }

        protected void ImageButtonMyAddress_Click(object sender, EventArgs e)
        {
            // A null result from the lookup clears the stored address, so GetAddress then falls
            // back to an empty one. The user that WebLogin returns carries no addresses.
            fenberel.Classes.CurrentUser.Login.User.Addresses = new TransportProcesses.ClientManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).LoadClient(fenberel.Classes.CurrentUser.Login.User.Id).Addresses;
            TransportEntities.address a = fenberel.Classes.CurrentUser.Login.User.Addresses.GetAddressType(TransportEntities.AddressType.Home.ToString());
            ViewState["address"] = a;
            if (a != null)
            {
                txtStreet.Text = a.Street;
                txtZip.Text = a.Postcode;
            }
        }

    }
}
