/*
 * Declares the bearer token settings key as encrypted, global and hidden in the general category.
 * The settings page sets it to an empty string on every submit.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsKeys
{
    public class BearerToken : ToolkitSettingsKey
    {
        public BearerToken()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Key.BearerToken;
            DisplayName = Constants.Names.Settings.Key.BearerToken;
            IsEncrypted = true;
            CategoryName = Constants.CodeNames.Settings.Category.General;
            IsGlobal = true;
            IsHidden = true;
        }
    }
}
