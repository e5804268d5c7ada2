/*
 * Declares the serial number settings key as encrypted, global and hidden in the general category.
 * The settings page loads it into a text box and saves it on each submit.
 */
using VelbeTo.Core.Models;
using VelbeTo.Tools.Models;

namespace VelbeTo.Tools.Loadables.SettingsKeys
{
    public class SerialNumber : ToolkitSettingsKey
    {
        public SerialNumber()
            : base(new ToolsExtension())
        {
            CodeName = Constants.CodeNames.Settings.Key.SerialNumber;
            DisplayName = Constants.Names.Settings.Key.SerialNumber;
            IsEncrypted = true;
            CategoryName = Constants.CodeNames.Settings.Category.General;
            IsGlobal = true;
            IsHidden = true;
        }
    }
}
