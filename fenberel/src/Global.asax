<%@ Application Inherits="fenberel.Global" Language="C#" %>
