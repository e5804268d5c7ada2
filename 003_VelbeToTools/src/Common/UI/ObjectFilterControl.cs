/*
 * Drives a web part form that edits a CompareProfile of comparison filter settings and stores it
 * as named JSON configurations. Initialize binds the child controls, loads the profile for a
 * configuration GUID, rebuilds the saved-configuration list and pushes the profile values into the
 * form. SetProfile later either reloads a configuration, when the saved-configuration list changed
 * on this postback, or copies the form back into the same Profile field. The object-type and
 * page-type lists come from remote data cached per set of site GUIDs, so InitializeSiteGuids has
 * to run before they are filled. FindControls must run before any member that touches a control
 * field.
 */
using CMS.DataEngine;
using CMS.FormControls;
using CMS.Helpers;
using CMS.PortalControls;
using CMS.SiteProvider;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using CMS.ExtendedControls;
using VelbeTo.Core;
using VelbeTo.Tools.Common.CustomControls;
using CMS.Base;

namespace VelbeTo.Tools.Common.UI
{
    /// <summary>
    /// Inherits the web part property storage that backs the GetValue/SetValue properties below.
    /// </summary>
    public class ObjectFilterControl : CMSAbstractWebPart
    {
        /// <summary>
        /// Set only by drpSavedConfigurations_SelectedIndexChanged. It decides whether SetProfile
        /// reloads a saved configuration and whether SaveProfileToObject updates the project. As a
        /// plain instance field it starts false on every request.
        /// </summary>
        bool PostBack_DropDownChanged;
        /// <summary>
        /// Restored from view state by EnsureFilterMode, and false when nothing is stored there.
        /// </summary>
        bool ForceFilterMode;

        /// <summary>
        /// Filled by FindControls. The field names differ from the control IDs they are bound to;
        /// for example, drpUseDateTimeFilter holds the control with ID drpIncludeCodeNames. All
        /// these fields stay null until FindControls runs.
        /// </summary>
        private CMS.FormControls.FormEngineUserControl drpUseDateTimeFilter;
        private CMS.FormControls.FormEngineUserControl drpObjectFilterOption;
        private CMS.FormControls.FormEngineUserControl drpSearchFileSystem;
        private CMS.FormControls.FormEngineUserControl drpUseKeywordFilter;
        private CMS.FormControls.FormEngineUserControl drpUseColumnFilter;
        private CMS.FormControls.FormEngineUserControl drpSearchDatabaseObjects;
        private CMS.FormControls.FormEngineUserControl drpSearchPages;
        private CMS.FormControls.FormEngineUserControl drpSearchCustomTableData;
        private System.Web.UI.WebControls.TextBox txtFolderList;
        private System.Web.UI.WebControls.TextBox txtFolderExcludeList;
        private System.Web.UI.WebControls.TextBox txtKeywordList;
        private System.Web.UI.WebControls.TextBox txtKeywordExcludeList;
        private System.Web.UI.WebControls.TextBox txtColumnExcludeList;
        private System.Web.UI.WebControls.TextBox txtPageNodeAliasPathIncludeList;
        private System.Web.UI.WebControls.TextBox txtPageNodeAliasPathExcludeList;
        private CMS.ExtendedControls.DateTimePicker txtDateTimeFrom;
        private CMS.ExtendedControls.DateTimePicker txtDateTimeTo;
        private System.Web.UI.WebControls.DropDownList drpPageMaximumNodeLevel;
        private System.Web.UI.WebControls.CheckBox chkTrimValues;
        private System.Web.UI.WebControls.CheckBox chkIgnoreNewLineDifferences;
        private System.Web.UI.WebControls.CheckBox chkIgnoreWhitespace;
        private System.Web.UI.WebControls.CheckBox chkIgnoreConnectionStringInWebConfig;
        private System.Web.UI.WebControls.CheckBox chkIgnoreMacroSecuritySignature;
        private System.Web.UI.WebControls.CheckBox chkIgnoreRefTypeRequired;
        private System.Web.UI.WebControls.CheckBox chkIgnoreFieldTypeCustomUserControl;
        private System.Web.UI.WebControls.CheckBox chkIgnoreWebPartPropertyIsMacroAttribute;
        private System.Web.UI.WebControls.CheckBox chkIgnoreDatabaseDboSchema;
        private System.Web.UI.WebControls.CheckBox chkIgnoreDatabaseCreateDiffs;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsUsers;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsRoles;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsDocumentAliases;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsACLs;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsSiteAssociations;
        private System.Web.UI.WebControls.CheckBox chkExcludeObjectsVelbeTo;
        /// <summary>
        /// Multi-select lists bound by FindListControls. Their item values are lower-cased keys.
        /// </summary>
        private VelbeTo.Tools.Common.CustomControls.CustomListBox lstObjectList;
        private VelbeTo.Tools.Common.CustomControls.CustomListBox lstPageTypeIncludeList;
        private VelbeTo.Tools.Common.CustomControls.CustomListBox lstPageTypeExcludeList;
        private System.Web.UI.WebControls.DropDownList drpSavedConfigurations;
        private System.Web.UI.WebControls.HiddenField hdnProfileID;
        /// <summary>
        /// hdnShouldSaveProfile holds 1 when the posted form asks to save the profile as a named
        /// configuration. The configuration's display name comes from
        /// hdnSaveCompareConfigurationDisplayName.
        /// </summary>
        private System.Web.UI.WebControls.HiddenField hdnShouldSaveProfile;
        private System.Web.UI.WebControls.HiddenField hdnSaveCompareConfigurationDisplayName;
        private System.Web.UI.WebControls.Literal lblFilterDescription;
        /// <summary>
        /// Remote site GUIDs passed to the object-type and page-type loaders. They also form part
        /// of the loaders' cache keys.
        /// </summary>
        public List<Guid> SiteGuids = new List<Guid>();

