<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Address.ascx.cs" Inherits="fenberel.Controls.Address" %>
<asp:HiddenField ID="hdLegId" runat="server" />
<table>
    <tr><td>Name</td><td><dx:ASPxTextBox ID="ASPxTextBoxName" runat="server" /></td></tr>
    <tr><td>Address</td><td><dx:ASPxMemo ID="ASPxMemoAddress" runat="server" Rows="3" /></td></tr>
    <tr><td>Postcode</td><td><dx:ASPxTextBox ID="ASPxTextBoxPostcode" runat="server" /></td></tr>
    <tr><td>Email</td><td><dx:ASPxTextBox ID="ASPxTextBoxEmail" runat="server" /></td></tr>
    <tr><td>Mobile</td><td><dx:ASPxTextBox ID="ASPxTextBoxMobile" runat="server" /></td></tr>
    <tr><td>Phone</td><td><dx:ASPxTextBox ID="ASPxTextBoxPhone" runat="server" /></td></tr>
    <tr><td>Reference</td><td><dx:ASPxTextBox ID="ASPxTextBoxRef" runat="server" /></td></tr>
    <tr><td>Date</td><td><dx:ASPxDateEdit ID="ASPxDate" runat="server" /></td></tr>
    <tr><td>Time</td><td><asp:TextBox ID="ASPxTextBoxTime" runat="server" Columns="5" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="ASPxTextBoxTime" ValidationGroup="JobLeg" ErrorMessage="Please enter a time." Text="*" />
        <ajax:MaskedEditExtender ID="validTime" runat="server" TargetControlID="ASPxTextBoxTime" Mask="99:99" MaskType="Time" /></td></tr>
    <tr><td></td><td><dx:ASPxCheckBox ID="aspxcheckboxSave" runat="server" Text="Save in my address book" /></td></tr>
</table>
