using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.Base;
using CMS.DataEngine;
using CMS.Helpers;

[assembly: RegisterObjectType(typeof(VelbeTo.Tools.ExtensionRepoInfo), VelbeTo.Tools.ExtensionRepoInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools
{
    /// <summary>
    /// Data container class for <see cref="ExtensionRepoInfo"/>.
    /// </summary>
    [Serializable]
    public class ExtensionRepoInfo : AbstractInfo<ExtensionRepoInfo>
    {
        #region "Type information"

        /// <summary>
        /// Object type.
        /// </summary>
        public const string OBJECT_TYPE = "velbeto.extensionrepo";


        /// <summary>
        /// Type information.
        /// </summary>
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(typeof(ExtensionRepoInfoProvider), OBJECT_TYPE, "VelbeTo.ExtensionRepo", "ExtensionRepoID", null, null, null, "ExtensionRepoName", null, null, null, null)
        {
            ModuleName = "VelbeTo",
            TouchCacheDependencies = true,
        };
        #endregion


        /// <summary>
        /// Extension repository ID.
        /// </summary>
        [DatabaseField]
        public virtual int ExtensionRepoID
        {
            get
            {
                // A missing or invalid value reads as 0, which is not a stored ID.
                return ValidationHelper.GetInteger(GetValue("ExtensionRepoID"), 0);
            }
            set
            {
                SetValue("ExtensionRepoID", value);
            }
        }


        /// <summary>
        /// Extension repository name.
        /// </summary>
        [DatabaseField]
        public virtual string ExtensionRepoName
        {
            get
            {
                return ValidationHelper.GetString(GetValue("ExtensionRepoName"), string.Empty);
            }
            set
            {
                SetValue("ExtensionRepoName", value);
            }
        }


        /// <summary>
        /// Extension repository url.
        /// </summary>
        [DatabaseField]
        public virtual string ExtensionRepoUrl
        {
            get
            {
                return ValidationHelper.GetString(GetValue("ExtensionRepoUrl"), string.Empty);
            }
            set
            {
                // An empty URL is passed along with a default of empty, so the column may be
                // stored as null.
                SetValue("ExtensionRepoUrl", value, string.Empty);
            }
        }


        /// <summary>
        /// Indicates whether current repository is enabled.
        /// </summary>
        [DatabaseField]
        public virtual bool ExtensionRepoEnabled
        {
            get
            {
                // A repository with no stored flag reads as enabled.
                return ValidationHelper.GetBoolean(GetValue("ExtensionRepoEnabled"), true);
            }
            set
            {
                SetValue("ExtensionRepoEnabled", value);
            }
        }
        /// <summary>
        /// Deletes the object using appropriate provider.
        /// </summary>
        protected override void DeleteObject()
        {
            // Saving and deleting go through the provider, so overrides of its Internal methods
            // also apply to direct object calls.
            ExtensionRepoInfoProvider.DeleteExtensionRepoInfo(this);
        }


        /// <summary>
        /// Updates the object using appropriate provider.
        /// </summary>
        protected override void SetObject()
        {
            ExtensionRepoInfoProvider.SetExtensionRepoInfo(this);
        }


        /// <summary>
        /// Constructor for de-serialization.
        /// </summary>
        public ExtensionRepoInfo(SerializationInfo info, StreamingContext context)
            : base(info, context, new ObjectTypeInfo[]{TYPEINFO})
        {
        }


        /// <summary>
        /// Creates an empty instance of the <see cref="ExtensionRepoInfo"/> class.
        /// </summary>
        public ExtensionRepoInfo()
            : base(TYPEINFO)
        {
        }


        /// <summary>
        /// Creates a new instances of the <see cref="ExtensionRepoInfo"/> class from the given <see cref="DataRow"/>.
        /// </summary>
        /// <param name="dr">DataRow with the object data.</param>
        public ExtensionRepoInfo(DataRow dr)
            : base(TYPEINFO, dr)
        {
        }
    }
}
