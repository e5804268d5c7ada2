<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- Stands in for Kentico's Modules application: the modules (resources) of the site, with their versions,
     among them those that installed extensions and imported packages brought. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Modules</title></head>
<body>
  <form id="form1" runat="server">
    <p><a href="Default.aspx">Administration</a></p>
    <cms:UniGrid ID="gridModules" runat="server" ObjectType="cms.resource" OrderBy="ResourceDisplayName"
      Columns="ResourceDisplayName|Module;ResourceName|Code name;ResourceVersion|Version" />
  </form>
</body>
</html>
