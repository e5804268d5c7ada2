<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- UI element VelbeTo.ToolkitSiteList: the toolkit sites, with the module's list extender attached. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Toolkit sites</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="ToolkitSiteEdit.aspx">New toolkit site</a> | <a href="Default.aspx">Administration</a></p>
    <cms:UniGrid ID="gridSites" runat="server" ObjectType="velbeto.toolkitsite" OrderBy="ToolkitSiteDisplayName"
      Columns="ToolkitSiteDisplayName|Name;ToolkitSiteUrl|URL;ToolkitSiteGUID|Search|Lookup"
      Actions="edit|Edit;search|Search|ToolkitSiteGUID;delete|Delete" EditActionUrl="~/Admin/ToolkitSiteEdit.aspx?objectid={0}"
      ExtenderClassName="VelbeTo.Tools.ToolkitSiteListExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
