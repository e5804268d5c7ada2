using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.DataEngine;
using CMS.Helpers;

[assembly: RegisterObjectType(typeof(VelbeTo.Tools.ToolkitSiteInfo), VelbeTo.Tools.ToolkitSiteInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools
{
	/// <summary>
	/// Data container class for <see cref="ToolkitSiteInfo"/>.
	/// </summary>
    [Serializable]
	public partial class ToolkitSiteInfo : AbstractInfo<ToolkitSiteInfo>
	{
		/// <summary>
		/// Object type.
		/// </summary>
        public const string OBJECT_TYPE = "velbeto.toolkitsite";


		/// <summary>
		/// Type information.
		/// </summary>
		public static ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(typeof(ToolkitSiteInfoProvider), OBJECT_TYPE, "VelbeTo.ToolkitSite", "ToolkitSiteID", "ToolkitSiteLastModified", "ToolkitSiteGUID", null, "ToolkitSiteDisplayName", null, null, null, null)
		{
			ModuleName = "velbeto",
			TouchCacheDependencies = true,
		};


		/// <summary>
		/// ToolkitSite ID.
		/// </summary>
		[DatabaseField]
		public virtual int ToolkitSiteID
		{
			get
			{
				// A missing or non-numeric value reads as 0, which the rest of the code can treat
				// as "not yet saved".
				return ValidationHelper.GetInteger(GetValue("ToolkitSiteID"), 0);
			}
			set
			{
				SetValue("ToolkitSiteID", value);
			}
		}


		/// <summary>
		/// ToolkitSite GUID.
		/// </summary>
		[DatabaseField]
		public virtual Guid ToolkitSiteGUID
		{
			get
			{
				// A missing value reads as Guid.Empty; the edit form and the grid scripts put this
				// GUID into query strings as it stands.
				return ValidationHelper.GetGuid(GetValue("ToolkitSiteGUID"), Guid.Empty);
			}
			set
			{
				SetValue("ToolkitSiteGUID", value);
			}
		}


		/// <summary>
		/// ToolkitSite display name.
		/// </summary>
		[DatabaseField]
		public virtual string ToolkitSiteDisplayName
		{
			get
			{
				return ValidationHelper.GetString(GetValue("ToolkitSiteDisplayName"), String.Empty);
			}
			set
			{
				// The third argument makes an empty string be stored as the default rather than as
				// a literal empty value.
				SetValue("ToolkitSiteDisplayName", value, String.Empty);
			}
		}


		/// <summary>
		/// ToolkitSite url.
		/// </summary>
		[DatabaseField]
		public virtual string ToolkitSiteUrl
		{
			get
			{
				return ValidationHelper.GetString(GetValue("ToolkitSiteUrl"), String.Empty);
			}
			set
			{
				// Unlike the display name and key, no empty default is passed here, so an empty
				// url is stored as given.
				SetValue("ToolkitSiteUrl", value);
			}
		}


		/// <summary>
		/// ToolkitSite encryption key.
		/// </summary>
		[DatabaseField]
		public virtual string ToolkitSiteEncryptionKey
		{
			get
			{
				// An empty key is the signal the edit form uses to leave out its "Key" and "Sites"
				// header buttons.
				return ValidationHelper.GetString(GetValue("ToolkitSiteEncryptionKey"), String.Empty);
			}
			set
			{
				// An empty string is stored as the default, so a cleared key reads back as empty,
				// never null.
				SetValue("ToolkitSiteEncryptionKey", value, String.Empty);
			}
		}


		/// <summary>
		/// ToolkitSite last modified.
		/// </summary>
		[DatabaseField]
		public virtual DateTime ToolkitSiteLastModified
		{
			get
			{
				// An unset timestamp reads as DateTimeHelper.ZERO_TIME rather than throwing.
				return ValidationHelper.GetDateTime(GetValue("ToolkitSiteLastModified"), DateTimeHelper.ZERO_TIME);
			}
			set
			{
				SetValue("ToolkitSiteLastModified", value);
			}
		}


        /// <summary>
        /// Constructor for de-serialization.
        /// </summary>
        /// <param name="info">Serialization info.</param>
        /// <param name="context">Streaming context.</param>
        public ToolkitSiteInfo(SerializationInfo info, StreamingContext context)
			: base(info, context, TYPEINFO)
		{
		}


		/// <summary>
		/// Creates an empty instance of the <see cref="ToolkitSiteInfo"/> class.
		/// </summary>
		public ToolkitSiteInfo()
			: base(TYPEINFO)
		{
		}


		/// <summary>
		/// Creates a new instances of the <see cref="ToolkitSiteInfo"/> class from the given <see cref="DataRow"/>.
		/// </summary>
		/// <param name="dr">DataRow with the object data.</param>
		public ToolkitSiteInfo(DataRow dr)
			: base(TYPEINFO, dr)
		{
		}


        /// <summary>
        /// Deletes the object using appropriate provider.
        /// </summary>
        protected override void DeleteObject()
        {
            // Routes the delete through the provider so that any override of the provider's
            // internal methods also applies here.
            ToolkitSiteInfoProvider.DeleteToolkitSiteInfo(this);
        }


        /// <summary>
        /// Updates the object using appropriate provider.
        /// </summary>
        protected override void SetObject()
        {
            // Saves go through the provider for the same reason; the provider decides between
            // insert and update.
            ToolkitSiteInfoProvider.SetToolkitSiteInfo(this);
        }
    }
}
