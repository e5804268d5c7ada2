<%@ Page Language="C#" Inherits="VelbeTo.Tools.Common.UI.ExtensionInstallerControl" %>
<%-- The extension installer dialog (Paths.ExtensionInstaller), opened by the install buttons of the extensions list. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Extensions installer</title></head>
<body>
  <form id="form1" runat="server">
    <div class="extension-installer">
      <p><asp:Literal ID="ltlPackageSite" runat="server" /></p>
      <p><asp:Literal ID="ltlVersionCaption" runat="server" /><asp:Literal ID="ltlModuleVersion" runat="server" /></p>
      <p><asp:Literal ID="ltlDownloadVersion" runat="server" /><asp:Literal ID="ltlPackageName" runat="server" /></p>
      <asp:Panel ID="pnlAutoUpdate" runat="server" CssClass="installer-account">
        <p><%= CMS.Helpers.ResHelper.GetString("velbeto.installer.windowsaccount") %></p>
        <label><%= CMS.Helpers.ResHelper.GetString("velbeto.installer.username") %> <asp:TextBox ID="txtWindowsLoginUserId" runat="server" /></label>
        <label><%= CMS.Helpers.ResHelper.GetString("velbeto.installer.password") %> <asp:TextBox ID="txtWindowsLoginPassword" runat="server" TextMode="Password" /></label>
        <label><%= CMS.Helpers.ResHelper.GetString("velbeto.installer.domain") %> <asp:TextBox ID="txtWindowsLoginDomain" runat="server" /></label>
      </asp:Panel>
      <asp:Panel ID="pnlLinkDownload" runat="server" Visible="false" />
      <cms:LocalizedButton ID="btnAutoUpdate" runat="server" CssClass="btn btn-primary" ResourceString="velbeto.installer.install" OnClick="btnAutoUpdate_Click" />
      <cms:LocalizedButton ID="btnClose" runat="server" CssClass="btn btn-default" ResourceString="velbeto.installer.close" OnClientClick="return velbetoCloseInstaller();" />
    </div>
  </form>
</body>
</html>
