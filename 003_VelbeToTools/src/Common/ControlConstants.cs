using System.Web.UI;

// The module's client scripts and styles, served from the assembly as web resources.
[assembly: WebResource("VelbeTo.Tools.Common.js.BelnoVelUI.js", "text/javascript")]
[assembly: WebResource("VelbeTo.Tools.Common.css.ToolkitSites.css", "text/css")]

namespace VelbeTo.Tools.Common
{
    /// <summary>
    /// Markup pieces and registration keys of ResourceHelper.
    /// </summary>
    public static class ControlConstants
    {
        /// <summary>A resource path's separator, replaced by PERIOD in the resource name.</summary>
        public const string SLASH_SPACING = "/";
        public const string PERIOD = ".";
        public const string LINK_REL = "<link rel=\"stylesheet\" type=\"text/css\" href=\"";
        public const string R_TAG_CSS = "\" />";
        public const string RESOURCE_BEGIN = "VelbeToResource_";
        public const string STYLE_BEGIN = "VelbeToStyle_";
        public const string S_TAG_CSS = "<style type=\"text/css\">";
        public const string S_TAG_CSS_END = "</style>";
    }
}
