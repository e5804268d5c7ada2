using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.Helpers;
using CMS.DataEngine;

[assembly: RegisterObjectType(typeof(VelbeTo.Tools.CompareProjectInfo), VelbeTo.Tools.CompareProjectInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools
{
    /// <summary>
    /// Data container class for <see cref="CompareProjectInfo"/>.
    /// </summary>
    [Serializable]
    public class CompareProjectInfo : AbstractInfo<CompareProjectInfo>
    {
        #region "Constants and variables"

        /// <summary>
        /// Object type.
        /// </summary>
        public const string OBJECT_TYPE = "velbeto.compareproject";

        /// <summary>
        /// Type information.
        /// </summary>
        public static CMS.DataEngine.ObjectTypeInfo TYPEINFO = new CMS.DataEngine.ObjectTypeInfo(typeof(CompareProjectInfoProvider), OBJECT_TYPE, "VelbeTo.CompareProject", "CompareProjectID", "CompareProjectLastModified", "CompareProjectGUID", null, "CompareProjectDisplayName", null, null, null, null)
        {
            ModuleName = "VelbeTo",
            TouchCacheDependencies = true,
        };
        
        #endregion


        #region "Properties"

        /// <summary>
        /// Compare Projecy ID.
        /// </summary>
        [DatabaseField]
        public virtual int CompareProjectID
        {
            // A missing value reads as 0, so an object that has not been saved yet reports ID 0.
            get
            {
                return ValidationHelper.GetInteger(GetValue("CompareProjectID"), 0);
            }
            set
            {
                SetValue("CompareProjectID", value);
            }
        }


        /// <summary>
        /// Compare project GUID.
        /// </summary>
        [DatabaseField]
        public virtual Guid CompareProjectGUID
        {
            get
            {
                // A missing value reads as Guid.Empty rather than throwing.
                return ValidationHelper.GetGuid(GetValue("CompareProjectGUID"), Guid.Empty);
            }
            set
            {
                SetValue("CompareProjectGUID", value);
            }
        }


        /// <summary>
        /// Gets or sets the compare project display name.
        /// </summary>
        [DatabaseField]
        public virtual string CompareProjectDisplayName
        {
            get
            {
                // A missing value reads as an empty string, so callers never see null here.
                return ValidationHelper.GetString(GetValue("CompareProjectDisplayName"), String.Empty);
            }
            set
            {
                SetValue("CompareProjectDisplayName", value);
            }
        }


        /// <summary>
        /// Gets or sets the compare project left toolkit site GUID.
        /// </summary>
        [DatabaseField]
        public virtual Guid CompareProjectLeftToolkitSiteGUID
        {
            get
            {
                // A missing value reads as Guid.Empty, so an unset site cannot be told apart from
                // one set to Guid.Empty.
                return ValidationHelper.GetGuid(GetValue("CompareProjectLeftToolkitSiteGUID"), Guid.Empty);
            }
            set
            {
                SetValue("CompareProjectLeftToolkitSiteGUID", value);
            }
        }


        /// <summary>
        /// Gets or sets the compare project right toolkit site GUID.
        /// </summary>
        [DatabaseField]
        public virtual Guid CompareProjectRightToolkitSiteGUID
        {
            get
            {
                // Same fallback as the left site: a missing value reads as Guid.Empty.
                return ValidationHelper.GetGuid(GetValue("CompareProjectRightToolkitSiteGUID"), Guid.Empty);
            }
            set
            {
                SetValue("CompareProjectRightToolkitSiteGUID", value);
            }
        }


        /// <summary>
        /// Compare project last modified.
        /// </summary>
        [DatabaseField]
        public virtual DateTime CompareProjectLastModified
        {
            get
            {
                // A missing value reads as DateTimeHelper.ZERO_TIME, not DateTime.MinValue.
                return ValidationHelper.GetDateTime(GetValue("CompareProjectLastModified"), DateTimeHelper.ZERO_TIME);
            }
            set
            {
                SetValue("CompareProjectLastModified", value);
            }
        }


        /// <summary>
        /// Compare project compare configuration GUID.
        /// </summary>
        [DatabaseField]
        public virtual Guid CompareProjectCompareConfigurationGuid
        {
            get
            {
                return ValidationHelper.GetGuid(GetValue("CompareProjectCompareConfigurationGuid"), Guid.Empty);
            }
            set
            {
                // Guid.Empty is passed as the default value, so an empty GUID is stored as a
                // database null. The getter maps that null back to Guid.Empty.
                SetValue("CompareProjectCompareConfigurationGuid", value, (Guid?)Guid.Empty);
            }
        }

        #endregion


        #region "Constructors"

        /// <summary>
        /// Constructor for de-serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public CompareProjectInfo(SerializationInfo info, StreamingContext context)
            : base(info, context, TYPEINFO)
        {
        }


        /// <summary>
        /// Creates an empty instance of the <see cref="CompareProjectInfo"/> class.
        /// </summary>
        public CompareProjectInfo()
            : base(TYPEINFO)
        {
        }


        /// <summary>
        /// Creates a new instances of the <see cref="CompareProjectInfo"/> class from the given <see cref="DataRow"/>.
        /// </summary>
        /// <param name="dr">DataRow with the object data.</param>
        public CompareProjectInfo(DataRow dr)
            : base(TYPEINFO, dr)
        {
        }

        #endregion


        #region "Other methods"

        /// <summary>
        /// Deletes object from database.
        /// </summary>
        protected override void DeleteObject()
        {
            // Deletion goes through the provider, so an override of
            // DeleteCompareProjectInfoInternal also applies when the object deletes itself.
            CompareProjectInfoProvider.DeleteCompareProjectInfo(this);
        }

        /// <summary>
        /// Updates object in database.
        /// </summary>
        protected override void SetObject()
        {
            // Saving goes through the provider for the same reason, so an override of
            // SetCompareProjectInfoInternal also applies here.
            CompareProjectInfoProvider.SetCompareProjectInfo(this);
        }

        #endregion
    }
}
