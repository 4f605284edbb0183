using System;
using System.Configuration;
using System.Web.Security;
using System.Web.UI.WebControls;
using TransportProcesses;

namespace fenberel
{
    /// <summary>
    /// The log-in page (forms loginUrl): checks the user name and password with
    /// LoginManager.WebLogin, keeps the login in the session and goes back to the ReturnUrl.
    /// </summary>
    public class Login : System.Web.UI.Page
    {
        protected TextBox txtUsername;
        protected TextBox txtPassword;
        protected Button btnLogin;
        protected Label lblMessage;

        protected void btnLogin_Click(object sender, EventArgs e)
        {
            TransportEntities.login l;
            try
            {
                l = new LoginManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).WebLogin(txtUsername.Text, txtPassword.Text);
            }
            catch (Exception ex)
            {
                // e.g. "Only clients can login."
                lblMessage.Text = ex.Message;
                return;
            }
            if (l == null)
            {
                lblMessage.Text = "Invalid user name or password.";
                return;
            }
            Classes.CurrentUser.Login = l;
            // Back to the page that asked for the log-in; only one of this site (Mono's
            // RedirectFromLoginPage would follow any address).
            string back = Request.QueryString["ReturnUrl"];
            if (back == null || !back.StartsWith("/") || back.StartsWith("//") || back.StartsWith("/\\"))
                back = FormsAuthentication.DefaultUrl;
            Response.Redirect(back);
        }
    }
}
