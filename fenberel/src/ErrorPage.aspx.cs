/*
 * Code-behind for the error page, with a Page_Load that does nothing.
 */
using System;

namespace fenberel
{
    public  class ErrorPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
