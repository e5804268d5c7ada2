/*
 * Builds the HTML for a deployment report inside ASP.NET Literal controls, and rebuilds from
 * session data the item lists the report is drawn from. GenerateListFromNotes parses the notes
 * string into tuples, and GenerateListFromInput parses the item lines into DeploymentObjectInfo
 * objects, attaching the matching note to each. Both read session keys of the form
 * "{sessionId}~{field}". AddItemsToReport appends a title and one row per item to the Literal
 * chosen by the item's object type. HideShowHeadingsAsNeeded wraps whatever a Literal has gathered
 * in a heading and a column header row, so it has to run after the rows are appended.
 */
using VelbeTo.Core;
using VelbeTo.Core.Enums;
using VelbeTo.Tools.Utilities;
using CMS;
using CMS.EventLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;

namespace VelbeTo.Tools.UI
{
    public static class DeploymentReportHelper
    {
        /// <summary>
        /// Hides the Literal when no rows were added to it. Otherwise it wraps the existing text,
        /// in this order: a heading block, a container div whose CSS class is className, the header
        /// row for that class, the rows, then a closing div and a line break.
        /// </summary>
        public static void HideShowHeadingsAsNeeded(string className, string heading, Literal ltl)
        {
            if (string.IsNullOrEmpty(ltl.Text))
            {
                ltl.Visible = false;
            }
            else
            {
                ltl.Visible = true;
                ltl.Text = $"<div class=\"DeploymentHeaderDiv\"><div class=\"DeploymentHeaderTitle\"><span class=\"DeploymentHeaderText\">{heading}</span></div></div><div class=\"{className}\">{GetHeaderRow(className)}" + ltl.Text + "</div><br />";
            }
        }

        /// <summary>
        /// Starts from three columns (Action, Type, CodeName) whose spans use the class
        /// "{className}HeaderText". Some object types switch to the shared DeploymentHeaderText
        /// class and relabel the columns. For CMS_Page the columns become Action, Page Type, Path.
        /// CMS_Query and CMS_SettingsKey replace only the first two, so their third column keeps
        /// the "{className}HeaderText" CodeName span.
        /// </summary>
        private static string GetHeaderRow(string className)
        {
            var actionHeader = $"<span class=\"{className}HeaderText\">Action</span>";
            var typeHeader = $"<span class=\"{className}HeaderText\">Type</span>";
            var codeNameHeader = $"<span class=\"{className}HeaderText\">CodeName</span>";

            // The className passed in serves both as the CSS class and as the object-type key
            // compared here.
            if (className == DataWrappers.ObjectType.CMS_Page)
            {
                actionHeader = "<span class=\"DeploymentHeaderText\">Action</span>";
                typeHeader = "<span class=\"DeploymentHeaderText\">Page Type</span>";
                codeNameHeader = "<span class=\"DeploymentHeaderText\">Path</span>";
            }
            else if (className == DataWrappers.ObjectType.CMS_Class)
            {
                actionHeader = "<span class=\"DeploymentHeaderText\">Action</span>";
                typeHeader = "<span class=\"DeploymentHeaderText\">Class</span>";
                codeNameHeader = "<span class=\"DeploymentHeaderText\">Class Name</span>";
            }
            else if (className == DataWrappers.ObjectType.CMS_Query)
            {
                actionHeader = "<span class=\"DeploymentHeaderText\">Action</span>";
                typeHeader = "<span class=\"DeploymentHeaderText\">Query</span>";
            }
            else if (className == DataWrappers.ObjectType.CMS_SettingsKey)
            {
                actionHeader = "<span class=\"DeploymentHeaderText\">Action</span>";
                typeHeader = "<span class=\"DeploymentHeaderText\">Category</span>";
            }
            else if (className == DataWrappers.ObjectType.CMS_FormUserControl)
            {
                typeHeader = "<span class=\"DeploymentHeaderText\">Control Type</span>";
            }

            return string.Format("<div class=\"DeploymentHeaderRow\">{0}{1}{2}</div>", actionHeader, typeHeader, codeNameHeader);
        }

