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
                this.DropDownListTitle.DataSource = Enum.GetValues(typeof(TitleType));
                this.DropDownListTitle.DataBind();
                this.ButtonCreateLogin.Visible = false;
            }
        }

        protected void ButtonRegister_Click(object sender, EventArgs e)
        {
            TransportProcesses.ClientManager cm = new TransportProcesses.ClientManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            TransportEntities.client newClient = new TransportEntities.client(TransportEntities.PersonType.Client);
            newClient.Company = TextBoxCompany.Text;
            newClient.Email = TextBoxEmail.Text;
            newClient.Firstname = TextBoxForename.Text;
            newClient.Title = DropDownListTitle.Text;
            newClient.Surname = this.TextBoxSurname.Text;
            address adr = new address(AddressType.Home);
            adr.PersonID = newClient.Id;
            adr.Street = this.TextBoxStreet.Text;
            adr.Postcode = this.TextBoxPostcode.Text;
            adr.Town = this.TextBoxCity.Text;
            adr.County = this.TextBoxCounty.Text;
            newClient.Addresses.Add(adr);
            phone p = new phone(PhoneType.Home);
            p.FullNumber = TextBoxPhone.Text;
            p.PersonID = newClient.Id;
            newClient.Phones.Add(p);
            phone pm = new phone(PhoneType.Mobile);
            pm.PersonID = newClient.Id;
            pm.FullNumber = TextBoxMobile.Text;
            newClient.Phones.Add(pm);

            newClient.PersonState = ClientState.New;
            // The saved client is rebuilt from the returned tables and kept in ViewState, so
            // sendmail and later postbacks of ButtonCreateLogin can read its name and e-mail. This means the
            // client type has to be serializable.
            ViewState["client"] = new TransportEntities.client(cm.SaveClient(newClient).Tables);
            // Only a save reporting a state other than None hides ButtonRegister and runs the login step
            // straight away.
            if ((ViewState["client"] as TransportEntities.client).SavedState != EntitySavedState.None)
            {
                this.ButtonRegister.Visible = false;
                this.ButtonCreateLogin_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// On any failure ButtonCreateLogin is shown again, so the login step can be retried without saving
        /// the client a second time.
        /// </summary>
        protected void ButtonCreateLogin_Click(object sender, EventArgs e)
        {
            try
            {
                users addedUsers = new users();
                user newUser = (user)(ViewState["client"] as client).Copy(new user());
                newUser.Username = TextBoxUsername.Text;
                newUser.Password = TextBoxPassword.Text;
                addedUsers.Add(newUser);
                TransportProcesses.LoginManager lm = new TransportProcesses.LoginManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);

                lm.SaveUsers(addedUsers);
                this.ButtonCreateLogin.Visible = false;
                this.LabelMessage.Text = "Registration Complete";
                sendmail();
            }
            catch (System.Data.SqlClient.SqlException sqlex)
            {
                this.ButtonCreateLogin.Visible = true;
                // 2627 is SQL Server's unique-key violation, which is read here as a duplicate
                // username.
                if (sqlex.Number == 2627)
                    LabelMessage.Text = "Username taken, please try a different username.";
                else
                    LabelMessage.Text = sqlex.Message;

            }
            catch (Exception ex)
            {
                this.ButtonCreateLogin.Visible = true;
                LabelMessage.Text = ex.Message;
            }
        }

        /// <summary>
        /// Depends on ViewState["client"] having been set by ButtonRegister_Click. The SmtpClient built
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
