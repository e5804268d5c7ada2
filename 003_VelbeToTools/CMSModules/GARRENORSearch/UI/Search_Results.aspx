<%@ Page Language="C#" Inherits="VelbeTo.Tools.Search.UI.SearchResultsWebForm" %>
<%@ Register TagPrefix="tk" Namespace="VelbeTo.Tools.Common.UI" Assembly="VelbeTo.Tools" %>
<%@ Register TagPrefix="tk" TagName="ObjectFilter" Src="~/CMSModules/VelbeToTools/Common/ObjectFilter.ascx" %>
<%-- The search of a toolkit site's objects (query "siteguid" = the toolkit site's GUID): the site, the search terms
     and the object filter, then the weighted hits; a hit's View opens the search details dialog. --%>
<!DOCTYPE html>
<html>
<head runat="server"><title>Search</title></head>
<body>
  <form id="form1" runat="server">
    <p class="search-site">
      <label>Site <cms:LocalizedDropDownList ID="lstSites" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpSite_SelectedIndexChanged" /></label>
      <asp:Literal ID="litRemoteToolkitSite" runat="server" /> <asp:Literal ID="litRemoteToolkitSiteUrl" runat="server" />
    </p>
    <p class="search-terms">
      <label>Search for <asp:TextBox ID="txtSearch" runat="server" /></label>
    </p>
    <asp:HiddenField ID="hdnRun" runat="server" />
    <asp:HiddenField ID="innerHiddenProfile" runat="server" />
    <tk:ObjectFilter ID="ctrlFilter" runat="server" />
    <asp:PlaceHolder ID="phResults" runat="server">
      <tk:ToolkitGridControl ID="grdResults" runat="server" GridID="grdResults" DataFormat="Search" ItemName="Result" />
    </asp:PlaceHolder>
  </form>
</body>
</html>