        /// <summary>
        /// The profile the form edits. Initialize reads from it and
        /// SetProfileBasedOnFilterSettingsOnUI writes into it.
        /// </summary>
        CompareProfile Profile = new CompareProfile();

        public ObjectFilterControl()
            : base()
        {
        }

        /// <summary>
        /// Web part properties kept through GetValue/SetValue. A missing or unconvertible value
        /// reads as false or as an empty string.
        /// </summary>
        public bool RunEnabled
        {
            get { return ValidationHelper.GetBoolean(this.GetValue("RunEnabled"), false); }
            set { this.SetValue("RunEnabled", value); }
        }
        public string RunText
        {
            get { return ValidationHelper.GetString(this.GetValue("RunText"), string.Empty); }
            set { this.SetValue("RunText", value); }
        }
        public string OnClickEventhandler
        {
            get { return ValidationHelper.GetString(this.GetValue("OnClickEventhandler"), string.Empty); }
            set { this.SetValue("OnClickEventhandler", value); }
        }
        public string SaveFilterSettings
        {
            get { return ValidationHelper.GetString(this.GetValue("SaveFilterSettings"), string.Empty); }
            set { this.SetValue("SaveFilterSettings", value); }
        }
        public string SaveFilterText
        {
            get { return ValidationHelper.GetString(this.GetValue("SaveFilterText"), string.Empty); }
            set { this.SetValue("SaveFilterText", value); }
        }
        /// <summary>
        /// Guid.Empty matches the --New-- entry of the saved-configuration list.
        /// InitializeDropDownsSavedConfigurations resets this value to Guid.Empty when the GUID is
        /// not in the list.
        /// </summary>
        public Guid CompareConfigurationSavedGuid
        {
            get { return ValidationHelper.GetGuid(this.GetValue("CompareConfigurationSavedGuid"), System.Guid.Empty); }
            set { this.SetValue("CompareConfigurationSavedGuid", value); }
        }
        /// <summary>
        /// Reads and writes the hidden field directly, so FindControls must have bound hdnProfileID
        /// first.
        /// </summary>
        public string HiddenProfileID
        {
            get { return hdnProfileID.Value; }
            set { hdnProfileID.Value = value; }
        }
        public CompareProfile CompareProfile
        {
            // Never returns null: a null assigned through the setter is replaced by a new empty
            // profile on the next read.
            get
            {
                if (Profile == null)
                {
                    Profile = new CompareProfile();
                }
                return Profile;
            }
            set { this.Profile = value; }
        }

