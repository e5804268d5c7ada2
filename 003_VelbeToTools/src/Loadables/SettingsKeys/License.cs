/*
 * Declares the license settings key, stored unencrypted, global and hidden in the general
 * category. The settings page shows it as label text and never writes it.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsKeys
{
    public class License : ToolkitSettingsKey
    {
        public License()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Key.License;
            DisplayName = Constants.Names.Settings.Key.License;
            IsEncrypted = false;
            CategoryName = Constants.CodeNames.Settings.Category.General;
            IsGlobal = true;
            IsHidden = true;
        }
    }
}
