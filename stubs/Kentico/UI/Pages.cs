// Stand-in for Kentico CMS (CMS.UIControls): the admin page bases. CMSPage (a System.Web.UI.Page) puts a
// header at the top of the page's form: the page title, the header actions and the messages that
// ShowError/ShowWarning/ShowConfirmation/AddMessage... collect during the request. A page with a
// [UIElement] attribute is checked against the signed-in user; GlobalAdminPage admits only a global
// administrator; access denied ends the request with an access-denied text (HTTP 403).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using CMS.ExtendedControls;
using CMS.ExtendedControls.ActionsConfig;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;

namespace CMS.UIControls
{
    /// <summary>The page's title.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public partial class TitleAttribute : Attribute
    {
        public TitleAttribute(string text) { Text = text; }
        public string Text { get; }
    }

    /// <summary>The UI element the page belongs to: the user must be authorised for it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public partial class UIElementAttribute : Attribute
    {
        public UIElementAttribute(string resourceName, string elementName) { ResourceName = resourceName; ElementName = elementName; }
        public string ResourceName { get; }
        public string ElementName { get; }
    }

    /// <summary>The object a UI edits.</summary>
    public partial class UIContext
    {
        public object EditedObject { get; set; }
    }

    /// <summary>The title of an admin page (HTML).</summary>
    public partial class PageTitle : WebControl
    {
        public PageTitle() : base(HtmlTextWriterTag.Div) { EnableViewState = false; }

