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
    <li><a href="SearchSites.aspx">Search sites</a></li>
    <li><a href="CompareProjects.aspx">Compare projects</a></li>
    <li><a href="CompareConfigurations.aspx">Saved compare configurations</a></li>
    <li><a href="ToolkitGroupFilter.aspx">Toolkit group filter</a></li>
    <li><a href="../CMSModules/VelbeToTools/Extensions/ExtensionsList.aspx">Extensions</a></li>
    <li><a href="../CMSModules/VelbeToTools/Settings/Settings.aspx">Toolkit settings</a></li>
    <li><a href="ImportPackage.aspx">Import a package onto a toolkit site</a></li>
    <li><a href="Modules.aspx">Modules</a></li>
  </ul>
</body>
</html>
