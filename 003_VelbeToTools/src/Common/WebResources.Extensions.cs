using System.Web.UI;

// The client scripts and styles of the extensions screens, served as web resources
[assembly: WebResource("VelbeTo.Tools.Common.js.ExtensionsList.js", "text/javascript")]
[assembly: WebResource("VelbeTo.Tools.Common.js.ExtensionsInstaller.js", "text/javascript")]
[assembly: WebResource("VelbeTo.Tools.Common.css.ExtensionsInstaller.css", "text/css")]
