using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TransportEntities;

namespace fenberel
{
    public partial class NewAccount : System.Web.UI.Page
    {
        
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first load keeps the posted title; rebinding on a postback would
            // reset the selection to the first value.
            if (!IsPostBack)
            {
                this.DropDownList1.DataSource = Enum.GetValues(typeof(TitleType));
                this.DropDownList1.DataBind();
                this.Button2.Visible = false;
            }
        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            TransportProcesses.ClientManager client = new TransportProcesses.ClientManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            TransportEntities.client currentUser = new TransportEntities.client(TransportEntities.PersonType.Client);
            currentUser.Company = TextBoxCompany.Text;
            currentUser.Email = TextBoxEmail.Text;
            currentUser.Firstname = TextBoxForename.Text;
            currentUser.Title = DropDownList1.Text;
            currentUser.Surname = this.TextBoxSurname.Text;
            address adr = new address(AddressType.Home);
            adr.PersonID = currentUser.Id;
            adr.Street = this.TextBoxStreet.Text;
            adr.Postcode = this.TextBoxPostcode.Text;
            adr.Town = this.TextBoxCity.Text;
            adr.County = this.TextBoxCounty.Text;
            currentUser.Addresses.Add(adr);
            phone p = new phone(PhoneType.Home);
            p.FullNumber = TextBoxPhone.Text;
            p.PersonID = currentUser.Id;
            currentUser.Phones.Add(p);
            phone pm = new phone(PhoneType.Mobile);
            pm.PersonID = currentUser.Id;
            pm.FullNumber = TextBoxMobile.Text;
            currentUser.Phones.Add(pm);

            currentUser.PersonState = ClientState.New;
            // The saved client is rebuilt from the returned tables and kept in ViewState, so
            // sendmail and later postbacks of Button2 can read its name and e-mail. This means the
            // client type has to be serializable.
            ViewState["client"] = new TransportEntities.client(client.SaveClient(currentUser).Tables);
            // Only a save reporting a state other than None hides Button1 and runs the login step
            // straight away.
            if ((ViewState["client"] as TransportEntities.client).SavedState != EntitySavedState.None)
            {
                this.Button1.Visible = false;
                this.Button2_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On any failure Button2 is shown again, so the login step can be retried without saving
        /// the client a second time.
        /// </summary>
        protected void Button2_Click(object sender, EventArgs e)
        {
            try
            {
                users addedUsers = new users();
                user newUser = (user)(ViewState["client"] as client).Copy(new user());
                newUser.Username = TextBox1.Text;
                newUser.Password = TextBox2.Text;
                addedUsers.Add(newUser);
                TransportProcesses.LoginManager login = new TransportProcesses.LoginManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                login.SaveUsers(addedUsers);
                this.Button2.Visible = false;
                this.Label1.Text = "Registration Complete";
                sendmail();
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                this.Button2.Visible = true;
                // 2627 is SQL Server's unique-key violation, which is read here as a duplicate
                // username.
                if (sqlex.Number == 2627)
                    Label1.Text = "Username taken, please try a different username.";
                else
                    Label1.Text = sqlex.Message;

            }
            catch (Exception ex)
            {
                this.Button2.Visible = true;
                Label1.Text = ex.Message;
            }
        }

        /// <summary>
        /// Depends on ViewState["client"] having been set by Button1_Click. The SmtpClient built
        /// without arguments takes its host from configuration.
        /// </summary>
        void sendmail()
        {
            System.Net.Mail.MailMessage mail = Classes.SiteMail.NewMessage();
            mail.Body += string.Format("Hello {0}{1}", (ViewState["client"]as client).Fullname, Environment.NewLine);
            mail.Body += "Thanks for registering." + Environment.NewLine;
            mail.To.Add(new System.Net.Mail.MailAddress((ViewState["client"] as client).Email));
            // Sending a blind copy to the sender keeps a copy of each confirmation.
            mail.Bcc.Add(mail.From.Address);
            mail.Subject = "Your registration";
            System.Net.Mail.SmtpClient smtp = Classes.SiteMail.NewClient();
            smtp.Send(mail);
        }

    }
}
