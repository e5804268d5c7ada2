/*
 * Deploys a list of compared items from a source site to a target site. SortObjectList orders the
 * items, and PushViaStaging then walks the sorted list and writes a DeploymentResult text on each
 * one. It chooses by the ignore and dependency flags and by object type between a staging push, a
 * database-update push and a file push. The push helpers fetch source details through
 * CompareHelper and send them on, and the database path reads the target back to compare hashes.
 * Outcomes are reported as strings, and the dependency branch reads the prefix of a parent item's
 * string.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using VelbeTo.Core;
using VelbeTo.Core.Enums;
using VelbeTo.Tools.UI;

namespace VelbeTo.Tools
{
    public static class DeployHelper
    {
        /// <summary>
        /// Builds a new ordered list, leaving the input unchanged. Items are ordered by the numeric
        /// values of the object-type, action and dependency-action enums, then by DeploymentOrder
        /// descending, then by ids. Ids are left-padded with zeros to 20 characters so numeric ids
        /// compare as numbers: "9" becomes ...009 and sorts before "10" as ...010. SourceId and
        /// TargetId must not be null, and DeploymentObjectInfo's constructor starts them as empty
        /// strings.
        /// </summary>
        public static List<DeploymentObjectInfo> SortObjectList(List<DeploymentObjectInfo> listOfObjects)
        {
            // DeploymentOrder sorts descending, so among items with the same type and actions,
            // colour items (20000) come before style sheets (10000), and transformations (-5000)
            // come last.
            return listOfObjects.OrderBy(x => (int)x.ToolkitObjectType)                                                // 1) Sort by toolkit object type first
                                        .ThenBy(x => (int)x.ToolkitAction)                                             // 2) Then sort by toolkit action
                                        .ThenBy(x => (int)x.ToolkitDependencyAction)                                   // 3) Then sort by dependency action
                                        .ThenByDescending(x => x.DeploymentOrder)                                      // 4) Then sort by deployment order
                                                   .ThenBy(x => x.SourceId.PadLeft(20, '0'))                           // 5) Then sort by Source Id
                                                   .ThenBy(x => x.TargetId.PadLeft(20, '0'))                           // 6) Then sort by Target Id
                                                   .ToList();
        }

        /// <summary>
        /// Returns the first entry whose Display equals item.ParentCode and whose Type is one of
        /// the possible parent types, or null when none matches, which callers must handle.
        /// </summary>
        public static DeploymentObjectInfo GetParentItemFromList(List<DeploymentObjectInfo> itemList, DeploymentObjectInfo item)
        {
            var parentTypes = CompareHelper.GetPossibleParentTypes(false);
            Func<DeploymentObjectInfo, bool> predicate = x => (x.Display == item.ParentCode && parentTypes.Contains(x.Type));
            return itemList.Where(predicate).FirstOrDefault();
        }

        /// <summary>
        /// The list passed by ref is replaced with the sorted copy, so the caller sees the items in
        /// deployment order with a DeploymentResult set by this loop. Branches are tested in order,
        /// so Ignore wins over everything else, and a dependency item is never pushed whatever its
        /// object type.
        /// </summary>
        public static void PushViaStaging(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, DeploymentSettings deploymentSettings, ref List<DeploymentObjectInfo> listOfObjects)
        {
            if (listOfObjects.Count == 0)
            {
                return;
            }

            listOfObjects = SortObjectList(listOfObjects);

            string objectType = string.Empty;

            foreach (var d in listOfObjects)
            {
                objectType = d.Type;
                var objectId = d.SourceId;

                // Reset for each item and only meaningful after a successful TryParse below.
                int intId = -1;

                if (d.ToolkitAction == ToolkitAction.Ignore)
                {
                    d.DeploymentResult = "Ignore: This item is being ignored.";
                    continue;
                }
                else if (d.IsDependencyItem && d.ToolkitDependencyAction != ToolkitDependencyAction.SkipDependencyCheck)
                {
                    // Dependency items reach here unless their action is SkipDependencyCheck. One
                    // left at Undecided, the constructor's default, matches neither inner branch
                    // and keeps whatever DeploymentResult it already had.
                    if (d.ToolkitDependencyAction == ToolkitDependencyAction.Warning)
                    {
                        // An existing result is kept and prefixed with "Warning. " instead of
                        // being replaced by the default text.
                        if (!string.IsNullOrEmpty(d.DeploymentResult))
                        {
                            d.DeploymentResult = "Warning. " + d.DeploymentResult;
                        }
                        else
                        {
                            d.DeploymentResult = "Warning: This item is dependency." +
                                    " It will not pushed automatically. " +
                                    " You may do this at a later time yourself.";
                        }
                    }
                    else if (d.ToolkitDependencyAction == ToolkitDependencyAction.FailWithMessage)
                    {
                        // Looked up before the message is written so the generic failure text can
                        // be refined from the parent's own result.
                        DeploymentObjectInfo parentObjectInfo = GetParentItemFromList(listOfObjects, d);
                        d.DeploymentResult = string.Format("Failure: This item cannot be staged with its parent item." +
                                            " You will need to deploy {0} {1} " +
                                            " to www server. Then you will be able to retry" +
                                            " deployment of {2} to the www server.", d.ParentType, d.ParentCode, d.Type);

                        // The parent's result is consulted only if it is already set, for example
                        // when the parent was handled earlier in this loop. The prefix test is
                        // case-insensitive, so "Success..." and "success..." both match. With any
                        // other prefix, the generic failure text written above stays.
                        if (parentObjectInfo != null && !string.IsNullOrEmpty(parentObjectInfo.DeploymentResult))
                        {
                            if (parentObjectInfo.DeploymentResult.ToLower().StartsWith("success"))
                            {
                                d.DeploymentResult = string.Format("Failure: This item failed due" +
                                    " to the parent {0} {1} being created during this push session." +
                                    " Parent items must be deployed first." +
                                    " Please redeploy prerequisite parent items" +
                                    " and retry deployment of {0} {1}.",
                                    parentObjectInfo.Type, parentObjectInfo.FullCodeName);
                            }
                            else if (parentObjectInfo.DeploymentResult.ToLower().StartsWith("info"))
                            {
                                d.DeploymentResult = string.Format("Failure: This item failed. The parent {0} {1} item" +
                                    " already exists so it will not be deployed." +
                                    " Retry the deployment of {0} {1}.",
                                    parentObjectInfo.Type, parentObjectInfo.FullCodeName);
                            }
                        }
                    }
                }
                else if (d.ToolkitObjectType == ToolkitObjectType.KenticoObject ||
                         d.ToolkitObjectType == ToolkitObjectType.KenticoPage ||
                         d.ToolkitObjectType == ToolkitObjectType.KenticoCustomTableItem ||
                         d.ToolkitObjectType == ToolkitObjectType.KenticoSettingFile ||
                         d.ToolkitObjectType == ToolkitObjectType.KenticoFile)
                {
                    // Staging needs an integer id: "42" is pushed as 42, while a non-numeric id
                    // falls through to the messages below without any push.
                    if (int.TryParse(objectId, out intId) == true)
                    {
                        d.DeploymentResult = PushObjectViaStaging(sourceSiteInfo, deploymentSettings.TargetServerId, intId, objectType);
                    }
                    else
                    {
                        // Types ending in "_query" get an informational result instead of the
                        // string-id warning.
                        if (objectType.EndsWith("_query"))
                        {
                            d.DeploymentResult = "Info: Queries should not be deployed. You will need to deploy the query manually on the live server.";
                        }
                        else
                        {
                            d.DeploymentResult = "Warning: Objects with string ids cannot be deployed through Staging Servers because" +
                                                " they do not have a KCID value directly associated with the object Id." +
                                                " You may deploy manually via a ZIP file" +
                                                " or via an Import/Export package.";
                        }
                    }
                }
                else if (d.ToolkitObjectType == ToolkitObjectType.KenticoSubObject || d.ToolkitObjectType == ToolkitObjectType.DatabaseObject)
                {
                    // Sub-objects and database objects use the database-update overload, keyed by
                    // the source id.
                    d.DeploymentResult = PushViaRegularWebService(sourceSiteInfo, targetSiteInfo, objectId, objectType);
                }
                else if (d.ToolkitObjectType == ToolkitObjectType.KenticoPortalFile || d.ToolkitObjectType == ToolkitObjectType.File)
                {
                    // Files use the file overload, keyed by FullCodeName instead of SourceId, and
                    // pass the deployment settings on to the file deployment.
                    d.DeploymentResult = PushViaRegularWebService(sourceSiteInfo, targetSiteInfo, d.FullCodeName, objectType, deploymentSettings);
                }
                else
                {
                    // Reached for any ToolkitObjectType value not covered above.
                    d.DeploymentResult = string.Format("Warning: Unable to determine how this item needs to be deployed.");
                }
            } // foreach

            return;
        }

        /// <summary>
        /// Fetches the source object with its original content base64-encoded and rejects it when
        /// it is missing or too large. It then takes the encoded content from the &lt;pre&gt; block
        /// and hands it to CompareHelper.DeployFileObject. An empty or null deploy reply means
        /// success. A reply starting with "warning" in any case is returned unchanged, and any
        /// other text gets the prefix "Deployment Error: ". Exceptions up to and including the
        /// deploy call are returned as a message.
        /// </summary>
        private static string PushViaRegularWebService(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, string objectId, string objectType, DeploymentSettings deploySettings)
        {
            CompareProfile profile = new CompareProfile();
            profile.SetProfileToReturnOriginalObject();
            profile.ReturnBase64EncodedText = true;

            try
            {
                CompareObjectInfo leftObject = CompareHelper.GetObjectDetails(sourceSiteInfo.ToolkitSiteGUID, objectType, objectId, profile, true);
                
                if (leftObject == null || leftObject.Hash == null)
                {
                    return "Deployment Error: Source code not returned from source server.";
                }

                // The limit is inclusive: a size of exactly 10485760 bytes is already rejected.
                if (leftObject.Size >= 10485760)
                {
                    return string.Format("Source code exceeds maximum size allowed for deployment. Maximum is {0} Bytes, and actual size was {1}", 10485760, leftObject.Size);
                }

               // Column values are parsed from the same full text so the TEXT column can be
               // checked below.
               var columnList = ColumnInfoProvider.GetColumns(leftObject.FullText, new List<string>(), new List<string>());

                // The file's content comes back base64-encoded inside the full text's <pre> block.
                string base64FileContent = System.Text.RegularExpressions.Regex.Match(leftObject.FullText, "<pre>(.*?)</pre>", System.Text.RegularExpressions.RegexOptions.Singleline).Groups[1].Value;
                // A missing TEXT column yields an empty string rather than null, so the StartsWith
                // call below has a string to test.
                string text = GetValueFromColumnList(columnList, "TEXT");
                
                // Treated as deleted only when no <pre> content was found and TEXT lacks the fixed
                // prefix. When TEXT carries that prefix, deployment goes ahead even with empty
                // content.
                if (string.IsNullOrEmpty(base64FileContent) && !text.StartsWith("1f8b08000000000000"))
                {
                    return "This item appears to be deleted on source server.  Deployment is unnecessary.";
                }

                string deploymentResult = CompareHelper.DeployFileObject(targetSiteInfo, objectId, base64FileContent, deploySettings);

                if (!string.IsNullOrEmpty(deploymentResult))
                {
                    if (deploymentResult.ToLower().StartsWith("warning"))
                    {
                        return deploymentResult;
                    }
                    else
                    {
                        return "Deployment Error: " + deploymentResult;
                    }
                }
            }
            catch (Exception ex)
            {
                return string.Format("Deployment error. Message: {0}.", ex.Message);
            }

            return "Deployment succeeded.";
        }

        /// <summary>
        /// Matches the column name exactly and case-sensitively, and returns an empty string when
        /// no column matches. SingleOrDefault throws InvalidOperationException if two columns share
        /// the name.
        /// </summary>
        private static string GetValueFromColumnList(List<ColumnInfo> columnList, string columnName)
        {
            var column = columnList.SingleOrDefault(c => c.Name == columnName);
            string value = string.Empty;
            if (column != null)
            {
                value = column.Value.ToString();
            }
            return value;
        }

        /// <summary>
        /// Reads the source object and takes its PROPERTIESCOLUMN text, then prepends a
        /// type-specific update. It sends the combined text through
        /// CompareHelper.DeployDatabaseObject and reads the object back from the target to compare
        /// hashes. Only errors before the deploy are caught. Exceptions from the deploy call or the
        /// target read reach the caller, and PushViaStaging does not wrap its calls in a try.
        /// </summary>
        private static string PushViaRegularWebService(ToolkitSiteInfo sourceSiteInfo, ToolkitSiteInfo targetSiteInfo, string objectId, string objectType)
        { 
            CompareProfile profile = new CompareProfile();
            profile.SetProfileToReturnOriginalObject();
            // Whitespace, new-line and trimming differences are all kept so that the hashes
            // compared at the end reflect exact values on both sides.
            profile.IgnoreNewLineDifferences = false;
            profile.IgnoreWhitespace = false;
            profile.TrimValues = false;
            
            string leftHash = string.Empty;
            string rightHash = string.Empty;
            string propertiesColumn = string.Empty;

            try
            {
                CompareObjectInfo leftObject = CompareHelper.GetObjectDetails(sourceSiteInfo.ToolkitSiteGUID, objectType, objectId, profile, true);

                if (leftObject == null || leftObject.Hash == null)
                {
                    return "Deployment Error: Source code not returned from source server.";
                }

                var columnList = ColumnInfoProvider.GetColumns(leftObject.FullText, new List<string>(), new List<string>());

                // Kept for the post-deployment check against the target's hash.
                leftHash = leftObject.Hash;

                propertiesColumn = GetValueFromColumnList(columnList, "PROPERTIESCOLUMN");

                if (string.IsNullOrEmpty(propertiesColumn))
                {
                    return "Deployment Error: Unable to determine values to update from source server.";
                }

                string commandText = string.Empty;
                string lowerObjectType = objectType.ToLower();
                // The id is lowercased and the "velbeto_local_" marker is removed before parsing.
                // If what remains is not an integer, TryParse leaves objIdValue at 0, so the
                // update below targets id 0.
                string objId = leftObject.Id.ToLower().Replace("velbeto_local_", string.Empty);
                int objIdValue;
                int.TryParse(objId, out objIdValue);

                // Order matters: "report_guid" and "transformation_guid" both contain "_guid", so
                // they must be tested first. For example, "x.transformation_guid" takes the second
                // branch, not the third. Types without "_guid" leave commandText empty.
                if (lowerObjectType.Contains("report_guid"))
                {
                    commandText = string.Format("UPDATE Reporting_Report SET BinaryDataVersion = BinaryDataVersion + 1 WHERE ReportID = {0}", objIdValue);
                }
                else if (lowerObjectType.Contains("transformation_guid"))
                {
                    commandText = string.Format("UPDATE CMS_Transformation SET TransformationGuid = NEWID() WHERE TransformationID = {0}", objIdValue);
                }
                else if (lowerObjectType.Contains("_guid"))
                {
                    commandText = string.Format("UPDATE CMS_DataClass SET ClassGUID = NEWID() WHERE ClassID = {0}", objIdValue);
                }

                // The extra statement and the properties text become one string behind a fixed
                // "UPDATE DUMMY SET" lead. With an empty commandText, the result is that lead, two
                // spaces and the properties text.
                propertiesColumn = string.Format("UPDATE DUMMY SET {0} {1}", commandText, propertiesColumn);
            }
            catch (Exception ex)
            {
                return string.Format("Deployment error. Message: {0}.", ex.Message);
            }

            // A null or empty reply from the target means the update went through.
            string deploymentResult = CompareHelper.DeployDatabaseObject(targetSiteInfo, propertiesColumn);
            
            if (!string.IsNullOrEmpty(deploymentResult))
            {
                return "Deployment Error: " + deploymentResult;
            }
            
            // Read with the same exact-value profile as the source, so the two hashes are
            // comparable.
            CompareObjectInfo rightObject = CompareHelper.GetObjectDetails(targetSiteInfo.ToolkitSiteGUID, objectType, objectId, profile, true);

            if (rightObject == null || rightObject.Hash == null)
            {
                return "Deployment Error: Deployment results unable to be determined.";
            }

            rightHash = rightObject.Hash;

            // Hashes must match exactly. A source hash "A1" against a target hash "B2" produces an
            // error naming both values.
            if (leftHash != rightHash)
            {
                return string.Format("Deployment Error: Hash comparison of source object ({0})" +
                                        " failed to match target object ({1}) after deployment completed.",
                                        leftHash, rightHash);
            }
            
            return "Deployment succeeded.";
        }

        /// <summary>
        /// Pushes one object by integer id to the given staging server through
        /// CompareHelper.DeployKenticoObject. An empty or null reply counts as success, and other
        /// text gets the prefix "Deployment Error: ". A caught exception is formatted whole, so the
        /// message carries Exception.ToString output with type and stack trace, not only
        /// ex.Message.
        /// </summary>
        public static string PushObjectViaStaging(ToolkitSiteInfo sourceSiteInfo, int stagingServerId, int objectId,
            string objectType)
        {
            try
            {
                string deploymentResult = CompareHelper.DeployKenticoObject(sourceSiteInfo, stagingServerId, 
                                                                objectId, objectType);
                if (!string.IsNullOrEmpty(deploymentResult))
                {
                    return "Deployment Error: " + deploymentResult;
                }
            }
            catch (Exception ex)
            {
                return string.Format("Deployment error. Message: {0}.", ex);
            }

            return "Deployment succeeded.";
        }
    }
}
