/*
 * Shows a named block of HTML fetched through ConfigManager and lets permitted users edit it in a
 * popup HTML editor and save it. Page_Load works out CanEdit, then loads the text stored under the
 * stylename app setting followed by ContentName and shows it in a literal. The save click writes
 * the editor's HTML back under that same key. The save handler relies on CanEdit having been set
 * by Page_Load earlier in the same request.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using fenberel.Classes;
using TransportProcesses;

namespace fenberel.Controls
{
    public partial class Content : System.Web.UI.UserControl
    {
        public bool CanEdit = false;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                CanEdit = CurrentUser.Login != null && CurrentUser.Login.User.Administrator;
                // Non-administrators may edit only when the SECURE_HTML setting's bool value is
                // false.
                if(!CanEdit)
                    CanEdit = !TransportEntities.cache.AppInfo.GetByValueName("SECURE_HTML","false").AppBoolValue;
                ASPxButtonEditContent.Visible = CanEdit;
                // ContentName defaults to an empty string, so when it is left unset no lookup is
                // made.
                if (ContentName != string.Empty)
                {

                    ConfigManager cm = new ConfigManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                    this.ContentText = cm.GetWebText(WebConfigurationManager.AppSettings["stylename"] + this.ContentName);
                    LiteralContent.Text = ContentText;
                    // The editor is filled on the first load only, so on a postback it keeps what
                    // the user typed.
                    if (!IsPostBack)
                        ASPxHtmlEditorContent.Html = ContentText;
                }
                else
                {
                    ContentText = "Set both the ContentID and PageName";
                }
            }
            catch (Exception ex)
            {
                // Any failure is kept as its message in ContentText instead of being thrown to the
                // page.
                ContentText = ex.Message;

            }
        }

        private string contentName = "";
        public string ContentName
        {
            set
            {
                this.contentName = value;
            }
            get
            {
                return this.contentName;
            }
        }
        public string Title = "";
        protected string ContentText = "";

        protected void ASPxButtonSaveContent_Click(object sender, EventArgs e)
        {
            if (!CanEdit) return;
            ConfigManager cm = new ConfigManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
            cm.SaveWebtext(WebConfigurationManager.AppSettings["stylename"] + this.ContentName, ASPxHtmlEditorContent.Html);
            LiteralContent.Text = ASPxHtmlEditorContent.Html;
        }
    }
}
