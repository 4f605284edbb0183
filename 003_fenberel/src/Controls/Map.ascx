<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Map.ascx.cs" Inherits="fenberel.Controls.Map" %>
<div id="myMap" runat="server" class="map" style="position:relative;width:600px;height:400px;"></div>