        /// <summary>
        /// forDeploy picks the sort order, and afterDeploy switches the rows from planned-action
        /// notes to deployment results. allItemList is searched for the parents of dependency
        /// items. Items whose ToolkitObjectType is not File, DatabaseObject, KenticoPage or
        /// KenticoCustomTableItem go to ltlObject.
        /// </summary>
        public static void AddItemsToReport(bool forDeploy, bool afterDeploy, string action, string headerTittle, List<DeploymentObjectInfo> allItemList, List<DeploymentObjectInfo> coiList,
            Literal ltlObject, Literal ltlFile, Literal ltlDatabase, Literal ltlPages, Literal ltlCustomTableData)
        {
            // An empty list adds nothing, not even the title, so a Literal that no call filled
            // stays empty and HideShowHeadingsAsNeeded hides it.
            if (coiList.Count == 0)
            {
                return;
            }
            // The title is built once per call. The Contains check further down appends it only
            // once to each Literal, even when many items are routed to the same one.
            var title = $"<div class=\"DeploymentHeaderDiv\"><div class=\"DeploymentHeaderTitle\"><span class=\"DeploymentHeaderText\">{action} {headerTittle}</span></div></div>";

            List<DeploymentObjectInfo> sortedCoiList = new List<DeploymentObjectInfo>();
            // Outside deployment, items keep the sequence numbers that GenerateListFromInput gave
            // them in input order.
            if (forDeploy)
            {
                sortedCoiList = DeployHelper.SortObjectList(coiList);
            }
            else
            {
                sortedCoiList = coiList.OrderBy(e => e.Order).ToList();
            }

            // The first pass rewrites the results of dependency items that were not transferred,
            // so the row-building loop below shows the explanation rather than the raw result.
            if (afterDeploy)
            {
                foreach (var coi in sortedCoiList)
                {
                    if (coi.IsDependencyItem && !string.IsNullOrEmpty(coi.DeploymentResult) && coi.DeploymentResult.StartsWith("Transfer Not Performed"))
                    {
                        // The parent is searched for first among migrated items whose short code
                        // name equals ParentCode, whose type contains ParentType and whose Order
                        // is not below this item's. If none is found, the fallback matches the
                        // exact type and full code name.
                        var objectDependency = allItemList.Where(e => e.ShortCodeName == coi.ParentCode && e.Type.Contains(coi.ParentType) && e.Order >= coi.Order && e.StagingTaskType == StagingEnums.Migrate).FirstOrDefault();
                        if (objectDependency == null)
                        {
                            objectDependency = allItemList.Where(e => e.Type == coi.ParentType && e.FullCodeName == coi.ParentCode).FirstOrDefault();
                        }
                        // This overwrites the raw result. All four inserted values are
                        // HTML-encoded.
                        coi.DeploymentResult = string.Format("<b>{3} :: {2}</b> is not migrated because its dependency item <b>{1} :: {0}</b> is only being installed on the target.", HttpUtility.HtmlEncode(coi.ParentCode), HttpUtility.HtmlEncode(coi.ParentType), HttpUtility.HtmlEncode(coi.ShortCodeName), HttpUtility.HtmlEncode(coi.ShortType));
                        if (objectDependency != null)
                        {
                            // The dependency's result is lower-cased before the prefix test, and a
                            // null result counts as empty. When it starts with the Unchanged
                            // constant, the item takes that result word for word and the message
                            // above is dropped.
                            if ((objectDependency.DeploymentResult ?? string.Empty).ToLower().StartsWith(DataWrappers.DeploymentResultConsts.Unchanged))
                            {
                                coi.DeploymentResult = objectDependency.DeploymentResult;
                            }
                            else
                            {
                                coi.DeploymentResult += string.Format("<br />The dependency object <b>{1} :: {2}</b> was: {0}", objectDependency.DeploymentResult, HttpUtility.HtmlEncode(objectDependency.Type), HttpUtility.HtmlEncode(objectDependency.FullCodeName));
                            }
                        }
                        else
                        {
                            coi.DeploymentResult += string.Format("<br />Dependency object is supposed to be installed on the target already.");
                        }
                    }
                }
            }

            // The second pass builds one row per item. cssClass, integratedObject and
            // addItemResult start empty for every item.
            foreach (var coi in sortedCoiList)
            {
                string addItemResult = string.Empty;
                var integratedObject = string.Empty;
                string cssClass = string.Empty;

                if (afterDeploy)
                {
                    var prefix = "Result: ";

                    // After deployment a non-empty result falls into one of three cases. If it
                    // starts with the Unchanged constant, only a "Result: " marker is placed in
                    // addItemResult. If it starts with the Incomplete constant, it becomes a
                    // ResultIncomplete column. Anything else becomes a ResultComplete column. CRLF
                    // breaks turn into <br /> tags.
                    var result = coi.DeploymentResult;
                    if (!string.IsNullOrEmpty(coi.DeploymentResult))
                    {
                        // The default is set before the branches so that the Unchanged case keeps
                        // the ResultUnchanged class.
                        cssClass = "ResultUnchanged";
                        if (result.ToLower().StartsWith(DataWrappers.DeploymentResultConsts.Unchanged))
                        {
                            addItemResult = string.Format("<div class=\"ResultUnchanged\">{0}</div>", prefix);
                        }
                        else if (result.ToLower().StartsWith(DataWrappers.DeploymentResultConsts.Incomplete))
                        {
                            cssClass = "ResultIncomplete";
                            prefix = "Result";
                            integratedObject = string.Format(Constants.HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH, result.Replace(Constants.vbCrLf, "<br />"), cssClass, prefix);
                        }
                        else
                        {
                            cssClass = "ResultComplete";
                            prefix = "Result";
                            integratedObject = string.Format(Constants.HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH, result.Replace(Constants.vbCrLf, "<br />"), cssClass, prefix);
                        }
                    }
                    else
                    {
                        // An empty result is shown as incomplete, with placeholder text saying a
                        // separate report covers the row.
                        cssClass = "ResultIncomplete";
                        prefix = "Result";
                        result = "(Separate Report Created For This Data Row)";
                        if (coi.ShortCodeName == "Customer Data Rows")
                        {
                            result = "(Separate Report Created For Master Data On Exit From This Environment.)";
                        }
                        integratedObject = string.Format(Constants.HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH, result.Replace(Constants.vbCrLf, "<br />"), cssClass, prefix);
                    }
                }
                else
                {
                    // Before deployment, a dependency item that already has a result shows it as
                    // an exception.
                    if (coi.IsDependencyItem && !string.IsNullOrEmpty(coi.DeploymentResult))
                    {
                        cssClass = "ResultException";
                        integratedObject = string.Format(Constants.HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH, coi.DeploymentResult.Replace(Constants.vbCrLf, "<br />"), cssClass, "Result");
                    }

                    // This check runs second, so for deployed delete actions its warning replaces
                    // any dependency message set above.
                    if (forDeploy && coi.ToolkitAction == ToolkitAction.Delete)
                    {
                        cssClass = "ResultException";
                        integratedObject = string.Format(Constants.HTML_GENERIC_COLUMN_FORMAT_WITH_WIDTH, "Delete actions do not uninstall the item from the target system. They must be performed manually.", cssClass, "Result");
                    }
                }

                var notes = string.Empty;
                if (!string.IsNullOrEmpty(coi.Notes))
                {
                    // Notes are HTML-encoded before their CRLF breaks become <br />, so only those
                    // breaks turn into markup.
                    notes = Constants.vbCrLf + "<div class=\"ItemNote\">" + HttpUtility.HtmlEncode(coi.Notes).Replace(Constants.vbCrLf, "<br />") + "</div>";
                }

                // The first argument joins the action and the result class, for example "Add" with
                // "ResultComplete" gives "AddResultComplete". Every value taken from the item is
                // HTML-encoded.
                var row = string.Format(Constants.HTML_GENERIC_ROW_FORMAT_WITH_WIDTH_3_NOTES, action + cssClass, HttpUtility.HtmlEncode(coi.ShortType), HttpUtility.HtmlEncode(coi.FullCodeName), HttpUtility.HtmlEncode(coi.Display), notes, integratedObject, addItemResult, HttpUtility.HtmlEncode(coi.ShortCodeName), HttpUtility.HtmlEncode(coi.ParentCode));
                var ltl = ltlObject;
                if (coi.ToolkitObjectType == ToolkitObjectType.File)
                {
                    ltl = ltlFile;
                }
                else if (coi.ToolkitObjectType == ToolkitObjectType.DatabaseObject)
                {
                    ltl = ltlDatabase;
                }
                else if (coi.ToolkitObjectType == ToolkitObjectType.KenticoPage)
                {
                    ltl = ltlPages;
                }
                else if (coi.ToolkitObjectType == ToolkitObjectType.KenticoCustomTableItem)
                {
                    ltl = ltlCustomTableData;
                }

                if (!ltl.Text.Contains(title))
                {
                    ltl.Text += title;
                }
                // An item whose row text matches one already in the Literal is not added again, so
                // duplicate items give a single row.
                if (!ltl.Text.Contains(row))
                {
                    ltl.Text += row;
                }
            }
        }

