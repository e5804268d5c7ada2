<%@ Page Language="C#" Inherits="CMS.UIControls.GlobalAdminPage" %>
<%@ Import Namespace="System.Linq" %>
<%@ Import Namespace="CMS.DataEngine" %>
<%-- Stands in for Kentico's Settings application: the settings category of selectedCategoryId, with its own keys
     and those of its groups (the categories under it); hidden keys are left out, as Kentico's settings do. --%>
<script runat="server">
    protected SettingsCategoryInfo Category;
    protected System.Collections.Generic.List<SettingsCategoryInfo> Groups = new System.Collections.Generic.List<SettingsCategoryInfo>();

    protected void Page_Load(object sender, EventArgs e)
    {
      Category = SettingsCategoryInfoProvider.GetSettingsCategoryInfo(CMS.Helpers.QueryHelper.GetInteger("selectedCategoryId", 0));
      if (Category != null)
      {
          Groups.Add(Category);
          Groups.AddRange(SettingsCategoryInfoProvider.GetSettingsCategories().Where(c => c.CategoryParentID == Category.CategoryID).OrderBy(c => c.CategoryOrder));
      }
    }

    protected System.Collections.Generic.IEnumerable<SettingsKeyInfo> Keys(SettingsCategoryInfo group)
    {
      return SettingsKeyInfoProvider.GetSettingsKeys().Where(k => k.KeyCategoryID == group.CategoryID && !k.KeyIsHidden).OrderBy(k => k.KeyOrder);
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title>Settings</title></head>
<body>
  <form id="form1" runat="server">
    <asp:PlaceHolder ID="content" runat="server">
    <h1>Settings</h1>
    <% if (Category == null) { %>
    <p class="settings-category">No settings category was chosen.</p>
    <% } else { %>
    <h2 class="settings-category"><%= HttpUtility.HtmlEncode(Category.CategoryDisplayName) %></h2>
    <% foreach (SettingsCategoryInfo group in Groups) { %>
    <fieldset>
      <legend><%= HttpUtility.HtmlEncode(group.CategoryDisplayName) %></legend>
      <table class="settings-keys">
      <% foreach (SettingsKeyInfo key in Keys(group)) { %>
        <tr><th><%= HttpUtility.HtmlEncode(key.KeyDisplayName) %></th><td><%= HttpUtility.HtmlEncode(key.KeyValue ?? string.Empty) %></td><td><%= HttpUtility.HtmlEncode(key.KeyDescription) %></td></tr>
      <% } %>
      </table>
    </fieldset>
    <% } %>
    <% } %>
    <p><a href="<%= ResolveUrl("~/Admin/Default.aspx") %>">Administration</a></p>
    </asp:PlaceHolder>
  </form>
</body>
</html>
