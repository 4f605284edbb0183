/*
 * Forwards name-value pairs by POST to another address through a self-submitting page. Callers set
 * Url, Add each field, then call Post, which replaces the current response.
 */
using System.Collections.Specialized;
using System.Web;

namespace fenberel.Classes
{
    /// <summary>
    /// Answers the request with an HTML form that holds the added fields and posts itself to Url.
    /// </summary>
    public class RemotePost
    {
        /// <summary>
        /// Duplicate names share one key, and inputs[name] joins their values with commas, so they
        /// are posted as one field.
        /// </summary>
        private NameValueCollection inputs = new NameValueCollection();

        public string Url = "";

        public void Add(string name, string value)
        {
            inputs.Add(name, value);
        }

        public void Post()
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.Write("<html><head></head><body onload=\"document.form1.submit()\">");
            response.Write(string.Format("<form name=\"form1\" method=\"post\" action=\"{0}\">", HttpUtility.HtmlAttributeEncode(Url)));
            foreach (string name in inputs.Keys)
                response.Write(string.Format("<input name=\"{0}\" type=\"hidden\" value=\"{1}\">", HttpUtility.HtmlAttributeEncode(name), HttpUtility.HtmlAttributeEncode(inputs[name])));
            response.Write("</form></body></html>");
            // Ends the response so nothing the page would still render follows the form.
            response.End();
        }
    }
}
