<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- The saved compare configurations, with the module's list extender attached; "New project" opens a new
     compare project with the configuration as its template. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Saved compare configurations</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="CompareProjects.aspx">Compare projects</a> | <a href="Default.aspx">Administration</a></p>
    <cms:UniGrid ID="gridConfigurations" runat="server" ObjectType="velbeto.compareconfiguration" OrderBy="CompareConfigurationDisplayName"
      Columns="CompareConfigurationDisplayName|Name;CompareConfigurationJsonSettings|Profile|CompareProfileJson;CompareConfigurationLastModified|Last modified"
      Actions="edit|New project|CompareConfigurationGUID;delete|Delete" EditActionUrl="~/Admin/CompareProjectEdit.aspx?TemplateID={0}"
      ExtenderClassName="VelbeTo.Tools.Compare.CompareConfigurationListExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
