<%@ Page Language="C#" Inherits="VelbeTo.Tools.Compare.UI.CompareDeploymentReportWebForm" %>
<%-- The deployment wizard, opened from the compare results (query sourceSiteGuid, targetSiteGuid, SupportsDeploy,
     DialogUniqueID; the selected items in the session under "{DialogUniqueID}~SelectedItems"): summary, method,
     backups, dependencies, review, deploy. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Deployment</title></head>
<body>
  <form id="form1" runat="server">
    <h3><asp:Literal ID="StepNumberText" runat="server" /> <asp:Literal ID="litStepHeader" runat="server" /></h3>
    <asp:Literal ID="FinalReportWrapper" runat="server" />
    <asp:Panel ID="mpeError" runat="server" Visible="false" CssClass="alert-error"><asp:Literal ID="litMpeBody" runat="server" /></asp:Panel>
    <asp:Panel ID="pnlDiffCompleteNoAutoDepError" runat="server" Visible="false" CssClass="alert-warning"><asp:Literal ID="litDiffCompleteNoAutoDepError" runat="server" /></asp:Panel>

    <asp:Panel ID="StepOverview" runat="server" CssClass="deploy-summary">
      <p class="deploy-sites">
        <span class="source"><asp:Literal ID="SourceServerTitle" runat="server" /> (<asp:Literal ID="SourceServerUrl" runat="server" />)</span>
        &rarr;
        <span class="target"><asp:Literal ID="TargetServerTitle" runat="server" /> (<asp:Literal ID="TargetServerUrl" runat="server" />)</span>
      </p>
      <asp:Literal ID="lblWillInclude" runat="server" />
      <asp:Literal ID="lblWillFiles" runat="server" />
      <asp:Literal ID="lblWillDatabase" runat="server" />
      <asp:Literal ID="lblWillExclude" runat="server" />
      <asp:Literal ID="lblWillIgnore" runat="server" />
    </asp:Panel>

    <asp:Panel ID="StepDeploymentMethod" runat="server" CssClass="deploy-method">
      <asp:Panel ID="WrapIncludesKenticoActions" runat="server"><p><asp:Literal ID="lblConnectionDetails" runat="server" /></p></asp:Panel>
      <asp:Panel ID="WrapIncludesFiles" runat="server">
        <p>Temporary deployment folder: <asp:Literal ID="litTempDeployFolder" runat="server" /></p>
        <asp:RadioButtonList ID="radFileDeploymentMethod" runat="server" AutoPostBack="true" OnSelectedIndexChanged="radFileDeploymentMethod_SelectedIndexChanged">
          <asp:ListItem Value="Direct" Text="Write the files as the web site's own account" />
          <asp:ListItem Value="Other" Text="Write the files as another Windows account" />
        </asp:RadioButtonList>
        <asp:Panel ID="pnlDifferentUser" runat="server" Visible="false">
          Domain <asp:TextBox ID="txtSystemDomain" runat="server" />
          User name <asp:TextBox ID="txtSystemName" runat="server" />
          Password <asp:TextBox ID="txtSystemPassword" runat="server" TextMode="Password" />
        </asp:Panel>
      </asp:Panel>
    </asp:Panel>

    <asp:Panel ID="StepBackup" runat="server" CssClass="deploy-backups">
      <p><asp:CheckBox ID="ckbBackupDynamicComponents" runat="server" Text="I have a backup of the target's dynamic components" /></p>
      <p><asp:Literal ID="WrapBackupFileSystem" runat="server" Text="" /><asp:CheckBox ID="ckbBackupFileSystem" runat="server" Text="I have a backup of the target's file system" /></p>
      <p><asp:Literal ID="WrapBackupDatabase" runat="server" Text="" /><asp:CheckBox ID="ckbBackupDatabase" runat="server" Text="I have a backup of the target's database" /></p>
    </asp:Panel>

    <asp:Panel ID="StepDependencies" runat="server" CssClass="deploy-dependencies">
      <asp:Panel ID="WrapDependencies" runat="server"><p>The selected items and the items they depend on.</p></asp:Panel>
      <asp:Panel ID="WrapRightSide" runat="server">
        <asp:Repeater ID="dlRightSlideOut" runat="server" OnItemDataBound="OnCheckboxListItemBound">
          <HeaderTemplate><table class="deploy-dependency-list"></HeaderTemplate>
          <ItemTemplate>
            <tr id="hidNoGridNoCheckboxPropagation" runat="server" data-type='<%# Eval("Type") %>' data-fullname='<%# Eval("FullCodeName") %>' data-kcid='<%# Eval("Guid") %>'>
              <td id="__cbck" runat="server"></td>
              <td id="__cb" runat="server"><asp:CheckBox ID="cbTurnOffDependency" runat="server" /></td>
              <td><%# HttpUtility.HtmlEncode(Eval("Type")) %></td>
              <td><%# HttpUtility.HtmlEncode(Eval("FullCodeName")) %></td>
              <td id="__compareResults" runat="server"><%# HttpUtility.HtmlEncode(Eval("CompareResult")) %></td>
            </tr>
          </ItemTemplate>
          <FooterTemplate></table></FooterTemplate>
        </asp:Repeater>
      </asp:Panel>
    </asp:Panel>

    <div class="deploy-buttons">
      <cms:LocalizedButton ID="btnBack" runat="server" OnClick="btnBack_Click" />
      <cms:LocalizedButton ID="btnNext" runat="server" OnClick="btnNext_Click" />
      <cms:LocalizedButton ID="btnDeploy" runat="server" ResourceString="CompareDeploy.BtnDeploy" OnClick="btnDeploy_Click" />
      <cms:LocalizedButton ID="btnCloseAndRerunCompare" runat="server" ResourceString="CompareDeploy.BtnCloseCompareAgain" OnClick="btnCloseAndRerunCompare_Click" OnClientClick="wopener.document.getElementById('btnClearCache').click(); return CloseDialog();" Visible="false" />
      <cms:LocalizedButton ID="btnClose" runat="server" ResourceString="CompareDeploy.BtnClose" OnClientClick="return CloseDialog();" />
    </div>
  </form>
</body>
</html>
