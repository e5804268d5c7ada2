// Stand-in for Kentico CMS (CMS.Helpers): the helpers of the admin screens: resource strings read from the
// .resx files under ~/CMSResources, the current request's query string and method, redirects and URL
// building, script registration through ClientScriptManager, and a few conversions.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Xml.Linq;

namespace CMS.Helpers
{
    /// <summary>Resource strings: every *.resx file under the web root's ~/CMSResources folder (the first file, by path, that names a key wins).</summary>
    public static partial class ResHelper
    {
        private static readonly object sync = new object();
        private static Dictionary<string, string> strings;

        /// <summary>The text of the key, or the key itself when no resource file names it.</summary>
        public static string GetString(string key)
        {
            if (string.IsNullOrEmpty(key)) return key;
            return Strings.TryGetValue(key, out string text) ? text : key;
        }

        private static Dictionary<string, string> Strings
        {
            get
            {
                lock (sync)
                {
                    if (strings != null) return strings;
                    var loaded = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string folder = Path.Combine(CMS.Base.SystemContext.WebApplicationPhysicalPath, "CMSResources");
                    if (Directory.Exists(folder))
                    {
                        foreach (string file in Directory.GetFiles(folder, "*.resx", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                        {
                            foreach (XElement data in XDocument.Load(file).Root.Elements("data"))
                            {
                                string name = (string)data.Attribute("name");
                                if (name != null && !loaded.ContainsKey(name)) loaded[name] = (string)data.Element("value") ?? string.Empty;
                            }
                        }
                    }
                    return strings = loaded;
                }
            }
        }
    }

    /// <summary>Values of the current request's query string.</summary>
    public static partial class QueryHelper
    {
        private static string Raw(string name) => HttpContext.Current?.Request.QueryString[name];

        public static string GetString(string name, string defaultValue) => Raw(name) ?? defaultValue;
        public static int GetInteger(string name, int defaultValue) => ValidationHelper.GetInteger(Raw(name), defaultValue);
        public static bool GetBoolean(string name, bool defaultValue) => ValidationHelper.GetBoolean(Raw(name), defaultValue);
        public static Guid GetGuid(string name, Guid defaultValue) => ValidationHelper.GetGuid(Raw(name), defaultValue);

        /// <summary>A query string ("?a=1&amp;b=2") of name/value pairs given in turn.</summary>
        public static string BuildQuery(params string[] nameValuePairs)
        {
            var parts = new List<string>();
            for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
            {
                parts.Add(HttpUtility.UrlEncode(nameValuePairs[i]) + "=" + HttpUtility.UrlEncode(nameValuePairs[i + 1]));
            }
            return parts.Count == 0 ? string.Empty : "?" + string.Join("&", parts);
        }
    }

    /// <summary>The current request.</summary>
    public static partial class RequestHelper
    {
        public static string HttpMethod => HttpContext.Current?.Request.HttpMethod ?? string.Empty;

        /// <summary>The page's own postback flag, else whether the request is a POST.</summary>
        public static bool IsPostBack()
        {
            HttpContext context = HttpContext.Current;
            if (context == null) return false;
            return context.Handler is Page page ? page.IsPostBack : context.Request.HttpMethod == "POST";
        }
    }

    /// <summary>The current request's domain.</summary>
    public static partial class RequestContext
    {
        /// <summary>Host and (non-default) port of the current request.</summary>
        public static string CurrentDomain => HttpContext.Current?.Request.Url.Authority ?? string.Empty;
    }

    public static partial class URLHelper
    {
        /// <summary>Response.Redirect to the resolved URL; ends the request.</summary>
        public static void Redirect(string url) => HttpContext.Current.Response.Redirect(ResolveUrl(url), true);

        /// <summary>Adds the query ("a=1&amp;b=2", with or without a leading ? or &amp;) to the URL.</summary>
        public static string AppendQuery(string url, string query)
        {
            url = url ?? string.Empty;
            query = (query ?? string.Empty).TrimStart('?', '&');
            if (query.Length == 0) return url;
            return url + (url.Contains("?") ? (url.EndsWith("?") || url.EndsWith("&") ? string.Empty : "&") : "?") + query;
        }

        /// <summary>Scheme, host and application path of the current request, without a trailing slash.</summary>
        public static string GetFullApplicationUrl()
        {
            HttpRequest request = HttpContext.Current?.Request;
            if (request == null) return string.Empty;
            return request.Url.GetLeftPart(UriPartial.Authority) + (request.ApplicationPath ?? "/").TrimEnd('/');
        }

        /// <summary>Host and (non-default) port of the URL.</summary>
        public static string GetDomain(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Authority : null;
        }
    }

    public static partial class ScriptHelper
    {
        private static ClientScriptManager Scripts(Control control) => ((control as Page) ?? control.Page).ClientScript;

        /// <summary>The script wrapped in a script element.</summary>
        public static string GetScript(string script) =>
            "<script type=\"text/javascript\">\n//<![CDATA[\n" + script + "\n//]]>\n</script>";

        public static void RegisterStartupScript(Control control, Type type, string key, string script, bool addScriptTags) =>
            Scripts(control).RegisterStartupScript(type, key, script, addScriptTags);

        public static void RegisterClientScriptBlock(Control control, Type type, string key, string script, bool addScriptTags) =>
            Scripts(control).RegisterClientScriptBlock(type, key, script, addScriptTags);

        /// <summary>
        /// Defines modalDialog(url, name, width, height): opens the URL in a dialog in the page (an iframe of that size
        /// over a dimmed layer), and closeModalDialog(window), which the dialog page's CloseDialog() calls to close it.
        /// </summary>
        public static void RegisterDialogScript(Page page) =>
            page.ClientScript.RegisterClientScriptBlock(typeof(ScriptHelper), "modalDialog",
                "function modalDialog(url, name, width, height) { var layer = document.createElement('div'); layer.className = 'modal-dialog-layer';"
                + " layer.style.cssText = 'position:fixed;top:0;left:0;right:0;bottom:0;background:rgba(0,0,0,0.4);z-index:10000';"
                + " var frame = document.createElement('iframe'); frame.name = name || ''; frame.src = url;"
                + " frame.style.cssText = 'position:absolute;top:5%;left:50%;transform:translateX(-50%);border:0;background:#fff;max-width:95%;max-height:90%;width:' + (width || 800) + 'px;height:' + (height || 600) + 'px';"
                + " layer.appendChild(frame); document.body.appendChild(layer); return false; }\n"
                + "function closeModalDialog(dialogWindow) { var frames = document.querySelectorAll('.modal-dialog-layer iframe');"
                + " for (var i = 0; i < frames.length; i++) { if (frames[i].contentWindow === dialogWindow) { document.body.removeChild(frames[i].parentNode); } } }", true);

        /// <summary>Shows a loading layer with the message while the page posts back.</summary>
        public static void RegisterLoader(Page page, string message)
        {
            string text = HttpUtility.JavaScriptStringEncode(string.IsNullOrEmpty(message) ? "Loading..." : message);
            page.ClientScript.RegisterStartupScript(typeof(ScriptHelper), "loader",
                "(function () { var f = document.forms[0]; if (!f) { return; } f.addEventListener('submit', function () { var d = document.createElement('div'); d.className = 'loader'; d.style.cssText = 'position:fixed;top:0;left:0;right:0;padding:8px;text-align:center;background:#ffd;z-index:10000'; d.appendChild(document.createTextNode('" + text + "')); document.body.appendChild(d); }); })();", true);
        }
    }

    public static partial class ValidationHelper
    {
        /// <summary>The value as T: itself when it is one, else converted, else the default.</summary>
        public static T GetValue<T>(object value, T defaultValue = default(T))
        {
            if (value is T typed) return typed;
            if (value == null || value == DBNull.Value) return defaultValue;
            try
            {
                Type target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                if (target == typeof(Guid)) return (T)(object)GetGuid(value, Guid.Empty);
                return (T)Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is InvalidCastException || ex is FormatException || ex is OverflowException)
            {
                return defaultValue;
            }
        }
    }

    public static partial class HelpersExtensions
    {
        public static string Join(IEnumerable<string> items, string separator) => string.Join(separator, items ?? new string[0]);
    }

    public static partial class StandInExtensions
    {
        public static Guid ToGuid(this object value, Guid defaultValue) => ValidationHelper.GetGuid(value, defaultValue);
    }
}
