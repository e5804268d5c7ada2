/*
 * Defines the tools settings category for the tools extension, nested under the BTKSettings
 * category; the general category names this one as its parent.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsCategories
{
    public class ToolsSettingsCategory : ToolkitSettingsCategory
    {
        public ToolsSettingsCategory()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Category.Tools;
            DisplayName = Constants.Names.Settings.Category.Tools;
            ParentName = @"BTKSettings";
        }
    }
}
