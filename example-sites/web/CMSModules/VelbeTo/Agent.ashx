<%@ WebHandler Language="C#" Class="VelbeTo.Agent.AgentHandler" %>
