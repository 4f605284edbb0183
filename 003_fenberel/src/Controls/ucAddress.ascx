<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucAddress.ascx.cs" Inherits="fenberel.Controls.ucAddress" %>
<div class="address">
    Street: <asp:TextBox ID="txtStreet" runat="server" />
    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtStreet" Display="Dynamic"
        ErrorMessage="Please enter your street." Text="*" />
    <asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="~/images/blank.gif" AlternateText="Address help" CausesValidation="false" OnClientClick="return false;" />
    <asp:ImageButton ID="ImageButton2" runat="server" ImageUrl="~/images/blank.gif" AlternateText="Use my address" CausesValidation="false" OnClick="Button2_Click" />
    <ajax:HoverMenuExtender ID="Button1_HoverMenuExtender" runat="server" TargetControlID="ImageButton1" PopupControlID="AddressPopup" PopupPosition="Right" />
    <br />Postcode: <asp:TextBox ID="txtZip" runat="server" />
    <ajax:MaskedEditExtender ID="txtZip_MaskedEditExtender" runat="server" TargetControlID="txtZip" Mask="????????" MaskType="None" />
    <ajax:MaskedEditValidator ID="MaskedEditValidatorItems" runat="server" ControlToValidate="txtZip" ControlExtender="txtZip_MaskedEditExtender"
        IsValidEmpty="true" InvalidValueMessage="Please enter a valid postcode." ValidationExpression="[A-Za-z0-9 ]{2,8}" Display="Dynamic" Text="*" />
    <div id="AddressPopup" runat="server" class="popup">Enter the street and postcode where we collect you or drop you off.</div>
</div>
