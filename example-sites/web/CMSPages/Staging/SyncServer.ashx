<%@ WebHandler Language="C#" Class="CMS.Synchronization.StagingTaskReceiver" %>
