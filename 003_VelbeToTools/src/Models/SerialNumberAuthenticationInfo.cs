/*
 * Carries the result of a serial number check: flags for authentication and for an empty serial
 * number or API secret, plus texts and links for reporting a failed check. Each property is a
 * plain get/set over its own backing field, with no validation or defaults.
 */
namespace VelbeTo.Tools.Models
{
    public class SerialNumberAuthenticationInfo
    {
        private bool _isAuthenticated;
        /// <summary>
        /// The settings page leaves its mismatch panel alone when this is true, and reads the texts
        /// and links only when it is false.
        /// </summary>
        public bool IsAuthenticated
        {
            get { return _isAuthenticated; }
            set { _isAuthenticated = value; }
        }

        private bool _isSerialNumberEmpty;
        public bool IsSerialNumberEmpty
        {
            get { return _isSerialNumberEmpty; }
            set { _isSerialNumberEmpty = value; }
        }

        private bool _isApiSecretEmpty;

        public bool IsApiSecretEmpty
        {
            get { return _isApiSecretEmpty; }
            set { _isApiSecretEmpty = value; }
        }

        private string _headerText;

        public string HeaderText
        {
            get { return _headerText; }
            set { _headerText = value; }
        }

        private string _bodyText;

        /// <summary>
        /// The settings page does not read this; it builds its own body text from ToolkitAdminUrl
        /// and HelpLinkUrl.
        /// </summary>
        public string BodyText
        {
            get { return _bodyText; }
            set { _bodyText = value; }
        }

        private string _settingsUpdateUrl;

        public string SettingsUpdateUrl
        {
            get { return _settingsUpdateUrl; }
            set { _settingsUpdateUrl = value; }
        }
        
        private string _toolkitAdminUrl;

        public string ToolkitAdminUrl
        {
            get { return _toolkitAdminUrl; }
            set { _toolkitAdminUrl = value; }
        }
        
        private string _helpLinkUrl;

        public string HelpLinkUrl
        {
            get { return _helpLinkUrl; }
            set { _helpLinkUrl = value; }
        }
    }
}
