using System;

using CMS.DataEngine;
using CMS.Helpers;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Class providing CompareConfigurationInfo management.
    /// </summary>
    public class CompareConfigurationInfoProvider : AbstractInfoProvider<CompareConfigurationInfo, CompareConfigurationInfoProvider>
    {
        /// <summary>
        /// Creates an instance of <see cref="CompareConfigurationInfoProvider"/>.
        /// </summary>
        public CompareConfigurationInfoProvider()
            : base(CompareConfigurationInfo.TYPEINFO)
        {
        }


        /// <summary>
        /// Returns a query for all the CompareConfigurationInfo objects.
        /// </summary>
        public static ObjectQuery<CompareConfigurationInfo> GetCompareConfigurations()
        {
            // This returns a query that has not yet run; it executes only when enumerated, so
            // callers can add filters before any data is loaded.
            return ProviderObject.GetCompareConfigurationsInternal();
        }


        /// <summary>
        /// Returns the CompareConfigurationInfo structure for the specified compareConfiguration.
        /// </summary>
        /// <param name="id">CompareConfigurationInfo ID.</param>
        public static CompareConfigurationInfo GetCompareConfigurationInfo(int id)
        {
            // The static members forward to ProviderObject, so a replacement provider that
            // overrides the Internal methods changes every caller's behaviour.
            return ProviderObject.GetCompareConfigurationInfoInternal(id);
        }


        /// <summary>
        /// Returns the CompareConfigurationInfo structure for the specified compareConfiguration.
        /// </summary>
        /// <param name="guid">CompareConfigurationInfo GUID.</param>        
        public static CompareConfigurationInfo GetCompareConfigurationInfo(Guid guid)
        {
            return ProviderObject.GetCompareConfigurationInfoInternal(guid);
        }


        /// <summary>
        /// Sets (updates or inserts) specified compareConfiguration.
        /// </summary>
        /// <param name="infoObj">CompareConfiguration to be set.</param>
        public static void SetCompareConfigurationInfo(CompareConfigurationInfo infoObj)
        {
            ProviderObject.SetCompareConfigurationInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes specified CompareConfigurationInfo.
        /// </summary>
        /// <param name="infoObj">CompareConfigurationInfo to be deleted.</param>
        public static void DeleteCompareConfigurationInfo(CompareConfigurationInfo infoObj)
        {
            ProviderObject.DeleteCompareConfigurationInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes specified CompareConfigurationInfo.
        /// </summary>
        /// <param name="id">CompareConfigurationInfo ID.</param>
        public static void DeleteCompareConfigurationInfo(int id)
        {
            // The lookup result is passed on without a check, so an ID with no stored row hands a
            // null object to the delete below.
            CompareConfigurationInfo infoObj = GetCompareConfigurationInfo(id);
            DeleteCompareConfigurationInfo(infoObj);
        }


        /// <summary>
        /// Returns a query for all the CompareConfigurationInfo objects.
        /// </summary>
        protected virtual ObjectQuery<CompareConfigurationInfo> GetCompareConfigurationsInternal()
        {
            // This is an override point: a subclass may narrow or reorder the base query for every
            // listing.
            return GetObjectQuery();
        }


        /// <summary>
        /// Returns the CompareConfigurationInfo structure for the specified compareConfiguration.
        /// </summary>
        /// <param name="id">CompareConfigurationInfo ID.</param>
        protected virtual CompareConfigurationInfo GetCompareConfigurationInfoInternal(int id)
        {
            // The lookup goes through the base provider, which may answer from its cache.
            return GetInfoById(id);
        }


        /// <summary>
        /// Returns the CompareConfigurationInfo structure for the specified compareConfiguration.
        /// </summary>
        /// <param name="guid">CompareConfigurationInfo GUID.</param>        
        protected virtual CompareConfigurationInfo GetCompareConfigurationInfoInternal(Guid guid)
        {
            // The lookup uses the GUID column named in TYPEINFO, which stays stable when data is
            // moved between databases, unlike the numeric ID.
            return GetInfoByGuid(guid);
        }


        /// <summary>
        /// Sets (updates or inserts) specified compareConfiguration.
        /// </summary>
        /// <param name="infoObj">CompareConfiguration to be set.</param>
        protected virtual void SetCompareConfigurationInfoInternal(CompareConfigurationInfo infoObj)
        {
            // The same call both inserts and updates; the base provider also handles the
            // last-modified and GUID columns named in TYPEINFO.
            SetInfo(infoObj);
        }


        /// <summary>
        /// Deletes specified CompareConfigurationInfo.
        /// </summary>
        /// <param name="infoObj">CompareConfigurationInfo to be deleted.</param>
        protected virtual void DeleteCompareConfigurationInfoInternal(CompareConfigurationInfo infoObj)
        {
            // Deleting through the base provider also touches cache dependencies, because
            // TouchCacheDependencies is set in TYPEINFO.
            DeleteInfo(infoObj);
        }
    }
}
