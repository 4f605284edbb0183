namespace fenberel.Controls
{
    public partial class ucAddress
    {
        protected global::System.Web.UI.WebControls.TextBox txtStreet;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.ImageButton ImageButtonOptions;
        protected global::System.Web.UI.WebControls.ImageButton ImageButtonMyAddress;
        protected global::AjaxControlToolkit.HoverMenuExtender ImageButtonOptions_HoverMenuExtender;
        protected global::System.Web.UI.WebControls.TextBox txtZip;
        protected global::AjaxControlToolkit.MaskedEditExtender txtZip_MaskedEditExtender;
        protected global::AjaxControlToolkit.MaskedEditValidator MaskedEditValidatorPostcode;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl AddressPopup;
    }
}
