using System;
using System.Data;
using System.Runtime.Serialization;

using CMS;
using CMS.DataEngine;
using CMS.Helpers;

using VelbeTo.Tools.Providers.ModuleClasses;

[assembly: RegisterObjectType(typeof(InstallationLogInfo), InstallationLogInfo.OBJECT_TYPE)]

namespace VelbeTo.Tools.Models.ModuleClasses
{
	/// <summary>
	/// Data container class for <see cref="InstallationLogInfo"/>.
	/// </summary>
	[Serializable]
	public class InstallationLogInfo : AbstractInfo<InstallationLogInfo>
	{
		/// <summary>
		/// Object type.
		/// </summary>
		public const string OBJECT_TYPE = "btktools.installationlog";


		/// <summary>
		/// Type information.
		/// </summary>
#pragma warning disable BH1014 // Do not use 'new' keyword unless it is strictly necessary (due to use of T4 template: see https://stackoverflow.com/questions/37424366/creating-a-new-instance-within-t4-template )
		public static readonly ObjectTypeInfo TYPEINFO = new ObjectTypeInfo(typeof(InstallationLogInfoProvider), OBJECT_TYPE, "BTKTools.InstallationLog", "InstallationLogID", "InstallationLogLastModified", "InstallationLogGUID", null, null, null, null, null, null)
#pragma warning restore BH1014 // Do not use 'new' keyword unless it is strictly necessary
		{
			ModuleName = "BTK00Tools",
			TouchCacheDependencies = true,
		};


		/// <summary>
		/// Gets or sets the log ID.
		/// </summary>
		[DatabaseField]
		public virtual int InstallationLogID
		{
			get
			{
				// A missing or non-numeric value reads as 0.
				return ValidationHelper.GetInteger(GetValue("InstallationLogID"), 0);
			}
			set
			{
				SetValue("InstallationLogID", value);
			}
		}


		/// <summary>
		/// Gets or sets the module name.
		/// </summary>
		[DatabaseField]
		public virtual string InstallationLogModuleName
		{
			get
			{
				// A null database value reads as an empty string, never null.
				return ValidationHelper.GetString(GetValue("InstallationLogModuleName"), String.Empty);
			}
			set
			{
				SetValue("InstallationLogModuleName", value);
			}
		}


		/// <summary>
		/// Gets or sets the install version.
		/// </summary>
		[DatabaseField]
		public virtual string InstallationLogVersion
		{
			get
			{
				return ValidationHelper.GetString(GetValue("InstallationLogVersion"), String.Empty);
			}
			set
			{
				SetValue("InstallationLogVersion", value);
			}
		}


		/// <summary>
		/// Gets or sets the install date/time.
		/// </summary>
		[DatabaseField]
		public virtual DateTime InstallationLogInstallDateTime
		{
			get
			{
				// An unset value reads as DateTimeHelper.ZERO_TIME.
				return ValidationHelper.GetDateTime(GetValue("InstallationLogInstallDateTime"), DateTimeHelper.ZERO_TIME);
			}
			set
			{
				// Passing ZERO_TIME as the default lets a zero time be stored as no value.
				SetValue("InstallationLogInstallDateTime", value, DateTimeHelper.ZERO_TIME);
			}
		}


		/// <summary>
		/// Gets or sets the log guid.
		/// </summary>
		[DatabaseField]
		public virtual Guid InstallationLogGuid
		{
			get
			{
				// Reads the GUID column, whose name is spelled in upper case, and falls back to
				// Guid.Empty.
				return ValidationHelper.GetGuid(GetValue("InstallationLogGUID"), Guid.Empty);
			}
			set
			{
				SetValue("InstallationLogGUID", value);
			}
		}


		/// <summary>
		/// Gets or sets the log data/time last modified.
		/// </summary>
		[DatabaseField]
		public virtual DateTime InstallationLogLastModified
		{
			get
			{
				// An unset value reads as DateTimeHelper.ZERO_TIME.
				return ValidationHelper.GetDateTime(GetValue("InstallationLogLastModified"), DateTimeHelper.ZERO_TIME);
			}
			set
			{
				SetValue("InstallationLogLastModified", value);
			}
		}


		/// <summary>
		/// Deletes the object using appropriate provider.
		/// </summary>
		protected override void DeleteObject()
		{
			// The provider performs the delete, so provider-level handling also runs for deletes
			// started from the object.
			InstallationLogInfoProvider.DeleteInstallationLogInfo(this);
		}


		/// <summary>
		/// Updates the object using appropriate provider.
		/// </summary>
		protected override void SetObject()
		{
			// The provider handles both insert and update, so saving from the object goes through
			// the same path.
			InstallationLogInfoProvider.SetInstallationLogInfo(this);
		}


		/// <summary>
		/// Constructor for de-serialization.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		protected InstallationLogInfo(SerializationInfo info, StreamingContext context)
			: base(info, context, TYPEINFO)
		{
		}


		/// <summary>
		/// Creates an empty instance of the <see cref="InstallationLogInfo"/> class.
		/// </summary>
		public InstallationLogInfo()
			: base(TYPEINFO)
		{
		}


		/// <summary>
		/// Creates a new instances of the <see cref="InstallationLogInfo"/> class from the given <see cref="DataRow"/>.
		/// </summary>
		/// <param name="dr">DataRow with the object data.</param>
		public InstallationLogInfo(DataRow dr)
			: base(TYPEINFO, dr)
		{
		}
	}
}
