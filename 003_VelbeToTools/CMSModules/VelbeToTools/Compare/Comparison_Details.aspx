<%@ Page Language="C#" Inherits="VelbeTo.Tools.Compare.UI.CompareDetailsWebForm" %>
<%-- The details dialog of one compared object, opened from the compare results grids (query csiGuid/csiGuid2 =
     the left and right toolkit sites, cpGuid = the session's compare profile, serverAlias/objType = the object
     type, left_ObjectId/right_ObjectId = the object's id on each site): its columns side by side. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Object details</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="lDebug" runat="server" />
    <div class="compare-details-header">
      <strong><asp:Literal ID="lDesignModelName" runat="server" /></strong>
      <asp:Literal ID="lLastModified" runat="server" />
      <asp:Literal ID="lMemberstats" runat="server" />
      <asp:Literal ID="lMembership" runat="server" EnableViewState="false" />
    </div>
    <asp:HiddenField ID="hfCombinedColumnName" runat="server" />
    <asp:HiddenField ID="hfLeftLevel" runat="server" />
    <asp:HiddenField ID="hfRightLevel" runat="server" />
    <div class="compare-details">
      <asp:Literal ID="lReferences" runat="server" EnableViewState="false" />
    </div>
    <div class="compare-details-buttons">
      <cms:LocalizedButton ID="btnSynch" runat="server" ResourceString="cmp.buttons.synch" />
      <cms:LocalizedButton ID="btnShowAll" runat="server" ResourceString="cmp.buttons.showall" />
      <cms:LocalizedButton ID="btnDeploy" runat="server" ResourceString="cmp.buttons.deploy" />
    </div>
    <div id="BottomSpace" runat="server"></div>
  </form>
</body>
</html>
