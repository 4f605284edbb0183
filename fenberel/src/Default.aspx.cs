/*
 * Code-behind for the default page, whose Page_Load does nothing and which declares one content
 * field.
 */
using System;

namespace fenberel
{
    public  class Default : System.Web.UI.Page
    {
        protected fenberel.Controls.Content Paragraph1;

        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
