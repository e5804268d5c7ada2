/*
 * Provides a form filter drop-down of toolkit groups and turns the choice into a SQL where
 * condition on group membership. OnInit creates the list and, on the first request, fills it with
 * the groups sorted by name plus 'Any Group' and 'Anonymous' entries. It then preselects the value
 * remembered in the ToolkitGroupFilter cookie. A registered script submits the form when the
 * selection changes, and GetWhereCondition stores the current choice back in the cookie for 60
 * days before building the condition.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using CMS.ExtendedControls;
using CMS.FormControls;
using CMS.Helpers;
using CMS.Membership;
using CMS.SiteProvider;
using CMS.DataEngine;
using System.Web.UI;
using System.Linq;

namespace VelbeTo.Tools.Common.UI
{
    public class ToolkitGroupFilterControl : FormEngineUserControl
    {
        private CMSDropDownList groupList;

        public ToolkitGroupFilterControl()
        {

        }

        private void InitializeControl()
        {
            groupList = new CMSDropDownList();
            groupList.ID = "groupList";
            groupList.DataTextField = "ToolkitGroupName";
            groupList.DataValueField = "ToolkitGroupGUID";
            groupList.EnableViewState = true;

            Controls.Add(groupList);
        }
        public void FindControls()
        {
            // Replaces the field with the first control named groupList found by a recursive
            // search from the page.
            groupList = (CMSDropDownList)ControlHelper.FindControlRecursive(this.Page, "groupList");
        }
        public override object Value
        {
            get
            {
                return groupList.SelectedValue;
            }
            set
            {
                // A null value selects 'NA', the any-group entry.
                groupList.SelectedValue = ValidationHelper.GetString(value, "NA");
            }
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInit(System.EventArgs e)
        {
            this.InitializeControl();
            base.OnInit(e);
            // Runs after base.OnInit, so the field is rebound to the control found on the page.
            this.FindControls();
            if (!this.IsPostBack)
            {
                // Only the first request fills the list; postbacks keep the items from view state.
                this.InitGroups(this.Request.Cookies["ToolkitGroupFilter"]?.Value);
            }
            this.InitJavascriptParentChildControls();
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="selectedGroupGuid"></param>
        private void InitGroups(string selectedGroupGuid)
        {
            var objQuery = ToolkitGroupInfoProvider.GetToolkitGroups();
            var Groups = objQuery.OrderBy(y => y.ToolkitGroupName).Select(x => new { x.ToolkitGroupGUID, x.ToolkitGroupName }).ToList();
            groupList.DataSource = Groups;
            groupList.DataBind();
            // Inserted at 0 before the any-group entry, so the order is Any Group, Anonymous, then
            // the groups.
            groupList.Items.Insert(0, new ListItem("Anonymous", "Anonymous"));
            groupList.Items.Insert(0, new ListItem("-- Any Group --", "NA")); // Top of the list it to be displayed by default
            groupList.SelectedValue = selectedGroupGuid;
        }
        /// <summary>
        /// Registers the script that submits the filter when the selected group changes.
        /// </summary>
        private void InitJavascriptParentChildControls()
        {
            // Calling off('change') before on keeps a single change handler on the control. The
            // submit button's id is the form's client ID, an underscore and the button's client
            // ID, and clicking it disables the button and changes its label.
            ScriptHelper.RegisterClientScriptBlock(
                this,
                typeof(string),
                "ToolkitGroupFilterScript",
                "jQuery('#" + this.ClientID + "').off('change');" +
                    "jQuery('#" + this.ClientID + "').on('change', function () {" +
                    " jQuery('#" + Form.ClientID + "_" + Form.SubmitButton.ClientID + "').click(); });" +
                    "jQuery(\"[id='" + Form.ClientID + "_" + Form.SubmitButton.ClientID + "']\").click(function () { jQuery(this).attr('disabled', 'disabled').val('Generate Report...'); return true; });",
                true);
        }
        /// <summary>
        /// Where Condition to use in modules webpage to query if user is in a group
        /// </summary>
        /// <returns></returns>
        public override string GetWhereCondition()
        {
            var groupGuid = Value as string;
            HttpCookie groupCookie = new HttpCookie("ToolkitGroupFilter", groupGuid);
            // The cookie is rewritten on each call, so the last filter applied is preselected on
            // the next first visit.
            groupCookie.Expires = System.DateTime.Now.AddDays(60);
            Response.Cookies.Add(groupCookie);

            if (groupGuid.Equals("NA")) return string.Empty; /* Specify All Tables */

            // Anonymous keeps rows whose user, taken from this field's column, belongs to no group
            // at all.
            if (groupGuid.Equals("Anonymous")) return string.Format(@"NOT EXISTS (SELECT MemberUserID FROM Membership_UserGroup WHERE MemberUserID in ({0}))", FieldInfo.Name);

            // Any other value is parsed as a GUID; text that does not parse becomes Guid.Empty.
            return string.Format(@"EXISTS (SELECT MemberUserID FROM Membership_UserGroup WHERE GroupGUID = '{1}' AND MemberUserID in ({0}))",
                FieldInfo.Name, ValidationHelper.GetGuid(groupGuid, Guid.Empty));
        }
    }
}
