using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace TransportTests
{
    /// <summary>
    /// A browser for the page tests: keeps its cookies, GETs pages and posts a page's form back with
    /// its hidden fields (__VIEWSTATE, __EVENTVALIDATION, ...) and the fields the test sets.
    /// The site is http://127.0.0.1:8080/ or TRANSPORT_URL.
    /// </summary>
    public class Site
    {
        public static readonly string Root = Environment.GetEnvironmentVariable("TRANSPORT_URL") ?? "http://127.0.0.1:8080/";

        private readonly CookieContainer cookies = new CookieContainer();
        public string Html;
        public Uri Url;
        public HttpStatusCode Status;

        public string Get(string page)
        {
            return Send(new Uri(new Uri(Root), page), null, null);
        }

        /// <summary>Posts the current page's form with its hidden fields, then the given fields.</summary>
        public string Post(IDictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                Match name = Regex.Match(m.Value, "name=\"([^\"]*)\""), value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
                if (name.Success) form[name.Groups[1].Value] = value.Success ? HttpUtility.HtmlDecode(value.Groups[1].Value) : "";
            }
            foreach (KeyValuePair<string, string> f in fields) form[f.Key] = f.Value;
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> f in form)
                body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(f.Key)).Append('=').Append(HttpUtility.UrlEncode(f.Value));
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Send(new Uri(Url, action), "application/x-www-form-urlencoded", body.ToString());
        }

        /// <summary>The name attribute of the input whose id ends with the given server ID.</summary>
        public string Name(string id)
        {
            Match m = Regex.Match(Html, "<(?:input|select|textarea)[^>]*?name=\"([^\"]*" + Regex.Escape(id) + ")\"");
            if (!m.Success) throw new Exception("no field " + id + " on " + Url);
            return m.Groups[1].Value;
        }

        public string Send(Uri url, string contentType, string body)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.Timeout = 120000;
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = contentType;
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream()) s.Write(data, 0, data.Length);
            }
            HttpWebResponse response;
            try { response = (HttpWebResponse)request.GetResponse(); }
            catch (WebException ex) when (ex.Response != null) { response = (HttpWebResponse)ex.Response; }
            using (response)
            using (StreamReader r = new StreamReader(response.GetResponseStream()))
            {
                Status = response.StatusCode;
                Url = response.ResponseUri;
                return Html = r.ReadToEnd();
            }
        }
    }
}
