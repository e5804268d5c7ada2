<%@ Control Language="C#" Inherits="CMS.FormControls.UniSelector" ObjectType="velbeto.compareconfiguration" ReturnColumnName="CompareConfigurationGUID" AllowEmpty="true" %>
