/*
 * Builds an HTML results table from the first table of a DataSet and shows it inside a small
 * control tree. OnLoad calls InitControls, which nests an optional show/hide checkbox, an accessor
 * div, the result count and a float clearer in the wrapper div, then puts the wrapper and the
 * errorMessage literal in the messages div. Render writes only that messages div. LoadGrid picks
 * the columns by DataFormat, writes the header and at most MaxRecordsPerGrid rows into one string,
 * and puts it in errorMessage. If a checkbox ID is set, InitControls must run before LoadGrid,
 * since GridShouldBeDisplayed looks the checkbox up inside the wrapper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using VelbeTo.Core;


namespace VelbeTo.Tools.Common.CustomControls
{
    /// <summary>
    /// A custom web control for displaying a dataset in a table.
    /// </summary>
    [ToolboxData("<{0}:EVTENEXGrid runat=server></{0}:EVTENEXGrid>")]
    [DefaultProperty("Text")]
    public partial class EVTENEXGrid : CMS.PortalControls.CMSAbstractWebPart
    {
        /// <summary>
        /// Chooses the column set in LoadGrid: Difference and Single add row-number and message
        /// columns, Identical uses Single's list without those two, Skipped shows only type and
        /// name, and Search adds node, path, site and Url columns.
        /// </summary>
        public enum TableDataFormat { Difference, Single, Identical, Skipped, Search };

        /// <summary>
        /// Created in InitControls only when CheckBoxExists is true, so it stays null when no
        /// checkbox ID was set.
        /// </summary>
        public CheckBox ShowHideCheckBox;

        /// <summary>
        /// A null value here means no checkbox. CheckBoxExists tests this raw field, so an ID set
        /// to an empty string still counts as an existing checkbox.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue("")]
        [Bindable(true)]
        private string checkBoxID = null;
        /// <summary>
        /// Stays null until LoadGrid sets it to 1000, which happens after SetResultCount has
        /// already run.
        /// </summary>
        private int? maxRecordsPerGrid = null;
        /// <summary>
        /// Gets or sets the max records per grid.
        /// </summary>
        /// <value>The max records per grid.</value>
        public int? MaxRecordsPerGrid
        {
            get { return maxRecordsPerGrid; }
            set { maxRecordsPerGrid = value; }
        }

        /// <summary>
        /// Used unquoted as the data-ClassToToggle value of the header toggle and as the prefix of
        /// the id given to each cell.
        /// </summary>
        public string GridID = string.Empty;
        /// <summary>
        /// Holds the DataSet from the last LoadGrid; AppendToCountText reads it, so LoadGrid must
        /// have run first.
        /// </summary>
        private DataSet dsData;

        private TableDataFormat layout = TableDataFormat.Difference;
        /// <summary>
        /// Gets or sets the data format.
        /// </summary>
        /// <value>The data format.</value>
        public TableDataFormat DataFormat
        {
            get { return layout; }
            set { layout = value; }
        }

        /// <summary>
        /// Sets the inner HTML for the overall wrapper.
        /// </summary>
        /// <value>The text.</value>
        public string Text
        {
            set
            {
                messages.InnerHtml = value;
            }
        }

        /// <summary>
        /// Sets an extra class for the overall wrapper.
        /// </summary>
        /// <value>The custom class.</value>
        public string CustomClass
        {
            set
            {
                System.Web.UI.AttributeCollection wrapperAttributes =
                  wrapper.Attributes;
                // Adds a space and then the value, so each set adds a class rather than replacing
                // it: "a" plus "b" gives "a b".
                wrapperAttributes["class"] = wrapperAttributes["class"] + " " + value;
            }
        }

        /// <summary>
        /// messages holds wrapper and errorMessage; wrapper holds the optional checkbox,
        /// accessorWrapper (with insideAccessorWrapper), resultCount and clearFloat.
        /// </summary>
        private Literal resultCount = new Literal();
        private Literal errorMessage = new Literal();
        private Literal clearFloat = new Literal();
        HtmlContainerControl wrapper = new HtmlGenericControl("div");
        private HtmlContainerControl messages = new HtmlGenericControl("div");
        private HtmlContainerControl accessorWrapper = new HtmlGenericControl("div");
        private HtmlContainerControl insideAccessorWrapper = new HtmlGenericControl("div");

        /// <summary>
        /// Gets or sets the check box ID.
        /// </summary>
        /// <value>The check box ID.</value>
        public string CheckBoxID
        {
            // Callers get an empty string for null, while CheckBoxExists still sees the null
            // field.
            get { return checkBoxID ?? string.Empty; }
            set { checkBoxID = value; }
        }

        /// <summary>
        /// Returns the text containing the record count.
        /// </summary>
        /// <value>The count text.</value>
        public string CountText
        {
            // A missing "countText" value reads back as an empty string.
            get { return CMS.Helpers.ValidationHelper.GetString(GetValue("countText"), string.Empty); }
            set
            {
                // Setting appends to the stored text and then to resultCount: with "A" stored,
                // setting "B" stores "AB" and adds "AB" to the count literal.
                SetValue("countText", GetValue("countText") + value);
                resultCount.Text += CountText;
            }
        }

        /// <summary>
        /// Overrides the default load function.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="results"></param>
        public void LoadGrid<T>(IList<T> results)
        {
            // If the conversion gives null, nothing is loaded and the controls keep their previous
            // content.
            DataSet ds = Utils.ToDataSet(results);
            if (ds != null)
            {
                LoadGrid(ds);
            }
        }

        /// <summary>
        /// Loads the grid.
        /// </summary>
        /// <param name="dsDataToLoad">The ds data to load.</param>
        public void LoadGrid(DataSet dsDataToLoad)
        {
            dsData = dsDataToLoad;
            // The count is set before the 1000 default below, so on a first load with no limit set
            // the comparison against null is false and the plain count is shown.
            SetResultCount(dsData.Tables[0].Rows.Count);
            // With the checkbox unchecked, only the count is updated and the table literal is
            // hidden.
            if (!GridShouldBeDisplayed())
            {
                errorMessage.Visible = false;
                return;
            }

			if (maxRecordsPerGrid == null)
			{
				// set a default of 1000
				maxRecordsPerGrid = 1000;
			}

            //Declare a new List property to store Headers for the table
            List<Col> dtCol = new List<Col>();

            //Declare a new StringBuilder property to store row values
            StringBuilder rowsBuilder = new StringBuilder();

            string gridID = GridID;

            //setting css classes
            string viewTDAttr = ToolkitUIGridHelper.GetViewTD();
            // Used for the message column when the row's Type value reports form errors.
            string viewTDAttrMDOnly = "<td data-th=\"*\">";

            //Checkbox for toggling the visibility of the container holding the table itself
            string spanVisibilityToggle = string.Format("<span data-ClassToToggle={0} class='ToolkitUIGridVisible toggleable toggleable-show'> </span>", gridID);

            wrapper.Visible = true;

            //adding headers
            switch (DataFormat)
            {
                case TableDataFormat.Difference:
                    // A column with headerIfColumnNameIsEmpty puts that markup directly into the
                    // header row instead of a th cell.
                    dtCol.Add(new Col { columnName = "RowNumber", headerIfColumnNameIsEmpty = spanVisibilityToggle, css = " class=\"show-narrow\"", addOnCSSClass = "show-narrow" });
                    dtCol.Add(new Col {columnName = string.Empty, headerIfColumnNameIsEmpty = "<span class='EVTENEXGrid Message'> </span>"});
                    dtCol.Add(new Col { columnName = "ObjectType", headerValue = "Object Type" });
                    dtCol.Add(new Col { columnName = "ObjectName", headerValue = "Object Name" });
                    dtCol.Add(new Col { columnName = "IsNew", headerValue = "O" });
                    dtCol.Add(new Col { columnName = "IsUpdated", headerValue = "O", addOnCSSClass = "hideinFormEditMode", css = "<td>" });
                    dtCol.Add(new Col { columnName = "IsDeleted", headerValue = "O", addOnCSSClass = "hideinFormEditMode", css = "<td>" });
                    dtCol.Add(new Col { columnName = "IsSkipped", headerValue = "O", addOnCSSClass = "hide-narrow", css = "<td>" });
                    dtCol.Add(new Col { columnName = "IsIdentical", headerValue = "O", addOnCSSClass = "hide-narrow", css = "<td>" });
                    dtCol.Add(new Col { columnName = "Url" });
                    dtCol.Add(new Col { columnName = "IsExcluded", headerValue = "O", addOnCSSClass = "hide-narrow", css = "<td>" });
                    break;
                case TableDataFormat.Single:
                case TableDataFormat.Identical:
                    // Single and Identical share one case, so only Single gets the row-number and
                    // message columns.
                    if (DataFormat == TableDataFormat.Single)
                    {
                        dtCol.Add(new Col { columnName = "RowNumber", headerIfColumnNameIsEmpty = spanVisibilityToggle, css = " class=\"show-narrow\"", addOnCSSClass = "show-narrow" });
                        dtCol.Add(new Col { columnName = string.Empty, headerIfColumnNameIsEmpty = "<span class='EVTENEXGrid Message'> </span>" });
                    }
                    dtCol.Add(new Col { columnName = "ObjectType", headerValue = "Object Type"});
                    dtCol.Add(new Col { columnName = "ObjectName", headerValue = "Object Name"});
                    dtCol.Add(new Col { columnName = "IsNew", headerValue = "Object Is New?"});
                    dtCol.Add(new Col { columnName = "IsUpdated", headerValue = "Object Is Updated?", addOnCSSClass = "hideinFormEditMode", css="<td>"});
                    dtCol.Add(new Col { columnName = "IsSkipped", headerValue = "IsSkipped", addOnCSSClass = "hide-narrow", css="<td>" });
                    break;
                case TableDataFormat.Skipped:
                    dtCol.Add(new Col { columnName = "ObjectType", headerValue = "Skipped Object Type"});
                    dtCol.Add(new Col { columnName = "ObjectName", headerValue = "ObjectName" });
                    break;
                case TableDataFormat.Search:
                    dtCol.Add(new Col { columnName = string.Empty, headerIfColumnNameIsEmpty = "<span class='EVTENEXGrid Message'> </span>" });
                    dtCol.Add(new Col { columnName = "Type", headerValue = "Type", css = "<td class=\"show-narrow\"" });
                    dtCol.Add(new Col { columnName = "ObjectType", headerValue = "Object Type" });
                    dtCol.Add(new Col { columnName = "ObjectName", headerValue = "Object Name" });
                    dtCol.Add(new Col { columnName = "NodeID", headerValue = "Node ID" });
                    dtCol.Add(new Col { columnName = "NodeAliasPath", headerValue = "NodeAliasPath", css = "<td>"});
                    dtCol.Add(new Col { columnName = "SiteName", headerValue = "Site Name", addOnCSSClass="hideinFormEditMode", css = "<td>" });
                    dtCol.Add(new Col { columnName = "Url", headerValue = "Url"});
                    break;
            }
            // An empty source gives the "No data to display" message instead of a table.
            if (!CMS.Helpers.DataHelper.DataSourceIsEmpty(dsData))
            {
                rowsBuilder.Append("<div class='ToolkitUIGridTable'>");
                rowsBuilder.Append("<table>");

                //create headers
                foreach (Col objCol1 in dtCol)
                {
                    // Header rule: raw markup if set, otherwise a th with headerValue or the
                    // column name, so Difference's Url column gets "<th>Url</th>".
                    if (!string.IsNullOrEmpty(objCol1.headerIfColumnNameIsEmpty))
                    {
                        rowsBuilder.Append(objCol1.headerIfColumnNameIsEmpty);
                    }
                    else
                    {
                        rowsBuilder.AppendFormat("<th>{0}</th>", objCol1.headerValue ?? objCol1.columnName);
                    }
                }

                rowsBuilder.Append("</tr>");

                //initialize variables before accessing database; true if there is a column Type in the datatable result
                bool objectTypeDescriptionColumnFound = false;
                bool objectNodeAliasPathColumnFound = false;
                foreach (System.Data.DataColumn o in dsData.Tables[0].Columns)
                {
                    if (o.ColumnName == "Type")
                    {
                        objectTypeDescriptionColumnFound = true;
                    }
                    if (o.ColumnName == "NodeAliasPath")
                    {
                        objectNodeAliasPathColumnFound = true;
                    }
                }

                int ctr = 0;
                foreach (System.Data.DataRow row in dsData.Tables[0].Rows)
                {
                    if (objectNodeAliasPathColumnFound)
                    {
                        // When NodeAliasPath is present, Type and SiteName are also read, so the
                        // table must contain them or the DataRow indexer throws. Every value is
                        // attribute-encoded.
                        rowsBuilder.AppendFormat("<tr data-path='{0}'; data-query='{1}'; data-server='{2}'>",
                            HttpUtility.HtmlAttributeEncode(Convert.ToString(row["NodeAliasPath"])),
                            HttpUtility.HtmlAttributeEncode(Convert.ToString(row["Type"])),
                            HttpUtility.HtmlAttributeEncode(Convert.ToString(row["SiteName"])));
                    }
                    else
                    {
                        rowsBuilder.Append("<tr>");
                    }

                    //add values within row to the StringBuilder property
                    foreach (Col objCol in dtCol)
                    {
                        // An empty column name marks the message column, which reads no data
                        // column.
                        if (objCol.columnName == string.Empty)
						{
                            // show warning icon
                            if (objectTypeDescriptionColumnFound && row[ "Type" ].ToString().Contains( "_DataDeploymentErrorMessage_FormHasErrors>" ) )
                            {
                                rowsBuilder.Append( viewTDAttrMDOnly );
                            }
                            else
                            {
                                rowsBuilder.Append(viewTDAttr);
                            }
						}
                        else
                        {
                            // Every other Col name must exist in the table. The id pairs the grid
                            // ID with the row counter, so grid "G" row 0 gets "G_0".
                            rowsBuilder.Append(objCol.GetHTML(row[objCol.columnName], gridID + '_' + ctr.ToString()));
                        }
                    }
                    rowsBuilder.Append("</tr>");
                    ctr++;
                    // The counter is increased after each row is written, so with a limit of 1000
                    // the rows numbered 0 to 999 are written before the loop stops.
                    if (ctr == maxRecordsPerGrid)
                    {
                        break;
                    }
                }
                rowsBuilder.Append("</table>");
                rowsBuilder.Append("</div>");
                string displayOverflowMessage = string.Empty;
                // With 1500 rows and a limit of 1000, this gives "Results 1 - 1000 out of 1500 are
                // displayed".
                if (dsData.Tables[0].Rows.Count > maxRecordsPerGrid)
                {
                    displayOverflowMessage = string.Format("<div class='ToolkitUIGridWarning'>Results 1 - {0} out of {1} are displayed</div>", maxRecordsPerGrid, dsData.Tables[0].Rows.Count);
                }
                // The table goes into the errorMessage literal, placed between the helper's header
                // for this grid and its footer with the overflow text.
                errorMessage.Text = ToolkitUIGridHelper.GetHeader(gridID) + rowsBuilder + ToolkitUIGridHelper.GetFooter(displayOverflowMessage);
            }
            else
            {
                //Populate the Literal errorMessage when there is a problem
                errorMessage.Text = "<div class='ToolkitUIGridInvalidInput'>No data to display</div>";
            }
            // Shown both for a table and for the no-data message.
            errorMessage.Visible = true;
        }

        /// <summary>
        /// Sets the result count.
        /// </summary>
        /// <param name="rowCount">The row count.</param>
        private void SetResultCount(int rowCount)
        {
            if (rowCount > maxRecordsPerGrid)
            {
                // Over the limit, 1500 rows with a limit of 1000 gives " 1000 of 1500".
                resultCount.Text = string.Format(" {0} of {1}<div class='clear'></div><br>", maxRecordsPerGrid, rowCount) + CountText;
            }
            else
            {
                // Otherwise the count is followed by "s" unless it is exactly 1: 5 rows give "5",
                // then the clearing div, then "s". In both cases the accumulated CountText is
                // added at the end.
                resultCount.Text = string.Format("{0}<div class='clear'></div>{1}<br>", rowCount, (rowCount != 1) ? "s" : string.Empty) + CountText;
            }
        }

        /// <summary>
        /// Appends to count text.
        /// </summary>
        /// <param name="text">The text.</param>
        public void AppendToCountText(string text)
        {
            // Text is added only when the loaded table has rows.
            if (dsData.Tables[0].Rows.Count > 0)
            {
                resultCount.Text += text;
            }
        }

        /// <summary>
        /// Determines if the grid should be displayed by check the check box.
        /// If no such control/tool exist this simply returns true.
        /// </summary>
        /// <returns></returns>
        public bool GridShouldBeDisplayed()
        {
            // With no checkbox configured, the grid is always shown.
            if (!CheckBoxExists())
            {
                return true;
            }

            // Finds the checkbox only once InitControls has added it to the wrapper. If it is not
            // found, this returns false and the grid is hidden.
            CheckBox checkBox = wrapper.FindControl(this.checkBoxID) as CheckBox;
            return (null != checkBox && checkBox.Checked);
        }

        /// <summary>
        /// Tells you if a check box has been generated or assigned.
        /// </summary>
        /// <returns></returns>
        public bool CheckBoxExists()
        {
            // Tests only for null, so an empty ID still counts as a configured checkbox.
            return (null != this.checkBoxID);
        }

		/// <summary>
		/// Builds the whole control tree. It runs on every load, and LoadGrid's checkbox lookup
		/// depends on it having run.
		/// </summary>
		private void InitControls()
		{
            // do controls instead of loading a huge lump of html
            messages.ID = "messages";
            wrapper.ID = "ToolkitUI"; // do not allow developers to customize
            // Uses += so that classes already added through CustomClass are kept.
            wrapper.Attributes["class"] += " ToolkitUIGrid"; // do not allow developers to customize

			resultCount.ID = "resultCount";
            clearFloat.ID = "clearFloat";
            accessorWrapper.Attributes["class"] = "ToolkitUIAccessorWrapper"; // do not allow developers to customize
            accessorWrapper.Attributes["onClick"] = "toggleWarningMessage(this)"; // do not allow developers to customize
            insideAccessorWrapper.Attributes["class"] = "ToolkitUIAccessor";

			errorMessage.ID = "errorMessage";
			// A static client ID makes the rendered element id "errorMessage" whatever naming
			// container holds the control.
			errorMessage.ClientIDMode = ClientIDMode.Static;

            accessorWrapper.Controls.Add(insideAccessorWrapper);
			if (CheckBoxExists())
			{
                // Recreated on each load with the same ID so that the posted Checked state can be
                // restored. AutoPostBack makes a click submit the page, so LoadGrid can check
                // GridShouldBeDisplayed again.
                ShowHideCheckBox = new CheckBox();
                ShowHideCheckBox.AutoPostBack = true;
                ShowHideCheckBox.EnableViewState = true;
                ShowHideCheckBox.ViewStateMode = ViewStateMode.Enabled;
                ShowHideCheckBox.Visible = true;
                ShowHideCheckBox.ID = checkBoxID;
                // Inserted at index 0 so the checkbox comes before the accessor, the count and the
                // float clearer.
                wrapper.Controls.AddAt(0, ShowHideCheckBox);
			}
            wrapper.Controls.Add(accessorWrapper);
			wrapper.Controls.Add(resultCount);
			wrapper.Controls.Add(clearFloat);
			messages.Controls.Add(wrapper);
			messages.Controls.Add(errorMessage);
			// Only the messages div becomes a child of this web part.
			Controls.Add(messages);
		}

		protected override void OnLoad(EventArgs e)
		{
			InitControls();
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// Writes only the messages subtree.
			messages.RenderControl(writer);
		}

        /// <summary>
        /// Describes a single column of the grid.
        /// </summary>
        private sealed partial class Col
        {
            public string columnName;
            public string headerValue;
            public string headerIfColumnNameIsEmpty;
            public string addOnCSSClass;
            public string css;
        }
    }
}
