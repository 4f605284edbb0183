<%@ WebService Language="C#" Class="fenberel.WebSiteServices" %>
