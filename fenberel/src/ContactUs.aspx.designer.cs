namespace fenberel
{
    public partial class ContactUs
    {
        protected global::fenberel.Controls.Content Paragraph2;
        protected global::fenberel.Controls.Content Paragraph1;
        protected global::System.Web.UI.WebControls.TextBox TextBoxname;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected global::System.Web.UI.WebControls.TextBox TextBoxEmail;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.WebControls.TextBox TextBoxCompany;
        protected global::System.Web.UI.WebControls.TextBox TextBoxPhone;
        protected global::System.Web.UI.WebControls.DropDownList ddlhear;
        protected global::System.Web.UI.WebControls.TextBox TextBoxMessage;
        protected global::System.Web.UI.WebControls.Button ButtonSend;
        protected global::System.Web.UI.WebControls.Label Labelmessage;
    }
}
