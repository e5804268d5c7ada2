/*
 * Handles agent requests that deploy files or run SQL, and requests that return object types,
 * search results and compare objects. Each handler collects its arguments, calls a helper or
 * provider, and passes one result string to ReturnJsonToClient, which may compress it and then
 * always encrypts it before writing the response. The deployment handlers catch exceptions and
 * send the message text back instead of throwing. The list handlers build their JSON object by
 * hand: agent and Kentico version fields first, then lists serialized by SerializeLargeList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Linq;

using CMS.DataEngine;
using CMS.Helpers;

using VelbeTo.Agent;
using VelbeTo.Core;


namespace VelbeTo.Agent
{
    /// <summary>
    /// Defines processing of requests.
    /// </summary>
    public static partial class RequestHandler
    {
        #region "Deployment"

        /// <summary>
        /// Writes file to chosen destination.
        /// </summary>
        private static void DeployFileObject(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            // Holds the reply text: empty or a path on success, an error or exception message
            // otherwise.
            string result = string.Empty;

            try
            {
                if (requestArgs != null && requestArgs.Args.base64FileContent != null && requestArgs.Id != null)
                {
                    string destination = requestArgs.Args.fileDeploymentMethod;

                    string fileName = requestArgs.Id;
                    string rootPath = GetApplicationRootPath();
                    string webPath = GetWebFarmServerPath(null);
                    string fileContent = requestArgs.Args.base64FileContent;

                    string deploymentPath = string.Empty;
                    bool deployToFixedLocation = false;
                    // By default the file goes under the web farm server path; a "pythonscript"
                    // destination tries the application root first.
                    bool deployToWebServer = true;

                    // Destination is sent as a python script
                    if (destination == "pythonscript")
                    {
                        deployToFixedLocation = true;
                        deployToWebServer = false;
                    }

                    // Too much structure in the import package
                    if (fileName.ToLower() == "root")
                    {
                        deploymentPath = String.Format("{0}\\..\\..", webPath);
                        deployToFixedLocation = false;
                        deployToWebServer = true;
                    }

                    // Construct destination and write levels
                    string destinationPath = Path.Combine(rootPath, fileName);

                    if (deployToFixedLocation)
                    {
                        // Throws before any write if the file name escapes the root; the catch
                        // below turns that into the reply text.
                        EnsurePathWithinFolder(rootPath, destinationPath);
                        result = AgentUtils.DeployFile(fileContent, destinationPath, requestArgs);

                        // If the target under the root is a folder, the write is retried under the
                        // web path and the continuous integration folder is reported.
                        if (result.Contains(AgentConstants.FILE_TARGET_IS_FOLDER))
                        {
                            deployToWebServer = true;
                            deploymentPath = String.Format("{0}\\" + AgentConstants.CONTINUOUS_INTEGRATION_FOLDER, webPath);
                        }
                    }

                    if (deployToWebServer)
                    {
                        // Rebuilds the target from webPath, replacing the root-based path used
                        // above.
                        destinationPath = Path.Combine(webPath, fileName);
                        EnsurePathWithinFolder(webPath, destinationPath);
                        result = AgentUtils.DeployFile(fileContent, destinationPath, requestArgs);

                        // An empty result from DeployFile means success, so the reply becomes the
                        // deployment path, which may still be empty. A non-empty result is sent
                        // back unchanged as the error.
                        if (result == String.Empty)
                        {
                            if (destination == "pythonscript")
                            {
                                deploymentPath = String.Format("{0}\\" + AgentConstants.CONTINUOUS_INTEGRATION_FOLDER, webPath);
                            }

                            result = deploymentPath;
                        }
                    }
                }
                else
                {
                    result = "No file object did reach the Agent...";
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            ReturnJsonToClient(context, result, requestArgs.Profile);
        }

        /// <summary>
        /// Ensures that the given path resolves to a location inside the base folder.
        /// </summary>
        private static void EnsurePathWithinFolder(string basePath, string path)
        {
            // An empty base resolves to the current directory. The base ends in exactly one
            // separator, so "C:\web" does not match "C:\webfoo\a.txt".
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(basePath) ? "." : basePath)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFullPath resolves ".." segments. With base "C:\web", a name of "..\x.txt" gives
            // "C:\x.txt", which fails the prefix check.
            string full = Path.GetFullPath(path);

            // The comparison ignores case, to match case-insensitive Windows paths.
            if (!full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("The file name points outside of the deployment folder.");
            }
        }

        /// <summary>
        /// Executes db object.
        /// </summary>
        private static void DeployDatabaseObject(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            string result = string.Empty;

            try
            {
                if (requestArgs != null && requestArgs.AdditionalInfoString1 != null)
                {
                    // AdditionalInfoString1 holds the SQL text. A non-empty return is treated as
                    // an error message, and the statement is appended so the caller can see which
                    // one failed.
                    result = Utils.ExecuteNonQuery(requestArgs.AdditionalInfoString1);

                    if (!string.IsNullOrEmpty(result))
                    {
                        result += "  -  " + requestArgs.AdditionalInfoString1;
                    }
                }
            }
            catch (Exception ex)
            {
                result = ex.Message;
            }

            ReturnJsonToClient(context, result, requestArgs.Profile);
        }

        #endregion

        #region "Get Objects"

        private static void GetPageTypes(HttpContext context)
        {
            // Runs a predefined SQL query and sends the serialized list uncompressed but still
            // encrypted.
            string json = SerializeToJson(Utils.GetListOfChosenListItem(AgentConstants.PageTypeListSql));

            ReturnJsonToClient(context, json, null, false);
        }


        private static void GetKenticoObjectTypes(HttpContext context)
        {
            // Same as GetPageTypes, using the object type query.
            string json = SerializeToJson(Utils.GetListOfChosenListItem(AgentConstants.ObjectTypeListSql));

            ReturnJsonToClient(context, json, null, false);
        }


        private static void GetSearchResults(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            RequestResponseSearch search = SearchResultInfoProvider.GetSearchResultsResponse(requestArgs.Profile);

            StringBuilder json = new StringBuilder(10000);
            json.Append('{');
            json.Append("\"KenticoVersion\":\"");
            // The version fields are written before the provider result is checked; on failure
            // this builder is discarded.
            json.AppendFormat("{0}\",", VersionInfo.GetKenticoVersion(true));
            json.AppendFormat("\"Version\":\"{0}\",", VersionInfo.GetComponentVersion(VersionInfo.Component.Agent));

            // Check for error
            if (search != null)
            {
                json.Append(SerializeLargeList("SearchResultInfoList", search.SearchResultInfoList));
            }
            else
            {
                // Sends plain message text instead of the JSON object, so the client must handle
                // both shapes.
                ReturnJsonToClient(context, "Failed to get results, please review event log for the cause.", requestArgs.Profile);
                return;
            }

            json.Append('}');

            ReturnJsonToClient(context, json.ToString(), requestArgs.Profile, isCompressed: true);
        }


        private static void GetListOfObjects(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            // The second argument is passed as false; its meaning sits in the provider.
            RequestResponseCompareList objectResponse = CompareObjectInfoProvider.GetCompareObjects(requestArgs.Profile, false);

            StringBuilder json = new StringBuilder(10000);
            json.Append('{');
            json.Append("\"KenticoVersion\":\"");
            json.AppendFormat("{0}\",", VersionInfo.GetKenticoVersion(true));
            json.AppendFormat("\"Version\":\"{0}\",", VersionInfo.GetComponentVersion(VersionInfo.Component.Agent));

            // Check for error
            if (objectResponse != null)
            {
                json.Append(SerializeLargeList("CompareList", objectResponse.CompareList));
                json.Append(',');
                // Both lists sit in one object, e.g.
                // {"KenticoVersion":"…","Version":"…","CompareList":[…],"SkippedList":[…]}.
                json.Append(SerializeLargeList("SkippedList", objectResponse.SkippedList));
            }
            else
            {
                ReturnJsonToClient(context, "Failed to get objects, please review event log for the cause.", requestArgs.Profile);
                return;
            }

            json.Append('}');

            ReturnJsonToClient(context, json.ToString(), requestArgs.Profile);
        }


        private static string SerializeLargeList(string listName, IEnumerable<object> objectList)
        {
            // Items are serialized one by one and joined, so no single Serialize call has to build
            // the whole list.
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };

            StringBuilder json = new StringBuilder(10000);
            json.Append("\"" + listName + "\":[");

            if (objectList != null)
            {
                foreach (object o in objectList)
                {
                    json.Append(serializer.Serialize(o) + ",");
                }

                // Remove last separator
                if (json[json.Length - 1] == ',')
                {
                    // Example: items a and b give "Name":[a,b, and dropping the last character
                    // yields "Name":[a,b before the closing bracket.
                    json.Length--;
                }
            }

            json.Append(']');

            return json.ToString();
        }


        private static void GetObjectDetail(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            // A missing type becomes an empty string and a missing id becomes "0" before the
            // provider lookup.
            string type = ValidationHelper.GetString(requestArgs.Type, string.Empty);
            string id = ValidationHelper.GetString(requestArgs.Id, "0");

            string result = SerializeToJson(
                                    CompareObjectInfoProvider.GetCompareObject(type, id, requestArgs.Profile));

            ReturnJsonToClient(context, result, requestArgs.Profile);
        }


        private static void GetParentObjectDetail(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            string type = ValidationHelper.GetString(requestArgs.Type, string.Empty);
            string id = ValidationHelper.GetString(requestArgs.Id, "0");

            string result = SerializeToJson(
                                    CompareObjectInfoProvider.GetParentObject(type, id, requestArgs.Profile));

            ReturnJsonToClient(context, result, requestArgs.Profile);
        }

        private static void GetParentChildObjectList(HttpContext context, ToolkitRequestArguments requestArgs)
        {
            string type = ValidationHelper.GetString(requestArgs.Type, string.Empty);
            // The Id argument is used here as a code name, and it defaults to empty rather than
            // "0".
            string codeName = ValidationHelper.GetString(requestArgs.Id, string.Empty);

            string result = SerializeToJson(
                                    CompareObjectInfoProvider.GetParentAndChildObjects(type, codeName, requestArgs.Profile));

            ReturnJsonToClient(context, result, requestArgs.Profile);
        }

        #endregion

        /// <summary>
        /// Returns serialized object via Json.
        /// </summary>
        private static void ReturnObjectAsJsonToClient(HttpContext context, Object obj, CompareProfile profile = null,
            bool isCompressed = true, bool isEncrypted = true)
        {
            // Thin wrapper: serializes the object, then applies the same compression and
            // encryption defaults as ReturnJsonToClient.
            string json = SerializeToJson(obj);
            ReturnJsonToClient(context, json, profile, isCompressed, isEncrypted);
        }


        /// <summary>
        /// Returns serialized object via Json.
        /// </summary>
        private static string SerializeToJson(Object obj)
        {
            // Raises the serializer's default maximum JSON length so large object graphs do not
            // fail.
            JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue };
            return serializer.Serialize(obj);
        }


        private static void ReturnJsonToClient(HttpContext context, string output, CompareProfile profile = null,
            bool isCompressed = true, bool isEncrypted = true)
        {
            // The content type is JSON even though the body is always encrypted text.
            context.Response.ContentType = "application/json";

            // Compress data
            if (isCompressed)
            {
                output = CompressionHelper.Compress(output);
            }

            // Encrypt with global base key, combine with local encryption key
            if (isEncrypted)
            {
                // The key is the global base key concatenated with the local site key, so the
                // client needs both.
                output = CryptoHelper.Encrypt(output, CryptoHelper.GetGlobalBaseKey() + CryptoHelper.GetLocalSiteKey());
            }
            else
            {
                // Even unencrypted requests are encrypted, but with the global base key alone.
                output = CryptoHelper.Encrypt(output, CryptoHelper.GetGlobalBaseKey());
            }

            context.Response.Write(output);
        }

    }
}