        /// <summary>
        /// Each lookup casts the result of FindControl. A control of another type throws
        /// InvalidCastException here, while a missing control leaves the field null and fails later
        /// where the field is used. Renaming a control ID in the markup requires changing the
        /// matching string here.
        /// </summary>
        public void FindControls()
        {
            drpUseDateTimeFilter = (FormEngineUserControl)this.FindControl("drpIncludeCodeNames");
            drpObjectFilterOption = (FormEngineUserControl)this.FindControl("drpExcludeCodeNames");
            drpSearchFileSystem = (FormEngineUserControl)this.FindControl("drpExcludeObjectType");
            drpUseKeywordFilter = (FormEngineUserControl)this.FindControl("drpIncludePageType");
            drpUseColumnFilter = (FormEngineUserControl)this.FindControl("drpExcludeFolders");
            drpSearchDatabaseObjects = (FormEngineUserControl)this.FindControl("drpWithPaths");
            drpSearchPages = (FormEngineUserControl)this.FindControl("drpExcludePaths");
            drpSearchCustomTableData = (FormEngineUserControl)this.FindControl("drpExcludeFieldsContents");
            txtFolderList = (TextBox)this.FindControl("txtFilterBizFormSiteName");
            txtFolderExcludeList = (TextBox)this.FindControl("txtFilterBizFormName");
            txtKeywordList = (TextBox)this.FindControl("txtFilterBizFormFormDisplayName");
            txtKeywordExcludeList = (TextBox)this.FindControl("txtFilterBizFormFormComponentName");
            txtColumnExcludeList = (TextBox)this.FindControl("txtFilterBizFormFormCodeName");
            txtPageNodeAliasPathIncludeList = (TextBox)this.FindControl("txtFilterBizFormFormFieldDisplayName");
            txtPageNodeAliasPathExcludeList = (TextBox)this.FindControl("txtFilterBizFormFormFieldName");
            txtDateTimeFrom = (DateTimePicker)this.FindControl("txtDateTimeFrom");
            txtDateTimeTo = (DateTimePicker)this.FindControl("txtDateTimeTo");
            drpPageMaximumNodeLevel = (DropDownList)this.FindControl("drpVersionHistory");
            chkTrimValues = (CheckBox)this.FindControl("cbTrimValues");
            chkIgnoreNewLineDifferences = (CheckBox)this.FindControl("cbIgnoreNewLineDifferences");
            chkIgnoreWhitespace = (CheckBox)this.FindControl("cbIgnoreWhitespace");
            chkIgnoreConnectionStringInWebConfig = (CheckBox)this.FindControl("cbIgnoreConnectionStringInWebConfig");
            chkIgnoreMacroSecuritySignature = (CheckBox)this.FindControl("cbIgnoreMacroSecuritySignature");
            chkIgnoreRefTypeRequired = (CheckBox)this.FindControl("cbIgnoreRefTypeRequired");
            chkIgnoreFieldTypeCustomUserControl = (CheckBox)this.FindControl("cbIgnoreFieldTypeCustomUserControl");
            chkIgnoreWebPartPropertyIsMacroAttribute = (CheckBox)this.FindControl("cbIgnoreWebPartPropertyIsMacroAttribute");
            chkIgnoreDatabaseDboSchema = (CheckBox)this.FindControl("cbIgnoreDatabaseDboSchema");
            chkIgnoreDatabaseCreateDiffs = (CheckBox)this.FindControl("cbIgnoreDatabaseCreateDiffs");
            chkExcludeObjectsUsers = (CheckBox)this.FindControl("cbExcludeObjectsUsers");
            chkExcludeObjectsRoles = (CheckBox)this.FindControl("cbExcludeObjectsRoles");
            chkExcludeObjectsDocumentAliases = (CheckBox)this.FindControl("cbExcludeObjectsDocumentAliases");
            chkExcludeObjectsACLs = (CheckBox)this.FindControl("cbExcludeObjectsACLs");
            chkExcludeObjectsSiteAssociations = (CheckBox)this.FindControl("cbExcludeObjectsSiteAssociations");
            chkExcludeObjectsVelbeTo = (CheckBox)this.FindControl("cbExcludeObjectsVelbeTo");
            // FindListControls binds the three lists and skips the lookup when all three are
            // already bound.
            FindListControls();
            drpSavedConfigurations = (DropDownList)this.FindControl("drpSavedConfigurations");
            hdnProfileID = (HiddenField)this.FindControl("HiddenProfileID");
            hdnShouldSaveProfile = (HiddenField)this.FindControl("hdnShouldSaveProfile");
            hdnSaveCompareConfigurationDisplayName = (HiddenField)this.FindControl("hdnSaveCompareConfigurationDisplayName");
            lblFilterDescription = (Literal)this.FindControl("lblFilterDescription");
        }

        public void FindListControls()
        {
            // If any one of the three is null, all three are looked up again.
            if (lstObjectList == null || lstPageTypeIncludeList == null || lstPageTypeExcludeList == null)
            {
                lstObjectList = (CustomListBox)this.FindControl("drpSites");
                lstPageTypeIncludeList = (CustomListBox)this.FindControl("drpExcludeSites");
                lstPageTypeExcludeList = (CustomListBox)this.FindControl("drpCultures");
            }
        }

        /// <summary>
        /// Creates one localized button with the resource string as its text, wires onClickAction
        /// to Click and adds it to the panel with ID RunFilterButtonPanel. With ClientIDMode.Static
        /// the rendered id equals the fixed ID set below, such as btnRunFilter.
        /// </summary>
        public void AddRunButton(string text, EventHandler onClickAction, bool save)
        {
            LocalizedButton button = new LocalizedButton();
            button.ClientIDMode = ClientIDMode.Static;
            button.CssClass = "ContentButton";
            button.ResourceString = text;

            // For save button add them in a special cases
            if (save)
            {
                button.ID = "btnRunFilter";
                button.EnableViewState = true;
            }
            else
            {
                button.ID = "btnRunFilterWithoutSave";
                button.EnableViewState = false;
            }

            // As with any dynamically created control, the handler only fires on a postback if the
            // button is added again in that request before events are raised.
            button.Click += onClickAction;
            ((System.Web.UI.WebControls.Panel)this.FindControl("RunFilterButtonPanel")).Controls.Add(button);
        }

