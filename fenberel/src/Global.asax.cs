/*
 * Application-wide event handlers for the site. At start-up it loads the shared cache from the
 * database. When the cached WEBSITE_CASH setting holds a non-empty GUID, it also loads that client
 * once into Application["CashUser"]. At the end of each request it appends a ReturnUrl to
 * redirects that point at the forms login page and have no query string. The other handlers are
 * empty.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using TransportEntities;

namespace fenberel
{
    public class Global : System.Web.HttpApplication
    {
        protected void Application_Start(object sender, EventArgs e)
        {

            // Any exception during start-up is swallowed. A failed cache load or client lookup
            // leaves the application running without CashUser.
            try
            {
                TransportEntities.cache.Refresh(new TransportProcesses.ClientManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).GetCache());

                // The setting is read twice, here and again in the GUID parse below. A value that
                // is not a GUID throws there and is swallowed by the catch.
                if (cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue != Guid.Empty.ToString())
                {
                    this.Application["CashUser"] = new TransportProcesses.ClientManager(System.Configuration.ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString).LoadClient(new Guid(cache.AppInfo.GetByValueName(applicaionInfos.WEBSITE_CASH, Guid.Empty.ToString()).AppValue));
                }

            } catch { }
        }

        protected void Session_Start(object sender, EventArgs e)
        {

        }

        protected void Application_BeginRequest(object sender, EventArgs e)
        {

        }

        protected void Application_EndRequest(object sender, EventArgs e)
        {
            // Mono's FormsAuthentication.RedirectToLoginPage leaves out the ReturnUrl that .NET adds,
            // so the login page could not go back to the page that sent the visitor there.
            if (Response.StatusCode == 302 && Response.RedirectLocation != null && !Response.RedirectLocation.Contains("?")
                && Response.RedirectLocation.EndsWith(FormsAuthentication.LoginUrl, StringComparison.OrdinalIgnoreCase))
                Response.RedirectLocation += "?ReturnUrl=" + HttpUtility.UrlEncode(Request.RawUrl);
        }

        protected void Application_AuthenticateRequest(object sender, EventArgs e)
        {

        }

        protected void Application_Error(object sender, EventArgs e)
        {

        }

        protected void Session_End(object sender, EventArgs e)
        {

        }

        protected void Application_End(object sender, EventArgs e)
        {

        }
    }
}
