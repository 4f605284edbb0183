namespace fenberel
{
    public partial class BookingTransfers
    {
        protected global::fenberel.Controls.Content Paragraph2;
        protected global::System.Web.UI.WebControls.Wizard wiz;
        protected global::System.Web.UI.WebControls.WizardStep Step1;
        protected global::System.Web.UI.WebControls.TextBox txtZip;
        protected global::System.Web.UI.WebControls.CustomValidator CustomValidatorPostcodeCost;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListTransfers;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTransfers;
        protected global::System.Web.UI.WebControls.WizardStep Step2;
        protected global::System.Web.UI.WebControls.RadioButtonList rblTransferType;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divVehicle;
        protected global::System.Web.UI.WebControls.DropDownList ddlVehicles;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTimes;
        protected global::System.Web.UI.WebControls.TextBox txtLegDate;
        protected global::AjaxControlToolkit.CalendarExtender cal;
        protected global::System.Web.UI.WebControls.CustomValidator cvDate;
        protected global::System.Web.UI.WebControls.DropDownList ddlLegHour;
        protected global::System.Web.UI.WebControls.DropDownList ddlLegMinute;
        protected global::System.Web.UI.WebControls.TextBox txtFlightNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected global::System.Web.UI.WebControls.TextBox txtDepartCity;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
        protected global::System.Web.UI.WebControls.CheckBox cbReturn;
        protected global::System.Web.UI.WebControls.Panel divReturn;
        protected global::System.Web.UI.WebControls.TextBox txtReturnDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.CustomValidator cvDateReturn;
        protected global::System.Web.UI.WebControls.DropDownList ddlReturnHour;
        protected global::System.Web.UI.WebControls.DropDownList ddlReturnMinute;
        protected global::System.Web.UI.WebControls.TextBox txtReturnFlightNumber;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorReturnFlightNumber;
        protected global::System.Web.UI.WebControls.TextBox txtDepartCityReturn;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidatorReturnCity;
        protected global::AjaxControlToolkit.CollapsiblePanelExtender divReturn_CollapsiblePanelExtender;
        protected global::System.Web.UI.WebControls.WizardStep Step3;
        protected global::System.Web.UI.WebControls.TextBox txtName;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::fenberel.Controls.ucAddress ucAddress;
        protected global::System.Web.UI.WebControls.TextBox txtMobile;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator8;
        protected global::System.Web.UI.WebControls.TextBox txtEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator7;
        protected global::System.Web.UI.WebControls.TextBox txtSpecial;
        protected global::System.Web.UI.WebControls.WizardStep Step4;
        protected global::System.Web.UI.WebControls.GridView GridViewLegs;
        protected global::fenberel.Controls.Content Paragraph1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divLocation;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divTotals;
        protected global::System.Web.UI.WebControls.ValidationSummary ValidationSummary1;
    }
}
