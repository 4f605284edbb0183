/*
 * Code-behind for the BookedLocation page. Its Page_Load handler is empty, so nothing runs here
 * when the page loads.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using TransportEntities;
using TransportProcesses;
using System.Data.SqlClient;

namespace fenberel
{
    public partial class BookedLocation : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
