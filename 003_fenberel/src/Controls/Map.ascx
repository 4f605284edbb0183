<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Map.ascx.cs" Inherits="fenberel.Controls.Map" %>
<div id="myMap" runat="server" style="position:relative; width:100%; height:400px;"></div>
