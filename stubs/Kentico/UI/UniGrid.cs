// Stand-in for Kentico CMS (CMS.UIControls): UniGrid, the list of the store's objects of one object type.
// Markup properties:
//   ObjectType="velbeto.toolkitsite"  the object type (or class name) listed
//   Columns="Source|Caption|ExternalSourceName;..."  the columns in order; a column with an external
//       source name shows what OnExternalDataBound(grid, externalSourceName, value) returns (as HTML),
//       the others show the encoded value. Without Columns: the type's display name column.
//   Actions="Name|Caption|ArgumentColumn;..."  the row buttons in order; each posts back and raises
//       OnAction(name, argument), the argument being the row's ArgumentColumn value (default: its ID).
//       After the handlers, "delete" deletes the row's object and "edit" opens EditActionUrl.
//   EditActionUrl="~/Page.aspx?objectid={0}"  opened by "edit" with {0} = the row's ID
//   OrderBy="Column [DESC], ..."   WhereCondition="T-SQL condition" (a filter: FilteredZeroRowsText applies)
//   HideControlForZeroRows, ZeroRowsText, FilteredZeroRowsText
//   ExtenderClassName="Namespace.Type, Assembly"  a ControlExtender<UniGrid> attached in OnInit
// The data is loaded in PreRender (after any action), then OnAfterDataReload fires.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.DataEngine;
using CMS.ExtendedControls;
using CMS.Helpers;

namespace CMS.UIControls
{
    public delegate void OnActionEventHandler(string actionName, object actionArgument);

    public delegate object OnExternalDataBoundEventHandler(object sender, string sourceName, object parameter);

    public delegate void OnAfterDataReloadEventHandler();

    public partial class UniGrid : WebControl, INamingContainer, IPostBackEventHandler
    {
        private List<BaseInfo> rows = new List<BaseInfo>();
        private List<string[]> cells = new List<string[]>();
        private int forcedNumberOfResults = -1;

        public UniGrid() : base(HtmlTextWriterTag.Div) { CssClass = "unigrid"; }

        public string ObjectType { get; set; }
        public string Columns { get; set; }
        public string Actions { get; set; }
        public string EditActionUrl { get; set; }
        public string OrderBy { get; set; }
        public string WhereCondition { get; set; }
        public string ExtenderClassName { get; set; }
        public bool HideControlForZeroRows { get; set; }
        public string ZeroRowsText { get; set; } = "No data found.";
        public string FilteredZeroRowsText { get; set; } = "No data found.";

        /// <summary>The number of results: the one set, else the number of rows loaded.</summary>
        public int PagerForceNumberOfResults
        {
            get => forcedNumberOfResults >= 0 ? forcedNumberOfResults : rows.Count;
            set => forcedNumberOfResults = value;
        }

        public event OnActionEventHandler OnAction;
        public event OnExternalDataBoundEventHandler OnExternalDataBound;
        public event OnAfterDataReloadEventHandler OnAfterDataReload;

        private bool IsFiltered => !string.IsNullOrWhiteSpace(WhereCondition);

        private string ObjectTypeName => InfoStore.ResolveObjectType(ObjectType) ?? throw new InvalidOperationException("UniGrid '" + ID + "' has no ObjectType.");

        private static List<string[]> Parse(string list) =>
            (list ?? string.Empty).Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(item => item.Split('|').Select(p => p.Trim()).ToArray()).Where(p => p[0].Length > 0).ToList();

        private static string Part(string[] parts, int index) => parts.Length > index && parts[index].Length > 0 ? parts[index] : null;

        /// <summary>Source, caption and external source name of each column.</summary>
        private List<string[]> ColumnList()
        {
            var columns = Parse(Columns);
            if (columns.Count > 0) return columns;
            ObjectTypeInfo type = InfoStore.GetType(ObjectTypeName);
            string column = type?.DisplayNameColumn ?? type?.CodeNameColumn ?? type?.IDColumn;
            return column == null ? new List<string[]>() : new List<string[]> { new[] { column } };
        }

        protected override void OnInit(EventArgs e)
        {
            if (!string.IsNullOrEmpty(ExtenderClassName)) ControlExtenderLoader.Attach(this, ExtenderClassName);
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ReloadData();
        }

