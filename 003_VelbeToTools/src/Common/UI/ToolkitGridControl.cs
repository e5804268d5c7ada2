/*
 * Renders a data set as an HTML table inside a web part, with the column layout either chosen by a
 * data format or passed in by the caller. ToolkitGridColumnInfo describes one column and turns a
 * cell value into a formatted td. ToolkitGridControl builds the header, the row attributes and the
 * cells as one string and writes it into a literal. The control tree is built in OnLoad, so when a
 * show/hide check box ID is set, LoadGrid should run after OnLoad, because GridShouldBeDisplayed
 * looks the check box up in that tree. Each load sets the count text; when the grid is shown, rows
 * are capped (1000 unless set) and a warning is added if more exist.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using CMS.PortalControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Data;
using VelbeTo.Core;
using CMS.Helpers;
using CMS.UIControls;

namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// Describes one grid column: how its header is drawn and how GetFormattedValue turns a row
    /// value into a td, chosen by ColumnType, FieldName and ColumnFormat.
    /// </summary>
    public class ToolkitGridColumnInfo
    {
        ///////////////////////////////////////////////////////////////////////
        // Public Properties
        ///////////////////////////////////////////////////////////////////////
        /// <summary>
        /// Allow: CHECKBOX
        /// </summary>
        public string ColumnType { get; set; }
        /// <summary>
        /// Column of the data row read for each cell. An empty string instead makes LoadGrid emit
        /// the row's button cell, and the name is used as the header text when HeaderText is null.
        /// </summary>
        public string FieldName { get; set; }
        public string HeaderText { get; set; }
        /// <summary>
        /// When set, this is emitted verbatim as the whole th element, taking precedence over
        /// HeaderText, CssClass and Sortable.
        /// </summary>
        public string HeaderHtml { get; set; }
        /// <summary>
        /// Picks the cell formatting in GetFormattedValue and is also appended to the cell's class
        /// list; null leaves the value as it is.
        /// </summary>
        public string ColumnFormat { get; set; }
        public string CssClass { get; set; }
        /// <summary>
        /// Only affects generated headers: false adds data-sortable='false' to the th, and headers
        /// taken from HeaderHtml ignore it.
        /// </summary>
        public bool Sortable { get; set; } = true;
        ///////////////////////////////////////////////////////////////////////
        // Public Methods
        ///////////////////////////////////////////////////////////////////////
        public string GetFormattedValue(object value, string id = "")
        {
            // The td class is CssClass plus ColumnFormat. For example, CssClass 'tbl-box right w1'
            // with format TOGGLE yields class="tbl-box right w1 TOGGLE", while a null CssClass
            // leaves a leading space before the format.
            string cssClass = CssClass;
            // Extra markup placed after the value's div inside the cell; only SIZE fills it.
            string div = string.Empty;

            if (ColumnFormat != null)
            {
                cssClass += @" " + ColumnFormat;
                switch (ColumnFormat)
                {
                    // Toggle Details
                    case "TOGGLE":
                        // The field value itself is not used; the cell holds only a zoom button
                        // whose id is the given id. LoadGrid passes that id as GridID_rowIndex,
                        // e.g. grid1_2 for the third row.
                        value = string.Format(@"<a id=""{1}"" class='toggleDetailsButton toggleDetails' href='#'><span class='glyphicon glyphicon-zoom-in'></span></a>", value, id);
                        break;
                    // File size
                    case "SIZE":
                        // Keeps the raw value in a div with class 'hide' next to the formatted
                        // one, so the unformatted number stays in the cell markup.
                        div = @"<div style='display:inline-block;margin-left:2px;' class='hide'>" + value?.ToString() + @"</div>";
                        // Formats through FileSizeFormatProvider with its custom 'fs' format.
                        value = string.Format(new FileSizeFormatProvider(), "{0:fs}", value);
                        break;
                    // Display date times in local time
                    case "DATETIME":
                        // Expects a DateTime value, which is converted to local time before being
                        // written.
                        value = ((DateTime)value).ToLocalTime();
                        // A value equal to DateTime.MinValue after conversion is shown as an empty
                        // cell.
                        if ((DateTime)value == DateTime.MinValue)
                        {
                            value = string.Empty;
                        }
                        break;
                    // Encode HTML
                    case "ENCODED":
                        value = HTMLHelper.HTMLEncode(value.ToString());
                        break;
                    default:
                        // Any other format encodes the value only when its text contains '<span',
                        // matched case-insensitively through ToLower; other text goes out as raw
                        // HTML.
                        if (!string.IsNullOrEmpty(value.ToString()) && value.ToString().ToLower().Contains("<span"))
                        {
                            value = HTMLHelper.HTMLEncode(value.ToString());
                        }
                        break;
                }
            }

            // There is no class attribute at all when both CssClass and ColumnFormat are null.
            string cssClassAttribute = (cssClass != null) ? @" class=""" + cssClass + @"""" : string.Empty;

            // Produces the td, then a div holding the value, then the extra div from SIZE.
            return string.Format("<td {1}><div style='display: inline-block;'>{0}</div>{2}</td>", value, cssClassAttribute, div);
        }
    }
    /// <summary>
    /// EVTENEXGrid Control Class
    /// </summary>
    [DefaultProperty("Text")]
    [ToolboxData("<{0}:EVTENEXGrid runat=server></{0}:EVTENEXGrid>")]
    public class ToolkitGridControl : CMSAbstractWebPart
    {
        ///////////////////////////////////////////////////////////////////////
        // Private Properties
        ///////////////////////////////////////////////////////////////////////
        [Category("Appearance")]
        [Bindable(true)]
        [DefaultValue("")]
        private string checkBoxID = null;
        /// <summary>
        /// Row cap for the rendered table; it stays null until LoadGrid fills in 1000 on the first
        /// displayed load.
        /// </summary>
        private int? maxRecordsPerGrid = null;
        /// <summary>
        /// The data set from the most recent LoadGrid; only its first table is read.
        /// </summary>
        private DataSet gridDataSource = null;
        private string tableDataItemName = null;
        private string tableDataItemNamePlural = null;
        /// <summary>
        /// Selects the built-in column layout used by LoadGrid(DataSet).
        /// </summary>
        private TableDataFormat dataFormat;
        ///////////////////////////////////////////////////////////////////////
        // Public Properties
        ///////////////////////////////////////////////////////////////////////
        public CheckBox ShowHideCheckBox;
        /// <summary>
        /// Prefixes the toggle anchor ids and the header's select-all check box id ({GridID}_all),
        /// and is passed to the header helper.
        /// </summary>
        public string GridID = string.Empty;
        public int? MaxRecordsPerGrid { get { return this.maxRecordsPerGrid; } set { this.maxRecordsPerGrid = value; } }
        public TableDataFormat DataFormat { get { return this.dataFormat; } set { this.dataFormat = value; } }
        /// <summary>
        /// Stored as a web part property and appended after the generated count sentence by
        /// SetCountText.
        /// </summary>
        public string CountText
        {
            get
            {
                return ValidationHelper.GetString(this.GetValue("CountText"), string.Empty);
            }
            set
            {
                // The setter appends the new text to the stored value rather than replacing it.
                this.SetValue("CountText", this.GetValue("CountText")?.ToString() + value);
                // Appends the whole trimmed stored text, so setting 'a' and then 'b' adds 'a' and
                // then 'ab' to the literal.
                this.literalCount.Text += this.CountText.Trim();
            }
        }
        /// <summary>
        /// Replaces the content of the outer boundary div with the given HTML.
        /// </summary>
        public string Text { set { this.divBoundary.InnerHtml = value; } }
        /// <summary>
        /// Adds a class to the visibility container and keeps any classes already there.
        /// </summary>
        public string CustomClass { set { System.Web.UI.AttributeCollection attributes = this.divVisibilityBoundary.Attributes; attributes["class"] = attributes["class"] + @" " + value; } }
        ///////////////////////////////////////////////////////////////////////
        // Public Properties - Set Dynamically
        ///////////////////////////////////////////////////////////////////////
        public string CheckBoxID { get { return this.checkBoxID ?? string.Empty; } set { this.checkBoxID = value; } }
        /// <summary>
        /// Singular noun used in the count and empty texts; 'File' when unset.
        /// </summary>
        public string ItemName { get { return this.tableDataItemName ?? "File"; } set { this.tableDataItemName = value; } }
        /// <summary>
        /// Defaults to ItemName plus 's', e.g. 'Files'; set it for irregular plurals.
        /// </summary>
        public string ItemNamePlural { get { return this.tableDataItemNamePlural ?? this.ItemName + "s"; } set { this.tableDataItemNamePlural = value; } }
        /// <summary>
        /// Holds the 'N Files were found below.' sentence.
        /// </summary>
        private Literal literalCount = new Literal();
        private Literal literalText = new Literal();
        /// <summary>
        /// Receives the whole table markup or the empty message; hidden when the grid should not be
        /// displayed.
        /// </summary>
        private Literal literalData = new Literal();
        /// <summary>
        /// Outer div written by Render; it contains the visibility container and the data literal.
        /// </summary>
        private HtmlContainerControl divBoundary = new HtmlGenericControl("div");
        /// <summary>
        /// Holds the optional check box, the toggle text, the count and the text literal.
        /// </summary>
        private HtmlContainerControl divVisibilityBoundary = new HtmlGenericControl("div");
        private HtmlContainerControl divVisibilityText = new HtmlGenericControl("div");
        private HtmlContainerControl divVisibilityArrow = new HtmlGenericControl("div");
        ///////////////////////////////////////////////////////////////////////
        // Public Methods
        ///////////////////////////////////////////////////////////////////////
        public void LoadGrid<T>(IList<T> results)
        {
            // Converts the list through Utils.ToDataSet. When that gives null, nothing is loaded
            // and the grid keeps its earlier content.
            var dataSet = Utils.ToDataSet(results);
            if (dataSet != null)
            {
                this.LoadGrid(dataSet);
            }
        }
        public void LoadGrid<T>(IList<T> results, List<ToolkitGridColumnInfo> columns)
        {
            // Same conversion, but the caller's columns are used instead of a DataFormat layout.
            var dataSet = Utils.ToDataSet(results);
            if (dataSet != null)
            {
                this.LoadGrid(dataSet, columns);
            }
        }
        public void LoadGrid(DataSet dsDataToLoad)
        {
            // Builds the column set from DataFormat. Other matches no case, so the list stays
            // empty and the table gets no headers or cells.
            List<ToolkitGridColumnInfo> columns = new List<ToolkitGridColumnInfo>();
            // Header cell holding a check box with id {GridID}_all, placed over the toggle column
            // in the Difference and Single layouts.
            string headerDiv = string.Format(@"<th class='tbl-box right w1'><div class='float-left' data-toggle='tooltip' title='Show/Hide Results'><input id='{0}_all' type='checkbox' checked=true /></div></th>", this.GridID);
            switch (this.DataFormat)
            {
                case TableDataFormat.Difference:
                    // Result is bound twice in this layout: here as the TOGGLE button, and later
                    // as the encoded Status text.
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Result", HeaderHtml = headerDiv, CssClass = "tbl-box right w1", ColumnFormat = "TOGGLE" });
                    // The row's box selects it for the deployment dialog.
                    columns.Add(new ToolkitGridColumnInfo { ColumnType = "CHECKBOX" });
                    // An empty FieldName marks the cell that LoadGrid fills with the view and
                    // exclude buttons.
                    columns.Add(new ToolkitGridColumnInfo { FieldName = string.Empty, HeaderHtml = "<th><span></span></th>" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "FullName", HeaderText = "Name", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Type", HeaderText = "Type", CssClass = "tbl-box left w_130", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Size", HeaderText = "Source Size", ColumnFormat = "SIZE" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "TimeStamp", HeaderText = "Source Date", ColumnFormat = "DATETIME", CssClass = "tbl-box center w_170" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "RightTimeStamp", HeaderText = "Destination Date", ColumnFormat = "DATETIME", CssClass = "tbl-box center w_170" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Hash", HeaderText = "Source Checksum", ColumnFormat = "ENCODED", CssClass = "tbl-box center w_170" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "RightHash", HeaderText = "Destination Checksum", ColumnFormat = "ENCODED", CssClass = "tbl-box center w_170" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Result", HeaderText = "Status", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "RightSize", HeaderText = "Destination Size", ColumnFormat = "SIZE", CssClass = "tbl-box center w_170" });
                    break;
                case TableDataFormat.Single:
                case TableDataFormat.Identical:
                    // Single adds the toggle, select and button columns before the shared ones;
                    // Identical gets only the shared five.
                    if (this.DataFormat == TableDataFormat.Single)
                    {
                        columns.Add(new ToolkitGridColumnInfo { FieldName = "Result", HeaderHtml = headerDiv, CssClass = "tbl-box right w1", ColumnFormat = "TOGGLE" });
                        columns.Add(new ToolkitGridColumnInfo { ColumnType = "CHECKBOX" });
                        columns.Add(new ToolkitGridColumnInfo { FieldName = string.Empty, HeaderHtml = "<th><span></span></th>" });
                    }
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "FullName", HeaderText = "Name", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Type", HeaderText = "Type", CssClass = "tbl-box left w_130", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Size", HeaderText = "Size", ColumnFormat = "SIZE" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "TimeStamp", HeaderText = "Date", ColumnFormat = "DATETIME", CssClass = "tbl-box center w_170" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Hash", HeaderText = "Checksum", ColumnFormat = "ENCODED", CssClass = "tbl-box center w_170" });
                    break;
                case TableDataFormat.Skipped:
                    // Skipped rows are read from Name and Reason, not FullName.
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Name", HeaderText = "Name", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Reason", HeaderText = "Reason", ColumnFormat = "ENCODED" });
                    break;
                case TableDataFormat.Search:
                    // The fields of a search hit (the results page's rows).
                    columns.Add(new ToolkitGridColumnInfo { FieldName = string.Empty, HeaderHtml = "<th><span></span></th>" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "FullName", HeaderText = "Name", CssClass = "tbl-box left w_150", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Type", HeaderText = "Type", CssClass = "tbl-box left w_130", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "ResultWeight", HeaderText = "Weight", CssClass = "tbl-box center w_130", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Count", HeaderText = "Matches", CssClass = "tbl-box center w_130", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "Context", HeaderText = "Found in", ColumnFormat = "ENCODED" });
                    columns.Add(new ToolkitGridColumnInfo { FieldName = "TimeStamp", HeaderText = "Date", ColumnFormat = "DATETIME", CssClass = "tbl-box center w_170" });
                    break;
            }
            this.LoadGrid(dsDataToLoad, columns);
        }
        public void LoadGrid(DataSet dsDataToLoad, List<ToolkitGridColumnInfo> columns)
        {
            // The data set must contain at least one table, since Tables[0] is read directly here
            // and below.
            this.gridDataSource = dsDataToLoad;
            // This runs before the 1000 default below. With MaxRecordsPerGrid still null, the
            // 'count > max' test is false, so the plain count sentence is used even for 1500 rows.
            this.SetCountText(this.gridDataSource.Tables[0].Rows.Count);
            // With a show/hide check box configured, the table is built only while the box is
            // checked; the count text stays set either way.
            if (!this.GridShouldBeDisplayed())
            {
                this.literalData.Visible = false;
                return;
            }
            if (!this.MaxRecordsPerGrid.HasValue)
            {
                this.MaxRecordsPerGrid = 1000;
            }
            StringBuilder gridContents = new StringBuilder();
            // Button cell for rows, built from the helper's view and exclude buttons inside a
            // 150px div.
            StringBuilder gridControls = new StringBuilder(@"<td><div style=""width:150px"">");
            gridControls.Append(ToolkitUIGridHelper.GetViewButton());
            gridControls.Append(ToolkitUIGridHelper.GetExcludeButton());
            gridControls.Append(@"</div></td>");
            // Empty 50px cell used instead of the buttons for rows whose Status contains a link.
            string gridControlsExcludeOnly = @"<td><div style=""width:50px""></div></td>";
            this.divVisibilityBoundary.Visible = true;
            // DataHelper.DataSourceIsEmpty decides between building the table and showing the 'No
            // ... found.' message.
            if (!DataHelper.DataSourceIsEmpty(this.gridDataSource))
            {
                gridContents.Append("<table>");
                gridContents.Append("<thead><tr>");
                foreach (ToolkitGridColumnInfo column in columns)
                {
                    // Header pass: check box columns get a blank centred th, HeaderHtml is copied
                    // as is, and the others get a span with HeaderText or, failing that,
                    // FieldName.
                    if (column.ColumnType == "CHECKBOX")
                    {
                        gridContents.Append(@"<th class=""tbl-box center"">&nbsp;</th>");
                    }
                    else if (!string.IsNullOrEmpty(column.HeaderHtml))
                    {
                        gridContents.Append(column.HeaderHtml);
                    }
                    else
                    {
                        gridContents.AppendFormat("<th class=\"{1}\" {2}><span>{0}</span></th>", column.HeaderText ?? column.FieldName, column.CssClass, column.Sortable ? string.Empty : "data-sortable='false'");
                    }
                }
                gridContents.Append("</tr></thead><tbody>");
                bool headerContainsDropdownToggle = false;
                bool hasPostId = false;
                bool hasObjectId = false;
                // Scans the first table's column names once to choose the row attributes and the
                // rule for the button cell.
                foreach (DataColumn col in this.gridDataSource.Tables[0].Columns)
                {
                    // A Status column turns on the per-row link test for the button cell.
                    if (col.ColumnName == "Status") { headerContainsDropdownToggle = true; }
                    // NodeAliasPath rows also need NodeGUID and NodeId columns, which are read
                    // below.
                    if (col.ColumnName == "NodeAliasPath") { hasPostId = true; }
                    // A compare result row carries its object's type and the IDs on both sites, which
                    // the client script sends to the details dialog.
                    if (col.ColumnName == "TypeAndId") { hasObjectId = true; }
                }
                // Zero-based count of rows written; it builds each toggle id and drives the row
                // cap.
                long i = 0;
                foreach (DataRow row in this.gridDataSource.Tables[0].Rows)
                {
                    // NodeAliasPath wins when both it and TypeAndId are present; each attribute
                    // value is HTML-encoded.
                    if (hasPostId)
                    {
                        gridContents.AppendFormat(@"<tr data-tr-id=""{0}"" data-nodeguid=""{1}"" data-nodeid=""{2}"">", HTMLHelper.HTMLEncode(row["NodeAliasPath"].ToString()), HTMLHelper.HTMLEncode(row["NodeGUID"].ToString()), HTMLHelper.HTMLEncode(row["NodeId"].ToString()));
                    }
                    else if (hasObjectId)
                    {
                        // The table needs Type, Id, RightObjectId and FullName columns here; a
                        // missing one makes the DataRow indexer throw.
                        gridContents.AppendFormat(@"<tr data-type=""{0}"" data-id=""{1}"" data-rightid=""{2}"" data-name=""{3}"">", HTMLHelper.HTMLEncode(row["Type"].ToString()), HTMLHelper.HTMLEncode(row["Id"].ToString()), HTMLHelper.HTMLEncode(row["RightObjectId"].ToString()), HTMLHelper.HTMLEncode(row["FullName"].ToString()));
                    }
                    else
                    {
                        gridContents.Append("<tr>");
                    }
                    // Cells follow the order of the columns list, matching the header pass.
                    foreach (ToolkitGridColumnInfo column in columns)
                    {
                        if (column.ColumnType == "CHECKBOX")
                        {
                            gridContents.Append(@"<td class=""tbl-box center w1""><div style='display: inline-block;'><input type='checkbox' class='deploySelect' /></div></td>");
                        }
                        else if (column.FieldName == string.Empty)
                        {
                            // Status is read only when that column exists; a Status value
                            // containing 'href' gets the empty cell instead of the buttons.
                            if (headerContainsDropdownToggle && row["Status"].ToString().Contains(@"href"))
                            {
                                gridContents.Append(gridControlsExcludeOnly);
                            }
                            else
                            {
                                gridContents.Append(gridControls);
                            }
                        }
                        else
                        {
                            // Each bound column must exist in the table. The id is GridID, an
                            // underscore and the row index.
                            gridContents.Append(column.GetFormattedValue(row[column.FieldName], this.GridID + "_" + i.ToString()));
                        }
                    }
                    gridContents.Append("</tr>");
                    i++;
                    // The cap is checked after a row is written, so with a cap of 1000 the loop
                    // writes rows 0 to 999 and stops.
                    if (i == this.MaxRecordsPerGrid)
                    {
                        break;
                    }
                }
                gridContents.Append("</tbody></table>");
                string countWarning = string.Empty;
                // For 1500 rows and a cap of 1000, the footer shows 'Only Showing 1000 of 1500.'
                // in red.
                if (this.gridDataSource.Tables[0].Rows.Count > this.MaxRecordsPerGrid)
                {
                    countWarning = string.Format("<span style =\"color:red\">Only Showing {0} of {1}.</span><br /><br />", this.MaxRecordsPerGrid, this.gridDataSource.Tables[0].Rows.Count);
                }
                // The helper's header, the table and the helper's footer with the warning are
                // joined into the literal.
                this.literalData.Text = ToolkitUIGridHelper.GetHeader(this.GridID) + gridContents + ToolkitUIGridHelper.GetFooter(countWarning);
            }
            else
            {
                // With the default names this reads 'No Files found.'
                this.literalData.Text = "<strong>No " + ItemNamePlural + " found.</strong>";
            }
            this.literalData.Visible = true;
        }
        /// <summary>
        /// Called within LoadGrid() to set the "13 Files were found below" type text
        /// </summary>
        /// <param name="count"></param>
        private void SetCountText(int count)
        {
            // With count 1500 and cap 1000 this gives 'The next 1000 of 1500 Files were found
            // below.'; a null cap makes this test false.
            if (count > this.MaxRecordsPerGrid)
            {
                this.literalCount.Text = string.Format("The next {0} of {1} {2} were found below.", this.MaxRecordsPerGrid, count, this.ItemNamePlural) + this.CountText;
            }
            else
            {
                // ItemName is used only for exactly one row, e.g. '1 File were found below.', and
                // the plural for zero or more than one; CountText is added after the sentence.
                this.literalCount.Text = string.Format("{0} {1} were found below.", count, count == 1 ? this.ItemName : this.ItemNamePlural) + this.CountText;
            }
        }
        public void AppendToCountText(string text)
        {
            // Encodes the text and changes only the literal, not the stored CountText; the next
            // SetCountText overwrites it.
            this.literalCount.Text += HTMLHelper.HTMLEncode(text);
        }
        public bool GridShouldBeDisplayed()
        {
            if (!this.CheckBoxExists())
            { // If we don't have a check box set, return true
                return true;
            }
            // The check box is looked up inside the visibility container, where
            // InitializeComponent adds it during OnLoad. If the lookup runs before that, or finds
            // something that is not a CheckBox, the grid is hidden.
            CheckBox checkBox = this.divVisibilityBoundary.FindControl(this.checkBoxID) as CheckBox;
            return checkBox != null && checkBox.Checked;
        }
        public bool CheckBoxExists()
        {
            return this.checkBoxID != null;
        }
        ///////////////////////////////////////////////////////////////////////
        // Private Methods
        ///////////////////////////////////////////////////////////////////////

        /// <summary>
        /// Initialize custom javascript, css and server controls
        /// </summary>
        private void InitializeComponent()
        {
            // Initiaze other controls
            this.divBoundary.ID = "divGridBoundary";
            this.divVisibilityBoundary.ID = "divGridContainer";

            System.Web.UI.AttributeCollection attributes = this.divVisibilityBoundary.Attributes;
            attributes["class"] = attributes["class"] + " toolkitGridContainer";

            this.literalCount.ID = "litGridCount";
            this.literalText.ID = "litGridText";
            this.divVisibilityText.Attributes["class"] = "toolkitGridVisibilityText";
            this.divVisibilityText.Attributes["onclick"] = "ToggleGrid()";
            this.divVisibilityArrow.Attributes["class"] = "toolkitGridVisibilityArrow";
            this.literalData.ID = "litGridData";
            this.literalData.ClientIDMode = System.Web.UI.ClientIDMode.Static;

            this.divVisibilityText.Controls.Add(this.divVisibilityArrow);

            // Add to page
            if (this.CheckBoxExists())
            {
                this.ShowHideCheckBox = new CheckBox { AutoPostBack = true, EnableViewState = true, ViewStateMode = System.Web.UI.ViewStateMode.Enabled, Visible = true, ID = this.checkBoxID };
                this.divVisibilityBoundary.Controls.AddAt(0, this.ShowHideCheckBox);
            }
            this.divVisibilityBoundary.Controls.Add(this.divVisibilityText);
            this.divVisibilityBoundary.Controls.Add(this.literalCount);
            this.divVisibilityBoundary.Controls.Add(this.literalText);
            this.divBoundary.Controls.Add(this.divVisibilityBoundary);
            this.divBoundary.Controls.Add(this.literalData);

            if (!string.IsNullOrEmpty(this.CssClass))
            {
                this.divBoundary.Attributes.Add("class", this.CssClass);
            }
            this.Controls.Add(this.divBoundary);
        }
        /// <summary>
        /// Builds the control tree when the control loads.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // Builds the tree on every load. The optional auto-postback check box comes first,
            // then the toggle text with its arrow, then the count and text literals, all inside
            // the visibility container. The data literal follows it inside the boundary div, keeps
            // the static id litGridData, and the boundary takes the web part's CssClass.
            this.InitializeComponent();
        }

        /// <summary>
        /// Render this control to the output parameter specified.
        /// </summary>
        /// <param name="writer">HTML writer</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // Writes only the boundary div, which holds the whole tree built in
            // InitializeComponent.
            this.divBoundary.RenderControl(writer);
        }
        /// <summary>
        /// Picks the column layout in LoadGrid(DataSet); Other has no layout there.
        /// </summary>
        public enum TableDataFormat
        {
            Difference,
            Single,
            Identical,
            Skipped,
            Search,
            Other
        }
    }

}
