<%@ Control Language="C#" Inherits="VelbeTo.Tools.Common.UI.AgentInstallationControl" %>
<div class="agent-installation">
  <asp:Panel ID="pnlTokenEncrypted" runat="server" CssClass="agent-panel">
    <asp:TextBox ID="txtTokenEncrypted" runat="server" CssClass="agent-token" ReadOnly="true" />
    <cms:LocalizedButton ID="btnReset" runat="server" ResourceString="velbeto.agent.resetkey" OnClick="btnClearReset_Click" />
  </asp:Panel>
  <asp:Panel ID="pnlButtonClearPassword" runat="server" CssClass="agent-panel">
    <cms:LocalizedButton ID="btnCheckVersion" runat="server" ResourceString="velbeto.agent.checkversion" OnClick="btnCheckVersion_Click1" />
  </asp:Panel>
  <div class="agent-panel"><asp:Literal ID="ltlCheckVersion" runat="server" /></div>
  <asp:Panel ID="pnlButtonEncryptPassword" runat="server" CssClass="agent-panel" Visible="false">
    <label><%= CMS.Helpers.ResHelper.GetString("velbeto.agent.username") %> <asp:TextBox ID="txtCredentialsUsername" runat="server" /></label>
    <label><%= CMS.Helpers.ResHelper.GetString("velbeto.agent.password") %> <asp:TextBox ID="txtCredentialsPassword" runat="server" TextMode="Password" /></label>
    <cms:LocalizedButton ID="btnSubmitCredentials" runat="server" ResourceString="velbeto.agent.getkey" OnClick="btnCheckPermissions_Click" Enabled="false" />
  </asp:Panel>
</div>
