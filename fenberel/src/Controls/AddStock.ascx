<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="AddStock.ascx.cs" Inherits="fenberel.Controls.AddStock" %>
<table>
    <tr><td><dx:ASPxLabel ID="ASPxLabel1" runat="server" Text="Action" /></td><td><dx:ASPxRadioButtonList ID="rblAction" runat="server" RepeatDirection="Horizontal" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel2" runat="server" Text="Consignment" /></td><td><dx:ASPxComboBox ID="cboConsignment" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="Stock type" /></td><td><dx:ASPxComboBox ID="cboStockType" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel4" runat="server" Text="Number of items" /></td><td><dx:ASPxSpinEdit ID="txtNumberOfItems" runat="server" Text="1" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel5" runat="server" Text="Your number" /></td><td><dx:ASPxTextBox ID="txtClientNumber" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel6" runat="server" Text="Description" /></td><td><dx:ASPxTextBox ID="txtDescription" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel7" runat="server" Text="Category" /></td><td><dx:ASPxComboBox ID="cboCategory" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel8" runat="server" Text="Weight" /></td><td><dx:ASPxSpinEdit ID="txtWeigth" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel9" runat="server" Text="Length" /></td><td><dx:ASPxSpinEdit ID="txtLength" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel10" runat="server" Text="Width" /></td><td><dx:ASPxSpinEdit ID="txtWidth" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel11" runat="server" Text="Height" /></td><td><dx:ASPxSpinEdit ID="txtHeigth" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel12" runat="server" Text="Collect from" /></td><td><dx:ASPxComboBox ID="cboPick" runat="server" /></td></tr>
    <tr><td><dx:ASPxLabel ID="ASPxLabel13" runat="server" Text="Deliver to" /></td><td><dx:ASPxComboBox ID="cboDrop" runat="server" /></td></tr>
</table>