        /// <summary>
        /// Reads the HttpContext.Current.Request indexer, which searches the query string, form,
        /// cookies and server variables. DefaultValue is returned when the field is absent. An
        /// active HTTP context is required.
        /// </summary>
        public static string GetValueFromRequest(string FieldName, string DefaultValue = "")
        {
            if (HttpContext.Current.Request[FieldName] != null)
            {
                return HttpContext.Current.Request[FieldName].ToString() ?? DefaultValue;
            }

            return DefaultValue;
        }

        /// <summary>
        /// Needs session state to be available on the current request. A stored object of any type
        /// is returned through its ToString.
        /// </summary>
        public static string GetValueFromSession(string FieldName, string DefaultValue = "")
        {
            if (HttpContext.Current.Session[FieldName] != null)
            {
                return HttpContext.Current.Session[FieldName].ToString() ?? DefaultValue;
            }
            return DefaultValue;
        }

        /// <summary>
        /// Each CRLF-separated line of the session value has the form
        /// "typeAndKey**~fullCodeName**~display". The split is capped at three parts, so display
        /// may itself contain "**~". A line with fewer than two markers leaves itemArray too short,
        /// and the indexing below throws.
        /// </summary>
        public static List<DeploymentObjectInfo> GenerateListFromInput(string sessionId, string QueryStringFieldName, List<Tuple<string, string, string, string>> notes)
        {
            var itemList = new List<DeploymentObjectInfo>();

            string qsFieldValue = DeploymentReportHelper.GetValueFromSession($"{sessionId}~{QueryStringFieldName}");

            if (!string.IsNullOrEmpty(qsFieldValue))
            {
                var order = 0;
                foreach (var item in qsFieldValue.Split(new string[] { Constants.vbCrLf }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        string[] itemArray = item.Split(new string[] { "**~" }, 3, StringSplitOptions.None);
                        var typeAndKey = itemArray[0];
                        var fullCodeName = itemArray[1];
                        var display = itemArray[2];

                        // typeAndKey is split on TildeSplitter with empty parts dropped. Part 0 is
                        // the object type, and the remaining parts carry ids whose meaning depends
                        // on QueryStringFieldName.
                        var toolkitType = typeAndKey.Split(new string[] { Constants.TildeSplitter }, StringSplitOptions.RemoveEmptyEntries);

                        var coi = new DeploymentObjectInfo
                        {
                            Order = order,
                            Type = toolkitType[0],
                            ToolkitObjectType = EnumsHelper.GetToolkitObjectType(toolkitType[0]),
                            MultiId = typeAndKey,
                            FullCodeName = fullCodeName,
                            Display = display
                        };

                        // For a field name not handled below, the action stays "Data Disposition"
                        // and SourceId and TargetId are left unset.
                        var reportAction = "Data Disposition";
                        if (QueryStringFieldName == QueryStringParam.QSDataRowExport)
                        {
                            reportAction = "Data Disposition";
                            coi.SourceId = toolkitType[1];
                            coi.TargetId = string.Empty;
                        }
                        else if (QueryStringFieldName == QueryStringParam.QSDataRowCopy)
                        {
                            reportAction = "Selective Copy";
                            // For a copy, ids are set only when there are exactly three parts. For
                            // example, parts [type, "5", "9"] give SourceId "5" and TargetId "9".
                            if (toolkitType.Length == 3)
                            {
                                coi.SourceId = toolkitType[1];
                                coi.TargetId = toolkitType[2];
                            }
                        }
                        else if (QueryStringFieldName == QueryStringParam.QSDataRowImport)
                        {
                            reportAction = "Data Import";
                            coi.SourceId = string.Empty;
                            coi.TargetId = toolkitType[1];
                        }
                        coi.SetStagingTaskType(reportAction);
                        coi.SetToolkitAction(reportAction);
                        coi.SetParentInfo();

                        // Order advances only for lines that produce an item, so item order
                        // numbers run 0, 1, 2 and so on with no gaps.
                        order++;

                        // A note matches on MultiId (Item2) and full code name (Item4), and its
                        // text comes from Item3. SingleOrDefault throws if two notes match.
                        var notesRow = notes.Where(e => e.Item2 == coi.MultiId && e.Item4 == fullCodeName).Select(e => e.Item3).SingleOrDefault();
                        // For settings keys with no match, the lookup tries again, comparing Item3
                        // with the lower-cased text before the first ':' in Display.
                        if (string.IsNullOrEmpty(notesRow) && coi.Type == VelbeTo.Core.Constants.KenticoObjectTypes.SettingsKey)
                        {
                            notesRow = notes.Where(e => e.Item3 == coi.Display.Split(':').FirstOrDefault().ToLower() && e.Item4 == fullCodeName).Select(e => e.Item4).SingleOrDefault();
                        }
                        coi.Notes = notesRow;
                        itemList.Add(coi);
                    }
                }
            }

            return itemList;
        }

