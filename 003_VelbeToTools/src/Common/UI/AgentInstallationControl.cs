/*
 * Form control that connects a remote agent in steps. The user checks the version at the form's
 * agent URL, then submits admin credentials to receive a key, which becomes the control's value
 * and is saved with the form; a reset clears it. Server handlers show or hide three panels to mark
 * the step. Child controls are looked up by ID into fields on each load, so the handlers depend on
 * OnLoad having run. On render, a client script also queries the version and reveals the key panel
 * or an error.
 */
namespace VelbeTo.Tools.Common.UI
{
    using CMS.ExtendedControls;
    using CMS.FormControls;
    using CMS.Helpers;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class AgentInstallationControl : FormEngineUserControl
    {
        public AgentInstallationControl()
            : base()
        {
        }

        /// <summary>
        /// Reads prefer the text box, so a key set during this request wins; a blank box falls back
        /// to the stored value.
        /// </summary>
        public override object Value
        {
            get
            {
                txtToken = (TextBox)this.FindControl("txtTokenEncrypted");
                if (String.IsNullOrWhiteSpace(txtToken.Text))
                {
                    return GetValue("Value");
                }
                return txtToken.Text;
            }
            set
            {
                SetValue("Value", value);
                // This test goes through the getter, so it sees the box text if that is not blank,
                // else the value just stored; when non-null, the key panel shows and both
                // credential panels hide.
                if (Value != null)
                {
                    txtToken = (TextBox)this.FindControl("txtTokenEncrypted");
                    pnlCheckPassword = (Panel)this.FindControl("pnlButtonEncryptPassword");
                    pnlClearPassword = (Panel)this.FindControl("pnlButtonClearPassword");
                    pnlPasswordEncrypted = (Panel)this.FindControl("pnlTokenEncrypted");
                    txtToken.Text = (string)value;
                    pnlCheckPassword.Visible = false;
                    pnlClearPassword.Visible = false;
                    pnlPasswordEncrypted.Visible = true;
                }
            }
        }

        #region DECLARATIONS

        private Panel pnlCheckPassword;
        private Panel pnlClearPassword;
        private Panel pnlPasswordEncrypted;

        private TextBox txtToken;
        private TextBox txtUsername;
        private TextBox txtPassword;

        private Button btnSubmitCredentials;
        private Button btnCheckVersion;
        private Button btnReset;

        private Literal ltlCheckVersion;

        #endregion DECLARATIONS

        #region UI EVENT HANDLERS

        #region LIFECYCLE

        /// <summary>
        /// A missing ID leaves its field null, and a control of another type makes the cast throw.
        /// </summary>
        public void FindControls()
        {
            pnlCheckPassword = (Panel)this.FindControl("pnlButtonEncryptPassword");
            pnlClearPassword = (Panel)this.FindControl("pnlButtonClearPassword");
            pnlPasswordEncrypted = (Panel)this.FindControl("pnlTokenEncrypted");
            txtToken = (TextBox)this.FindControl("txtTokenEncrypted");
            txtUsername = (TextBox)this.FindControl("txtCredentialsUsername");
            txtPassword = (TextBox)this.FindControl("txtCredentialsPassword");
            btnSubmitCredentials = (Button)this.FindControl("btnSubmitCredentials");
            btnReset = (Button)this.FindControl("btnReset");
            btnCheckVersion = (Button)this.FindControl("btnCheckVersion");
            ltlCheckVersion = (Literal)this.FindControl("ltlCheckVersion");
        }

        protected override void OnLoad(EventArgs e)
        {
            // Bound before base.OnLoad raises Load, so Load handlers and the click handlers that
            // follow find the fields set.
            FindControls();

            base.OnLoad(e);
        }


        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Passed to the client version query as agentUrl; it stays empty unless the condition
            // below holds.
            string svcVersionString = string.Empty;
            // An existing URL in edit mode marks the agent as connected.
            if (!String.IsNullOrEmpty(this.Form.GetFieldValue(Constants.AGENT_URL)?.ToString()) && ToolkitHelper.ObjectFormIsEdit())
            {
                svcVersionString = Constants.VER_CONNECTED;
            }

            // The ready script hides the temporary validation element, then shows the key panel if
            // the query reports success, or writes the error info into the version literal and
            // shows that element again.
            ScriptHelper.RegisterLoader(this.Page, null);
            // The script targets the client IDs the page gives this control's elements.
            CMS.Helpers.ScriptHelper.RegisterStartupScript(this.Page, typeof(System.Web.UI.Page), "CallReady",
                    Constants.JQUERY_READY +
                        "app.api.route.get('version', { agentUrl: '" + svcVersionString + "' }, function (json) {" +
                        "$('#" + this.ClientID + "_chkCredentialValidationTemp').css({ 'display': 'none' });" +
                        "if (json && json.success) { $('#" + pnlPasswordEncrypted.ClientID + "').css({ 'display': 'block' }); } " +
                        "else { $('#" + ltlCheckVersion.ClientID + "').html(app.utils.getErrorInfo(json)); $('#" + this.ClientID + "_chkCredentialValidationTemp').css({ 'display': 'block' });  }" +
                    "});", true);
        }

