<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- A filter form on the users' list with the module's toolkit-group filter control on the user ID field. The
     where condition it returns is T-SQL on the membership tables: it applies on SQL Server, so it is shown here. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Toolkit group filter</title></head>
<body>
  <form id="form1" runat="server">
    <p><a href="Default.aspx">Administration</a></p>
    <cms:FilterForm ID="filterUsers" runat="server" Fields="UserID|Toolkit group|~/CMSModules/VelbeToTools/Common/ToolkitGroupFilterControl.ascx" />
  </form>
  <p>Where condition (applies on SQL Server):</p>
  <pre id="whereCondition"><%: filterUsers.WhereCondition %></pre>
</body>
</html>
