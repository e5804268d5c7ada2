<%@ Page Language="C#" Inherits="VelbeTo.Tools.Common.UI.SettingsRedirectWebForm" %>
<%-- Leads to the module's category in the Settings application. --%>
