/*
 * Describes one item planned for deployment between two sites and derives from its type and names
 * the values DeployHelper relies on. DeploymentOrder and the enum properties feed SortObjectList,
 * and IsDependencyItem with ToolkitDependencyAction selects PushViaStaging's branch. ShortCodeName
 * and ShortType derive shortened forms of the code name and type. SetToolkitAction and
 * SetStagingTaskType turn an action word ("Create", "Update", "Delete") into enum values.
 * SetParentInfo flags types that take part in parent relationships.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CMS.SiteProvider;

using VelbeTo.Core;
using VelbeTo.Core.Enums;

namespace VelbeTo.Tools
{
    [Serializable]
    public class DeploymentObjectInfo
    {
        /// <summary>
        /// Ids start as empty strings so SortObjectList can pad them. The dependency action starts
        /// Undecided and IncludedOriginally starts true. Children is not created here and stays
        /// null until assigned.
        /// </summary>
        public DeploymentObjectInfo()
        {
            this.SourceId = string.Empty;
            this.TargetId = string.Empty;
            this.ToolkitDependencyAction = ToolkitDependencyAction.Undecided;
            this.IncludedOriginally = true;
        }

        public int Order { get; set; }
        public string Type { get; set; }
        
        public ToolkitAction ToolkitAction { get; set; }
        public ToolkitObjectType ToolkitObjectType { get; set; }
        public CMS.DataEngine.TaskTypeEnum StagingTaskType { get; set; }
        
        public string MultiId { get; set; }
        public string SourceId { get; set; }
        public string TargetId { get; set; }
        public string Display { get; set; }
        public string FullCodeName { get; set; }
        public string Guid { get; set; }

        public string Notes { get; set; }

        public string DeploymentResult { get; set; }

        public bool IsDependencyItem { get; set; }
        public ToolkitDependencyAction ToolkitDependencyAction { get; set; }
        public string ParentType { get; set; }
        public string ParentCode { get; set; }
        public bool IncludedOriginally { get; set; }

        public List<DeploymentObjectInfo> Children { get; set; }


        
        public string CompareResult { get; set; }

        /// <summary>
        /// With a non-empty Display, portal, setting and sub-object items remove every occurrence
        /// of Display from FullCodeName, and sub-objects also lose "DocTypesLcMap.". For example,
        /// FullCodeName "Site.Header" with Display "Site." gives "Header". An object whose type
        /// needs a parent uses CompareHelper.GetChildNameFromObjectName. Everything else returns
        /// FullCodeName unchanged.
        /// </summary>
        public string ShortCodeName
        {
            get
            {
                if (!string.IsNullOrEmpty(Display))
                {
                    if (ToolkitObjectType == ToolkitObjectType.KenticoPortalFile)
                    {
                        return FullCodeName.Replace(Display, string.Empty);
                    }
                    else if (ToolkitObjectType == ToolkitObjectType.KenticoSettingFile)
                    {
                        return FullCodeName.Replace(Display, string.Empty);
                    }
                    else if (ToolkitObjectType == ToolkitObjectType.KenticoSubObject)
                    {
                        return FullCodeName.Replace(Display, string.Empty).Replace("DocTypesLcMap.", string.Empty);
                    }
                    else if (ToolkitObjectType == ToolkitObjectType.KenticoObject && CompareHelper.GetTypesThatNeedParents(false).Contains(Type))
                    {
                        return CompareHelper.GetChildNameFromObjectName(FullCodeName);
                    }
                }

                return FullCodeName;
            }
        }

        /// <summary>
        /// Organizes objects for ordered deployment
        /// </summary>
        public int DeploymentOrder
        {
            // SortObjectList uses these values in descending order. Tests run top to bottom, so a
            // type containing "_color" gets 20000 even if it also contains another marker.
            // Contains tests match anywhere in Type, while the equality tests need the exact type
            // string. Unlisted types get 0, which places them after settings categories and before
            // document types.
            get
            {
                if (Type.Contains("_color"))
                {
                    return 20000;
                }
                else if (Type == "cms.cssstylesheet")
                {
                    return 10000;
                }
                else if (Type.Contains("settingscategory"))
                {
                    return 1000;
                }
                else if (Type == "cms.documenttype")
                {
                    return -2000;
                }
                else if (Type == "cms.page" || Type == "cms.document" || Type == "cms.ad")
                {
                    return -4000;
                }
                else if (Type.Contains("_transformation"))
                {
                    return -5000;
                }

                return 0;
            }
        }

        public string ShortType
        {
            // Replace removes the marker wherever it appears, not only at the start; a sub-object
            // type "cms.foo" gives "foo". Other object types return Type unchanged.
            get
            {
                if (ToolkitObjectType == ToolkitObjectType.KenticoSubObject)
                {
                    return Type.Replace("cms.", string.Empty);
                }
                else if (ToolkitObjectType == ToolkitObjectType.KenticoSettingFile)
                {
                    return Type.Replace("kenticosetting_", string.Empty);
                }
                else if (ToolkitObjectType == ToolkitObjectType.KenticoFile)
                {
                    return Type.Replace("kenticofile_", string.Empty);
                }

                return Type;
            }
        }

        /// <summary>
        /// Resets to no staging task and Add, then sets the task type from the exact,
        /// case-sensitive action word. Sub-objects and portal files leave right after the reset.
        /// Setting files map to document tasks, and objects and files map to object tasks. Any
        /// other object type, or an unrecognised action word, keeps None.
        /// </summary>
        public void SetStagingTaskType(string action)
        {
            StagingTaskType = CMS.DataEngine.TaskTypeEnum.None;
            ToolkitAction = ToolkitAction.Add;

            if (ToolkitObjectType == ToolkitObjectType.KenticoSubObject ||
                ToolkitObjectType == ToolkitObjectType.KenticoPortalFile)
            {
                return;
            }
            
            if (action == "Create")
            {
                ToolkitAction = ToolkitAction.Add;
                
                if (ToolkitObjectType == ToolkitObjectType.KenticoObject || 
                    ToolkitObjectType == ToolkitObjectType.KenticoFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.CreateObject;
                }

                if (ToolkitObjectType == ToolkitObjectType.KenticoSettingFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.CreateDocument;
                }
            }
            if (action == "Update")
            {
                ToolkitAction = ToolkitAction.Update;
                
                if (ToolkitObjectType == ToolkitObjectType.KenticoObject || 
                    ToolkitObjectType == ToolkitObjectType.KenticoFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.UpdateObject;
                }

                if (ToolkitObjectType == ToolkitObjectType.KenticoSettingFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.UpdateDocument;
                }
            }
            if (action == "Delete")
            {
                if (ToolkitObjectType == ToolkitObjectType.KenticoObject || 
                    ToolkitObjectType == ToolkitObjectType.KenticoFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.DeleteObject;
                }

                if (ToolkitObjectType == ToolkitObjectType.KenticoSettingFile)
                {
                    StagingTaskType = CMS.DataEngine.TaskTypeEnum.DeleteDocument;
                }
            }
        }

        /// <summary>
        /// The flag is cleared first, so a repeat call recomputes it. Only items of the
        /// KenticoObject type can become dependency items, and a type counts if it needs a parent
        /// or can be one.
        /// </summary>
        public void SetParentInfo()
        {
            IsDependencyItem = false;

            if (ToolkitObjectType != ToolkitObjectType.KenticoObject)
            {
                return;
            }

            var objectsWithParents = CompareHelper.GetTypesThatNeedParents(false);
            objectsWithParents.AddRange(CompareHelper.GetPossibleParentTypes(false));

            if (objectsWithParents.Contains(Type))
            {
                IsDependencyItem = true;
            }
        }

        /// <summary>
        /// Maps "Create" to Add, "Update" to Update and "Delete" to Ignore, so PushViaStaging
        /// writes the ignore message for deletions instead of pushing them. Any other word leaves
        /// the default Add.
        /// </summary>
        public void SetToolkitAction(string action)
        {
            ToolkitAction = ToolkitAction.Add;

            if (action == "Create")
            {
                ToolkitAction = ToolkitAction.Add;
            }
            else if (action == "Update")
            {
                ToolkitAction = ToolkitAction.Update;
            }
            else if (action == "Delete")
            {
                ToolkitAction = ToolkitAction.Ignore;
            }
        }
    }
}
