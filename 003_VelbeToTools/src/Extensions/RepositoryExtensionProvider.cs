/*
 * Finds extensions in remote JSON catalogs and prepares them for display in the CMS admin UI.
 * GetRepositories supplies the repository list, and seeds a default entry when the table is empty.
 * GetRepositoryExtension downloads each enabled repository, deserializes it into
 * RepositoryResponse and picks the entry matching a code and version. That entry, or every item
 * passed to ProcessList, goes through DoGetRepositoryExtension, which changes the extension in
 * place. It picks a download URL for the running CMS version, reads the locally loaded assembly
 * version and builds the install button HTML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Web.UI.WebControls;

using VelbeTo.Core;

using CMS.DataEngine;
using CMS.Helpers;
using CMS.SiteProvider;
using CMS.UIControls;

namespace VelbeTo.Tools.Extensions
{
    public static class RepositoryExtensionProvider
    {
        /// <summary>
        /// Gets the repositories to query.
        /// </summary>
        public static ObjectQuery<ExtensionRepoInfo> GetRepositories()
        {
            ObjectQuery<ExtensionRepoInfo> extensionRepos = ExtensionRepoInfoProvider.GetExtensionRepoes();

            // When the table is empty, one enabled default repository is saved and the query is
            // run again, so a fresh install has a source to read.
            if (extensionRepos.Count == 0)
            {
                ExtensionRepoInfoProvider.SetExtensionRepoInfo(new ExtensionRepoInfo()
                {
                    ExtensionRepoName = "VelbeTo",
                    ExtensionRepoUrl = "http://extensions.example/Repositories/Public.aspx",
                    ExtensionRepoEnabled = true,
                });
                
                extensionRepos = ExtensionRepoInfoProvider.GetExtensionRepoes();
            }

            return extensionRepos;
        }

        /// <summary>
        /// Gets the repository extension by code and version.
        /// </summary>
        /// <param name="code">The extension code.</param>
        /// <param name="version">The version.</param>
        public static RepositoryExtension GetRepositoryExtension(String code, String version)
        {
            // Query all of the enabled repositories for the extension we're looking for.
            RepositoryExtension extension = null;
            // Repositories are read in query order, and a match in a later repository replaces one
            // found earlier.
            foreach (var entry in GetRepositories().WhereTrue("ExtensionRepoEnabled"))
            {
                // Any failure while downloading or deserializing one repository is discarded, so
                // that repository is skipped and the loop moves on to the next.
                try
                {
                    using (var webClient = new WebClient())
                    {
                        string json = webClient.DownloadString(entry.ExtensionRepoUrl);
                        if (!string.IsNullOrEmpty(json))
                        {
                            var serializer = new JavaScriptSerializer();
                            RepositoryResponse response = serializer.Deserialize<RepositoryResponse>(json);

                            // Extensions stays null when the JSON has no matching array, so such a
                            // response contributes nothing.
                            if (response.Extensions != null)
                            {
                                // ForEach does not stop at the first hit, so the last matching
                                // candidate in the list is the one kept.
                                response.Extensions.ForEach(delegate (RepositoryExtension candidate)
                                {
                                    if (candidate.Code == code && candidate.Version == version)
                                    {
                                        extension = candidate;
                                    }
                                });
                            }
                        }
                    }
                }
                catch (Exception) { }
            }

            // Only a found extension gets its download URL, version check and button; otherwise
            // the caller receives null.
            if (extension != null)
            {
                return DoGetRepositoryExtension(extension);
            }

            return null;
        }

        /// <summary>
        /// Processes the repository extension list.
        /// </summary>
        /// <param name="repoItemList">The repo item list.</param>
        public static List<RepositoryExtension> ProcessList(List<RepositoryExtension> repoItemList)
        {
            // The CMS version is read once and passed to every item instead of being looked up per
            // extension.
            var kenticoVersion = VersionInfo.GetKenticoVersion(false);
            // Items are changed in place, and the same list instance is returned.
            repoItemList.ForEach(repoItem => DoGetRepositoryExtension(repoItem, kenticoVersion));
            return repoItemList;
        }

        #region Private Methods 

        private static RepositoryExtension DoGetRepositoryExtension(RepositoryExtension re, string kenticoVersion = null)
        {
            // Callers that omit the version, such as GetRepositoryExtension, get it looked up
            // here.
            if (kenticoVersion == null)
            {
                kenticoVersion = VersionInfo.GetKenticoVersion(false);
            }

            // Get the correct download link by kentico version
            re.DownloadUrl = DoGetDownloadLinkByVersionOrDefault(kenticoVersion, re.Downloads);

            // If we don't have a valid download url then indicate that
            if (string.IsNullOrEmpty(re.DownloadUrl))
            {
                // Returning here skips the assembly check, so LocalVersion and Installed keep
                // whatever values the item arrived with.
                re.Button = "<i class=\"icon-exclamation-sign\"></i> Unsupported on&nbsp;" + kenticoVersion;
                return re;
            }

            // We have a good download link for the current version, continue on to build the correct button
            string className = "btn-primary";
            string text = "Install";

            // Must run before the button is built, because it sets the Installed and LocalVersion
            // values used below.
            DoCheckAssemblyInfo(re);

            if (re.Installed)
            {
                if (re.LocalVersion == re.Version)
                {
                    text = "Reinstall";
                }
            }
            else
            {
                className = "primary";
            }

            string slidesData = string.Empty;
            if (re.Slides != null && re.Slides.Count > 0)
            {
                // Example: slides ["a.png", "b.png"] become "a.png;b.png" in the data-slides
                // attribute.
                slidesData = string.Join(";", re.Slides);
            }

            // Produces a full-size right-aligned button and a small button with the same data
            // attributes for the import modal. Double quotes in the name become single quotes so
            // the data-name attribute is not cut short.
            re.Button = string.Format("<div class=\"pull-right\"><button class=\"btn {1}\" data-toggle=\"modal\" data-target=\"#extImportModal\" data-url=\"{0}\" data-name=\"{4}\" data-localversion=\"{5}\" data-version=\"{6}\" data-slides=\"{7}\">{2}</button></div><button class=\"btn {1} btn-small\"  data-toggle=\"modal\" data-target=\"#extImportModal\" data-url=\"{0}\" data-name=\"{4}\" data-localversion=\"{5}\" data-version=\"{6}\" data-slides=\"{7}\">{2}</button>", re.DownloadUrl, className, text, className, re.Name.Replace('"', '\''), re.LocalVersion, re.Version, slidesData);

            return re;
        }

        private static string DoGetDownloadLinkByVersionOrDefault(string kVersion, List<Download> downloads)
        {

            // A null download list counts as empty. Versions must match the CMS version string
            // exactly, and the first match wins; with no match the result is null.
            return (from download in downloads ?? new List<Download>()
                    where download.Version.Equals(kVersion)
                    select download.Url).FirstOrDefault();
        }

        private static void DoCheckAssemblyInfo(RepositoryExtension extension)
        {
            // "NONE" marks a missing assembly, and Installed is derived from that marker
            // afterwards.
            extension.LocalVersion = "NONE";
            try
            {
                // If several loaded assemblies match, SingleOrDefault throws. The catch then
                // leaves the version as "NONE".
                Assembly assembly = GetAssemblyByName(extension.AssemblyName);
                if (assembly != null)
                {
                    extension.LocalVersion = assembly.GetName().Version.ToString();
                }
            }
            catch (Exception) { }

            extension.Installed = (extension.LocalVersion == "NONE") ? false : true;
        }

        private static Assembly GetAssemblyByName(String assemblyName)
        {
            // Matching is a substring test on the full assembly name, so a short name can match
            // more than one assembly.
            return AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.FullName.Contains(assemblyName)).SingleOrDefault();
        }

        private static Boolean DoCheckAssemblyExists(String filePath)
        {
            // True only when exactly one loaded assembly's full name contains the given text.
            return AppDomain.CurrentDomain.GetAssemblies().Where(assembly => assembly.FullName.Contains(filePath)).SingleOrDefault() != null;
        }

        /// <summary>
        /// Builds the HTML for DisplayName from the name, description, optional links and optional
        /// icon. Every inserted value is HTML-encoded, and each URL is used only when IsWebUrl
        /// accepts it.
        /// </summary>
        public static void SetDisplayNameField(RepositoryExtension extension)
        {
            string icon = string.Empty;
            if (IsWebUrl(extension.IconUrl))
            {
                icon = string.Format("{0}<img alt=\"...\" src=\"{0}\" align=\"right\">{0}", HTMLHelper.HTMLEncode(extension.IconUrl));
            }
            
            string links = string.Empty;
            if (IsWebUrl(extension.LearnMoreUrl))
            {
                links = string.Format("Learn more about the extension <a href=\"{0}\">here</a>.", HTMLHelper.HTMLEncode(extension.LearnMoreUrl));
            }

            // Appends to any learn-more text, so both links can appear, separated by a line break.
            if (IsWebUrl(extension.HowToUrl))
            {
                links += string.Format(" <BR/> See how to use this extension <a href=\"{0}\">here</a>.", HTMLHelper.HTMLEncode(extension.HowToUrl));
            }

            if (!string.IsNullOrEmpty(links))
            {
                // The paragraph tag is added only when at least one link exists, so an extension
                // with no valid links gets no empty paragraph.
                links = "<P>" + links;
            }

            extension.DisplayName = string.Format("<B>{0}</B>\r\n<P>{1}</P>{2}{3}", HTMLHelper.HTMLEncode(extension.Name), HTMLHelper.HTMLEncode(extension.Description), links, icon);
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            return !string.IsNullOrEmpty(url)
                && Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }
        #endregion
    }

    /// <summary>
    /// Holds the deserialized shape of one repository's JSON download. JavaScriptSerializer fills
    /// it through the parameterless constructor and the public setters, and Extensions stays null
    /// when the JSON has no extension list.
    /// </summary>
    public class RepositoryResponse
    {
        #region Variables
        private String _name;
        private String _url;
        private List<RepositoryExtension> _extensions;
        #endregion

        #region Constructor
        public RepositoryResponse()
        {

        }
        #endregion

        #region Properties
        public String Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }

        public String Url
        {
            get
            {
                return _url;
            }
            set
            {
                _url = value;
            }
        }

        public List<RepositoryExtension> Extensions
        {
            get
            {
                return _extensions;
            }
            set
            {
                _extensions = value;
            }
        }
        #endregion
    }
}
