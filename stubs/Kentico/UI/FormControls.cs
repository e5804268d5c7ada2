// Stand-in for Kentico CMS (CMS.FormControls): form controls and the editing forms. A FormEngineUserControl
// edits one field's Value; BasicForm lays out one labelled form control per field and saves their values
// into its object through the store; UIForm edits one info object of its ObjectType: the object whose ID
// the query string's "objectid" names, else a new one. Markup properties of UIForm:
//   ObjectType="velbeto.toolkitsite"   the object type (or class name) edited
//   Fields="Column|Caption|Control;..." the fields in order; Control is empty or "text" (text box),
//       "textarea", "checkbox", or the ~/ path of a form control's .ascx; without Fields, the fields of the
//       class's form definition, else the object's own columns (ID, GUID and time stamp left out)
//   ExtenderClassName="Namespace.Type, Assembly"  a ControlExtender<UIForm> attached in OnInit
// Data is loaded into the controls on the first request, then OnAfterDataLoad fires; the submit button
// saves (OnAfterSave fires) and a newly created object is reopened with "objectid" and "saved=1".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.DataEngine;
using CMS.ExtendedControls;
using CMS.FormEngine;
using CMS.Helpers;
using CMS.UIControls;

namespace CMS.FormControls
{
    /// <summary>A user control that edits one field: its Value, its properties (GetValue/SetValue) and the form it belongs to.</summary>
    public partial class FormEngineUserControl : UserControl
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private object value;
        private BasicForm form;

        public virtual object Value { get => value; set => this.value = value; }

        /// <summary>A property of the control.</summary>
        public object GetValue(string propertyName) => properties.TryGetValue(propertyName, out object v) ? v : null;

        public void SetValue(string propertyName, object propertyValue) => properties[propertyName] = propertyValue;

        /// <summary>The where condition the control's value stands for (none by default).</summary>
        public virtual string GetWhereCondition() => null;

        /// <summary>The form the control is part of: the one that created it, else the nearest enclosing one.</summary>
        public BasicForm Form
        {
            get
            {
                if (form != null) return form;
                for (Control c = Parent; c != null; c = c.Parent)
                {
                    if (c is BasicForm f) return form = f;
                }
                return null;
            }
            set => form = value;
        }

        /// <summary>The field the control edits.</summary>
        public FormFieldInfo FieldInfo { get; set; }

