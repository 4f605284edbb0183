/*
 * Moves one job leg's contact, address and timing details between the leg object and the form's
 * editors. LoadData fills the editors and Apply writes them back.
 */
namespace fenberel.Controls
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;
	using TransportEntities;

	partial class Address : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		
		}

		public void LoadData(jobLeg jl)
		{
			// The leg Id is kept in a hidden field so JobLegId can still name the leg after a
			// postback.
			hdLegId.Value = jl.Id.ToString();
			ASPxMemoAddress.Text = jl.Address.Street;
			ASPxDate.Date = jl.Date;
			ASPxTextBoxEmail.Text = jl.Email;
			ASPxTextBoxName.Text = jl.SiteReference;
			ASPxTextBoxPhone.Text = jl.PhoneNumber;
			ASPxTextBoxPostcode.Text = jl.Postcode;
			ASPxTextBoxRef.Text = jl.LegReference;
			ASPxTextBoxTime.Text = jl.Time.ToShortTimeString();
			ASPxTextBoxMobile.Text = jl.TextNumber;
			aspxcheckboxSave.Checked = jl.Address.Addressbook;
		}

		public string JobLegId { get{ return hdLegId.Value; } }
		public void Apply(jobLeg jl)
		{
			jl.Address.Street = ASPxMemoAddress.Text;
			jl.Date = ASPxDate.Date;
			// The time round-trips as a short time string, and DateTime.Parse of a time-only
			// string gives that time on the current date.
			jl.Time = DateTime.Parse(ASPxTextBoxTime.Text);
			jl.Email = ASPxTextBoxEmail.Text;
			jl.SiteReference = ASPxTextBoxName.Text;
			jl.PhoneNumber = ASPxTextBoxPhone.Text;
			jl.Address.Postcode = ASPxTextBoxPostcode.Text;
			jl.LegReference = ASPxTextBoxRef.Text;
			jl.TextNumber = ASPxTextBoxMobile.Text;
			jl.Address.Addressbook = aspxcheckboxSave.Checked;
		}
	}
}
