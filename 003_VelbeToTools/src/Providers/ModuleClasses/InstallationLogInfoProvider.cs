using CMS.DataEngine;

using VelbeTo.Tools.Models.ModuleClasses;

namespace VelbeTo.Tools.Providers.ModuleClasses
{
	/// <summary>
	/// Class providing <see cref="InstallationLogInfo"/> management.
	/// </summary>
	public class InstallationLogInfoProvider : AbstractInfoProvider<InstallationLogInfo, InstallationLogInfoProvider>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="InstallationLogInfoProvider"/> class.
		/// </summary>
		public InstallationLogInfoProvider()
			: base(InstallationLogInfo.TYPEINFO)
		{
		}


		/// <summary>
		/// Returns a query for all the <see cref="InstallationLogInfo"/> objects.
		/// </summary>
		public static ObjectQuery<InstallationLogInfo> GetInstallationLogs()
		{
			return ProviderObject.GetObjectQuery();
		}


		/// <summary>
		/// Returns <see cref="InstallationLogInfo"/> with specified ID.
		/// </summary>
		/// <param name="id"><see cref="InstallationLogInfo"/> ID.</param>
		public static InstallationLogInfo GetInstallationLogInfo(int id)
		{
			return ProviderObject.GetInfoById(id);
		}


		/// <summary>
		/// Returns <see cref="InstallationLogInfo"/> with specified name.
		/// </summary>
		/// <param name="name"><see cref="InstallationLogInfo"/> name.</param>
		public static InstallationLogInfo GetInstallationLogInfo(string name)
		{
            // Looks up by code name; the TYPEINFO for this type names no code-name column.
            return ProviderObject.GetInfoByCodeName(name);
		}


		/// <summary>
		/// Sets (updates or inserts) specified <see cref="InstallationLogInfo"/>.
		/// </summary>
		/// <param name="infoObj"><see cref="InstallationLogInfo"/> to be set.</param>
		public static void SetInstallationLogInfo(InstallationLogInfo infoObj)
		{
            ProviderObject.SetInfo(infoObj);
		}


		/// <summary>
		/// Deletes specified <see cref="InstallationLogInfo"/>.
		/// </summary>
		/// <param name="infoObj"><see cref="InstallationLogInfo"/> to be deleted.</param>
		public static void DeleteInstallationLogInfo(InstallationLogInfo infoObj)
		{
            ProviderObject.DeleteInfo(infoObj);
		}


		/// <summary>
		/// Deletes <see cref="InstallationLogInfo"/> with specified ID.
		/// </summary>
		/// <param name="id"><see cref="InstallationLogInfo"/> ID.</param>
		public static void DeleteInstallationLogInfo(int id)
		{
			// When no row has this ID, the lookup result is passed on to the delete unchanged.
			InstallationLogInfo infoObj = GetInstallationLogInfo(id);
			DeleteInstallationLogInfo(infoObj);
		}
	}
}
