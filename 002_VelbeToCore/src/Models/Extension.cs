using System;
using System.Collections.Generic;
using VelbeTo.Core.Abstractions;

namespace VelbeTo.Core.Models
{
    /// <summary>
    /// A Kentico extension object that can hold its own content, modules, pages as well as extension dependencies.
    /// </summary>
    public class Extension : IExtension
    {
        /// <summary>
        /// The name.
        /// </summary>
        private string name;

        /// <summary>
        /// The module name.
        /// </summary>
        private string moduleName;

        /// <summary>
        /// The archive name.
        /// </summary>
        private string archiveName;

        /// <summary>
        /// The version.
        /// </summary>
        private Version version;

        /// <summary>
        /// The extension dependencies.
        /// </summary>
        private List<IExtension> extensionDependencies = new List<IExtension>();

        /// <summary>
        /// The file dependencies.
        /// </summary>
        private List<IFileDependency> fileDependencies = new List<IFileDependency>();

        /// <summary>
        /// The kentico object dependencies.
        /// </summary>
        private List<IKenticoObject> kenticoObjectDependencies = new List<IKenticoObject>();

        /// <summary>
        /// Initializes a new instance of the <see cref="Extension"/> class.
        /// </summary>
        public Extension()
        {
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the module.
        /// </summary>
        /// <value>The name of the module.</value>
        public string ModuleName
        {
            get
            {
                return this.moduleName;
            }

            set
            {
                this.moduleName = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the archive.
        /// </summary>
        /// <value>The name of the archive.</value>
        public string ArchiveName
        {
            get
            {
                return this.archiveName;
            }

            set
            {
                this.archiveName = value;
            }
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>The version.</value>
        public Version Version
        {
            get
            {
                return this.version;
            }

            set
            {
                this.version = value;
            }
        }

        /// <summary>
        /// Gets or sets the extension dependencies.
        /// </summary>
        /// <value>The extension dependencies.</value>
        public List<IExtension> ExtensionDependencies
        {
            get
            {
                // The lists start empty rather than null, but the setters accept null, so
                // assigning null brings null back.
                return this.extensionDependencies;
            }

            set
            {
                this.extensionDependencies = value;
            }
        }

        /// <summary>
        /// Gets or sets the file dependencies.
        /// </summary>
        /// <value>The file dependencies.</value>
        public List<IFileDependency> FileDependencies
        {
            get
            {
                // Each entry pairs a package source path with a target path.
                return this.fileDependencies;
            }

            set
            {
                this.fileDependencies = value;
            }
        }

        /// <summary>
        /// Gets or sets the kentico object dependencies.
        /// </summary>
        /// <value>The kentico object dependencies.</value>
        public List<IKenticoObject> KenticoObjectDependencies
        {
            get
            {
                // Each entry identifies a Kentico object by its type and code name.
                return this.kenticoObjectDependencies;
            }

            set
            {
                this.kenticoObjectDependencies = value;
            }
        }
    }
}
