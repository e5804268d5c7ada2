using CMS;
using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.SiteProvider;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Class providing <see cref="ExtensionRepoInfo"/> management.
    /// </summary>
    public class ExtensionRepoInfoProvider : AbstractInfoProvider<ExtensionRepoInfo, ExtensionRepoInfoProvider>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ExtensionRepoInfoProvider()
            : base(ExtensionRepoInfo.TYPEINFO, null)
        {
        }


        #region "Public provider methods"

        /// <summary>
        /// Returns a query of all Extension repository.
        /// </summary>
        public static ObjectQuery<ExtensionRepoInfo> GetExtensionRepoes()
        {
            // Static entry points forward to ProviderObject, so a replacement provider can
            // override the protected virtual methods.
            return ProviderObject.GetExtensionRepoesInternal();
        }


        /// <summary>
        /// Returns an Extension repository with the specified ID.
        /// </summary>
        /// <param name="id">Extension repository id.</param>
        public static ExtensionRepoInfo GetExtensionRepoInfo(int id)
        {
            return ProviderObject.GetExtensionRepoInfoInternal(id);
        }

        /// <summary>
        /// Returns an Extension repository with the specified name.
        /// </summary>
        /// <param name="name">Extension repository name.</param>
        public static ExtensionRepoInfo GetExtensionRepoInfo(string name)
        {
            return ProviderObject.GetExtensionRepoInfoInternal(name);
        }

        /// <summary>
        /// Sets (updates or inserts) specified Extension repository.
        /// </summary>
        /// <param name="infoObj">Extension repository to set.</param>
        public static void SetExtensionRepoInfo(ExtensionRepoInfo infoObj)
        {
            ProviderObject.SetExtensionRepoInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes specified Extension repository.
        /// </summary>
        /// <param name="infoObj">Extension repository object.</param>
        public static void DeleteExtensionRepoInfo(ExtensionRepoInfo infoObj)
        {
            ProviderObject.DeleteExtensionRepoInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes specified Extension repository.
        /// </summary>
        /// <param name="id">Extension repository ID.</param>
        public static void DeleteExtensionRepoInfo(int id)
        {
            // If no repository has this ID, null is passed on to the delete.
            ExtensionRepoInfo infoObj = GetExtensionRepoInfo(id);
            DeleteExtensionRepoInfo(infoObj);
        }
        #endregion


        #region "Internal provider methods"

        /// <summary>
        /// Returns a query of all Extension repository.
        /// </summary>
        protected virtual ObjectQuery<ExtensionRepoInfo> GetExtensionRepoesInternal()
        {
            // The true argument asks for a query that is checked against the stored columns.
            return GetObjectQuery(true);
        }


        /// <summary>
        /// Returns an Extension repository with the specified ID.
        /// </summary>
        /// <param name="id">Extension repository id.</param>
        protected virtual ExtensionRepoInfo GetExtensionRepoInfoInternal(int id)
        {
            return GetInfoById(id);
        }

        /// <summary>
        /// Returns an Extension repository info.
        /// </summary>
        /// <param name="name">Extension repository name.</param>
        protected virtual ExtensionRepoInfo GetExtensionRepoInfoInternal(string name)
        {
            // The name is matched against ExtensionRepoName, the code name column declared in the
            // type info.
            return GetInfoByCodeName(name);
        }


        /// <summary>
        /// Sets (updates or inserts) specified Extension repository.
        /// </summary>
        /// <param name="infoObj">Extension repository to set.</param>
        protected virtual void SetExtensionRepoInfoInternal(ExtensionRepoInfo infoObj)
        {
            // Inserts when the object has no ID yet, otherwise updates the row.
            SetInfo(infoObj);
        }


        /// <summary>
        /// Deletes specified Extension repository.
        /// </summary>
        /// <param name="infoObj">Extension repository Extension repository.</param>
        protected virtual void DeleteExtensionRepoInfoInternal(ExtensionRepoInfo infoObj)
        {
            DeleteInfo(infoObj);
        }

        #endregion        
    }
}
