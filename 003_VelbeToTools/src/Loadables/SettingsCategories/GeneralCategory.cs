/*
 * Defines a settings category owned by the tools extension, marked as a group, and nested under
 * the tools category through its parent code name.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsCategories
{
    public class GeneralCategory: ToolkitSettingsCategory
    {
        public GeneralCategory()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Category.General;
            DisplayName = Constants.Names.Settings.Category.Tools;
            ParentName = Constants.CodeNames.Settings.Category.Tools;
            IsGroup = true;
        }
    }
}
