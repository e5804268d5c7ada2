namespace VelbeTo.Core
{
    public static partial class ToolkitConstants
    {
        /// <summary>The styles of the compare project list (Common/css/CompareProjects.css) and the assembly that serves them.</summary>
        public const string ToolkitCommonCssRef = "CompareProjects";
        public const string ToolkitCommonFilesNs = "VelbeTo.Tools";

        /// <summary>The session key that marks a compare session as tracked, and its value.</summary>
        public const string ToolkitCompareSessionUsageKey = "velbeto_comparesession";
        public const string ToolkitCompareSessionUsageValue = "tracked";

        /// <summary>The UniGrid action that runs a project's compare; its argument is the project's GUID.</summary>
        public const string RunCompareProjectActionName = "runcompare";

        /// <summary>External source names of the project list: a toolkit site's GUID and a toolkit group's GUID.</summary>
        public const string ToolkitSiteId = "ToolkitSiteId";
        public const string ToolkitGroupId = "ToolkitGroupId";

        /// <summary>A toolkit site in the project list: {0} its name, {1} its URL.</summary>
        public const string UrlLinkMakerHelper = "<a href=\"{1}\" target=\"_blank\">{0} ({1})</a>";

        /// <summary>Shown before the raw value when a project's site or group is not found.</summary>
        public const string MsgCompareProjectsGridBlankValueSite = "(site not found) ";
        public const string MsgCompareProjectsGridBlankValueGroup = "(group not found) ";

        /// <summary>The group of a project that has none.</summary>
        public const string DefaultGridGroupNameColumn = "(default group)";

        public const string MsgCompareProjectZeroResultsMsg = "No compare project matches the filter.";

        /// <summary>{0} the URL of the getting-started help.</summary>
        public const string MsgCompareProjectsSettingsLnk = "Enter the toolkit's serial number in its settings to compare sites. <a href=\"{0}\" target=\"_blank\">Getting started</a>";

        /// <summary>{0} the URL of the help on setting up sites and projects.</summary>
        public const string MsgCompareProjectNoSitesNoProjects = "No toolkit site is set up yet. Add two toolkit sites, then create a compare project between them. <a href=\"{0}\" target=\"_blank\">How to set up a project</a>";
        public const string MsgCompareProjectsHide = "Only one toolkit site is set up. Add a second toolkit site, then create a compare project between the two. <a href=\"{0}\" target=\"_blank\">How to set up a project</a>";
        public const string MsgCompareProjectsNoProjectsMultipleSites = "There is no compare project yet. Create one to compare two of your toolkit sites.";

        /// <summary>The mark in front of a subscription message.</summary>
        public const string MsgSpanTag = "<span class=\"velbeto-subscription-mark\"></span>";

        /// <summary>{0} the mark.</summary>
        public const string MsgCompareProjectSubscriptionScheduled = "{0}The toolkit's trial period has ended: enter a serial number with an active subscription in the toolkit's settings to compare sites.";
        public const string MsgCompareProjectsSubscriptionFailedPage = "{0}The subscription could not be confirmed: this version of the toolkit needs an update to compare sites.";

        /// <summary>{0} the mark, {1} the days left.</summary>
        public const string MsgCompareProjectSubscriptionExpiring = "{0}Enter a serial number in the toolkit's settings within {1} days to keep comparing sites.";

        /// <summary>A grid action without an active subscription: {0} the reason, {1} the mark.</summary>
        public const string MsgCompareProjectsDeleted = "{1}Compare projects can be listed, created, edited and deleted, but running a compare needs an active subscription. {0}";
        public const string MsgCompareProjectsDeletedSubscriptionScheduled = "Enter a serial number with an active subscription in the toolkit's settings.";
        public const string MsgCompareProjectsSubscriptionFailed = "The subscription could not be confirmed: this version of the toolkit needs an update.";

        /// <summary>CSS classes of the header messages and of their icons, per message type.</summary>
        public const string OkMessageClass = "alert alert-success";
        public const string WarningMessageClass = "alert alert-warning";
        public const string ErrorMessageClass = "alert alert-error";
        public const string DefaultMessageClass = "alert alert-info";
        public const string InfoMessageHtmlBrief = "alert-icon icon-check-circle";
        public const string WarningMessageHtmlBrief = "alert-icon icon-exclamation-triangle";
        public const string ErrorMessageHtmlBrief = "alert-icon icon-times-circle";
        public const string DefaultMessageHtmlBrief = "alert-icon icon-i-circle";
    }
}