        public bool IsDialog { get; set; }
        public string TitleText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(TitleText)) return;
            CssClass = IsDialog ? "page-title dialog-title" : "page-title";
            base.Render(writer);
        }

        /// <summary>The title; a dialog's title has the dialog's close button.</summary>
        protected override void RenderContents(HtmlTextWriter writer) =>
            writer.Write((IsDialog ? "<a href=\"#\" class=\"close\" style=\"float:right\" title=\"Close\" onclick=\"return CloseDialog();\">&times;</a>" : string.Empty) + "<h2>" + TitleText + "</h2>");
    }

    public partial class CMSPage : Page
    {
        private sealed class Message
        {
            public MessageTypeEnum Type;
            public string Text;
            public string Description;
            public string Tooltip;
        }

        /// <summary>Renders the messages of the request, errors first.</summary>
        private sealed class MessagesControl : Control
        {
            public readonly List<Message> Items = new List<Message>();

            protected override void Render(HtmlTextWriter writer)
            {
                foreach (Message m in Items.OrderByDescending(m => m.Type))
                {
                    string css = m.Type == MessageTypeEnum.Error ? "alert-error" : m.Type == MessageTypeEnum.Warning ? "alert-warning"
                        : m.Type == MessageTypeEnum.Confirmation ? "alert-success" : "alert-info";
                    writer.Write("<div class=\"alert " + css + "\"" + (string.IsNullOrEmpty(m.Tooltip) ? string.Empty : " title=\"" + HttpUtility.HtmlAttributeEncode(m.Tooltip) + "\"") + ">");
                    writer.Write(m.Text);
                    if (!string.IsNullOrEmpty(m.Description)) writer.Write("<div class=\"alert-description\">" + m.Description + "</div>");
                    writer.Write("</div>");
                }
            }
        }

        private Panel header;
        private PageTitle pageTitle;
        private HeaderActions headerActions;
        private MessagesControl messages;

        /// <summary>Creates the header controls; they join the form's control tree in OnInit.</summary>
        private void EnsureHeader()
        {
            if (header != null) return;
            pageTitle = new PageTitle { ID = "pageTitle", TitleText = GetType().GetCustomAttribute<TitleAttribute>(true)?.Text };
            headerActions = new HeaderActions { ID = "headerActions" };
            messages = new MessagesControl { ID = "messages" };
            header = new Panel { ID = "cmsPageHeader", CssClass = "cms-page-header", EnableViewState = false };
            header.Controls.Add(pageTitle);
            header.Controls.Add(headerActions);
            header.Controls.Add(messages);
            // The admin UI's styles that the module's markup relies on: Bootstrap's "hide" hides, and an icon or an
            // action button, which this stand-in cannot draw (it has no icon font), shows its caption.
            header.Controls.Add(new LiteralControl("<style>.hide { display: none !important; } [class*=\"icon-\"]:empty::before, .action-btn:empty::before { content: attr(title); }</style>"));
        }

        public PageTitle PageTitle { get { EnsureHeader(); return pageTitle; } }

        public HeaderActions HeaderActions { get { EnsureHeader(); return headerActions; } }

        public string GetString(string resourceKey) => ResHelper.GetString(resourceKey);

        public void AddHeaderAction(HeaderAction action) => HeaderActions.AddAction(action);

        /// <summary>Adds a message of that type.</summary>
        public void AddMessage(MessageTypeEnum type, string text) => Add(type, text, null, null, false);

        public void AddWarning(string text, string description = null) => Add(MessageTypeEnum.Warning, text, description, null, false);

        /// <summary>Shows the error in place of earlier errors.</summary>
        public void ShowError(string text, string description = null, string tooltipText = null, bool persistent = true) =>
            Add(MessageTypeEnum.Error, text, description, tooltipText, true);

        public void ShowWarning(string text, string description = null, string tooltipText = null, bool persistent = true) =>
            Add(MessageTypeEnum.Warning, text, description, tooltipText, true);

        public void ShowConfirmation(string text, bool persistent = false) => Add(MessageTypeEnum.Confirmation, text, null, null, true);

        private void Add(MessageTypeEnum type, string text, string description, string tooltip, bool replace)
        {
            EnsureHeader();
            if (replace) messages.Items.RemoveAll(m => m.Type == type);
            messages.Items.Add(new Message { Type = type, Text = text, Description = description, Tooltip = tooltip });
        }

        /// <summary>Ends the request with an access-denied text naming the UI element.</summary>
        public void RedirectToUIElementAccessDenied(string resourceName, string elementName) =>
            AccessDenied("You are not authorized to open the UI element '" + resourceName + "." + elementName + "'.");

        protected void AccessDenied(string reason)
        {
            Response.Clear();
            Response.StatusCode = 403;
            Response.ContentType = "text/html";
            Response.Write("<!DOCTYPE html><html><head><title>Access denied</title></head><body><h1>Access denied</h1><p>" + HttpUtility.HtmlEncode(reason) + "</p></body></html>");
            Response.End();
        }

        protected override void OnPreInit(EventArgs e)
        {
            foreach (UIElementAttribute element in GetType().GetCustomAttributes<UIElementAttribute>(true))
            {
                UserInfo user = MembershipContext.AuthenticatedUser;
                if (user == null || !user.IsAuthorizedPerUIElement(element.ResourceName, element.ElementName, SiteContext.CurrentSiteName))
                {
                    RedirectToUIElementAccessDenied(element.ResourceName, element.ElementName);
                }
            }
            base.OnPreInit(e);
        }

        protected override void OnInit(EventArgs e)
        {
            EnsureHeader();
            Control form = (Control)Form ?? FindForm(this);
            (form ?? this).Controls.AddAt(0, header);
            base.OnInit(e);
        }

        private static HtmlForm FindForm(Control control)
        {
            foreach (Control child in control.Controls)
            {
                HtmlForm form = child as HtmlForm ?? FindForm(child);
                if (form != null) return form;
            }
            return null;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Header != null && string.IsNullOrEmpty(Title) && !string.IsNullOrEmpty(PageTitle.TitleText))
            {
                Title = HttpUtility.HtmlDecode(Regex.Replace(PageTitle.TitleText, "<[^>]*>", string.Empty));
            }
        }
    }

    public partial class CMSUIPage : CMSPage { }

    /// <summary>A page for global administrators only.</summary>
    public partial class GlobalAdminPage : CMSUIPage
    {
        protected override void OnPreInit(EventArgs e)
        {
            UserInfo user = MembershipContext.AuthenticatedUser;
            if (user == null || !user.IsGlobalAdministrator) AccessDenied("This page is for global administrators only.");
            base.OnPreInit(e);
        }
    }

    /// <summary>
    /// A page shown in a dialog: wopener is the window that opened it, and CloseDialog() closes the dialog (the
    /// in-page dialog of modalDialog, else the window).
    /// </summary>
    public partial class CMSModalPage : CMSUIPage
    {
        public CMSModalPage() { PageTitle.IsDialog = true; }

        protected override void OnLoad(EventArgs e)
        {
            ClientScript.RegisterClientScriptBlock(typeof(CMSModalPage), "CloseDialog",
                "var wopener = window.parent !== window ? window.parent : window.opener;\n"
                + "function CloseDialog() { if (window.parent !== window && window.parent.closeModalDialog) { window.parent.closeModalDialog(window); } else { window.close(); } return false; }", true);
            base.OnLoad(e);
        }
    }
}
