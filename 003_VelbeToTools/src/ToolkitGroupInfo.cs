using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.DataEngine;
using CMS.Base;
using CMS.Helpers;
using CMS.Membership;

[assembly: RegisterObjectType(typeof(VelbeTo.Tools.ToolkitGroupInfo), VelbeTo.Tools.ToolkitGroupInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools
{
    /// <summary>
    /// Data container class for VelbeTo.ToolkitGroup.
    /// </summary>
    [Serializable]
    public class ToolkitGroupInfo : AbstractInfo<ToolkitGroupInfo>
    {
        /// <summary>
        /// Object type.
        /// </summary>
        public const string OBJECT_TYPE = "velbeto.toolkitgroup";


        /// <summary>
        /// Type information.
        /// </summary>
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(typeof(ToolkitGroupInfoProvider), OBJECT_TYPE, "VelbeTo.ToolkitGroup", "ToolkitGroupID", null, "ToolkitGroupGUID", "ToolkitGroupName", "ToolkitGroupName", null, null, null, null)
        {
            ModuleName = "VelbeTo",
            TouchCacheDependencies = true,
        };




        /// <summary>
        /// ToolkitGroupID.
        /// </summary>
        [DatabaseField]
        public virtual int ToolkitGroupID
        {
            get
            {
                // A missing or non-numeric value reads as 0, which the provider treats as a new
                // object when saving.
                return ValidationHelper.GetInteger(GetValue("ToolkitGroupID"), 0);
            }
            set
            {
                SetValue("ToolkitGroupID", value);
            }
        }


        /// <summary>
        /// ToolkitGroupGUID.
        /// </summary>
        [DatabaseField]
        public virtual Guid ToolkitGroupGUID
        {
            get
            {
                // A missing value reads as Guid.Empty rather than throwing; check for it before
                // using the GUID as a lookup key.
                return ValidationHelper.GetGuid(GetValue("ToolkitGroupGUID"), Guid.Empty);
            }
            set
            {
                SetValue("ToolkitGroupGUID", value);
            }
        }


        /// <summary>
        /// ToolkitGroupName.
        /// </summary>
        [DatabaseField]
        public virtual string ToolkitGroupName
        {
            get
            {
                // Never returns null: a missing name reads as an empty string, so callers cannot
                // tell unset from blank.
                return ValidationHelper.GetString(GetValue("ToolkitGroupName"), String.Empty);
            }
            set
            {
                SetValue("ToolkitGroupName", value);
            }
        }


        /// <summary>
        /// Deletes the object using appropriate provider.
        /// </summary>
        protected override void DeleteObject()
        {
            // Routes deletion through the provider's static entry point so an overridden provider
            // instance is honoured.
            ToolkitGroupInfoProvider.DeleteToolkitGroupInfo(this);
        }


        /// <summary>
        /// Updates the object using appropriate provider.
        /// </summary>
        protected override void SetObject()
        {
            // Saving goes through the provider, so the same path serves both insert and update
            // depending on the ID.
            ToolkitGroupInfoProvider.SetToolkitGroupInfo(this);
        }


        /// <summary>
        /// Constructor for de-serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public ToolkitGroupInfo(SerializationInfo info, StreamingContext context)
            : base(info, context, TYPEINFO)
        {
        }


        /// <summary>
        /// Creates an empty instance of the <see cref="ToolkitGroupInfo"/> class.
        /// </summary>
        public ToolkitGroupInfo()
            : base(TYPEINFO)
        {
        }


        /// <summary>
        /// Creates a new instances of the <see cref="ToolkitGroupInfo"/> class from the given <see cref="DataRow"/>.
        /// </summary>
        /// <param name="dr">DataRow with the object data.</param>
        public ToolkitGroupInfo(DataRow dr)
            : base(TYPEINFO, dr)
        {
        }
    }
}
