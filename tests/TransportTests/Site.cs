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

        /// <summary>Posts the whole form as a browser does (inputs with values, ticked boxes and radios, selected
        /// options, text areas) with the given fields changed: a button's name, or __EVENTTARGET for an auto-postback list.</summary>
        public string Submit(IDictionary<string, string> changes)
        {
            Dictionary<string, string> f = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
            {
                string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
                if (name == null || type == "submit" || type == "image" || type == "button" || type == "hidden") continue;
                if ((type == "checkbox" || type == "radio") && !m.Value.Contains("checked")) continue;
                f[name] = Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : "");
            }
            foreach (Match m in Regex.Matches(Html, "<select[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match o = Regex.Match(m.Groups[2].Value, "<option[^>]*selected[^>]*>");
                if (!o.Success) o = Regex.Match(m.Groups[2].Value, "<option[^>]*>");
                if (o.Success) f[HttpUtility.HtmlDecode(m.Groups[1].Value)] = Attr(o.Value, "value") ?? "";
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                f[HttpUtility.HtmlDecode(m.Groups[1].Value)] = HttpUtility.HtmlDecode(m.Groups[2].Value.TrimStart('\r', '\n'));
            foreach (KeyValuePair<string, string> c in changes) f[c.Key] = c.Value;
            return Post(f);
        }

        static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        /// <summary>A browser that has logged in on login.aspx (sent there from returnUrl, when given).</summary>
        public static Site LogIn(string username, string password, string returnUrl = null)
        {
            Site s = new Site();
            s.Get(returnUrl == null ? "login.aspx" : "login.aspx?ReturnUrl=" + HttpUtility.UrlEncode("/" + returnUrl));
            s.Post(new Dictionary<string, string> { { s.Name("txtUsername"), username }, { s.Name("txtPassword"), password }, { s.Name("btnLogin"), "Log in" } });
            return s;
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