        /// <summary>
        /// Refills the object-type list and the two page-type lists from cached remote data and
        /// reselects the values stored in the profile. The profile gives these lists one item a
        /// line but the selection code splits on '|', so the separator is swapped first, e.g.
        /// "a\nb" becomes "a|b".
        /// </summary>
        public void InitializeDropdownsWithRemoteSiteInformation()
        {
            // The list fields may still be null when this method is called on its own, so they are
            // bound here.
            FindListControls();
            // Object types in this array are left out of the object list. The check compares
            // against lower-cased keys, so entries must be lower case to match.
            string[] excludedTypes = CompareObjectInfoProvider.GetListOfExcludedObjectType(true, null);

            // Both loaders read SiteGuids and cache per site set, so InitializeSiteGuids must have
            // run first.
            List<ChosenListItem> pageTypeList = LoadRemotePageTypes();
            List<ChosenListItem> objectTypeList = LoadRemoteKenticoObjectTypes();

            // The object list is filled from the object-type data and the page-type include and
            // exclude lists from the page-type data. A stored key only stays selected if it matches
            // an item value in lower case.
            InitializeLists(lstObjectList, objectTypeList, Profile.GetStringValue("ObjectList").Replace('\n', '|'), excludedTypes);
            InitializeLists(lstPageTypeIncludeList, pageTypeList, Profile.GetStringValue("PageTypeIncludeList").Replace('\n', '|'), null);
            InitializeLists(lstPageTypeExcludeList, pageTypeList, Profile.GetStringValue("PageTypeExcludeList").Replace('\n', '|'), null);
        }

        /// <summary>
        /// Loads the configuration with GUID initialProfileToUse into the form. For Guid.Empty the
        /// current Profile is kept, so a profile built in memory stays on the form. An unknown GUID
        /// yields an empty profile, and the list falls back to --New--.
        /// </summary>
        public void Initialize(Guid initialProfileToUse)
        {
            FindControls();

            // Stored before any loading, because SetCompareProfileFromConfigurationGuid reads this
            // property rather than a parameter.
            this.CompareConfigurationSavedGuid = initialProfileToUse;
            if (CompareConfigurationSavedGuid != Guid.Empty)
            {
                SetCompareProfileFromConfigurationGuid();
            }
            // Rebuilding the list may reset CompareConfigurationSavedGuid to Guid.Empty when the
            // GUID is not among the saved configurations.
            InitializeDropDownsSavedConfigurations(CompareConfigurationSavedGuid);

            // InitializeFilterUserControl clears each control's Value. These calls must therefore
            // come before the profile values are assigned below; in the reverse order the loaded
            // values would be wiped.
            InitializeFilterUserControl(drpUseDateTimeFilter, new string[] { "Included Filenames", "Contains filter entered using EnableSpecificFilesFilter mode. Files with exact file names." });
            InitializeFilterUserControl(drpObjectFilterOption, new string[] { "Excluded Filenames", "Contains filter entered using EnableSpecificFilesFilter mode. Files with exact file names.", "CompareObjectFilterExcludeFileTextBox.aspx or CompareObjectFilterExcludeFolderTextBox.aspx", "DropDown files" });
            InitializeFilterUserControl(drpSearchFileSystem, new string[] { "Excluded Object Types", "Contains filter entered using exclude object types mode" });
            InitializeFilterUserControl(drpUseKeywordFilter, new string[] { "Included Page Type", "Contains filter entered using include page types mode" });
            InitializeFilterUserControl(drpUseColumnFilter, new string[] { "Excluded Filenames / Folder Names", "Relative path filter root to wwwroot" });
            InitializeFilterUserControl(drpSearchDatabaseObjects, new string[] { "Paths", "Relative path filter root to wwwroot" });
            InitializeFilterUserControl(drpSearchPages, new string[] { "Excluded Paths", "These file paths will be excluded from all comparisons that compare files or folders." });
            InitializeFilterUserControl(drpSearchCustomTableData, new string[] { "Excluded Field Contents", "Field contents that are ignored in comparisons." });

            drpUseDateTimeFilter.Value = Profile.GetStringValue("UseDateTimeFilter");
            // Only a date that differs from DateTime.MinValue is pushed to the picker, so an unset
            // date leaves the picker as it was.
            if (Profile.DateTimeFrom.ToLocalTime() != DateTime.MinValue)
            {
                txtDateTimeFrom.SelectedDateTime = Profile.DateTimeFrom.ToLocalTime();
            }
            if (Profile.DateTimeTo.ToLocalTime() != DateTime.MinValue)
            {
                txtDateTimeTo.SelectedDateTime = Profile.DateTimeTo.ToLocalTime();
            }

            drpSearchFileSystem.Value = Profile.GetStringValue("DoFolderSearch");
            txtFolderList.Text = Profile.GetStringValue("FolderList");
            txtFolderExcludeList.Text = Profile.GetStringValue("FolderExcludeList");
            drpUseKeywordFilter.Value = Profile.GetStringValue("UseKeywordFilter");
            txtKeywordList.Text = Profile.GetStringValue("KeywordList");
            txtKeywordExcludeList.Text = Profile.GetStringValue("KeywordExcludeList");
            drpUseColumnFilter.Value = Profile.GetStringValue("DoColumnFilter");
            txtColumnExcludeList.Text = Profile.GetStringValue("ColumnExcludeList");
            drpObjectFilterOption.Value = Profile.GetStringValue("ObjectFilterOption");
            // Fills the object-type and page-type lists, and their selections, from the same
            // Profile.
            InitializeDropdownsWithRemoteSiteInformation();
            txtPageNodeAliasPathIncludeList.Text = Profile.GetStringValue("PageNodeAliasPathIncludeList");
            txtPageNodeAliasPathExcludeList.Text = Profile.GetStringValue("PageNodeAliasPathExcludeList");
            // The stored level must equal one of the list's item values for the selection to take.
            drpPageMaximumNodeLevel.SelectedValue = Profile.GetStringValue("PageMaximumNodeLevel");
            drpSearchDatabaseObjects.Value = Profile.GetStringValue("DoDatabaseSearch");
            drpSearchPages.Value = Profile.GetStringValue("DoPageSearch");
            drpSearchCustomTableData.Value = Profile.GetStringValue("DoCustomTableDataSearch");

            chkTrimValues.Checked = Profile.TrimValues;
            chkIgnoreNewLineDifferences.Checked = Profile.IgnoreNewLineDifferences;
            chkIgnoreWhitespace.Checked = Profile.IgnoreWhitespace;
            chkIgnoreConnectionStringInWebConfig.Checked = Profile.IgnoreConnectionStringInWebConfig;
            chkIgnoreMacroSecuritySignature.Checked = Profile.IgnoreMacroSecuritySignature;
            chkIgnoreRefTypeRequired.Checked = Profile.IgnoreRefTypeRequired;
            chkIgnoreFieldTypeCustomUserControl.Checked = Profile.IgnoreFieldTypeCustomUserControl;
            chkIgnoreWebPartPropertyIsMacroAttribute.Checked = Profile.IgnoreWebPartPropertyIsMacroAttribute;
            chkIgnoreDatabaseDboSchema.Checked = Profile.IgnoreDatabaseDboSchema;
            chkIgnoreDatabaseCreateDiffs.Checked = Profile.IgnoreDatabaseCreateDiffs;
            chkExcludeObjectsUsers.Checked = Profile.ExcludeObjectsUsers;
            chkExcludeObjectsRoles.Checked = Profile.ExcludeObjectsRoles;
            chkExcludeObjectsDocumentAliases.Checked = Profile.ExcludeObjectsDocumentAliases;
            chkExcludeObjectsACLs.Checked = Profile.ExcludeObjectsACLs;
            chkExcludeObjectsSiteAssociations.Checked = Profile.ExcludeObjectsSiteAssociations;
            chkExcludeObjectsVelbeTo.Checked = Profile.ExcludeObjectsVelbeTo;

            // Runs last so the description reflects the profile just loaded.
            UpdateFilterDescription();
        }

