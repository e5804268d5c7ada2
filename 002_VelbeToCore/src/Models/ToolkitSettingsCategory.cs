/*
 * Base for a settings category that belongs to an extension's module; subclasses fill in names,
 * grouping and placement, and Install writes the category through SettingsUtility.
 */
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Constants;
using VelbeTo.Core.Utilities;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;

namespace VelbeTo.Core.Models
{
    public abstract class ToolkitSettingsCategory : IExtensionInstallable, IExtenstionLoadable, IToolkitSettingsCategory
    {
        public ToolkitSettingsCategory(IExtension extension)
        {
            // Every category is tied to the module name of the extension passed in.
            ResourceName = extension.ModuleName;
        }

        public string ResourceName { get; set; }
        public string CodeName { get; set; }
        public string DisplayName { get; set; }
        public bool IsGroup { get; set; }
        public bool IsCustom { get; set; } = true;
        public string ParentName { get; set; }
        public string OrderAfter { get; set; }
        public bool IsInstalled { get; set; }

        public void Install()
        {
            SettingsUtility.AddUpdateCategory(this);
            // The flag is set only after the write returns, so an exception from it leaves
            // IsInstalled false.
            IsInstalled = true;
        }
    }
}
