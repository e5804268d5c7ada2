using CMS;
using CMS.SiteProvider;
using CMS.Helpers;
using CMS.DataEngine;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Class providing CompareProjectInfo management.
    /// </summary>
    public class CompareProjectInfoProvider : AbstractInfoProvider<CompareProjectInfo, CompareProjectInfoProvider>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public CompareProjectInfoProvider()
            : base(CompareProjectInfo.TYPEINFO)
        {
        }

        /// <summary>
        /// Returns a query for all the CompareProjectInfo objects.
        /// </summary>
        public static ObjectQuery<CompareProjectInfo> GetCompareProjects()
        {
            // Every static entry point delegates to ProviderObject. A replacement provider
            // therefore only needs to override the virtual Internal methods.
            return ProviderObject.GetCompareProjectsInternal();
        }

        /// <summary>
        /// Returns the CompareProjectInfo structure for the specified CompareProject.
        /// </summary>
        /// <param name="id">CompareProject id</param>
        public static CompareProjectInfo GetCompareProjectInfo(int id)
        {
            return ProviderObject.GetCompareProjectInfoInternal(id);
        }

        /// <summary>
        /// Returns the CompareProjectInfo structure for the specified CompareProject.
        /// </summary>
        /// <param name="guid">CompareProject GUID</param>
        public static CompareProjectInfo GetCompareProjectInfo(System.Guid guid)
        {
            return ProviderObject.GetCompareProjectInfoInternal(guid);
        }
        
        /// <summary>
        /// Sets (updates or inserts) specified CompareProject.
        /// </summary>
        /// <param name="infoObj">CompareProject to be set</param>
        public static void SetCompareProjectInfo(CompareProjectInfo infoObj)
        {
            ProviderObject.SetCompareProjectInfoInternal(infoObj);
        }
        

        /// <summary>
        /// Deletes specified CompareProject.
        /// </summary>
        /// <param name="infoObj">CompareProject to be deleted</param>
        public static void DeleteCompareProjectInfo(CompareProjectInfo infoObj)
        {
            ProviderObject.DeleteCompareProjectInfoInternal(infoObj);
        }

        /// <summary>
        /// Deletes specified CompareProject.
        /// </summary>
        /// <param name="id">CompareProject id</param>
        public static void DeleteCompareProjectInfo(int id)
        {
            // The looked-up object is passed to the delete call as it is, with no existence check
            // in between.
            CompareProjectInfo infoObj = GetCompareProjectInfo(id);
            DeleteCompareProjectInfo(infoObj);
        }
        
        #region "Internal methods"

        /// <summary>
        /// Returns a query for all the CompareProjectInfo objects.
        /// </summary>
        protected virtual ObjectQuery<CompareProjectInfo> GetCompareProjectsInternal()
        {
            return GetObjectQuery(true);
        }
        
        /// <summary>
        /// Returns the CompareProjectInfo structure for the specified CompareProject.
        /// </summary>
        /// <param name="id">CompareProject id</param>
        protected virtual CompareProjectInfo GetCompareProjectInfoInternal(int id)
        {
            return GetInfoById(id);
        }


        /// <summary>
        /// Returns the CompareProjectInfo structure for the specified CompareProject.
        /// </summary>
        /// <param name="guid">CompareProject GUID</param>
        protected virtual CompareProjectInfo GetCompareProjectInfoInternal(System.Guid guid)
        {
            // The lookup uses the GUID column named in CompareProjectInfo.TYPEINFO
            // (CompareProjectGUID).
            return GetInfoByGuid(guid);
        }
        
        /// <summary>
        /// Sets (updates or inserts) specified CompareProject.
        /// </summary>
        /// <param name="infoObj">CompareProject to be set</param>
        protected virtual void SetCompareProjectInfoInternal(CompareProjectInfo infoObj)
        {
            // SetInfo inserts or updates depending on the object's ID. A new object reads ID 0
            // until it has been saved.
            SetInfo(infoObj);
        }


        /// <summary>
        /// Deletes specified CompareProject.
        /// </summary>
        /// <param name="infoObj">CompareProject to be deleted</param>
        protected virtual void DeleteCompareProjectInfoInternal(CompareProjectInfo infoObj)
        {
            DeleteInfo(infoObj);
        }
        #endregion
        
    }
}