        /// <summary>
        /// The session value is split on '|'. Each entry is split on TildeSplitter into at most
        /// four parts, with empty parts removed, and entries that do not give exactly four parts
        /// are dropped. The "!" marker stands for an empty field, because a truly empty field would
        /// be removed and shift the positions. Tuples come out as (objectType, dataId, setting,
        /// fullCodeName).
        /// </summary>
        public static List<Tuple<string, string, string, string>> GenerateListFromNotes(string sessionId, string QueryStringFieldName)
        {
            var itemList = new List<Tuple<string, string, string, string>>();

            string qsFieldValue = DeploymentReportHelper.GetValueFromSession($"{sessionId}~{QueryStringFieldName}");

            if (!string.IsNullOrEmpty(qsFieldValue))
            {
                foreach (var item in qsFieldValue.Split(new char[] { '|' }))
                {
                    if (!string.IsNullOrEmpty(item))
                    {
                        var itemArray = item.Split(new string[] { Constants.TildeSplitter }, 4, StringSplitOptions.RemoveEmptyEntries);
                        if (itemArray.Length == 4)
                        {
                            var objectType = itemArray[0];
                            var dataId = itemArray[1];
                            var setting = itemArray[2];
                            var fullCodeName = itemArray[3];
                            if (dataId == "!")
                            {
                                dataId = string.Empty;
                            }
                            if (setting == "!")
                            {
                                setting = string.Empty;
                            }

                            itemList.Add(new Tuple<string, string, string, string>(objectType, dataId, setting, fullCodeName));
                        }
                    }
                }
            }

            return itemList;
        }
    }
}
