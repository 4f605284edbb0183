namespace fenberel.Controls
{
    public partial class Content
    {
        protected global::DevExpress.Web.ASPxEditors.ASPxButton ASPxButtonEditContent;
        protected global::System.Web.UI.WebControls.Literal LiteralContent;
        protected global::DevExpress.Web.ASPxPopupControl.ASPxPopupControl ASPxPopupControl1;
        protected global::DevExpress.Web.ASPxHtmlEditor.ASPxHtmlEditor ASPxHtmlEditorContent;
        protected global::DevExpress.Web.ASPxEditors.ASPxButton ASPxButtonSaveContent;
    }
}
