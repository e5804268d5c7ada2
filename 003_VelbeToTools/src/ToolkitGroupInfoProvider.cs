using System;

using CMS;
using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;
using CMS.Membership;

namespace VelbeTo.Tools
{
	/// <summary>
	/// Class providing ToolkitGroupInfo management.
	/// </summary>
	public class ToolkitGroupInfoProvider : AbstractInfoProvider<ToolkitGroupInfo, ToolkitGroupInfoProvider>
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ToolkitGroupInfoProvider()
			: base(ToolkitGroupInfo.TYPEINFO)
		{
		}


        /// <summary>
        /// Returns a query for all the <see cref="ToolkitGroupInfo"/> objects. 
        /// </summary>
        public static ObjectQuery<ToolkitGroupInfo> GetToolkitGroups()
        {
            // Returns a lazy query; nothing is read from the database until it is enumerated or
            // materialized.
            return ProviderObject.GetToolkitGroupsInternal();
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified ID.
        /// </summary>
        /// <param name="id"><see cref="ToolkitGroupInfo"/> ID.</param>
        public static ToolkitGroupInfo GetToolkitGroupInfo(int id)
        {
            // Delegates to the shared provider instance so a replacement provider can override the
            // Internal methods.
            return ProviderObject.GetToolkitGroupInfoInternal(id);
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified name.
        /// </summary>
        /// <param name="name"><see cref="ToolkitGroupInfo"/> name.</param>
        public static ToolkitGroupInfo GetToolkitGroupInfo(string name)
        {
            // The name is matched against ToolkitGroupName, the code name column declared in
            // TYPEINFO.
            return ProviderObject.GetToolkitGroupInfoInternal(name);
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified GUID.
        /// </summary>
        /// <param name="guid"><see cref="ToolkitGroupInfo"/> GUID.</param>
        public static ToolkitGroupInfo GetToolkitGroupInfo(Guid guid)
        {
            // The GUID is matched against ToolkitGroupGUID, the GUID column declared in TYPEINFO.
            return ProviderObject.GetToolkitGroupInfoInternal(guid);
        }
        

        /// <summary>
        /// Sets (updates or inserts) specified <see cref="ToolkitGroupInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitGroupInfo"/> to be set.</param>
        public static void SetToolkitGroupInfo(ToolkitGroupInfo infoObj)
        {
            // Inserts when the object has no ID yet and updates otherwise; TYPEINFO enables cache
            // dependency touching on change.
            ProviderObject.SetToolkitGroupInfoInternal(infoObj);
        }
        

        /// <summary>
        /// Deletes specified <see cref="ToolkitGroupInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitGroupInfo"/> to be deleted.</param>
        public static void DeleteToolkitGroupInfo(ToolkitGroupInfo infoObj)
        {
            ProviderObject.DeleteToolkitGroupInfoInternal(infoObj);
        }


        /// <summary>
        /// Deletes <see cref="ToolkitGroupInfo"/> with specified ID.
        /// </summary>
        /// <param name="id"><see cref="ToolkitGroupInfo"/> ID.</param>
        public static void DeleteToolkitGroupInfo(int id)
        {
            // The lookup result goes straight to the delete call, so an ID with no matching record
            // passes null on.
            ToolkitGroupInfo infoObj = GetToolkitGroupInfo(id);
            DeleteToolkitGroupInfo(infoObj);
        }

        #region "Internal methods"

        /// <summary>
        /// Returns a query for all the <see cref="ToolkitGroupInfo"/> objects. 
        /// </summary>
        protected virtual ObjectQuery<ToolkitGroupInfo> GetToolkitGroupsInternal()
        {
            // Base query over the table registered in TYPEINFO, with no filter or ordering applied
            // here.
            return GetObjectQuery();
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified ID.
        /// </summary>
        /// <param name="id"><see cref="ToolkitGroupInfo"/> ID.</param>
        protected virtual ToolkitGroupInfo GetToolkitGroupInfoInternal(int id)
        {
            // Lookup by the primary key column ToolkitGroupID.
            return GetInfoById(id);
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified name.
        /// </summary>
        /// <param name="name"><see cref="ToolkitGroupInfo"/> name.</param>
        protected virtual ToolkitGroupInfo GetToolkitGroupInfoInternal(string name)
        {
            // Because ToolkitGroupName is the code name column, names are expected to be unique
            // per group.
            return GetInfoByCodeName(name);
        }


        /// <summary>
        /// Returns <see cref="ToolkitGroupInfo"/> with specified GUID.
        /// </summary>
        /// <param name="guid"><see cref="ToolkitGroupInfo"/> GUID.</param>
        protected virtual ToolkitGroupInfo GetToolkitGroupInfoInternal(Guid guid)
        {
            return GetInfoByGuid(guid);
        }


        /// <summary>
        /// Sets (updates or inserts) specified <see cref="ToolkitGroupInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitGroupInfo"/> to be set.</param>
        protected virtual void SetToolkitGroupInfoInternal(ToolkitGroupInfo infoObj)
        {
            // Overridable hook: subclasses can add validation or side effects before or after the
            // base save.
            SetInfo(infoObj); 
        }


        /// <summary>
        /// Deletes specified <see cref="ToolkitGroupInfo"/>.
        /// </summary>
        /// <param name="infoObj"><see cref="ToolkitGroupInfo"/> to be deleted.</param>
        protected virtual void DeleteToolkitGroupInfoInternal(ToolkitGroupInfo infoObj)
        {
            // Overridable hook for deletion; the public delete-by-ID overload also ends here.
            DeleteInfo(infoObj);
        }

        #endregion

    }
}
