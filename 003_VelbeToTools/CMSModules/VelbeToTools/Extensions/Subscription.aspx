<%@ Page Language="C#" Inherits="VelbeTo.Tools.Extensions.UI.SubscriptionWebForm" %>
<%-- The subscription dialog, opened from the extensions list. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Subscription</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server">
      <h2><%= GetString("velbeto.subscription.title") %></h2>
      <p><%= GetString("velbeto.subscription.text") %></p>
      <p><a href="<%= VelbeTo.Core.Constants.Urls.ToolkitAdminManageSubscriptionsUrl %>" target="_blank"><%= GetString("velbeto.subscription.manage") %></a></p>
      <p><a href="<%= ResolveUrl("~/CMSModules/VelbeToTools/Settings/Settings.aspx") %>" target="_blank"><%= GetString("velbeto.subscription.settings") %></a></p>
      <input type="button" class="btn btn-default" value="<%= GetString("velbeto.installer.close") %>" onclick="return CloseDialog();" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