        #endregion

        #region CREDENTIALS
        /// <summary>
        /// Check if provided url returns a valid version of the agent/service
        /// </summary>
        protected void btnCheckVersion_Click1(object sender, EventArgs e)
        {
            //if form is a valid URI
            string url = this.Form.GetFieldValue(Constants.AGENT_URL)?.ToString();
            // Only an absolute URL is probed; relative or malformed text goes to the URL error
            // below.
            if (System.Uri.IsWellFormedUriString(url, UriKind.Absolute))
            {
                //local version
                string serviceVersionNeeded = Constants.TOOLKIT_AGENT_SERVICE_PREFIX +
                    String.Join(Constants.TOOLKIT_AGENT_SERVICE_PREFIX, ToolkitHelper.GetAgentInstallationPackages(true, string.Empty).ToArray());
                // Returns version text or an already formatted error message; the parse below
                // tells them apart.
                string serviceVersionFound = AgentInstallation.CheckVersion(url);

                System.Version serviceVersionFoundAsVersion = null;
                // TryParse leaves null for anything that is not a version, such as an error
                // message, which is then shown as is.
                System.Version.TryParse(serviceVersionFound, out serviceVersionFoundAsVersion);
                if (serviceVersionFoundAsVersion == null)
                {
                    ShowError(serviceVersionFound);
                    return;
                }
                else
                {
                    // Only major and minor are compared: with a local agent version of 12.3, a
                    // service reporting 12.3.5 passes while 12.4.0 fails.
                    string major = VelbeTo.Core.VersionInfo.GetComponentVersion(VelbeTo.Core.VersionInfo.Component.Agent).Major.ToString();
                    string minor = VelbeTo.Core.VersionInfo.GetComponentVersion(VelbeTo.Core.VersionInfo.Component.Agent).Minor.ToString();

                    //versions don't match
                    if (!serviceVersionFoundAsVersion.Major.Equals(Convert.ToInt32(major)) ||
                        !serviceVersionFoundAsVersion.Minor.Equals(Convert.ToInt32(minor)))
                    {

                        //local install and remote install aren't built from same version
                        string inputError = string.Format("<b>Version Mismatch. Version on service " +
                                            "does not match version expected ({0}). Update service version to match to continue.</b>", serviceVersionNeeded);
                        // The expected text puts the service prefix before each installation
                        // package name, so packages A and B read prefix A prefix B.
                        ShowError(inputError);
                        return;
                    }
                    else
                    {
                        // On a match the expected text becomes the success text, shown through the
                        // extension-needed format; reset hides and the credentials panel shows.
                        serviceVersionNeeded = string.Format(Constants.SVC_VER_OK);
                        btnReset.Visible = false;
                        pnlCheckPassword.Visible = true;
                        pnlClearPassword.Visible = false;
                        ltlCheckVersion.Text = string.Format(Constants.SVC_VER_OK_EXTENSIONNEEDED, serviceVersionNeeded);
                    }
                }

               
                // Only a matching version enables the credentials button.
                btnSubmitCredentials.Enabled = true;
                btnSubmitCredentials.CssClass = Constants.OK;

            }
            else //URL NOT WELL FORMED
            {
                //url has to be absolute path
                ShowError(string.Format(Constants.SVC_URL_NOT_WELLFORMED));
            }
        }

        /// <summary>
        /// Check if the supplied credentials are valid.
        /// </summary>
        protected void btnCheckPermissions_Click(object sender, EventArgs e)
        {
            string username = txtUsername.Text;
            string password = txtPassword.Text;

            // Key is true only when the remote reply reports success; any failure arrives as
            // (false, null).
            KeyValuePair<Boolean, String> auth = AgentInstallation.AuthenticateAdminAndGenerateKey(this.Form.GetFieldValue(Constants.AGENT_URL).ToString(), username, password);

            if (auth.Key)
            {
                pnlCheckPassword.Visible = false;
                pnlClearPassword.Visible = false;
                txtToken.Text = auth.Value;
                pnlPasswordEncrypted.Visible = true;

                // The key is in the text box before saving, so the Value getter returns it and the
                // form stores it.
                this.Form.SaveData(null, false);
                this.Form.ShowConfirmation(Constants.SVC_PASS_OK, false);
            }
            else
            {
                this.Form.ShowError(Constants.SVC_PASS_BAD);
            }
        }

        #endregion CREDENTIALS

        #region RESET

        protected void btnClearReset_Click(object sender, EventArgs e)
        {
            // Clearing the box first makes the Value getter fall back to the stored value, which
            // is then set empty; the clear panel and reset button show while the credentials and
            // key panels hide.
            txtToken.Text = string.Empty;
            Value = string.Empty;
            pnlClearPassword.Visible = true;
            btnReset.Visible = true;
            pnlCheckPassword.Visible = false;
            pnlPasswordEncrypted.Visible = false;

            // Saves the form with the emptied value so the stored key is removed.
            this.Form.SaveData(null, true);
            this.Form.ShowConfirmation(Constants.VER_RESET, false);
        }
        #endregion RESET

        #endregion UI EVENT HANDLERS
    }

}
