using System.Web.UI;

// The client script and styles of the compare and search results pages and their object filter, served as web resources.
[assembly: WebResource("VelbeTo.Tools.Common.js.ReportConnector.js", "text/javascript")]
[assembly: WebResource("VelbeTo.Tools.Common.css.CompareConnector.css", "text/css")]
[assembly: WebResource("VelbeTo.Tools.Common.css.ReportConnector.css", "text/css")]
[assembly: WebResource("VelbeTo.Tools.Common.css.objectFilter.css", "text/css")]
