using System;
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Utilities;
using CMS.Base;
using CMS.Core;
using CMS.DataEngine;
using CMS.EventLog;

namespace VelbeTo.Core.Models
{
    /// <summary>
    /// A module used in the toolkit to hold extensions
    /// </summary>
    public class ToolkitModule : Module
    {
        #region Methods

        /// <summary>
        /// The extension
        /// </summary>
        private IExtension extension;

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolkitModule" /> class.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        public ToolkitModule(ModuleMetadata metadata)
            : base(metadata)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolkitModule" /> class.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        public ToolkitModule(string moduleName)
            : base(moduleName)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolkitModule" /> class.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="module">The module.</param>
        public ToolkitModule(string moduleName, IExtension module)
            : base(moduleName)
        {
            // The other constructors leave Extension null, and PostStart_Execute would then throw.
            // It must be set before the application starts.
            this.Extension = module;
        }

        /// <summary>
        /// Gets or sets the extension.
        /// </summary>
        /// <value>The extension.</value>
        public IExtension Extension
        {
            get
            {
                return this.extension;
            }

            set
            {
                this.extension = value;
            }
        }

        /// <summary>
        /// Called when module needs to perform initialization.
        /// </summary>
        protected override void OnInit()
        {
            // Installation is deferred to PostStart, so the import runs only once the application
            // has fully started.
            base.OnInit();

            // Create event handler for post start to install the package
            ApplicationEvents.PostStart.Execute += this.PostStart_Execute;
        }

        /// <summary>
        /// The event handler when the application starts.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void PostStart_Execute(object sender, EventArgs e)
        {
            // If the module already exists and has the right version number, we're done
            if (ModuleUtility.ModuleExists(this.Extension.ModuleName) && this.Extension.Version.ToString(3) == ModuleUtility.GetInstalledVersion(this.Extension.ModuleName))
            {
                // The comparison uses only the first three version parts, so a change in revision
                // alone does not trigger a reinstall.
                return;
            }

            // Otherwise, log and import the extension
            EventLogProvider.LogEvent("I", this.Extension.ModuleName, "MODULEINSTALL", "Installing module package " + this.Extension.ModuleName + ". It may take some time...");

            // The package root is the physical path of the site root.
            var settings = new ImportSettings()
            {
                PackageRoot = PathUtility.MapPath("~/")
            };

            // This runs on every start where the module is missing or its version differs, so the
            // import must tolerate being repeated.
            ImportUtility.ImportExtension(this.Extension, settings);
        }
        #endregion
    }
}
