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
			if (CurrentUser.Login == null)
			{
				// Not logged in, send to the login page; RedirectToLoginPage does not end the request.
				FormsAuthentication.RedirectToLoginPage();
				Response.End();
			}

			(Master as home).SetClientNavVisibility(true);
		}
	}
}
