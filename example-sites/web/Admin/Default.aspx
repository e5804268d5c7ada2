<%@ Page Language="C#" %>
<%-- The example site's administration menu: stands in for Kentico's admin UI, which opens the module's
     UI elements. Each link opens a page that hosts one of the module's screens. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Example site administration</title></head>
<body>
  <h1>Example site administration</h1>
  <ul id="adminMenu">
    <li><a href="ToolkitSites.aspx">Toolkit sites</a></li>
    <li><a href="CompareRun.aspx">Compare projects (compare results)</a></li>
  </ul>
</body>
</html>
