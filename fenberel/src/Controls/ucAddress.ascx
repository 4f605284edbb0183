<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="ucAddress.ascx.cs" Inherits="fenberel.Controls.ucAddress" %>
<table>
    <tr><td>Street</td><td><asp:TextBox ID="txtStreet" runat="server" TextMode="MultiLine" Rows="3" />
        <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtStreet" ErrorMessage="Please enter the street." Text="*" />
        <asp:ImageButton ID="ImageButtonOptions" runat="server" ImageUrl="~/images/none.gif" AlternateText="Address options" CausesValidation="false" />
        <ajax:HoverMenuExtender ID="ImageButtonOptions_HoverMenuExtender" runat="server" TargetControlID="ImageButtonOptions" PopupControlID="AddressPopup" PopupPosition="Right" />
        <div id="AddressPopup" runat="server">
            <asp:ImageButton ID="ImageButtonMyAddress" runat="server" ImageUrl="~/Images/home32.png" AlternateText="Use my address" CausesValidation="false" OnClick="ImageButtonMyAddress_Click" />
        </div></td></tr>
    <tr><td>Postcode</td><td><asp:TextBox ID="txtZip" runat="server" />
        <ajax:MaskedEditExtender ID="txtZip_MaskedEditExtender" runat="server" TargetControlID="txtZip" Mask="????????" MaskType="None" />
        <ajax:MaskedEditValidator ID="MaskedEditValidatorPostcode" runat="server" ControlToValidate="txtZip" ControlExtender="txtZip_MaskedEditExtender"
            IsValidEmpty="false" EmptyValueMessage="Please enter the postcode." InvalidValueMessage="Please enter a valid postcode." ValidationExpression="[A-Za-z0-9 ]{2,8}" Text="*" /></td></tr>
</table>
