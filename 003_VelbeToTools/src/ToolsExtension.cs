/*
 * Describes the Tools extension to the core package model: its name, module, archive and version,
 * pairs of source and target file paths, and the CMS objects it depends on. The version is read
 * from the assembly that holds this class, so it follows the built assembly's version. It declares
 * an empty list of other extensions as dependencies.
 */
using VelbeTo.Core;
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Models;
using System.Collections.Generic;
using System.Reflection;

namespace VelbeTo.Tools
{
    public class ToolsExtension : Extension
    {
        public ToolsExtension()
            : base()
        {
            // ModuleName is reused below as the code name of the Module dependency, so it must be
            // assigned before that list is built.
            Name = ToolkitConstants.BS_TOOLS_CURRENT_FOLDER;
            ModuleName = ToolkitConstants.BS_TOOLS_MODULE;
            ArchiveName = ToolkitConstants.BS_TOOLS_ARCHIVE;
            Version = this.GetType().Assembly.GetName().Version;
            ExtensionDependencies = new List<IExtension>();
            // Each of the twelve entries pairs a source path under UIforms or ExtendedControls
            // with a target path.
            FileDependencies = new List<IFileDependency>() {
                new FileDependency(){Source = "UIforms/ToolkitSiteInfo.cs", Target = "ExtendedControls/ToolkitSiteInfo.cs"},
                new FileDependency(){Source = "UIforms/ToolkitSiteInfoProvider.cs", Target = "ExtendedControls/ToolkitSiteInfo.cs"},
                new FileDependency(){Source = "UIforms/ToolkitSiteListExtender.cs", Target = "UIforms/ToolkitSiteListExtender.cs"},
                new FileDependency(){Source = "ExtendedControls/ToolkitSiteNewEditExtender.cs", Target = "UIforms/ToolkitSiteNewEditExtender.cs"},
                new FileDependency(){Source = "ExtendedControls/ToolkitSiteNewEditExtender.ascx", Target = "UIforms/ToolkitSiteNewEditExtender.ascx"},
                new FileDependency(){Source = "UIforms/ToolkitUIGridHelper.cs", Target = "UIforms/UIGridHelper/ToolkitUIGridHelper.cs" },
                new FileDependency(){Source = "UIforms/ColumnInfo.cs", Target = "UIforms/UIGridHelper/ColumnInfo.cs" },
                new FileDependency(){Source = "UIforms/ColumnInfoProvider.cs", Target = "UIforms/UIGridHelper/ColumnInfo.cs" },
                new FileDependency(){Source = "UIforms/CombinedColumnInfo.cs", Target = "UIforms/UIGridHelper/CombinedColumnInfo.cs" },
                new FileDependency(){Source = "UIforms/CombinedColumnInfoProvider.cs", Target = "UIforms/UIGridHelper/CombinedColumnInfo.cs" },
                new FileDependency(){Source = "UIforms/ToolkitUIHelper.cs", Target = "UIforms/ToolkitUIHelper.cs" },
                new FileDependency(){Source = "UIforms/Services.cs", Target = "UIforms/Services.cs" },
            };
            // Six CMS objects, each identified by code name and type: the module, three UI
            // elements, a custom table whose code name matches the class name in ToolkitSiteInfo's
            // type info, and a CSS stylesheet.
            KenticoObjectDependencies = new List<IKenticoObject>() {
                new KenticoObject() {CodeName = ModuleName, Type="Module"}, //ToolkitModule
                new KenticoObject() {CodeName = "VelbeTo.ToolkitSiteMain", Type="UIElement"}, //Toolkit Sites UI Page
                new KenticoObject() {CodeName = "VelbeTo.ToolkitSiteList", Type="UIElement"}, // List
                new KenticoObject() {CodeName = "VelbeTo.ToolkitSiteNewEdit", Type="UIElement"}, // NewEditWizard
                new KenticoObject() {CodeName = "VelbeTo.ToolkitSite", Type="Custom Table"}, // Custom Table
                new KenticoObject() {CodeName = "BSToolkit_CSS", Type="CSS stylesheet"} // CSS
            };
        }

    }
}
