using System.Web.UI;

// The styles of the compare project screens, served from the assembly as web resources.
[assembly: WebResource("VelbeTo.Tools.Common.css.CompareProjects.css", "text/css")]
[assembly: WebResource("VelbeTo.Tools.Common.css.CompareProjectNewEditExtender.css", "text/css")]
