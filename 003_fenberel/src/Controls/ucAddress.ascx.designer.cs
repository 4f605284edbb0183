namespace fenberel.Controls
{
    public partial class ucAddress
    {
        protected global::System.Web.UI.WebControls.TextBox txtStreet;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.ImageButton ImageButton1;
        protected global::System.Web.UI.WebControls.ImageButton ImageButton2;
        protected global::AjaxControlToolkit.HoverMenuExtender Button1_HoverMenuExtender;
        protected global::System.Web.UI.WebControls.TextBox txtZip;
        protected global::AjaxControlToolkit.MaskedEditExtender txtZip_MaskedEditExtender;
        protected global::AjaxControlToolkit.MaskedEditValidator MaskedEditValidatorItems;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AddressPopup;
    }
}
