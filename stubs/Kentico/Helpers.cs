// Stand-in for Kentico CMS (CMS.Helpers): cache with expiry, value conversion, URL and HTML helpers, and
// the string/collection extension methods the module calls.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Web;

namespace CMS.Helpers
{
    /// <summary>An in-memory cache: items expire after their minutes and can be cleared by key.</summary>
    public static partial class CacheHelper
    {
        private static readonly Dictionary<string, KeyValuePair<DateTime, object>> items = new Dictionary<string, KeyValuePair<DateTime, object>>(StringComparer.OrdinalIgnoreCase);

        public static bool TryGetItem<T>(string key, out T value)
        {
            lock (items)
            {
                if (items.TryGetValue(key, out var item) && item.Key > DateTime.Now)
                {
                    value = (T)item.Value;
                    return true;
                }
                items.Remove(key);
            }
            value = default(T);
            return false;
        }

        public static void Add(string key, object value, double minutes)
        {
            lock (items) items[key] = new KeyValuePair<DateTime, object>(DateTime.Now.AddMinutes(minutes), value);
        }

        public static string BuildCacheItemName(params object[] parts) =>
            string.Join("|", (parts ?? new object[0]).Where(p => p != null).Select(p => Convert.ToString(p, CultureInfo.InvariantCulture))).ToLowerInvariant();

        /// <summary>Removes the item of this key and, as Kentico's dependencies do, the items whose keys start with it.</summary>
        public static void ClearCache(string key, bool logTask = true, bool clearFullPageCache = true)
        {
            // The logTask and clearFullPageCache arguments are ignored here; in Kentico, logTask
            // decides whether the clearing is logged as a web farm task.
            lock (items)
            {
                if (key == null) { items.Clear(); return; }
                foreach (string k in items.Keys.Where(k => k.StartsWith(key, StringComparison.OrdinalIgnoreCase)).ToList()) items.Remove(k);
            }
        }

        public static void ClearCache() => ClearCache(null);

        /// <summary>
        /// Touching a key here deletes the items whose names begin with it. Kentico instead
        /// invalidates the items that declared that key as a cache dependency, whatever their
        /// names.
        /// </summary>
        public static void TouchKey(string key) => ClearCache(key);
    }

    /// <summary>Loads data once and keeps it in CacheHelper for the given minutes.</summary>
    public partial class CachedSection<TData> : IDisposable
    {
        private readonly string key;
        private readonly double minutes;

        /// <summary>
        /// This stub has no cache dependencies, so a stored section leaves the cache only by expiry
        /// or by a ClearCache or TouchKey call that matches its name prefix.
        /// </summary>
        public CachedSection(ref TData data, double cacheMinutes, bool condition, string cacheItemNameOrNull, params object[] cacheItemNameParts)
        {
            minutes = cacheMinutes;
            key = CacheHelper.BuildCacheItemName(new object[] { cacheItemNameOrNull }.Concat(cacheItemNameParts ?? new object[0]).ToArray());
            bool useCache = condition && cacheMinutes > 0 && key.Length > 0;
            if (useCache && CacheHelper.TryGetItem(key, out TData cached))
            {
                data = cached;
                Data = cached;
                LoadData = false;
            }
            else
            {
                LoadData = true;
                if (!useCache) minutes = 0;
            }
        }

        public bool LoadData { get; }
        public TData Data { get; set; }

        public void Dispose()
        {
            if (LoadData && minutes > 0) CacheHelper.Add(key, Data, minutes);
        }
    }

    public static partial class DateTimeHelper
    {
        /// <summary>The value that stands for "no date".</summary>
        public static readonly DateTime ZERO_TIME = DateTime.MinValue;
    }

    public static partial class ValidationHelper
    {
        public static string GetString(object value, string defaultValue)
        {
            if (value == null || value == DBNull.Value) return defaultValue;
            return value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : value.ToString();
        }

