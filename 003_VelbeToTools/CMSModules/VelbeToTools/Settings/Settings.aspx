<%@ Page Language="C#" Inherits="VelbeTo.Tools.UI.SettingsForm" %>
<%-- UI element BelnoVel.Toolkit.Settings: the serial number, the API secret and the licence of the toolkit. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Toolkit settings</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server">
      <asp:PlaceHolder ID="errorElement" runat="server" Visible="false">
        <div class="alert alert-error"><asp:Literal ID="errorText" runat="server" Text="The settings could not be read. " /><asp:Literal ID="errorDescriptionElement" runat="server" /></div>
      </asp:PlaceHolder>
      <asp:PlaceHolder ID="noMatchElement" runat="server" Visible="false">
        <div class="alert alert-warning no-match"><strong><asp:Literal ID="noMatchHeader" runat="server" /></strong><p><asp:Literal ID="noMatchBody" runat="server" /></p></div>
      </asp:PlaceHolder>
      <p><label><%= GetString("velbeto.settings.serialnumber") %>: <asp:TextBox ID="serialNumberElement" runat="server" /></label></p>
      <p><label><%= GetString("velbeto.settings.apisecret") %>: <asp:TextBox ID="apiSecretElement" runat="server" /></label></p>
      <p><%= GetString("velbeto.settings.license") %>: <asp:Label ID="licenseElement" runat="server" CssClass="license" /></p>
      <asp:Button ID="submitButton" runat="server" CssClass="btn btn-primary" Text="Submit" />
      <p>
        <a href="<%= ResolveUrl("~/CMSModules/VelbeToTools/Common/SettingsRedirect.aspx") %>"><%= GetString("velbeto.settings.allsettings") %></a>
        | <a href="<%= ResolveUrl("~/Admin/Default.aspx") %>">Administration</a>
      </p>
    </asp:PlaceHolder>
  </form>
</body>
</html>
