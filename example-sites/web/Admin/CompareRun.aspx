<%@ Page Language="C#" Inherits="CMS.UIControls.GlobalAdminPage" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="VelbeTo.Tools" %>
<%-- Stands in for the compare-project screens while they are built: lists the compare projects with a link
     to each one's compare results, and creates a project from two toolkit sites (through the module's
     providers, in this site's store), then opens its results page. --%>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            foreach (ToolkitSiteInfo site in ToolkitSiteInfoProvider.GetToolkitSites().ToList().OrderBy(s => s.ToolkitSiteDisplayName))
            {
                string text = site.ToolkitSiteDisplayName + " (" + site.ToolkitSiteUrl + ")";
                drpLeftSite.Items.Add(new ListItem(text, site.ToolkitSiteGUID.ToString()));
                drpRightSite.Items.Add(new ListItem(text, site.ToolkitSiteGUID.ToString()));
            }
        }
        projects.DataSource = CompareProjectInfoProvider.GetCompareProjects().ToList().OrderBy(p => p.CompareProjectDisplayName);
        projects.DataBind();
    }

    protected string ResultsUrl(object projectGuid)
    {
        return ResolveUrl(VelbeTo.Tools.Common.Constants.Paths.CompareResults) + "?guid=" + projectGuid;
    }

    protected void btnCreate_Click(object sender, EventArgs e)
    {
        var project = new CompareProjectInfo
        {
            CompareProjectDisplayName = txtName.Text.Trim(),
            CompareProjectLeftToolkitSiteGUID = new Guid(drpLeftSite.SelectedValue),
            CompareProjectRightToolkitSiteGUID = new Guid(drpRightSite.SelectedValue)
        };
        CompareProjectInfoProvider.SetCompareProjectInfo(project);
        Response.Redirect(ResultsUrl(project.CompareProjectGUID));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Compare projects</title></head>
<body>
  <form id="form1" runat="server">
    <p><a href="Default.aspx">Administration</a></p>
    <h2>Compare projects</h2>
    <asp:Repeater ID="projects" runat="server">
      <HeaderTemplate><ul id="compareProjects"></HeaderTemplate>
      <ItemTemplate><li><a href="<%# ResultsUrl(Eval("CompareProjectGUID")) %>"><%# HttpUtility.HtmlEncode(Eval("CompareProjectDisplayName")) %></a></li></ItemTemplate>
      <FooterTemplate></ul></FooterTemplate>
    </asp:Repeater>
    <h3>New compare project</h3>
    <p>Compare two toolkit sites (add them under <a href="ToolkitSites.aspx">Toolkit sites</a> and get their keys first).</p>
    <label>Name <asp:TextBox ID="txtName" runat="server" /></label>
    <label>Left site <asp:DropDownList ID="drpLeftSite" runat="server" /></label>
    <label>Right site <asp:DropDownList ID="drpRightSite" runat="server" /></label>
    <asp:Button ID="btnCreate" runat="server" Text="Create and compare" OnClick="btnCreate_Click" />
  </form>
</body>
</html>