        public static int GetInteger(object value, int defaultValue)
        {
            if (value is int i) return i;
            if (value is bool b) return b ? 1 : 0;
            if (value is IConvertible c && !(value is string))
            {
                try { return Convert.ToInt32(c, CultureInfo.InvariantCulture); } catch { return defaultValue; }
            }
            return int.TryParse(GetString(value, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out int r) ? r : defaultValue;
        }

        public static long GetLong(object value, long defaultValue) =>
            long.TryParse(GetString(value, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out long r) ? r : defaultValue;

        public static double GetDouble(object value, double defaultValue) =>
            double.TryParse(GetString(value, null), NumberStyles.Float, CultureInfo.InvariantCulture, out double r) ? r : defaultValue;

        public static bool GetBoolean(object value, bool defaultValue)
        {
            if (value is bool b) return b;
            string s = GetString(value, null)?.Trim();
            if (string.IsNullOrEmpty(s)) return defaultValue;
            if (bool.TryParse(s, out bool r)) return r;
            if (s == "1") return true;
            if (s == "0") return false;
            return defaultValue;
        }

        public static DateTime GetDateTime(object value, DateTime defaultValue)
        {
            if (value is DateTime d) return d;
            return DateTime.TryParse(GetString(value, null), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime r) ? r : defaultValue;
        }

        public static Guid GetGuid(object value, Guid defaultValue)
        {
            if (value is Guid g) return g;
            return Guid.TryParse(GetString(value, null), out Guid r) ? r : defaultValue;
        }

        public static string GetCodeName(object value) => System.Text.RegularExpressions.Regex.Replace(GetString(value, string.Empty), @"[^A-Za-z0-9_.\-]", "_");

        public static bool IsCodeName(object value) => !string.IsNullOrEmpty(GetString(value, null)) && System.Text.RegularExpressions.Regex.IsMatch(GetString(value, ""), @"^[A-Za-z0-9_.\-]+$");
    }

    public static partial class DataHelper
    {
        public static bool DataSourceIsEmpty(object source)
        {
            switch (source)
            {
                case null: return true;
                case DataSet ds: return ds.Tables.Count == 0 || ds.Tables.Cast<DataTable>().All(t => t.Rows.Count == 0);
                case DataTable t: return t.Rows.Count == 0;
                case System.Collections.ICollection c: return c.Count == 0;
                default: return false;
            }
        }
    }

    public static partial class HTMLHelper
    {
        public static string HTMLEncode(string text) => HttpUtility.HtmlEncode(text);
        public static string HTMLDecode(string text) => HttpUtility.HtmlDecode(text);
    }

    public static partial class ScriptHelper
    {
        public static string GetString(string text) => "'" + HttpUtility.JavaScriptStringEncode(text) + "'";
    }

    public static partial class URLHelper
    {
        /// <summary>Turns "~/" into the application path; absolute URLs stay as they are.</summary>
        public static string ResolveUrl(string url, bool resolveFullUrl = false, bool ensurePrefix = true)
        {
            if (string.IsNullOrEmpty(url) || !url.StartsWith("~")) return url;
            string appPath = HttpRuntime.AppDomainAppVirtualPath ?? "/";
            string resolved = appPath.TrimEnd('/') + url.Substring(1);
            if (resolveFullUrl && HttpContext.Current != null)
            {
                resolved = HttpContext.Current.Request.Url.GetLeftPart(UriPartial.Authority) + resolved;
            }
            return resolved;
        }

        public static bool IsPostback() => HttpContext.Current != null && HttpContext.Current.Request.HttpMethod == "POST";

        public static string URLDecode(string url) => HttpUtility.UrlDecode(url);

        public static string URLEncode(string url) => HttpUtility.UrlEncode(url);

        public static string AddParameterToUrl(string url, string name, string value)
        {
            string separator = url.Contains("?") ? "&" : "?";
            return url + separator + HttpUtility.UrlEncode(name) + "=" + HttpUtility.UrlEncode(value);
        }

        public static string GetAbsoluteUrl(string url) => ResolveUrl(url, true);
    }

    /// <summary>Extension methods of Kentico's helper library that the module calls.</summary>
    public static partial class StandInExtensions
    {
        public static bool EndsWithAny(this string text, StringComparison comparison, params string[] endings) =>
            text != null && endings.Any(e => text.EndsWith(e, comparison));

        public static bool StartsWithAny(this string text, StringComparison comparison, params string[] starts) =>
            text != null && starts.Any(s => text.StartsWith(s, comparison));

        public static string Join(this IEnumerable<string> items, string separator) => string.Join(separator, items);

        public static int ToInteger(this object value, int defaultValue) => ValidationHelper.GetInteger(value, defaultValue);

        public static bool ToBoolean(this object value, bool defaultValue) => ValidationHelper.GetBoolean(value, defaultValue);

        public static string ToString(this object value, string defaultValue) => ValidationHelper.GetString(value, defaultValue);
    }
}
