/*
 * Carries the outcome of a component version check: the local and remote versions, the download
 * links as HTML, and an error message. The constructor starts with IsError false. SetErrorMessage
 * builds the message through ToolkitHelper and sets IsError to true, and GetErrorMessage returns
 * that message, or an empty string if it was never set.
 */
using System;

namespace VelbeTo.Tools
{
    public class ErrorVersionInfo
    {
        public ErrorVersionInfo()
        {
            this.IsError = false;
        }

        private bool _isError;
        public bool IsError { 
            get { return _isError; } 
            set { _isError = value; }
        }

        private string _downloadLinks;
        public string DownoadLinks
        {
            get { return _downloadLinks; }
            set { _downloadLinks = value;  }
        }

        private Version _localVersion;
        public Version LocalVersion
        {
            get { return _localVersion; }
            set { _localVersion = value; }
        }

        private string _remoteVersion;
        public string RemoteVersion
        {
            get { return _remoteVersion; }
            set { _remoteVersion = value;  }
        }


        private string _errorMessage = string.Empty;
        public void SetErrorMessage(ToolkitSiteInfo siteInfo, string originalErrorText)
        {
            this._errorMessage = ToolkitHelper.GetErrorMessage(siteInfo, originalErrorText);
            // Setting a message is the only place in this class that turns IsError on.
            this.IsError = true;
        }

        public string GetErrorMessage()
        {
            return this._errorMessage;
        }
    }
}
