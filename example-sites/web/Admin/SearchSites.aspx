<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- UI element VelbeTo.SearchSiteList: the search module's toolkit sites, with its list extender attached. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Search sites</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="SearchSiteEdit.aspx">New search site</a> | <a href="Default.aspx">Administration</a></p>
    <cms:UniGrid ID="gridSearchSites" runat="server" ObjectType="velbeto.toolkitsite" OrderBy="ToolkitSiteDisplayName"
      Columns="ToolkitSiteDisplayName|Name;ToolkitSiteUrl|URL;ToolkitSiteGUID|Search|Lookup"
      Actions="edit|Edit;search|Search|ToolkitSiteGUID;delete|Delete" EditActionUrl="~/Admin/SearchSiteEdit.aspx?objectid={0}"
      ExtenderClassName="VelbeTo.Tools.SearchSiteListExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
