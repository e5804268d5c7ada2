<%@ Page Language="C#" Inherits="VelbeTo.Tools.Search.UI.SearchDetailsWebForm" %>
<%-- A search hit's details (opened from the search results grid): the search terms, the object and its columns
     with the terms marked. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Object Details</title></head>
<body>
  <form id="form1" runat="server">
    <p class="search-terms"><em><asp:Literal ID="litItalicSearchTerms" runat="server" /></em></p>
    <table class="search-object">
      <tr><td>Site&nbsp;</td><td><asp:Literal ID="litRegularRemoteUrl" runat="server" /></td></tr>
      <tr><td>Object&nbsp;</td><td><asp:Literal ID="litRegularObjType" runat="server" /></td></tr>
      <tr><td>Code name&nbsp;</td><td><asp:Literal ID="litDescriptiveObjName" runat="server" /></td></tr>
      <tr><td>&nbsp;</td><td><asp:Literal ID="litWorkflowStepColumns" runat="server" /></td></tr>
    </table>
    <asp:HiddenField ID="hiddenRemoteToolkitUrl" runat="server" />
    <asp:HiddenField ID="innerHiddenProfile" runat="server" />
    <asp:Literal ID="litColumns" runat="server" />
  </form>
</body>
</html>
