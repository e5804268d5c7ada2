/*
 * Runs the admin page for entering the toolkit serial number and API secret. Each load checks
 * per-element access, finds the controls by ID, shows a mismatch panel when the subscription check
 * fails, fills the fields on the first GET only, and attaches the submit handler. Submit clears
 * the subscription cache, ensures the custom settings exist, saves the serial number, saves the
 * secret only if it changed, blanks the bearer token, and redirects to the same URL so the next
 * GET repopulates the form.
 */
using System;
using VelbeTo.Tools.Common;
using VelbeTo.Tools.Common.UI;
using VelbeTo.Tools.Loadables.SettingsKeys;
using VelbeTo.Tools.Models;
using VelbeTo.Tools.Utilities;
using VelbeTo.Core.Models;
using VelbeTo.Tools.Constants;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;
using CMS.UIControls;

namespace VelbeTo.Tools.UI
{
    [Title("Toolkit for Kentico Settings")]
    [UIElement(ModuleConstants.ModuleName, ModuleConstants.UIElementNames.Settings)]
    public class SettingsForm : GlobalAdminPage
    {
        private System.Web.UI.WebControls.Button _submitButton;
        private System.Web.UI.WebControls.Label _licenseElement;
        private System.Web.UI.WebControls.Literal _errorText;
        private System.Web.UI.WebControls.Literal _errorDescriptionElement;
        private System.Web.UI.WebControls.PlaceHolder _errorElement;
        private System.Web.UI.WebControls.TextBox _apiSecretElement;
        private System.Web.UI.WebControls.TextBox _serialNumberElement;
        private System.Web.UI.WebControls.PlaceHolder _noMatchElement;
        private System.Web.UI.WebControls.Literal _noMatchHeader;
        private System.Web.UI.WebControls.Literal _noMatchBody;

        /// <summary>
        /// Searches the whole page tree for each control by ID. An ID that is not found leaves its
        /// field null, and the later code uses these fields without null checks, so the markup IDs
        /// must match these strings.
        /// </summary>
        public void FindControls()
        {
            _errorElement = ControlHelper.FindControlRecursive(Page, "errorElement") as System.Web.UI.WebControls.PlaceHolder;
            _errorText = ControlHelper.FindControlRecursive(Page, "errorText") as System.Web.UI.WebControls.Literal;
            _errorDescriptionElement = ControlHelper.FindControlRecursive(Page, "errorDescriptionElement") as System.Web.UI.WebControls.Literal;
            _noMatchElement = ControlHelper.FindControlRecursive(Page, "noMatchElement") as System.Web.UI.WebControls.PlaceHolder;
            _noMatchHeader = ControlHelper.FindControlRecursive(Page, "noMatchHeader") as System.Web.UI.WebControls.Literal;
            _noMatchBody = ControlHelper.FindControlRecursive(Page, "noMatchBody") as System.Web.UI.WebControls.Literal;
            _submitButton = ControlHelper.FindControlRecursive(Page, "submitButton") as System.Web.UI.WebControls.Button;
            _serialNumberElement = ControlHelper.FindControlRecursive(Page, "serialNumberElement") as System.Web.UI.WebControls.TextBox;
            _apiSecretElement = ControlHelper.FindControlRecursive(Page, "apiSecretElement") as System.Web.UI.WebControls.TextBox;
            _licenseElement = ControlHelper.FindControlRecursive(Page, "licenseElement") as System.Web.UI.WebControls.Label;
        }