        /// <summary>
        /// A configuration that is not found produces a new empty profile rather than keeping the
        /// old one.
        /// </summary>
        public void SetCompareProfileFromConfigurationGuid()
        {
            CompareConfigurationInfo info = CompareConfigurationInfoProvider.GetCompareConfigurationInfo(CompareConfigurationSavedGuid);

            if (info != null)
            {
                Profile = VelbeTo.Core.Utils.GetCompareProfileFromJson(info.CompareConfigurationJsonSettings);
            }
            else
            {
                Profile = new CompareProfile();
            }
        }
        /// <summary>
        /// PostBack_DropDownChanged is set only in the change event of the saved-configuration
        /// list, so this method must run after that event has been raised. A changed selection
        /// reloads that configuration and discards what was typed on the form; otherwise the form
        /// values are copied into the profile.
        /// </summary>
        public void SetProfile()
        {
            if (PostBack_DropDownChanged)
            {
                SetProfileBasedOnSavedFilterDropDownSetting();
            }
            else
            {
                SetProfileBasedOnFilterSettingsOnUI();
            }
        }
        /// <summary>
        /// Writes the selected configuration GUID to the project only when three things hold: the
        /// saved-configuration list changed on this postback, an entry other than --New-- is
        /// selected, and the project points to a different configuration. Otherwise nothing is
        /// written.
        /// </summary>
        public void SaveProfileToObject(CompareProjectInfo compareProjectInfo)
        {
            // Saving this output to the project object
            if(compareProjectInfo == null)
            {
                return;
            }
            if (PostBack_DropDownChanged)
            {
                if (CompareConfigurationSavedGuid != Guid.Empty && compareProjectInfo.CompareProjectCompareConfigurationGuid != CompareConfigurationSavedGuid)
                {
                    compareProjectInfo.CompareProjectCompareConfigurationGuid = this.CompareConfigurationSavedGuid;
                    CompareProjectInfoProvider.SetCompareProjectInfo(compareProjectInfo);
                }
            }
        }
        /// <summary>
        /// A selected value that does not parse as a GUID becomes a fresh random GUID, which
        /// matches no saved configuration. Initialize then loads an empty profile, and the list
        /// falls back to --New--.
        /// </summary>
        public void SetProfileBasedOnSavedFilterDropDownSetting()
        {
            DropDownList drpSavedConfigurations = (DropDownList)this.FindControl("drpSavedConfigurations");
            Guid chosenConfiguration = drpSavedConfigurations.SelectedValue.ToGuid(System.Guid.NewGuid());

            Initialize(chosenConfiguration);
            UpdateFilterDescription();
            // Keeps focus on the list after the postback.
            drpSavedConfigurations.Focus();
        }
        /// <summary>
        /// Copies every form value into the profile, each control to the argument whose profile
        /// value Initialize reads back into it. Multi-select lists are joined with '|', the
        /// separator the profile splits its lists on.
        /// </summary>
        public void SetProfileBasedOnFilterSettingsOnUI()
        {
            // The control fields are bound again here because this method reads every one of them
            // and may be called without Initialize having run in this request.
            FindControls();
            // Arguments are passed positionally and must follow SetValuesFromFilterForm's
            // parameter order; a swapped pair of strings would still compile.
            Profile.SetValuesFromFilterForm(
                 drpObjectFilterOption.Value
                , this.GetSelectedString(ref lstObjectList, "|")
                , drpUseDateTimeFilter.Value
                , txtDateTimeFrom.SelectedDateTime
                , txtDateTimeTo.SelectedDateTime
                , drpSearchFileSystem.Value
                , txtFolderList.Text
                , txtFolderExcludeList.Text
                , drpUseKeywordFilter.Value
                , txtKeywordList.Text
                , txtKeywordExcludeList.Text
                , drpSearchDatabaseObjects.Value
                , drpSearchPages.Value
                , this.GetSelectedString(ref lstPageTypeIncludeList, "|")
                , this.GetSelectedString(ref lstPageTypeExcludeList, "|")
                , txtPageNodeAliasPathIncludeList.Text
                , txtPageNodeAliasPathExcludeList.Text
                , drpPageMaximumNodeLevel.Text
                , drpSearchCustomTableData.Value
                , drpUseColumnFilter.Value
                , txtColumnExcludeList.Text
            );
            Profile.TrimValues = chkTrimValues.Checked;
            Profile.IgnoreNewLineDifferences = chkIgnoreNewLineDifferences.Checked;
            Profile.IgnoreConnectionStringInWebConfig = chkIgnoreConnectionStringInWebConfig.Checked;
            Profile.IgnoreWhitespace = chkIgnoreWhitespace.Checked;
            Profile.IgnoreMacroSecuritySignature = chkIgnoreMacroSecuritySignature.Checked;
            Profile.IgnoreRefTypeRequired = chkIgnoreRefTypeRequired.Checked;
            Profile.IgnoreFieldTypeCustomUserControl = chkIgnoreFieldTypeCustomUserControl.Checked;
            Profile.IgnoreWebPartPropertyIsMacroAttribute = chkIgnoreWebPartPropertyIsMacroAttribute.Checked;
            Profile.IgnoreDatabaseDboSchema = chkIgnoreDatabaseDboSchema.Checked;
            Profile.IgnoreDatabaseCreateDiffs = chkIgnoreDatabaseCreateDiffs.Checked;
            Profile.ExcludeObjectsUsers = chkExcludeObjectsUsers.Checked;
            Profile.ExcludeObjectsRoles = chkExcludeObjectsRoles.Checked;
            Profile.ExcludeObjectsDocumentAliases = chkExcludeObjectsDocumentAliases.Checked;
            Profile.ExcludeObjectsACLs = chkExcludeObjectsACLs.Checked;
            Profile.ExcludeObjectsSiteAssociations = chkExcludeObjectsSiteAssociations.Checked;
            Profile.ExcludeObjectsVelbeTo = chkExcludeObjectsVelbeTo.Checked;

            // Saving happens only when the hidden flag parses as 1; an empty or non-numeric value
            // counts as 0.
            if (ValidationHelper.GetInteger(hdnShouldSaveProfile.Value, 0) == 1)
            {
                // Trimmed so that surrounding spaces neither make the name lookup miss nor get
                // stored.
                hdnSaveCompareConfigurationDisplayName.Value = hdnSaveCompareConfigurationDisplayName.Value.Trim();
                CompareConfigurationInfo info = null;

                // Get it by name
                if (!string.IsNullOrEmpty(hdnSaveCompareConfigurationDisplayName.Value))
                {
                    // The match is exact and case-sensitive and takes the first hit. An existing
                    // configuration with that name is overwritten with the current profile.
                    info = CompareConfigurationInfoProvider.GetCompareConfigurations().FirstOrDefault(info_search
                        => info_search.CompareConfigurationDisplayName == hdnSaveCompareConfigurationDisplayName.Value);
                }

                // Make one if there is none.
                if (info == null)
                {
                    // With an empty name no lookup is done, so a new configuration with an empty
                    // display name is created.
                    info = new CompareConfigurationInfo();
                    info.CompareConfigurationDisplayName = hdnSaveCompareConfigurationDisplayName.Value;
                }
                // Stored as JSON, which SetCompareProfileFromConfigurationGuid reads back.
                info.CompareConfigurationJsonSettings = Profile.ToJsonString();
                CompareConfigurationInfoProvider.SetCompareConfigurationInfo(info);

                // Rebuilding the list with this configuration's GUID selects it when the list
                // contains it.
                InitializeDropDownsSavedConfigurations(info.CompareConfigurationGUID);
                // Cleared so that a later postback does not save again unless the flag is set
                // anew.
                hdnShouldSaveProfile.Value = "0";
            }
        }
        /// <summary>
        /// Rebuilds the saved-configuration list sorted by display name, with "--New--"
        /// (Guid.Empty) first. The stored GUID is updated only when selectedGuid exists; otherwise
        /// the previous value is selected, or "--New--" when that is not in the list either.
        /// </summary>
        private void InitializeDropDownsSavedConfigurations(Guid selectedGuid)
        {
            ObjectQuery<CompareConfigurationInfo> configurations = CompareConfigurationInfoProvider.GetCompareConfigurations();
            if (!DataHelper.DataSourceIsEmpty(configurations))
            {
                this.drpSavedConfigurations.DataSource = from sort in configurations
                                                         orderby sort.CompareConfigurationDisplayName
                                                         select sort;
                drpSavedConfigurations.DataTextField = "CompareConfigurationDisplayName";
                drpSavedConfigurations.DataValueField = "CompareConfigurationGUID";
                drpSavedConfigurations.DataBind();

                if (configurations.Any(config => config.CompareConfigurationGUID == selectedGuid))
                {
                    CompareConfigurationSavedGuid = selectedGuid;
                }
            }

            // Inserting into the beginning of the collection.
            drpSavedConfigurations.Items.Insert(0, new System.Web.UI.WebControls.ListItem("--New--", System.Guid.Empty.ToString()));

            // Select only the proper ID, since it might have not been found...
            if (drpSavedConfigurations.Items.FindByValue(this.CompareConfigurationSavedGuid.ToString()) == null)
            {
                CompareConfigurationSavedGuid = Guid.Empty;
            }
            // The value is always in the list at this point, at worst as the --New-- item, so this
            // assignment always finds a match.
            drpSavedConfigurations.SelectedValue = this.CompareConfigurationSavedGuid.ToString();
        }

