using System;

using System.Linq;

using CMS.DataEngine;
using CMS.Helpers;
using CMS;

namespace VelbeTo.Tools
{
    /// <summary>
    /// Class providing <see cref="ToolkitSiteInfo"/> management.
    /// </summary>
    public class ToolkitSiteInfoProvider : AbstractInfoProvider<ToolkitSiteInfo, ToolkitSiteInfoProvider>
    {
        /// <summary>
		/// Returns a query for all the <see cref="ToolkitSiteInfo"/> objects.
		/// </summary>
		public static ObjectQuery<ToolkitSiteInfo> GetToolkitSites()
        {
            // Each public static method forwards to a virtual internal one on ProviderObject, so a
            // replacement provider can change behaviour without touching callers.
            return ProviderObject.GetToolkitSitesInternal();
        }


        /// <summary>
        /// Returns the <see cref="ToolkitSiteInfo"/> whose url matches the current site url.
        /// </summary>
        public static ToolkitSiteInfo GetCurrentSiteInfo()
        {
            // Finds the record whose stored url exactly equals the current site url; a trailing
            // slash or a different scheme gives no match.
            var url = ToolkitHelper.GetCurrentSiteUrl();
            // Returns null when no record matches; if several match, TopN(1) takes one without a
            // defined order.
            return GetToolkitSites().WhereEquals("ToolkitSiteUrl", url).TopN(1).FirstOrDefault();
        }

        /// <summary>
        /// Returns the <see cref="ToolkitSiteInfo"/> with specified ID.
        /// </summary>
        /// <param name="id"><see cref="ToolkitSiteInfo"/> ID.</param>
        public static ToolkitSiteInfo GetToolkitSiteInfo(int id)
        {
            // Returns null when no object has this ID.
            return ProviderObject.GetToolkitSiteInfoInternal(id);
        }


        /// <summary>
        /// Returns the <see cref="ToolkitSiteInfo"/> with specified GUID.
        /// </summary>
        /// <param name="guid"><see cref="ToolkitSiteInfo"/> GUID.</param>
        public static ToolkitSiteInfo GetToolkitSiteInfo(Guid guid)
        {
            return ProviderObject.GetToolkitSiteInfoInternal(guid);
        }


        /// <summary>
        /// Sets (updates or inserts) specified <see cref="ToolkitSiteInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitSiteInfo"/> to be set.</param>
        public static void SetToolkitSiteInfo(ToolkitSiteInfo infoObj)
        {
            ProviderObject.SetToolkitSiteInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes specified <see cref="ToolkitSiteInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitSiteInfo"/> to be deleted.</param>
        public static void DeleteToolkitSiteInfo(ToolkitSiteInfo infoObj)
        {
            ProviderObject.DeleteToolkitSiteInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes <see cref="ToolkitSiteInfo"/> with specified ID and child tables data.
        /// </summary>
        /// <param name="id"><see cref="ToolkitSiteInfo"/> ID.</param>
        public static void DeleteToolkitSiteInfo(int id)
        {
            // If the ID does not exist, infoObj is null and that null is passed on to the delete.
            var infoObj = GetToolkitSiteInfo(id);
            DeleteToolkitSiteInfo(infoObj);
        }


        /// <summary>
        /// Constructor - Creates a new instances of the <see cref="ToolkitSiteInfo"/> class.
        /// </summary>
        public ToolkitSiteInfoProvider()
            : base(ToolkitSiteInfo.TYPEINFO)
        {
        }


        /// <summary>
		/// Returns a query for all the <see cref="ToolkitSiteInfo"/> objects.
		/// </summary>
		protected virtual ObjectQuery<ToolkitSiteInfo> GetToolkitSitesInternal()
        {
            // Returns an unexecuted query, so callers can add conditions before it runs.
            return GetObjectQuery();
        }


        /// <summary>
        /// Returns the <see cref="ToolkitSiteInfo"/> with specified ID.
        /// </summary>
        /// <param name="id"><see cref="ToolkitSiteInfo"/> ID.</param>
        protected virtual ToolkitSiteInfo GetToolkitSiteInfoInternal(int id)
        {
            return GetInfoById(id);
        }


        /// <summary>
        /// Returns the <see cref="ToolkitSiteInfo"/> with specified GUID.
        /// </summary>
        /// <param name="guid"><see cref="ToolkitSiteInfo"/> GUID.</param>
        protected virtual ToolkitSiteInfo GetToolkitSiteInfoInternal(Guid guid)
        {
            return GetInfoByGuid(guid);
        }


        /// <summary>
        /// Sets (updates or inserts) specified <see cref="ToolkitSiteInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitSiteInfo"/> to be set.</param>
        protected virtual void SetToolkitSiteInfoInternal(ToolkitSiteInfo infoObj)
        {
            SetInfo(infoObj);
        }


        /// <summary>
        /// Deletes specified <see cref="ToolkitSiteInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitSiteInfo"/> to be deleted.</param>
        protected virtual void DeleteToolkitSiteInfoInternal(ToolkitSiteInfo infoObj)
        {
            DeleteInfo(infoObj);
        }
    }
}