        /// <summary>Loads the objects, works out the cells (raising OnExternalDataBound), then raises OnAfterDataReload.</summary>
        public void ReloadData()
        {
            IEnumerable<BaseInfo> found = InfoStore.All(ObjectTypeName);
            if (IsFiltered) found = CMS.DataEngine.WhereCondition.Filter(found, WhereCondition);
            IOrderedEnumerable<BaseInfo> ordered = null;
            foreach (string[] order in (OrderBy ?? string.Empty).Split(',').Select(o => o.Trim().Split(' ')).Where(o => o[0].Length > 0))
            {
                string column = order[0];
                bool descending = order.Length > 1 && order[order.Length - 1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
                Func<BaseInfo, object> key = o => o.GetValue(column);
                ordered = ordered == null
                    ? (descending ? found.OrderByDescending(key, ValueComparer.Instance) : found.OrderBy(key, ValueComparer.Instance))
                    : (descending ? ordered.ThenByDescending(key, ValueComparer.Instance) : ordered.ThenBy(key, ValueComparer.Instance));
            }
            rows = (ordered ?? found).ToList();

            var columns = ColumnList();
            cells = rows.Select(row => columns.Select(column =>
            {
                // An empty column comes as DBNull, as from a data row
                object value = row.GetValue(column[0]) ?? DBNull.Value;
                string external = Part(column, 2);
                if (external == null) return HttpUtility.HtmlEncode(ValidationHelper.GetString(value, string.Empty));
                object shown = OnExternalDataBound != null ? OnExternalDataBound(this, external, value) : value;
                return ValidationHelper.GetString(shown, string.Empty);
            }).ToArray()).ToList();

            OnAfterDataReload?.Invoke();
        }

        /// <summary>The action argument of the row: its value of the column, else its ID.</summary>
        private static string ArgumentOf(BaseInfo row, string argumentColumn) =>
            ValidationHelper.GetString(argumentColumn == null ? row.ObjectID : row.GetValue(argumentColumn), string.Empty);

        /// <summary>A row action: "name|argument".</summary>
        public void RaisePostBackEvent(string eventArgument)
        {
            int separator = eventArgument.IndexOf('|');
            if (separator < 0) return;
            string actionName = eventArgument.Substring(0, separator);
            string argument = eventArgument.Substring(separator + 1);
            OnAction?.Invoke(actionName, argument);
            if (actionName.Equals("delete", StringComparison.OrdinalIgnoreCase))
            {
                string argumentColumn = Parse(Actions).Where(a => a[0].Equals(actionName, StringComparison.OrdinalIgnoreCase)).Select(a => Part(a, 2)).FirstOrDefault();
                InfoStore.All(ObjectTypeName).FirstOrDefault(o => ArgumentOf(o, argumentColumn) == argument)?.Delete();
            }
            else if (actionName.Equals("edit", StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(EditActionUrl))
            {
                URLHelper.Redirect(string.Format(EditActionUrl, HttpUtility.UrlEncode(argument)));
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (rows.Count == 0 && HideControlForZeroRows && !IsFiltered)
            {
                if (!string.IsNullOrEmpty(ZeroRowsText)) writer.Write("<div class=\"unigrid-zero-rows\">" + ZeroRowsText + "</div>");
                return;
            }
            base.Render(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            var columns = ColumnList();
            var actions = Parse(Actions);
            writer.Write("<table class=\"table table-hover\"><thead><tr>");
            if (actions.Count > 0) writer.Write("<th class=\"unigrid-actions-header\">Actions</th>");
            foreach (string[] column in columns) writer.Write("<th>" + HttpUtility.HtmlEncode(Part(column, 1) ?? column[0]) + "</th>");
            writer.Write("</tr></thead><tbody>");
            for (int i = 0; i < rows.Count; i++)
            {
                writer.Write("<tr>");
                if (actions.Count > 0)
                {
                    writer.Write("<td class=\"unigrid-actions\">");
                    foreach (string[] action in actions)
                    {
                        string argument = ArgumentOf(rows[i], Part(action, 2));
                        string confirm = action[0].Equals("delete", StringComparison.OrdinalIgnoreCase) ? " onclick=\"return confirm('Do you really want to delete this object?');\"" : string.Empty;
                        writer.Write("<a class=\"unigrid-action unigrid-action-" + HttpUtility.HtmlAttributeEncode(action[0]) + "\"" + confirm + " href=\""
                            + HttpUtility.HtmlAttributeEncode(Page.ClientScript.GetPostBackClientHyperlink(this, action[0] + "|" + argument)) + "\">"
                            + HttpUtility.HtmlEncode(Part(action, 1) ?? action[0]) + "</a> ");
                    }
                    writer.Write("</td>");
                }
                foreach (string cell in cells[i]) writer.Write("<td>" + cell + "</td>");
                writer.Write("</tr>");
            }
            writer.Write("</tbody></table>");
            if (rows.Count == 0)
            {
                string text = IsFiltered ? FilteredZeroRowsText : ZeroRowsText;
                if (!string.IsNullOrEmpty(text)) writer.Write("<div class=\"unigrid-zero-rows\">" + text + "</div>");
            }
        }

        /// <summary>Orders values of mixed types: nulls first, then numbers, dates and text as themselves.</summary>
        private sealed class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || y == null) return x == null ? (y == null ? 0 : -1) : 1;
                if (x.GetType() == y.GetType() && x is IComparable comparable) return comparable.CompareTo(y);
                return string.Compare(ValidationHelper.GetString(x, string.Empty), ValidationHelper.GetString(y, string.Empty), StringComparison.OrdinalIgnoreCase);
            }
        }
    }
}
