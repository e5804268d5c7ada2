/*
 * Imports extension packages into the CMS. ImportExtension first imports, recursively, each
 * dependency whose module is missing. It then builds the package path from the package root and
 * archive name and passes it, with the extension's version, to ImportPackage. ImportPackage fills
 * in the path's placeholders, returns silently if the file is absent, and runs a forced import of
 * the package's default selection before removing temporary files.
 */
using System;
using System.Linq;
using System.IO;
using VelbeTo.Core.Abstractions;
using VelbeTo.Core.Models;
using CMS.Base;
using CMS.CMSImportExport;
using CMS.DataEngine;
using CMS.SiteProvider;

namespace VelbeTo.Core.Utilities
{
    public static class ImportUtility
    {
        public static void ImportExtension(IExtension extension, ImportSettings settings)
        {
            // Dependencies are imported depth-first before the extension itself, so each
            // dependency's own missing dependencies come in before it.
            var missingDependencies = ExtensionUtility.GetMissingDependencies(extension);
            if (missingDependencies.Any())
            {
                foreach (var dependency in missingDependencies)
                {
                    ImportExtension(dependency, settings);
                }
            }

            // The path may contain format placeholders: in ImportPackage, {0} receives the version
            // and {1} the value of ModuleUtility.GetKenticoVersion. For example, "Ext_{0}_{1}.xml"
            // with "1.2" and "12.0" becomes "Ext_1.2_12.0.xml".
            var packagePath = settings.PackageRoot + extension.ArchiveName + ".xml";
            // The same settings object is reused by every call in the recursion, so PackagePath
            // and Version are overwritten each time.
            settings.PackagePath = packagePath;
            settings.Version = extension.Version.ToString();

            ImportPackage(settings);
        }

        public static void ImportPackage(ImportSettings importSettings)
        {
            string kenticoversion = ModuleUtility.GetKenticoVersion();
            string packageFilePath = String.Format(importSettings.PackagePath, importSettings.Version, kenticoversion);
            // A missing package file ends the import with no error and no return value.
            if (!File.Exists(packageFilePath))
            {
                return;
            }
            var settings = new SiteImportSettings(CMSActionContext.CurrentUser) { SourceFilePath = packageFilePath };

            settings.ImportType = ImportTypeEnum.AllForced;

            if (!string.IsNullOrWhiteSpace(importSettings.WebsitePath))
            {
                settings.WebsitePath = importSettings.WebsitePath;
            }
            if (!string.IsNullOrWhiteSpace(importSettings.TemporaryFilesPath))
            {
                settings.TemporaryFilesPath = importSettings.TemporaryFilesPath;
            }

            settings.LoadDefaultSelection();
            ImportProvider.ImportObjectsData(settings);
            // Temporary files are deleted only after a completed import; if ImportObjectsData
            // throws, this line is not reached.
            ImportProvider.DeleteTemporaryFiles(settings, false);
        } 

        [Obsolete("This method is deprecated. Use ImportPackage(ImportSettings) overload")]
        public static void ImportPackage(string packagePath, string version, string websitePath = null, string temporaryFilesPath = null)
        {
            string kenticoversion = ModuleUtility.GetKenticoVersion();
            string packageFilePath = String.Format(packagePath, version, kenticoversion);

            if (!File.Exists(packageFilePath))
            {
                return;
            }
            var settings = new SiteImportSettings(CMSActionContext.CurrentUser) { SourceFilePath = packageFilePath };

            settings.ImportType = ImportTypeEnum.AllForced;

            if (!string.IsNullOrWhiteSpace(websitePath))
            {
                settings.WebsitePath = AppDomain.CurrentDomain.BaseDirectory;
            }
            if (!string.IsNullOrWhiteSpace(temporaryFilesPath))
            {
                settings.TemporaryFilesPath = "cms/app_data/importExportTemp";
            }

            settings.LoadDefaultSelection(false);
            ImportProvider.ImportObjectsData(settings);
            ImportProvider.DeleteTemporaryFiles(settings, false);
        }   
    }
}
