<%@ Page Language="C#" Inherits="VelbeTo.Tools.Extensions.UI.ExtensionsListWebForm" %>
<%@ Register TagPrefix="velbeto" Namespace="VelbeTo.Tools.Common.UI" Assembly="VelbeTo.Tools" %>
<%-- UI element BelnoVel.Toolkit.ExtensionsRepositories: the extensions of the enabled repositories, installed and
     available; their install buttons open the installer dialog (Common/js/ExtensionsList.js). --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Extensions</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server">
      <p>
        <a href="#" onclick="return modalDialog('<%= ResolveUrl("~/CMSModules/VelbeToTools/Extensions/Subscription.aspx") %>', 'subscription', 600, 400);"><%= GetString("velbeto.subscription.title") %></a>
        | <a href="<%= ResolveUrl("~/Admin/Default.aspx") %>">Administration</a>
      </p>
      <h3><%= GetString("velbeto.extensions.installed") %></h3>
      <velbeto:ToolkitGridControl ID="installedExtensionList" runat="server" ItemName="extension" />
      <h3><%= GetString("velbeto.extensions.available") %></h3>
      <velbeto:ToolkitGridControl ID="availableExtensionList" runat="server" ItemName="extension" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
