// Stand-in for Kentico CMS (CMS.ExtendedControls): control extenders, the header actions of admin pages,
// message types, and the localized controls (System.Web controls whose ResourceString text comes from
// ResHelper), drop-down lists and the date-time picker.
using System;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.ExtendedControls.ActionsConfig;
using CMS.Helpers;

namespace CMS.ExtendedControls
{
    public enum MessageTypeEnum { Information = 0, Confirmation = 1, Warning = 2, Error = 3 }

    public enum ButtonStyle { Primary = 0, Default = 1 }

    /// <summary>What UniGrid and UIForm call on the extender their markup names.</summary>
    internal interface IControlExtender
    {
        void Attach(Control control);
    }

    /// <summary>Extends a control: the control creates it, sets Control and calls OnInit during its own OnInit.</summary>
    public abstract partial class ControlExtender<TControl> : IControlExtender where TControl : Control
    {
        public TControl Control { get; set; }

        public virtual void OnInit() { }

        void IControlExtender.Attach(System.Web.UI.Control control)
        {
            Control = (TControl)control;
            OnInit();
        }
    }

    internal static class ControlExtenderLoader
    {
        /// <summary>Creates the extender class ("Namespace.Type, Assembly" or "Namespace.Type") and attaches it to the control.</summary>
        public static void Attach(Control control, string extenderClassName)
        {
            string typeName = extenderClassName.Split(',')[0].Trim();
            Type type = Type.GetType(extenderClassName, false, true)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName, false, true)).FirstOrDefault(t => t != null);
            if (type == null) throw new InvalidOperationException("The extender class '" + extenderClassName + "' of control '" + control.ID + "' was not found.");
            if (!(Activator.CreateInstance(type) is IControlExtender extender))
            {
                throw new InvalidOperationException("The class '" + extenderClassName + "' is not a ControlExtender.");
            }
            extender.Attach(control);
        }
    }

    /// <summary>The header of an admin page: its action buttons and any controls added to it.</summary>
    public partial class HeaderActions : Panel
    {
        public HeaderActions()
        {
            CssClass = "header-actions";
            EnableViewState = false;
        }

        /// <summary>Adds the action as a link button.</summary>
        internal void AddAction(HeaderAction action)
        {
            Controls.Add(new HyperLink
            {
                Text = action.Text,
                NavigateUrl = action.RedirectUrl,
                Target = action.Target,
                CssClass = action.ButtonStyle == ButtonStyle.Primary ? "btn btn-primary" : "btn btn-default"
            });
        }
    }

    /// <summary>A button whose text is the resource string of ResourceString, when that is set.</summary>
    public partial class LocalizedButton : Button
    {
        public string ResourceString
        {
            get => (string)ViewState[nameof(ResourceString)];
            set => ViewState[nameof(ResourceString)] = value;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ResourceString)) Text = ResHelper.GetString(ResourceString);
            base.Render(writer);
        }
    }

    /// <summary>A link button whose text is the resource string of ResourceString, when that is set.</summary>
    public partial class LocalizedLinkButton : LinkButton
    {
        public string ResourceString
        {
            get => (string)ViewState[nameof(ResourceString)];
            set => ViewState[nameof(ResourceString)] = value;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ResourceString)) Text = ResHelper.GetString(ResourceString);
            base.Render(writer);
        }
    }

    public partial class CMSDropDownList : DropDownList { }

    /// <summary>A drop-down list whose item texts are shown through ResHelper (a text that is no resource key stays as it is).</summary>
    public partial class LocalizedDropDownList : CMSDropDownList
    {
        protected override void Render(HtmlTextWriter writer)
        {
            foreach (ListItem item in Items) item.Text = ResHelper.GetString(item.Text);
            base.Render(writer);
        }
    }

    /// <summary>A text box for a date and time ("yyyy-MM-dd HH:mm"); empty means DateTime.MinValue.</summary>
    public partial class DateTimePicker : TextBox
    {
        private const string Format = "yyyy-MM-dd HH:mm";

        public DateTimePicker()
        {
            Attributes["placeholder"] = Format;
        }

        public DateTime SelectedDateTime
        {
            get
            {
                string text = Text?.Trim();
                if (string.IsNullOrEmpty(text)) return DateTime.MinValue;
                if (DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime exact)) return exact;
                return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime parsed) ? parsed : DateTime.MinValue;
            }
            set => Text = value == DateTime.MinValue ? string.Empty : value.ToString(Format, CultureInfo.InvariantCulture);
        }
    }
}

namespace CMS.ExtendedControls.ActionsConfig
{
    /// <summary>A header button: a link to RedirectUrl in the Target window.</summary>
    public partial class HeaderAction
    {
        public string Text { get; set; }
        public string RedirectUrl { get; set; }
        public ButtonStyle ButtonStyle { get; set; } = ButtonStyle.Primary;
        public string Target { get; set; }
    }
}
