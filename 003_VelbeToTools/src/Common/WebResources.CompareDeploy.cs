using System.Web.UI;

// The client script and styles of the compare details dialog, served as web resources.
[assembly: WebResource("VelbeTo.Tools.Common.js.CompareObjectsUi.js", "text/javascript")]
[assembly: WebResource("VelbeTo.Tools.Common.css.CompareObjectsUi.css", "text/css")]
[assembly: WebResource("VelbeTo.Tools.Common.css.DeploymentReportUI.css", "text/css")]
