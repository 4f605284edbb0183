namespace fenberel
{
    public partial class NewAccount
    {
        protected global::System.Web.UI.WebControls.DropDownList DropDownListTitle;
        protected global::System.Web.UI.WebControls.TextBox TextBoxForename;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox TextBoxSurname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.TextBox TextBoxCompany;
        protected global::System.Web.UI.WebControls.TextBox TextBoxEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPhone;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected global::System.Web.UI.WebControls.TextBox TextBoxMobile;
        protected global::System.Web.UI.WebControls.TextBox TextBoxStreet;
        protected global::System.Web.UI.WebControls.TextBox TextBoxCity;
        protected global::System.Web.UI.WebControls.TextBox TextBoxCounty;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPostcode;
        protected global::System.Web.UI.WebControls.TextBox TextBoxUsername;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator5;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPassword;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator6;
        protected global::System.Web.UI.WebControls.Button ButtonRegister;
        protected global::System.Web.UI.WebControls.Button ButtonCreateLogin;
        protected global::System.Web.UI.WebControls.Label LabelMessage;
    }
}
