/*
 * Declares the API secret settings key: encrypted, global rather than per site, hidden, and filed
 * in the general category. The settings page saves it only when the field has been changed.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsKeys
{
    public class ApiSecret : ToolkitSettingsKey
    {
        public ApiSecret()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Key.ApiSecret;
            DisplayName = Constants.Names.Settings.Key.ApiSecret;
            IsEncrypted = true;
            CategoryName = Constants.CodeNames.Settings.Category.General;
            IsEncrypted = true;
            IsGlobal = true;
            IsHidden = true;
        }
    }
}
