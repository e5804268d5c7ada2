/*
 * Two plain data holders with no logic of their own. Download pairs a version string with a URL.
 * RepositoryExtension describes one extension: its names, code, description and version, assembly,
 * type and version-method names, and a list of Download entries and slides. It also holds a second
 * group of values for installed state, local version, download URL and button text, plus
 * learn-more, how-to and icon URLs and the source repository.
 */
using System.Collections.Generic;

namespace VelbeTo.Tools.Extensions
{
    public class Download
    {
        /// <summary>
        /// Both fields start null, so an empty Download has no version and no URL.
        /// </summary>
        private string _version;
        private string _url;

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; }
        }
    }

    public class RepositoryExtension
    {
        private string _name;
        private string _code;
        private string _description;
        private string _version;
        private string _assemblyName;
        private string _typeName;
        private string _versionMethodName;
        /// <summary>
        /// Both lists start null, not empty, so callers must check before enumerating Downloads or
        /// Slides.
        /// </summary>
        private List<Download> _downLoads;
        private List<string> _slides;

        private string _displayName;
        private string _sourceRepo;

        /// <summary>
        /// Installed defaults to false, and every string field in this class defaults to null until
        /// assigned.
        /// </summary>
        private bool _installed;
        private string _localVersion;
        private string _downloadUrl;
        private string _button;

        private string _learnMoreUrl;
        private string _howToUrl;

        private string _iconUrl;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Code
        {
            get { return _code; }
            set { _code = value; }
        }

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public string Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public string AssemblyName
        {
            get { return _assemblyName; }
            set { _assemblyName = value; }
        }

        public string TypeName
        {
            get { return _typeName; }
            set { _typeName = value; }
        }

        public string VersionMethodName
        {
            get { return _versionMethodName; }
            set { _versionMethodName = value; }
        }

        /// <summary>
        /// The getter returns the stored list itself, so adding to the returned list changes this
        /// object.
        /// </summary>
        public List<Download> Downloads
        {
            get { return _downLoads; }
            set { _downLoads = value; }
        }

        /// <summary>
        /// Like Downloads, this returns the same list instance that the setter stored.
        /// </summary>
        public List<string> Slides
        {
            get { return _slides; }
            set { _slides = value; }
        }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; }
        }

        public string SourceRepo
        {
            get { return _sourceRepo; }
            set { _sourceRepo = value; }
        }

        public bool Installed
        {
            get { return _installed; }
            set { _installed = value; }
        }

        /// <summary>
        /// LocalVersion is a string held separately from Version. Nothing in this class compares
        /// the two.
        /// </summary>
        public string LocalVersion
        {
            get { return _localVersion; }
            set { _localVersion = value; }
        }

        public string DownloadUrl
        {
            get { return _downloadUrl; }
            set { _downloadUrl = value; }
        }

        public string Button
        {
            get { return _button; }
            set { _button = value; }
        }

        public string LearnMoreUrl
        {
            get { return _learnMoreUrl; }
            set { _learnMoreUrl = value;  }
        }


        public string HowToUrl
        {
            get { return _howToUrl; }
            set { _howToUrl = value; }
        }


        public string IconUrl
        {
            get { return _iconUrl; }
            set { _iconUrl = value; }
        }
    }
}
