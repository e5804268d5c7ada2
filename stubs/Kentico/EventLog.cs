// Stand-in for Kentico CMS (CMS.EventLog): keeps the events in memory and appends each one to
// App_Data/CMSModules/EventLog.log under the application folder, so a failure can be read after a run.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using CMS.Core;

namespace CMS.EventLog
{
    public static partial class EventType
    {
        public const string ERROR = "E";
        public const string WARNING = "W";
        public const string INFORMATION = "I";
    }

    public partial class EventLogInfo
    {
        public DateTime EventTime { get; set; }
        public string EventType { get; set; }
        public string Source { get; set; }
        public string EventCode { get; set; }
        public string EventDescription { get; set; }
    }

    public static partial class EventLogProvider
    {
        private static readonly List<EventLogInfo> events = new List<EventLogInfo>();

        public static IReadOnlyList<EventLogInfo> Events { get { lock (events) return events.ToList(); } }

        public static void LogEvent(string eventType, string source, string eventCode, string eventDescription = null, string eventUrl = null, int userId = 0, string userName = null, int nodeId = 0, string documentName = null, string ipAddress = null, int siteId = 0)
        {
            // Only the time, type, source, code and description are kept. The URL, user, node,
            // document, IP address and site arguments are dropped in this stub, unlike Kentico,
            // which stores them with the event.
            var info = new EventLogInfo { EventTime = DateTime.Now, EventType = eventType, Source = source, EventCode = eventCode, EventDescription = eventDescription };
            lock (events)
            {
                events.Add(info);
                try
                {
                    string folder = Path.Combine(CMS.Base.SystemContext.WebApplicationPhysicalPath, "App_Data", "CMSModules");
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "EventLog.log"), $"{info.EventTime:s}\t{eventType}\t{source}\t{eventCode}\t{eventDescription}{Environment.NewLine}");
                }
                catch (IOException) { }
                catch (UnauthorizedAccessException) { }
            }
        }

        public static void LogInformation(string source, string eventCode, string eventDescription = "") => LogEvent(EventType.INFORMATION, source, eventCode, eventDescription);

        public static void LogWarning(string source, string eventCode, Exception ex, int siteId, string additionalMessage) =>
            LogEvent(EventType.WARNING, source, eventCode, additionalMessage + Environment.NewLine + ex);

        public static void LogException(string source, string eventCode, Exception ex, int siteId = 0, string additionalMessage = null, LoggingPolicy loggingPolicy = null) =>
            LogEvent(EventType.ERROR, source, eventCode, (additionalMessage == null ? string.Empty : additionalMessage + Environment.NewLine) + ex);

        public static void LogException(string source, string eventCode, Exception ex, int siteId, string additionalMessage, bool logOnlyOnce) =>
            LogException(source, eventCode, ex, siteId, additionalMessage, (LoggingPolicy)null);

        /// <summary>Events of the type and source, newest first when ordered by "EventTime Desc", as a data set (description first).</summary>
        public static DataSet GetAllEvents(string eventCode, string source, int topN, string orderBy)
        {
            var table = new DataTable();
            table.Columns.Add("EventDescription");
            table.Columns.Add("EventTime", typeof(DateTime));
            IEnumerable<EventLogInfo> found = Events.Where(e => string.Equals(e.EventCode, eventCode, StringComparison.OrdinalIgnoreCase) && string.Equals(e.Source, source, StringComparison.OrdinalIgnoreCase));
            if (orderBy != null && orderBy.EndsWith("Desc", StringComparison.OrdinalIgnoreCase)) found = found.Reverse();
            if (topN > 0) found = found.Take(topN);
            foreach (var e in found) table.Rows.Add(e.EventDescription, e.EventTime);
            var ds = new DataSet();
            ds.Tables.Add(table);
            return ds;
        }
    }
}
