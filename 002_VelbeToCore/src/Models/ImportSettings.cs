namespace VelbeTo.Core.Models
{
    /// <summary>
    /// Settings holder for import
    /// </summary>
    public class ImportSettings
    {
        /// <summary>
        /// The package root.
        /// </summary>
        private string packageRoot;

        /// <summary>
        /// The package path.
        /// </summary>
        private string packagePath;

        /// <summary>
        /// The version.
        /// </summary>
        private string version;

        /// <summary>
        /// The website path.
        /// </summary>
        private string websitePath;

        /// <summary>
        /// The temporary files path.
        /// </summary>
        private string temporaryFilesPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImportSettings"/> class.
        /// </summary>
        public ImportSettings()
        {
        }

        /// <summary>
        /// Gets or sets the package root.
        /// </summary>
        /// <value>The package root.</value>
        public string PackageRoot
        {
            get
            {
                // ToolkitModule sets only this property, and it maps it to the application root.
                return this.packageRoot;
            }

            set
            {
                this.packageRoot = value;
            }
        }

        /// <summary>
        /// Gets or sets the package path.
        /// </summary>
        /// <value>The package path.</value>
        public string PackagePath
        {
            get
            {
                return this.packagePath;
            }

            set
            {
                this.packagePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public string Version
        {
            get
            {
                // The version is kept as a string, unlike the System.Version used on Extension.
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Gets or sets the website path.
        /// </summary>
        /// <value>The website path.</value>
        public string WebsitePath
        {
            get
            {
                return this.websitePath;
            }

            set
            {
                this.websitePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the temporary files path.
        /// </summary>
        /// <value>The temporary files path.</value>
        public string TemporaryFilesPath
        {
            get
            {
                // Left null unless a caller sets it.
                return this.temporaryFilesPath;
            }

            set
            {
                this.temporaryFilesPath = value;
            }
        }
    }
}
