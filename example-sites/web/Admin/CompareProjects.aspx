<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- The compare projects, with the module's list extender attached. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Compare projects</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="CompareProjectEdit.aspx">New compare project</a> | <a href="CompareConfigurations.aspx">Saved compare configurations</a> | <a href="Default.aspx">Administration</a></p>
    <cms:UniGrid ID="gridProjects" runat="server" ObjectType="velbeto.compareproject" OrderBy="CompareProjectDisplayName"
      Columns="CompareProjectDisplayName|Name;CompareProjectLeftToolkitSiteGUID|Left site|ToolkitSiteId;CompareProjectRightToolkitSiteGUID|Right site|ToolkitSiteId;CompareProjectToolkitGroupGUID|Group|ToolkitGroupId"
      Actions="edit|Edit;runcompare|Run compare|CompareProjectGUID;delete|Delete" EditActionUrl="~/Admin/CompareProjectEdit.aspx?objectid={0}"
      ExtenderClassName="VelbeTo.Tools.Compare.CompareProjectListExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