        public void EnsureFilterMode()
        {
            if (VelbeTo.Core.Utilities.UrlUtility.IsPostback())
            {
                // A missing or non-boolean view-state entry gives false.
                ForceFilterMode = ValidationHelper.GetBoolean(this.ViewState["ObjectCompare_ForceFilterMode"], false);
            }
        }

        #region Setup radio controls
        /// <summary>
        /// Rebuilds listBox from items, skipping keys found in excludeList, then selects the keys
        /// in valueToBind. A null items list returns at once, leaving the box's previous items and
        /// selection.
        /// </summary>
        private void InitializeLists(CustomListBox listBox, List<ChosenListItem> items, string valueToBind, string[] excludeList)
        {
            if (items == null)
            {
                return;
            }
            listBox.Items.Clear();
            foreach (ChosenListItem listItem in items)
            {
                // Values are stored in lower case because SetSelections lower-cases the stored
                // keys before comparing them exactly; for example, CMS.User becomes cms.user.
                string key = listItem.Value.ToString().ToLower();
                if (excludeList == null || !excludeList.Contains(key))
                {
                    var item = new System.Web.UI.WebControls.ListItem();
                    item.Value = key;
                    item.Text = listItem.DisplayText;
                    if (!string.IsNullOrEmpty(listItem.Category))
                    {
                        // An empty category adds no attribute.
                        item.Attributes["category"] = listItem.Category;
                    }
                    listBox.Items.Add(item);

                }

            }
            SetSelections(listBox, valueToBind);
        }
        /// <summary>
        /// Only adds selections and never clears any. For example, CMS.User|cms.role gives the keys
        /// cms.user and cms.role, while an empty string gives one empty key that matches no
        /// non-empty value.
        /// </summary>
        private static void SetSelections(CustomListBox listBox, string stringToCompare)
        {
            string[] compareKeys = stringToCompare.ToLower().Split(new char[] { '|' });
            foreach (System.Web.UI.WebControls.ListItem item in listBox.Items)
            {
                if (compareKeys.Contains(item.Value))
                {
                    item.Selected = true;
                }
            }
        }
        /// <summary>
        /// Joins lines with Environment.NewLine into the control's Text; every control gets the
        /// same Title and Description. The value is cleared, so callers must assign the real value
        /// afterwards.
        /// </summary>
        private void InitializeFilterUserControl(FormEngineUserControl control, string[] lines)
        {
            string normalizeText = CMS.Helpers.HelpersExtensions.Join(lines, Environment.NewLine);
            control.SetValue("Title", "Filter values");
            control.SetValue("Description", "Semicolon separated list of paths that do not have to match each list item exactly, example c:\\web\\test_cms\\wwwroot\\media\\Demo");
            control.SetValue("Text", normalizeText);
            control.Value = string.Empty;
        }

