<%@ WebHandler Language="C#" Class="VelbeTo.VendorStandIn.VendorServiceHandler" %>
