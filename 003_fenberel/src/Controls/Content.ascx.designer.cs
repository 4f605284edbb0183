namespace fenberel.Controls
{
    public partial class Content
    {
        protected global::DevExpress.Web.ASPxEditors.ASPxButton ASPxButton2;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl ASPxPopupControl1;
        protected global::DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor ASPxHtmlEditor1;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton ASPxButton1;
    }
}
