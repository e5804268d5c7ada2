<%@ Control Language="C#" Inherits="VelbeTo.Tools.Common.UI.ObjectFilterControl" %>
<%@ Register TagPrefix="tk" Namespace="VelbeTo.Tools.Common.CustomControls" Assembly="VelbeTo.Tools" %>
<%-- The object filter: each field carries the CompareProfile value its label names. Lists are separated with "|". --%>
<div class="object-filter">
  <div class="filter-row filter-saved">
    <label>Saved configuration
      <asp:DropDownList ID="drpSavedConfigurations" runat="server" AutoPostBack="true" OnSelectedIndexChanged="drpSavedConfigurations_SelectedIndexChanged" />
    </label>
    <label>Save as <input type="text" id="txtSaveConfigurationAs" class="filter-save-name" /></label>
    <input type="submit" value="Save configuration" class="filter-save-button"
      onclick="document.getElementById('hdnSaveCompareConfigurationDisplayName').value = document.getElementById('txtSaveConfigurationAs').value; document.getElementById('hdnShouldSaveProfile').value = '1';" />
    <asp:HiddenField ID="hdnShouldSaveProfile" runat="server" ClientIDMode="Static" Value="0" />
    <asp:HiddenField ID="hdnSaveCompareConfigurationDisplayName" runat="server" ClientIDMode="Static" />
    <asp:HiddenField ID="HiddenProfileID" runat="server" />
  </div>
  <fieldset>
    <legend>Objects</legend>
    <label>Object filter (ObjectFilterOption)
      <cms:DropDownFormControl ID="drpExcludeCodeNames" runat="server" Options="0|Include all objects;1|Include only the listed object types;2|Exclude the listed object types;-1|Exclude all objects" />
    </label>
    <label>Object types (ObjectList) <tk:CustomListBox ID="drpSites" runat="server" SelectionMode="Multiple" Rows="6" /></label>
    <div class="filter-checks">Leave out:
      <asp:CheckBox ID="cbExcludeObjectsUsers" runat="server" Text="Users" />
      <asp:CheckBox ID="cbExcludeObjectsRoles" runat="server" Text="Roles" />
      <asp:CheckBox ID="cbExcludeObjectsDocumentAliases" runat="server" Text="Document aliases" />
      <asp:CheckBox ID="cbExcludeObjectsACLs" runat="server" Text="ACLs" />
      <asp:CheckBox ID="cbExcludeObjectsSiteAssociations" runat="server" Text="Site associations" />
      <asp:CheckBox ID="cbExcludeObjectsVelbeTo" runat="server" Text="The toolkit's own tables" />
    </div>
  </fieldset>
  <fieldset>
    <legend>Pages</legend>
    <label>Compare pages (SearchPages)
      <cms:DropDownFormControl ID="drpExcludePaths" runat="server" Options="false|No;true|Yes" />
    </label>
    <label>Page types to include (PageTypeIncludeList) <tk:CustomListBox ID="drpExcludeSites" runat="server" SelectionMode="Multiple" Rows="4" /></label>
    <label>Page types to exclude (PageTypeExcludeList) <tk:CustomListBox ID="drpCultures" runat="server" SelectionMode="Multiple" Rows="4" /></label>
    <label>Alias paths to include (PageNodeAliasPathIncludeList) <asp:TextBox ID="txtFilterBizFormFormFieldDisplayName" runat="server" /></label>
    <label>Alias paths to exclude (PageNodeAliasPathExcludeList) <asp:TextBox ID="txtFilterBizFormFormFieldName" runat="server" /></label>
    <label>Deepest page level (PageMaximumNodeLevel)
      <asp:DropDownList ID="drpVersionHistory" runat="server">
        <asp:ListItem Value="-1" Text="All levels" />
        <asp:ListItem Value="0" Text="Root only" />
        <asp:ListItem Value="1" Text="1" />
        <asp:ListItem Value="2" Text="2" />
        <asp:ListItem Value="3" Text="3" />
        <asp:ListItem Value="4" Text="4" />
        <asp:ListItem Value="5" Text="5" />
      </asp:DropDownList>
    </label>
    <label>Compare custom table data (SearchCustomTableData)
      <cms:DropDownFormControl ID="drpExcludeFieldsContents" runat="server" Options="false|No;true|Yes" />
    </label>
  </fieldset>
  <fieldset>
    <legend>Files and database</legend>
    <label>Compare files (SearchFileSystem)
      <cms:DropDownFormControl ID="drpExcludeObjectType" runat="server" Options="false|No;true|Yes" />
    </label>
    <label>Folders to include (FolderList) <asp:TextBox ID="txtFilterBizFormSiteName" runat="server" /></label>
    <label>Folders to exclude (FolderExcludeList) <asp:TextBox ID="txtFilterBizFormName" runat="server" /></label>
    <label>Compare database objects (SearchDatabaseObjects, read with SQL)
      <cms:DropDownFormControl ID="drpWithPaths" runat="server" Options="true|Yes;false|No" />
    </label>
    <div class="filter-checks">
      <asp:CheckBox ID="cbIgnoreDatabaseDboSchema" runat="server" Text="Ignore the [dbo] schema" />
      <asp:CheckBox ID="cbIgnoreDatabaseCreateDiffs" runat="server" Text="Ignore CREATE differences" />
    </div>
  </fieldset>
  <fieldset>
    <legend>Keywords, columns and dates</legend>
    <label>Use keywords (UseKeywordFilter)
      <cms:DropDownFormControl ID="drpIncludePageType" runat="server" Options="false|No;true|Yes" />
    </label>
    <label>Keywords (KeywordList) <asp:TextBox ID="txtFilterBizFormFormDisplayName" runat="server" /></label>
    <label>Keywords to exclude (KeywordExcludeList) <asp:TextBox ID="txtFilterBizFormFormComponentName" runat="server" /></label>
    <label>Use the column list (UseColumnFilter)
      <cms:DropDownFormControl ID="drpExcludeFolders" runat="server" Options="false|No;true|Yes" />
    </label>
    <label>Columns that may differ (ColumnExcludeList) <asp:TextBox ID="txtFilterBizFormFormCodeName" runat="server" /></label>
    <label>Use the dates (UseDateTimeFilter)
      <cms:DropDownFormControl ID="drpIncludeCodeNames" runat="server" Options="false|No;true|Yes" />
    </label>
    <label>Modified from (DateTimeFrom) <cms:DateTimePicker ID="txtDateTimeFrom" runat="server" /></label>
    <label>Modified to (DateTimeTo) <cms:DateTimePicker ID="txtDateTimeTo" runat="server" /></label>
  </fieldset>
  <fieldset>
    <legend>Options</legend>
    <div class="filter-checks">
      <asp:CheckBox ID="cbTrimValues" runat="server" Text="Standardize values" />
      <asp:CheckBox ID="cbIgnoreNewLineDifferences" runat="server" Text="Ignore new-line differences" />
      <asp:CheckBox ID="cbIgnoreWhitespace" runat="server" Text="Ignore white space" />
      <asp:CheckBox ID="cbIgnoreConnectionStringInWebConfig" runat="server" Text="Ignore connection strings in web.config" />
      <asp:CheckBox ID="cbIgnoreMacroSecuritySignature" runat="server" Text="Ignore macro signatures" />
      <asp:CheckBox ID="cbIgnoreRefTypeRequired" runat="server" Text="Ignore reference type required" />
      <asp:CheckBox ID="cbIgnoreFieldTypeCustomUserControl" runat="server" Text="Ignore custom field controls" />
      <asp:CheckBox ID="cbIgnoreWebPartPropertyIsMacroAttribute" runat="server" Text="Ignore web part macro attributes" />
    </div>
  </fieldset>
  <asp:Panel ID="RunFilterButtonPanel" runat="server" CssClass="filter-buttons" />
  <div class="filter-description"><asp:Literal ID="lblFilterDescription" runat="server" /></div>
</div>
