using System;
using System.IO;
using System.Web;
using SimpleImpersonation;
using VelbeTo.Core;
using VelbeTo.Core.Models;
using VelbeTo.Core.Utilities;

namespace VelbeTo.Agent
{
    /// <summary>
    /// File work of the agent: writing deployed files and importing packages, as another Windows user when asked.
    /// </summary>
    public static class AgentUtils
    {
        /// <summary>
        /// Writes the base64 content to the path. Returns "" when written, FILE_TARGET_IS_FOLDER when
        /// the path is a folder, else the error text.
        /// </summary>
        public static string DeployFile(string base64Content, string destinationPath, ToolkitRequestArguments args)
        {
            if (Directory.Exists(destinationPath))
            {
                return AgentConstants.FILE_TARGET_IS_FOLDER;
            }
            return RunAs(args, () => Utils.ConvertBase64ToFile(base64Content, destinationPath));
        }

        /// <summary>
        /// Saves the package sent as base64 in the temporary deploy folder and imports it. Returns "" when imported.
        /// </summary>
        public static string ImportKenticoObject(HttpContext context, ToolkitRequestArguments args)
        {
            string packagePath = Path.Combine(HttpRuntime.AppDomainAppPath, AgentConstants.TEMP_DEPLOY_DIRECTORY, Guid.NewGuid() + ".xml");
            string result = Utils.ConvertBase64ToFile((string)args.Args.base64FileContent, packagePath);
            if (result != string.Empty)
            {
                return result;
            }
            try
            {
                return RunAs(args, () =>
                {
                    ImportUtility.ImportPackage(new ImportSettings { PackagePath = packagePath, Version = string.Empty });
                    return string.Empty;
                });
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                File.Delete(packagePath);
            }
        }

        /// <summary>
        /// Runs the work as the Windows user the arguments name when runAsAnotherUser is set.
        /// </summary>
        private static string RunAs(ToolkitRequestArguments args, Func<string> work)
        {
            if (!Convert.ToBoolean(args.Args.runAsAnotherUser))
            {
                return work();
            }
            try
            {
                using (Impersonation.LogonUser((string)args.Args.domain, (string)args.Args.username, (string)args.Args.password, LogonType.Interactive))
                {
                    return work();
                }
            }
            catch (Exception ex) when (ex is ImpersonationException || ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return "Windows logon failed: " + ex.Message;
            }
        }
    }
}