        /// <summary>
        /// Joins the values of selected items in list order. For example, selected a and c with |
        /// give a|c, and no selection gives an empty string.
        /// </summary>
        private string GetSelectedString(ref CustomListBox listBox, string delimiter)
        {
            string selectedOnes = string.Empty;
            foreach (System.Web.UI.WebControls.ListItem item in listBox.Items)
            {
                if (item.Selected)
                {
                    if (selectedOnes != string.Empty)
                    {
                        selectedOnes += delimiter;
                    }
                    selectedOnes += item.Value;
                }
            }


            return selectedOnes;
        }
        #endregion

        /// <summary>
        /// This loads the remote configuration.
        /// NOTE: This does not load the local settings of objects to exclude.
        /// </summary>
        /// <returns></returns>
        private List<ChosenListItem> LoadRemoteKenticoObjectTypes()
        {
            // The list is cached for 30 minutes under the prefix plus CacheDependencyKey, so each
            // distinct sequence of site GUIDs has its own cache entry.
            List<ChosenListItem> list = null;

            using (var cs = new CMS.Helpers.CachedSection<List<ChosenListItem>>(ref list, 30, true, null, "ObjectFilter_RemoteKenticoObjectTypes" + CacheDependencyKey()))
            {
                // LoadData is true when nothing is cached. The fetched list is handed to the cache
                // through cs.Data.
                if (cs.LoadData)
                {
                    list = ToolkitHelper.LoadRemoteKenticoObjectTypes(SiteGuids);
                    cs.Data = list;
                }

                // Read back from cs.Data, so a cache hit and a fresh load return the same way.
                list = cs.Data;
            }
            return list;
        }
        private List<ChosenListItem> LoadRemotePageTypes()
        {
            List<ChosenListItem> list = null;
            // Same caching scheme as LoadRemoteKenticoObjectTypes, under its own key prefix.
            using (var cs = new CMS.Helpers.CachedSection<List<ChosenListItem>>(ref list, 30, true, null, "ObjectFilter_RemotePageTypes" + CacheDependencyKey()))
            {
                if (cs.LoadData)
                {
                    list = ToolkitHelper.LoadRemotePageTypes(SiteGuids);
                    cs.Data = list;
                }

                list = cs.Data;
            }
            return list;
        }
        /// <summary>
        /// Joins the site GUIDs with | in list order; for example, g1 and g2 give g1|g2, while g2
        /// and g1 use a different cache entry. The empty check is needed because Aggregate without
        /// a seed throws on an empty sequence.
        /// </summary>
        private string CacheDependencyKey()
        {
            if (SiteGuids == null || SiteGuids.Count == 0)
            {
                return string.Empty;
            }
            else
            {
                return SiteGuids.Select(x => x.ToString()).Aggregate((current, next) => current + "|" + next);
            }
        }
        /// <summary>
        /// Builds HTML help text in which {0} is ObjectName, {1} is the contains pattern chosen by
        /// Multiple and {2} is ClassName.
        /// </summary>
        protected string GenerateContainsNote(string ObjectName, bool Multiple = true, string ClassName = "")
        {
            string vAddition = (Multiple ? "((Contains A) or (Contains B))" : "(Contains)");
            return string.Format(@"((Name were found in remote site id's. NOTE: you may have to use the page number in the querystring to view ALL {2}.<br /><br />{0} {1} Note that examples of class name 'cms.tree', 'custom.bizformdata', 'camel.bizform'", ObjectName, vAddition, ClassName);
        }

