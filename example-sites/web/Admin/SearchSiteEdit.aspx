<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- UI element VelbeTo.SearchSiteNewEdit: a search site's form (a toolkit site), with the search module's form
     extender attached and the agent installation control on the site's key field. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Search site</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="divViews" runat="server" />
    <p><a href="SearchSites.aspx">Search sites</a></p>
    <cms:UIForm ID="editForm" runat="server" ObjectType="velbeto.toolkitsite"
      Fields="ToolkitSiteDisplayName|Name;ToolkitSiteUrl|URL;ToolkitSiteEncryptionKey|Site key|~/CMSModules/VelbeToTools/Common/AgentInstallationControl.ascx"
      ExtenderClassName="VelbeTo.Tools.SearchSiteNewEditExtender, VelbeTo.Tools" />
  </form>
</body>
</html>
