<%@ Page Language="C#" Inherits="CMS.UIControls.CMSUIPage" %>
<%-- Stands in for the admin page that opens the module's object importer (Paths.KenticoObjectImporter): a
     package (a URL, or a path of this site such as ~/ExtensionRepository/Packages/...) and, for each toolkit
     site, the link that opens the importer for that site. --%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            txtPackage.Text = "~/ExtensionRepository/Packages/VelbeTo.SampleExtension_1.0.0_Kentico_12.0.xml";
        }
        gridSites.OnExternalDataBound += (grid, sourceName, value) =>
            "<a class=\"import-link\" target=\"_blank\" href=\"" + HttpUtility.HtmlAttributeEncode(ResolveUrl("~/CMSModules/VelbeToTools/Common/KenticoObjectImporter.aspx")
                + CMS.Helpers.QueryHelper.BuildQuery("packageGuid", Convert.ToString(value), "Exportdownload", txtPackage.Text, "subFolder", System.IO.Path.GetFileNameWithoutExtension(txtPackage.Text)))
            + "\">Import the package</a>";
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Import a package</title></head>
<body>
  <form id="form1" runat="server">
    <p><a href="Default.aspx">Administration</a></p>
    <p><label>Package <asp:TextBox ID="txtPackage" runat="server" Columns="90" /></label> <asp:Button ID="btnPackage" runat="server" Text="Use this package" /></p>
    <cms:UniGrid ID="gridSites" runat="server" ObjectType="velbeto.toolkitsite" OrderBy="ToolkitSiteDisplayName"
      Columns="ToolkitSiteDisplayName|Site;ToolkitSiteUrl|URL;ToolkitSiteGUID|Import|import" />
  </form>
</body>
</html>
