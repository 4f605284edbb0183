<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Map.ascx.cs" Inherits="fenberel.Controls.Map" %>
<%-- The map service's control (served by stubs/MapControl here), then the site's map script. --%>
<script type="text/javascript" src="/mapcontrol/mapcontrol.js"></script>
<script type="text/javascript" src="<%= ResolveUrl("~/scripts/map.js") %>"></script>
<div id="myMap" runat="server" style="position:relative; width:100%; height:400px;"></div>
