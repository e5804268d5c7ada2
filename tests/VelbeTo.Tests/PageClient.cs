using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace VelbeTo.Tests
{
    /// <summary>
    /// Opens the example sites' pages as a browser would: keeps cookies, reads the form fields of a page
    /// and posts it back (a button, or an __EVENTTARGET for link buttons and grid actions).
    /// </summary>
    public class PageClient
    {
        private CookieContainer cookies = new CookieContainer();

        public string Url { get; private set; }
        public string Html { get; private set; }
        public HttpStatusCode Status { get; private set; }

        /// <summary>The page's text without its markup, white space folded.</summary>
        public string Text => Regex.Replace(HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]+>", " ")), "\\s+", " ");

        public PageClient Get(string url) => Send(url, null);

        /// <summary>Posts the page back with its current field values, the given changes, and the button or event target.</summary>
        public PageClient Post(IDictionary<string, string> changes = null, string button = null, string eventTarget = null, string eventArgument = null)
        {
            NameValueCollection fields = Fields();
            foreach (var change in changes ?? new Dictionary<string, string>()) fields[FieldName(change.Key)] = change.Value;
            if (button != null) fields[FieldName(button)] = ButtonValue(FieldName(button));
            if (eventTarget != null)
            {
                fields["__EVENTTARGET"] = eventTarget;
                fields["__EVENTARGUMENT"] = eventArgument ?? string.Empty;
            }
            string action = HttpUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"", RegexOptions.IgnoreCase).Groups[1].Value);
            return Send(new Uri(new Uri(Url), action).ToString(), fields);
        }

        /// <summary>Opens the URL in a dialog of this page (with its cookies), leaving this page as it is.</summary>
        public PageClient Open(string url) => new PageClient { cookies = cookies }.Get(url);

        /// <summary>Opens the link with that text, as a click on it does.</summary>
        public PageClient Follow(string linkText)
        {
            Match link = Regex.Match(Html, "<a [^>]*href=\"([^\"]*)\"[^>]*>" + Regex.Escape(linkText) + "</a>");
            if (!link.Success) throw new InvalidOperationException("No link '" + linkText + "' on " + Url);
            return Get(new Uri(new Uri(Url), HttpUtility.HtmlDecode(link.Groups[1].Value)).ToString());
        }

        /// <summary>
        /// The URL that the View button of a result grid's row (the row with that data-name) opens, as the grids'
        /// client script (ReportConnector.js, viewRow) builds it from BSToolkitJS_AUTO_SEARCH.url and the row.
        /// </summary>
        public string ViewUrl(string name)
        {
            Match row = Regex.Match(Html, "<tr data-type=\"([^\"]*)\" data-id=\"([^\"]*)\" data-rightid=\"([^\"]*)\" data-name=\"" + Regex.Escape(HttpUtility.HtmlEncode(name)) + "\"");
            if (!row.Success) throw new InvalidOperationException(name + " is not in the grids");
            string url = Regex.Match(Html, "var BSToolkitJS_AUTO_SEARCH = \\{url:'([^']*)'").Groups[1].Value;
            return new Uri(new Uri(Url), url).ToString() + "&objType=" + row.Groups[1].Value + "&serverAlias=" + row.Groups[1].Value
                + "&left_ObjectId=" + row.Groups[2].Value + "&right_ObjectId=" + row.Groups[3].Value;
        }

        /// <summary>The form's fields: inputs (checked boxes only), selected options and text areas; buttons left out.</summary>
        public NameValueCollection Fields()
        {
            var fields = new NameValueCollection();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string type = Attribute(input.Value, "type") ?? "text";
                string name = Attribute(input.Value, "name");
                if (name == null || type == "submit" || type == "button" || type == "image") continue;
                if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "\\schecked", RegexOptions.IgnoreCase)) continue;
                fields[name] = Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : string.Empty);
            }
            foreach (Match select in Regex.Matches(Html, "<select[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Match selected = Regex.Match(select.Groups[2].Value, "<option[^>]*selected[^>]*value=\"([^\"]*)\"|<option[^>]*value=\"([^\"]*)\"[^>]*selected", RegexOptions.IgnoreCase);
                Match first = Regex.Match(select.Groups[2].Value, "<option[^>]*value=\"([^\"]*)\"", RegexOptions.IgnoreCase);
                if (!selected.Success && !first.Success) continue; // a list without options sends nothing, as in a browser
                string value = selected.Success ? selected.Groups[1].Value + selected.Groups[2].Value : first.Groups[1].Value;
                fields[HttpUtility.HtmlDecode(select.Groups[1].Value)] = HttpUtility.HtmlDecode(value);
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]+)\"[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                fields[HttpUtility.HtmlDecode(area.Groups[1].Value)] = HttpUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            }
            return fields;
        }

        /// <summary>The full field name that ends with the given control ID ("txtName" finds "form$txtName").</summary>
        public string FieldName(string id)
        {
            var names = Regex.Matches(Html, "name=\"([^\"]+)\"").Cast<Match>().Select(m => HttpUtility.HtmlDecode(m.Groups[1].Value)).Distinct().ToList();
            return names.FirstOrDefault(n => n == id) ?? names.FirstOrDefault(n => n.EndsWith("$" + id)) ?? id;
        }

        private string ButtonValue(string name)
        {
            Match button = Regex.Match(Html, "<input[^>]*name=\"" + Regex.Escape(name) + "\"[^>]*>", RegexOptions.IgnoreCase);
            return button.Success ? HttpUtility.HtmlDecode(Attribute(button.Value, "value") ?? string.Empty) : string.Empty;
        }

        private static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
        }

        private PageClient Send(string url, NameValueCollection form)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = true;
            request.Timeout = 120000;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(string.Join("&", form.AllKeys.Select(k => HttpUtility.UrlEncode(k) + "=" + HttpUtility.UrlEncode(form[k]))));
                using (var stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                response = (HttpWebResponse)ex.Response;
            }
            using (response)
            using (var reader = new System.IO.StreamReader(response.GetResponseStream()))
            {
                Url = response.ResponseUri.ToString();
                Status = response.StatusCode;
                Html = reader.ReadToEnd();
            }
            return this;
        }
    }
}
