<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- A compare project's form (its two toolkit sites, its group and its saved compare configuration), with the
     module's form extender attached. The group is kept in the project's column CompareProjectToolkitGroupGUID,
     which the project list shows by name; CompareProjectInfo has no property for it. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Compare project</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="CompareProjects.aspx">Compare projects</a></p>
    <cms:UIForm ID="editForm" runat="server" ObjectType="velbeto.compareproject"
      Fields="CompareProjectDisplayName|Name;CompareProjectLeftToolkitSiteGUID|Left site|~/Admin/FormControls/ToolkitSiteSelector.ascx;CompareProjectRightToolkitSiteGUID|Right site|~/Admin/FormControls/ToolkitSiteSelector.ascx;CompareProjectToolkitGroupGUID|Group|~/Admin/FormControls/ToolkitGroupSelector.ascx;CompareProjectCompareConfigurationGuid|Saved compare configuration|~/Admin/FormControls/CompareConfigurationSelector.ascx"
      ExtenderClassName="VelbeTo.Tools.Compare.CompareProjectNewEditExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
