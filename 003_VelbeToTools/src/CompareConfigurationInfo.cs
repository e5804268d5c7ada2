using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.DataEngine;
using CMS.Helpers;

[assembly: RegisterObjectType(typeof(VelbeTo.Tools.CompareConfigurationInfo), VelbeTo.Tools.CompareConfigurationInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools
{
    /// <summary>
    /// CompareConfigurationInfo data container class.
    /// </summary>
    [Serializable]
    public class CompareConfigurationInfo : AbstractInfo<CompareConfigurationInfo>
    {
        #region "Type information"

        /// <summary>
        /// Object type.
        /// </summary>
        public const string OBJECT_TYPE = "velbeto.compareconfiguration";


        /// <summary>
        /// Type information.
        /// </summary>
        public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(
            typeof(CompareConfigurationInfoProvider),
            OBJECT_TYPE,
            "VelbeTo.CompareConfiguration",
            "CompareConfigurationID",
            "CompareConfigurationLastModified",
            "CompareConfigurationGUID",
            null,
            "CompareConfigurationDisplayName",
            null,
            null,
            null,
            null)
        {
            ModuleName = "VelbeTo.Tools",
            TouchCacheDependencies = true,
        };

        #endregion


        #region "Properties"
        /// <summary>
        /// Id of the information object.
        /// </summary>
        [DatabaseField]
        public virtual int CompareConfigurationID
        {
            get
            {
                // A missing or non-numeric value reads as 0, so an object that has not been saved
                // yet reports ID 0.
                return ValidationHelper.GetInteger(GetValue("CompareConfigurationID"), 0);
            }
            set
            {
                SetValue("CompareConfigurationID", value);
            }
        }


        /// <summary>
        /// GUID of the information object for synchronization between databases.
        /// </summary>
        [DatabaseField]
        public virtual Guid CompareConfigurationGUID
        {
            get
            {
                // A missing value reads as Guid.Empty rather than throwing, so callers cannot tell
                // an unset GUID from a stored empty one.
                return ValidationHelper.GetGuid(GetValue("CompareConfigurationGUID"), Guid.Empty);
            }
            set
            {
                SetValue("CompareConfigurationGUID", value);
            }
        }


        /// <summary>
        /// Display Name.
        /// </summary>
        [DatabaseField]
        public virtual string CompareConfigurationDisplayName
        {
            get
            {
                // A null column reads as an empty string, so callers never see null for the
                // display name.
                return ValidationHelper.GetString(GetValue("CompareConfigurationDisplayName"), String.Empty);
            }
            set
            {
                SetValue("CompareConfigurationDisplayName", value);
            }
        }


        /// <summary>
        /// Last modification date.
        /// </summary>
        [DatabaseField]
        public virtual DateTime CompareConfigurationLastModified
        {
            get
            {
                // A missing date reads as DateTimeHelper.ZERO_TIME, not DateTime.MinValue, so
                // compare against that constant to detect an unset date.
                return ValidationHelper.GetDateTime(GetValue("CompareConfigurationLastModified"), DateTimeHelper.ZERO_TIME);
            }
            set
            {
                SetValue("CompareConfigurationLastModified", value);
            }
        }


        /// <summary>
        /// Json settings.
        /// </summary>
        [DatabaseField]
        public virtual string CompareConfigurationJsonSettings
        {
            get
            {
                // The settings are returned as raw JSON text, with no parsing here; an unset value
                // reads as an empty string.
                return ValidationHelper.GetString(GetValue("CompareConfigurationJsonSettings"), String.Empty);
            }
            set
            {
                // The third argument makes an empty string be stored as the column's null, so
                // writing "" and reading it back gives "" again, through the getter's default.
                SetValue("CompareConfigurationJsonSettings", value, String.Empty);
            }
        }
        #endregion


        #region "Constructors"

        /// <summary>
        /// Constructor for de-serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public CompareConfigurationInfo(SerializationInfo info, StreamingContext context)
            : base(info, context, TYPEINFO)
        {
        }


        /// <summary>
        /// Creates an empty instance of the <see cref="CompareConfigurationInfo"/> class.
        /// </summary>
        public CompareConfigurationInfo()
            : base(TYPEINFO)
        {
        }


        /// <summary>
        /// Creates a new instances of the <see cref="CompareConfigurationInfo"/> class from the given <see cref="DataRow"/>.
        /// </summary>
        /// <param name="dr">DataRow with the object data.</param>
        public CompareConfigurationInfo(DataRow dr)
            : base(TYPEINFO, dr)
        {
        }

        #endregion


        #region "Overridden methods"


        /// <summary>
        /// Deletes the object using appropriate provider.
        /// </summary>
        protected override void DeleteObject()
        {
            // The delete is routed through the provider so that any provider override applies to
            // deletes started from the object itself.
            CompareConfigurationInfoProvider.DeleteCompareConfigurationInfo(this);
        }


        /// <summary>
        /// Updates the object using appropriate provider.
        /// </summary>
        protected override void SetObject()
        {
            // The save is routed through the provider for the same reason; the provider decides
            // whether this is an insert or an update.
            CompareConfigurationInfoProvider.SetCompareConfigurationInfo(this);
        }

        #endregion        
    }
}
