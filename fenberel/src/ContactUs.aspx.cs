/*
 * Sends the contact form as an HTML email to the site's own address and clears the fields on
 * success. On any failure the exception message is shown in Labelmessage.
 */
using System;
using System.Net.Mail;
using System.Web;

namespace fenberel
{
    public partial class ContactUs : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected void ButtonSend_Click(object sender, EventArgs e)
        {
            try
            {
                MailMessage Mailer = Classes.SiteMail.NewMessage();
                Mailer.To.Add(Mailer.From.Address);
                // Each field is HTML-encoded because the body is sent as HTML.
                Mailer.Body = string.Format("{0}<br>Name: {1}<br>Company : {2}<br>Email : {3}<br>Phone : {4}<br>Source : {5}",
                                HttpUtility.HtmlEncode(TextBoxMessage.Text),
                                HttpUtility.HtmlEncode(this.TextBoxname.Text),
                                   HttpUtility.HtmlEncode(this.TextBoxCompany.Text),
                                     HttpUtility.HtmlEncode(this.TextBoxEmail.Text),
                HttpUtility.HtmlEncode(TextBoxPhone.Text),
                HttpUtility.HtmlEncode(this.ddlhear.Text));
                Mailer.IsBodyHtml = true;
                Mailer.Subject = "Customer message from website.";
                System.Net.Mail.SmtpClient emailclient = Classes.SiteMail.NewClient();
                // MailAddress throws FormatException for a malformed address, which the catch
                // below shows to the user.
                Mailer.From = new System.Net.Mail.MailAddress(this.TextBoxEmail.Text);
                Mailer.ReplyTo = new System.Net.Mail.MailAddress(this.TextBoxEmail.Text);
                emailclient.Send(Mailer);
                // The "how did you hear" list keeps its selection, and only the text boxes are
                // cleared.
                this.TextBoxMessage.Text = "";
                this.TextBoxCompany.Text = "";
                this.TextBoxEmail.Text = "";
                this.TextBoxname.Text = "";
                this.TextBoxPhone.Text = "";
                this.Labelmessage.Text = "Email sent.";
            }
            catch (Exception ex)
            {
                this.Labelmessage.Text = ex.Message;

            }

        }
    }
}
