<%@ Page Language="C#" Inherits="VelbeTo.Tools.Compare.UI.CompareResultsWebForm" %>
<%@ Register TagPrefix="tk" Namespace="VelbeTo.Tools.Common.UI" Assembly="VelbeTo.Tools" %>
<%@ Register TagPrefix="tk" TagName="ObjectFilter" Src="~/CMSModules/VelbeToTools/Common/ObjectFilter.ascx" %>
<%-- The compare results of a compare project (query "guid" = the project's GUID): the object filter, then the
     six result grids of its two toolkit sites. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Compare results</title></head>
<body>
  <form id="form1" runat="server">
    <asp:Literal ID="litGuidedTourMessage" runat="server" />
    <h2 class="compare-sites">
      <asp:Literal ID="litLeftToolkitSite" runat="server" /> <asp:Literal ID="litLeftToolkitSiteAddress" runat="server" />
      &harr;
      <asp:Literal ID="litRightToolkitSite" runat="server" /> <asp:Literal ID="litRightToolkitSiteAddress" runat="server" />
    </h2>
    <tk:ObjectFilter ID="ObjectFilter" runat="server" />
    <asp:PlaceHolder ID="FilterResults" runat="server">
      <asp:Panel ID="divCompareResults" runat="server" CssClass="compare-results">
        <p class="compare-summary">
          <asp:Literal ID="litCompareTime" runat="server" />
          <cms:LocalizedLinkButton ID="btnClearCache" runat="server" ResourceString="object.filter.clearcache" OnClick="btnClearCache_Clicked" Visible="false" />
        </p>
        <p><a href="#" class="deployLink">Deploy from the left site to the right site</a></p>
        <h3>Only on the left site</h3>
        <tk:ToolkitGridControl ID="gridLeft" runat="server" GridID="gridLeft" DataFormat="Single" ItemName="Object" />
        <h3>Only on the right site</h3>
        <tk:ToolkitGridControl ID="gridRight" runat="server" GridID="gridRight" DataFormat="Single" ItemName="Object" />
        <h3>Changed, newer on the left site (missing on the right)</h3>
        <tk:ToolkitGridControl ID="gridMissingRight" runat="server" GridID="gridMissingRight" DataFormat="Difference" ItemName="Object" />
        <h3>Changed, newer on the right site (missing on the left)</h3>
        <tk:ToolkitGridControl ID="gridMissingLeft" runat="server" GridID="gridMissingLeft" DataFormat="Difference" ItemName="Object" />
        <h3>Identical (tick the box to list them)</h3>
        <tk:ToolkitGridControl ID="gridIdentical" runat="server" GridID="gridIdentical" CheckBoxID="chkShowIdentical" DataFormat="Identical" ItemName="Object" />
        <h3>Skipped (tick the box to list them)</h3>
        <tk:ToolkitGridControl ID="gridSkipped" runat="server" GridID="gridSkipped" CheckBoxID="chkShowSkipped" DataFormat="Skipped" ItemName="Skipped item" />
      </asp:Panel>
    </asp:PlaceHolder>
  </form>
</body>
</html>
