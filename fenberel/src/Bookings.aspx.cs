/*
 * Shows the signed-in user's jobs in a master grid and each job's legs in a detail grid. Page_Load
 * redirects anyone without a login; otherwise it stores the jobs on the login's user, and the
 * detail grid later filters those stored jobs by the master row key. GetImageName maps a bound
 * flag to an image path.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TransportProcesses;
using TransportEntities;
using DevExpress.Web.ASPxGridView;
using DevExpress.Web.ASPxClasses;

namespace fenberel
{
    public partial class Bookings : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if(Classes.CurrentUser.Login == null)
            {
                FormsAuthentication.RedirectToLoginPage();
                Response.End();
            }
            else
            {

                JobManager jm = new JobManager(ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString);
                // A Client's id goes in the first argument and an AgencyClient's in the second;
                // the unused slot, or both for any other person type, gets Guid.Empty.
                Classes.CurrentUser.Login.User.Jobs = jm.GetClientJobs((Classes.CurrentUser.Login.User.PersonType == PersonType.Client) ? Classes.CurrentUser.Login.User.Id : System.Guid.Empty, (Classes.CurrentUser.Login.User.PersonType == PersonType.AgencyClient) ? Classes.CurrentUser.Login.User.Id : System.Guid.Empty);
                ASPxGridViewJobs.DataSource = Classes.CurrentUser.Login.User.Jobs;
                ASPxGridViewJobs.DataBind();
                (this.Master as home).SetClientNavVisibility(true);
            }
        }
        protected void ASPxGridViewLegs_BeforePerformDataSelect(object sender, EventArgs e)
        {
            ASPxGridView detailGrid = sender as ASPxGridView;
            // The master key is turned back into a Guid through its string form, so a key that is
            // not a Guid throws here.
            detailGrid.DataSource = Classes.CurrentUser.Login.User.Jobs.JobLegs().GetByJobID(new Guid(detailGrid.GetMasterRowKeyValue().ToString()));
        }

        protected string GetImageName(object dataValue)
        {
            bool b = false;
            try
            {
                // A null or non-bool value makes the cast throw; the empty catch keeps b false,
                // which gives the blank image.
                b = (bool)dataValue;
            }
            catch
            {
            }
            return b ? "images/check.gif" : "images/blank.gif";
        }
    }
}
