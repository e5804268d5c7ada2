using System;
using System.Collections.Generic;

namespace VelbeTo.Core.Abstractions
{
    /// <summary>
    /// An extension with its file and kentico object dependencies
    /// </summary>
    public interface IExtension
    {
        string Name { get; set; }

        string ModuleName { get; set; }

        string ArchiveName { get; set; }

        /// <summary>
        /// Serialized for transport through VersionConverter.
        /// </summary>
        Version Version { get; set; }

        /// <summary>
        /// Dependencies can reference other extensions, so a chain of them can be walked
        /// recursively.
        /// </summary>
        List<IExtension> ExtensionDependencies { get; set; }

        List<IFileDependency> FileDependencies { get; set; }

        List<IKenticoObject> KenticoObjectDependencies { get; set; }
    }
}