        /// <summary>
        /// Each read has its own try block, so a failed secret read still lets the license load.
        /// Both failures write the same literal, so a second failure replaces the first message.
        /// </summary>
        private void PopulateFormFields()
        {
            try
            {
                _serialNumberElement.Text = ToolkitSettingsKey.GetValue<SerialNumber>();
                var apiSecretValue = ToolkitSettingsKey.GetValue<ApiSecret>();
                // A stored secret is never sent back to the browser. A fixed ten-asterisk
                // placeholder is shown instead, and OnSubmitClick treats that placeholder as an
                // unchanged value.
                if (!string.IsNullOrWhiteSpace(apiSecretValue))
                {
                    // use secret hidden dots
                    apiSecretValue = "**********";
                    _apiSecretElement.TextMode = System.Web.UI.WebControls.TextBoxMode.Password;
                    // The value attribute is set directly because a TextBox in password mode does
                    // not render its Text property.
                    _apiSecretElement.Attributes["value"] = apiSecretValue;
                }
            }
            catch (Exception)
            {
                _errorDescriptionElement.Text = "An error occured trying to get the Api Secret.";
                _errorElement.Visible = true;
            }

            try
            {
                _licenseElement.Text = ToolkitSettingsKey.GetValue<License>();
            }
            catch (Exception)
            {
                _errorDescriptionElement.Text = "An error occured trying to get the License.";
                _errorElement.Visible = true;
            }
        }

        private void UpdateFormBasedOnNoMatchStatus()
        {
            // When the check reports IsAuthenticated, the panel keeps the visibility from the
            // markup and no text is written.
            var noMatchStatus = SubscriptionUtility.CheckForNoMatch();
            if (noMatchStatus.IsAuthenticated)
            {
                return;
            }

            _noMatchElement.Visible = true;
            _noMatchHeader.Text = noMatchStatus.HeaderText;
            // The body is raw HTML built from the two URLs and written into a Literal, so the
            // anchor tags render as links.
            _noMatchBody.Text = "Please confirm your serial number (<a href=\"" + noMatchStatus.ToolkitAdminUrl + "\">You can find the License at your account</a>) and API Secret (<a href=\"" + noMatchStatus.HelpLinkUrl + "\">this is under Quick Links</a>). Click submit to try again.";
        }

        private void OnSubmitClick(object sender, EventArgs eventArgs)
        {
            // Cached subscription state is cleared before any credential changes are written.
            SubscriptionUtility.ClearCache();

            // The toolkit's keys are made in their category before their first values are written.
            VelbeTo.Core.Settings.EnsureCustomSettingsExist();
            ToolkitSettingsKey.SetValue<SerialNumber>(_serialNumberElement.Text);
            // The check compares against the placeholder written by PopulateFormFields. An empty
            // field is not the placeholder, so submitting an empty box saves an empty secret.
            if (_apiSecretElement.Text != "**********")
            {
                // If it's that, we don't need to save it until they change it.
                ToolkitSettingsKey.SetValue<ApiSecret>(_apiSecretElement.Text);
            }

            // Now we need to remove the bearer token
            ToolkitSettingsKey.SetValue<BearerToken>(string.Empty);


            // We need this so reload shows the new form values.
            Response.Redirect(Request.RawUrl);
        }

        /// <summary>
        /// Order matters here: controls must be found before the mismatch check and population
        /// write to them. The Click handler is attached on every load, postbacks included, so
        /// ASP.NET can raise it after Page_Load.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // A user without rights to the settings element is sent to the access-denied page for
            // that element.
            if (!MembershipContext.AuthenticatedUser.IsAuthorizedPerUIElement(ModuleConstants.ModuleName, ModuleConstants.UIElementNames.Settings, SiteContext.CurrentSiteName))
            {
                RedirectToUIElementAccessDenied(ModuleConstants.ModuleName, ModuleConstants.UIElementNames.Settings);
            }

            ResourceHelper.Register_Common(Page.ClientScript);

            FindControls();

            UpdateFormBasedOnNoMatchStatus();
            // Fields are filled only on the first GET. On a postback the posted values stay in the
            // boxes, so the submit handler reads what the user typed.
            if (!RequestHelper.IsPostBack())
            {
                PopulateFormFields();
            }

            _submitButton.Click += OnSubmitClick;
        }
    }
}