        public void UpdateFilterDescription()
        {
            // Profile.ToString() is written into the literal as HTML, and lblFilterDescription
            // must already be bound by FindControls.
            lblFilterDescription.Text = @"<br /><h2>Filter description</h2>" + Profile.ToString() + "<br />";
        }

        /// <summary>
        /// For example, a project named Main gives Main - Settings. This becomes the display name
        /// used when the form saves the profile.
        /// </summary>
        public void SetDefaultSavedConfigName(CompareProjectInfo info)
        {
            this.SetSaveConfigName(info.CompareProjectDisplayName + " - Settings");
        }
        private void SetSaveConfigName(string value)
        {
            hdnSaveCompareConfigurationDisplayName.Value = value;
        }

        /// <summary>
        /// Raised during postback event handling, after Load. SetProfile and SaveProfileToObject
        /// read the flag it sets.
        /// </summary>
        protected void drpSavedConfigurations_SelectedIndexChanged(object sender, EventArgs e)
        {
            PostBack_DropDownChanged = true;
        }

        /// <summary>
        /// Replaces the list rather than appending to it. Calling with no arguments leaves the list
        /// empty, which gives the loaders an empty cache-key suffix.
        /// </summary>
        public void InitializeSiteGuids(params Guid[] Guids)
        {
            SiteGuids.Clear();
            foreach (var guid in Guids)
            {
                this.SiteGuids.Add(guid);
            }
        }

        protected void Page_PreRender(object sender, EventArgs e)
        {
            // Registers the filter client script on every request before rendering.
            ResourceHelper.Register_ObjectFilter(this.Page.ClientScript);
            if (!RequestHelper.IsPostBack())
            {
                this.EnsureFilterMode();
            }
        }
    }
}
