namespace fenberel
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using System.Web.UI.HtmlControls;
	using fenberel.Classes;

	public partial class MyAccount : System.Web.UI.Page
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			// RedirectToLoginPage does not end the request, so the nav visibility line still runs.
			if (CurrentUser.Login == null)
			{
				// Not logged in, send to the login page
				FormsAuthentication.RedirectToLoginPage();
			}

			(Master as home).SetClientNavVisibility(true);
		}
	}
}
