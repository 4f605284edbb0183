/*
 * Master page that shows the login panel only when a user is logged in. It sets the page title and
 * the keywords and description meta tags from the current site map node's attributes. Content
 * pages toggle the client nav bar through SetClientNavVisibility.
 */
namespace fenberel
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using DevExpress.Web;


	public partial class home : System.Web.UI.MasterPage
	{
		protected void Page_Load(object sender, EventArgs e)
		{
			LoggedIn.Visible = Classes.CurrentUser.Login != null;
			if (SiteMap.CurrentNode != null)
			{
				// Title switch
				if (SiteMap.CurrentNode["pagetitle"] != null)
					Page.Title = SiteMap.CurrentNode["pagetitle"];

				HtmlMeta hm;
				// Keywords
				if (SiteMap.CurrentNode["keywords"] != null)
				{
					hm = new HtmlMeta();
					hm.Name = "keywords";
					hm.Content = SiteMap.CurrentNode["keywords"];
					// The tags go in at fixed header positions 1 and 2. When no keywords tag is
					// added, the description still goes at index 2.
					Page.Header.Controls.AddAt(1, hm);
				}

				// Description
				if (SiteMap.CurrentNode.Description != null)
				{
					hm = new HtmlMeta();
					hm.Name = "Description";
					hm.Content = SiteMap.CurrentNode.Description;
					Page.Header.Controls.AddAt(2, hm);
				}
			}
		}

		// Controls the visibility of the left hand nav
		// Placed on each page
		public void SetClientNavVisibility(bool show)
		{
			ASPxNavBarClient.Visible = show;
		}
	}
}
