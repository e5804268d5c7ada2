<%@ Control Language="C#" Inherits="CMS.FormControls.UniSelector" ObjectType="velbeto.toolkitgroup" ReturnColumnName="ToolkitGroupGUID" AllowEmpty="true" EmptyText="(default group)" %>
