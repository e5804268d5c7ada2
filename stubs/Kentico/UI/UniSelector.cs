// Stand-in for Kentico CMS (CMS.FormControls): the object selector of the editing forms, a drop-down list
// of the store's objects of one object type (by display name). Its value is the chosen object's value of
// ReturnColumnName (default: its ID); with AllowEmpty, a first item stands for no object (value "").
// A form field names it through an .ascx whose control inherits UniSelector and sets these properties.
using System;
using System.Linq;
using System.Web.UI.WebControls;
using CMS.DataEngine;
using CMS.Helpers;

namespace CMS.FormControls
{
    public partial class UniSelector : FormEngineUserControl
    {
        private DropDownList list;

        /// <summary>The object type (or class name) of the objects offered.</summary>
        public string ObjectType { get; set; }

        /// <summary>The column whose value the selector returns; the type's ID column when not set.</summary>
        public string ReturnColumnName { get; set; }

        public bool AllowEmpty { get; set; }

        public string EmptyText { get; set; } = "(none)";

        protected override void CreateChildControls()
        {
            list = new DropDownList { ID = "drpObjects", CssClass = "form-control" };
            string objectType = InfoStore.ResolveObjectType(ObjectType) ?? throw new InvalidOperationException("The selector '" + ID + "' has no ObjectType.");
            ObjectTypeInfo type = InfoStore.GetType(objectType);
            string textColumn = type?.DisplayNameColumn ?? type?.CodeNameColumn ?? type?.IDColumn;
            string valueColumn = ReturnColumnName ?? type?.IDColumn;
            if (AllowEmpty) list.Items.Add(new ListItem(EmptyText, string.Empty));
            foreach (BaseInfo info in InfoStore.All(objectType).OrderBy(o => ValidationHelper.GetString(o.GetValue(textColumn), string.Empty), StringComparer.OrdinalIgnoreCase))
            {
                list.Items.Add(new ListItem(ValidationHelper.GetString(info.GetValue(textColumn), string.Empty), ValidationHelper.GetString(info.GetValue(valueColumn), string.Empty)));
            }
            Controls.Add(list);
        }

        /// <summary>The chosen value; setting a value that no item has leaves nothing chosen.</summary>
        public override object Value
        {
            get { EnsureChildControls(); return list.SelectedValue; }
            set
            {
                EnsureChildControls();
                string text = ValidationHelper.GetString(value, string.Empty);
                list.ClearSelection();
                ListItem item = list.Items.Cast<ListItem>().FirstOrDefault(i => string.Equals(i.Value, text, StringComparison.OrdinalIgnoreCase));
                if (item != null) item.Selected = true;
            }
        }
    }
}
