// Stand-in for Kentico CMS (CMS.FormControls): the filter form of a list, laid out like an editing form (one
// labelled form control per field, Fields="Column|Caption|Control;..." as on UIForm), whose submit button
// applies the filter instead of saving: WhereCondition joins the where conditions that the field controls
// return (GetWhereCondition), each in parentheses, with AND; then OnFilterChanged fires.
using System;
using System.Linq;

namespace CMS.FormControls
{
    public partial class FilterForm : BasicForm
    {
        public string Fields { get; set; }

        /// <summary>The where condition of the last applied filter (empty before one is applied, or when no field filters).</summary>
        public string WhereCondition { get; private set; } = string.Empty;

        public event EventHandler OnFilterChanged;

        protected override void OnInit(EventArgs e)
        {
            CreateLayout();
            SubmitButton.Text = "Filter";
            foreach (string[] field in (Fields ?? string.Empty).Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(f => f.Split('|').Select(p => p.Trim()).ToArray()).Where(p => p[0].Length > 0))
            {
                AddField(field[0], field.Length > 1 && field[1].Length > 0 ? field[1] : field[0], field.Length > 2 ? field[2] : null);
            }
            base.OnInit(e);
        }

        protected override void Submit()
        {
            WhereCondition = string.Join(" AND ", FieldControls.Select(f => f.Value.GetWhereCondition())
                .Where(w => !string.IsNullOrWhiteSpace(w)).Select(w => "(" + w + ")"));
            OnFilterChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