        public void ShowError(string text)
        {
            if (Form != null) Form.ShowError(text);
            else if (Page is CMSPage page) page.ShowError(text);
        }
    }

    /// <summary>A text box (one line, or several with Multiline) as a form control.</summary>
    public partial class TextBoxFormControl : FormEngineUserControl
    {
        private TextBox textBox;

        public bool Multiline { get; set; }

        protected override void CreateChildControls()
        {
            textBox = new TextBox { ID = "txt", CssClass = "form-control", TextMode = Multiline ? TextBoxMode.MultiLine : TextBoxMode.SingleLine };
            Controls.Add(textBox);
        }

        public override object Value
        {
            get { EnsureChildControls(); return textBox.Text; }
            set { EnsureChildControls(); textBox.Text = ValidationHelper.GetString(value, string.Empty); }
        }
    }

    /// <summary>A check box as a form control; its value is a bool.</summary>
    public partial class CheckBoxFormControl : FormEngineUserControl
    {
        private CheckBox checkBox;

        protected override void CreateChildControls()
        {
            checkBox = new CheckBox { ID = "chk" };
            Controls.Add(checkBox);
        }

        public override object Value
        {
            get { EnsureChildControls(); return checkBox.Checked; }
            set { EnsureChildControls(); checkBox.Checked = ValidationHelper.GetBoolean(value, false); }
        }
    }

    /// <summary>The field controls of a form by field name; an unknown name gives null.</summary>
    public partial class FieldControlCollection : IEnumerable<KeyValuePair<string, FormEngineUserControl>>
    {
        private readonly List<KeyValuePair<string, FormEngineUserControl>> items = new List<KeyValuePair<string, FormEngineUserControl>>();

        public FormEngineUserControl this[string fieldName] =>
            items.FirstOrDefault(i => string.Equals(i.Key, fieldName, StringComparison.OrdinalIgnoreCase)).Value;

        internal void Add(string fieldName, FormEngineUserControl control) => items.Add(new KeyValuePair<string, FormEngineUserControl>(fieldName, control));

        public IEnumerator<KeyValuePair<string, FormEngineUserControl>> GetEnumerator() => items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A form over one info object: a labelled form control per field and a submit button that saves.</summary>
    public partial class BasicForm : WebControl, INamingContainer
    {
        private readonly FieldControlCollection fieldControls = new FieldControlCollection();
        private readonly List<string> errors = new List<string>();
        private readonly List<string> confirmations = new List<string>();
        private readonly PlaceHolder fieldsHolder = new PlaceHolder();
        private LocalizedButton submitButton;

        public BasicForm() : base(HtmlTextWriterTag.Div) { CssClass = "form-horizontal"; }

        public event EventHandler OnAfterDataLoad;
        public event EventHandler OnAfterSave;

        public FieldControlCollection FieldControls => fieldControls;

        public Button SubmitButton
        {
            get
            {
                if (submitButton == null)
                {
                    submitButton = new LocalizedButton { ID = "btnOK", Text = "Save", CssClass = "btn btn-primary" };
                    submitButton.Click += (sender, e) => Submit();
                }
                return submitButton;
            }
        }

        /// <summary>The object the form edits.</summary>
        protected virtual BaseInfo DataObject { get; set; }

        /// <summary>The value of the field's control, else the object's value of that column.</summary>
        public object GetFieldValue(string fieldName)
        {
            FormEngineUserControl control = fieldControls[fieldName];
            return control != null ? control.Value : DataObject?.GetValue(fieldName);
        }

        /// <summary>Adds a labelled control for the field: a text box, text area or check box, or the form control of an .ascx path.</summary>
        protected void AddField(string fieldName, string caption, string control)
        {
            FormEngineUserControl fieldControl;
            if (!string.IsNullOrEmpty(control) && control.StartsWith("~"))
            {
                fieldControl = Page.LoadControl(control) as FormEngineUserControl
                    ?? throw new InvalidOperationException("The control '" + control + "' of field '" + fieldName + "' is no FormEngineUserControl.");
            }
            else if (string.Equals(control, "checkbox", StringComparison.OrdinalIgnoreCase))
            {
                fieldControl = new CheckBoxFormControl();
            }
            else
            {
                fieldControl = new TextBoxFormControl { Multiline = string.Equals(control, "textarea", StringComparison.OrdinalIgnoreCase) };
            }
            fieldControl.ID = fieldName;
            fieldControl.Form = this;
            fieldControl.FieldInfo = new FormFieldInfo { Name = fieldName };
            fieldsHolder.Controls.Add(new LiteralControl("<div class=\"form-group\"><label class=\"control-label\">" + HttpUtility.HtmlEncode(caption ?? fieldName) + "</label><div class=\"editing-form-value-cell\">"));
            fieldsHolder.Controls.Add(fieldControl);
            fieldsHolder.Controls.Add(new LiteralControl("</div></div>"));
            fieldControls.Add(fieldName, fieldControl);
        }

        /// <summary>Adds the place of the fields, then the submit button (so that field controls find it in the tree).</summary>
        protected void CreateLayout()
        {
            Controls.Add(fieldsHolder);
            Controls.Add(new LiteralControl("<div class=\"form-group form-group-submit\">"));
            Controls.Add(SubmitButton);
            Controls.Add(new LiteralControl("</div>"));
        }

        /// <summary>Puts the object's values into the field controls, then raises OnAfterDataLoad.</summary>
        protected void LoadData()
        {
            if (DataObject == null) return;
            foreach (var field in fieldControls) field.Value.Value = DataObject.GetValue(field.Key);
            OnAfterDataLoad?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Writes the field values into the object and saves it; then raises OnAfterSave and redirects, or reports the save.</summary>
        public bool SaveData(string redirectUrlAfterSave, bool showChangesSaved = true)
        {
            BaseInfo info = DataObject;
            if (info == null)
            {
                ShowError("There is no object to save.");
                return false;
            }
            // An emptied text field is saved as no value
            foreach (var field in fieldControls) info.SetValue(field.Key, field.Value.Value as string == string.Empty ? null : field.Value.Value);
            try
            {
                if (info.TypeInfo.IDColumn != null && info.ObjectID <= 0) info.Insert();
                else info.Update();
            }
            catch (Exception ex) when (!(ex is System.Threading.ThreadAbortException))
            {
                ShowError("The object could not be saved: " + HttpUtility.HtmlEncode(ex.Message));
                return false;
            }
            OnAfterSave?.Invoke(this, EventArgs.Empty);
            if (!string.IsNullOrEmpty(redirectUrlAfterSave)) URLHelper.Redirect(redirectUrlAfterSave);
            else if (showChangesSaved) ShowConfirmation("The changes were saved.");
            return true;
        }

        /// <summary>The URL to open after a new object was saved (none here).</summary>
        protected virtual string GetRedirectUrlAfterCreate(BaseInfo created) => null;

        protected virtual void Submit()
        {
            BaseInfo info = DataObject;
            bool isNew = info != null && info.TypeInfo.IDColumn != null && info.ObjectID <= 0;
            if (SaveData(null, !isNew) && isNew)
            {
                string url = GetRedirectUrlAfterCreate(info);
                if (url != null) URLHelper.Redirect(url);
                else ShowConfirmation("The changes were saved.");
            }
        }

        /// <summary>The page's messages on a CMSPage, else the form's own.</summary>
        public void ShowConfirmation(string text, bool persistent = false)
        {
            if (Page is CMSPage page) page.ShowConfirmation(text, persistent);
            else confirmations.Add(text);
        }

        public void ShowError(string text)
        {
            if (Page is CMSPage page) page.ShowError(text);
            else errors.Add(text);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (string e in errors) writer.Write("<div class=\"alert alert-error\">" + e + "</div>");
            foreach (string c in confirmations) writer.Write("<div class=\"alert alert-success\">" + c + "</div>");
            base.RenderContents(writer);
        }
    }

    /// <summary>The editing form of one info object of ObjectType (see the top of the file).</summary>
    public partial class UIForm : BasicForm
    {
        public string ObjectType { get; set; }
        public string Fields { get; set; }
        public string ExtenderClassName { get; set; }

        public UIContext UIContext { get; } = new UIContext();

        public object EditedObject { get => UIContext.EditedObject; set => UIContext.EditedObject = value; }

        protected override BaseInfo DataObject { get => EditedObject as BaseInfo; set => EditedObject = value; }

        protected override void OnInit(EventArgs e)
        {
            if (EditedObject == null) EditedObject = LoadEditedObject();
            if (DataObject != null)
            {
                CreateLayout();
                foreach (string[] field in FieldList()) AddField(field[0], field[1], field[2]);
            }
            if (!string.IsNullOrEmpty(ExtenderClassName)) ControlExtenderLoader.Attach(this, ExtenderClassName);
            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack)
            {
                LoadData();
                if (QueryHelper.GetBoolean("saved", false)) ShowConfirmation("The changes were saved.");
            }
        }

        /// <summary>The object of "objectid", else a new object of the type; null (with an error) when the ID names no object.</summary>
        private BaseInfo LoadEditedObject()
        {
            if (string.IsNullOrEmpty(ObjectType)) throw new InvalidOperationException("UIForm '" + ID + "' has no ObjectType.");
            string objectType = InfoStore.ResolveObjectType(ObjectType);
            int id = QueryHelper.GetInteger("objectid", 0);
            if (id <= 0) return InfoStore.NewInfo(objectType);
            BaseInfo info = InfoStore.GetById(objectType, id);
            if (info == null) ShowError("The object with ID " + id + " (" + HttpUtility.HtmlEncode(objectType) + ") does not exist.");
            return info;
        }

        /// <summary>Column, caption and control of each field.</summary>
        private IEnumerable<string[]> FieldList()
        {
            if (!string.IsNullOrWhiteSpace(Fields))
            {
                return Fields.Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('|').Select(p => p.Trim()).ToArray())
                    .Where(p => p[0].Length > 0).Select(p => new[] { p[0], p.Length > 1 && p[1].Length > 0 ? p[1] : p[0], p.Length > 2 ? p[2] : null });
            }
            ObjectTypeInfo type = DataObject.TypeInfo;
            string definition = InfoStore.All(DataClassInfo.OBJECT_TYPE)
                .FirstOrDefault(c => string.Equals(c.GetStringValue("ClassName", null), type.ObjectClassName, StringComparison.OrdinalIgnoreCase))?.GetStringValue("ClassFormDefinition", null);
            IEnumerable<string> columns = !string.IsNullOrWhiteSpace(definition)
                ? new FormInfo(definition).GetFields(true, true, false, false).Select(f => f.Name)
                : DataObject.ColumnNames.Where(c => !string.Equals(c, type.IDColumn, StringComparison.OrdinalIgnoreCase)
                    && !string.Equals(c, type.GUIDColumn, StringComparison.OrdinalIgnoreCase) && !string.Equals(c, type.TimeStampColumn, StringComparison.OrdinalIgnoreCase));
            return columns.Select(c => new[] { c, c, DataObject.GetValue(c) is bool ? "checkbox" : null });
        }

        /// <summary>The current URL naming the new object ("objectid") and the save ("saved=1").</summary>
        protected override string GetRedirectUrlAfterCreate(BaseInfo created)
        {
            HttpRequest request = Context.Request;
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            query["objectid"] = created.ObjectID.ToString();
            query["saved"] = "1";
            return request.Path + "?" + query;
        }
    }
}
