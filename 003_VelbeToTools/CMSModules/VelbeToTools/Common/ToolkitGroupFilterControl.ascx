<%@ Control Language="C#" Inherits="VelbeTo.Tools.Common.UI.ToolkitGroupFilterControl" %>
