<%@ Control Language="C#" Inherits="CMS.FormControls.UniSelector" ObjectType="velbeto.toolkitsite" ReturnColumnName="ToolkitSiteGUID" %>
