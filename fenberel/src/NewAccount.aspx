<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="NewAccount.aspx.cs" Inherits="fenberel.NewAccount" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Open an account</h2>
    <table>
        <tr><td>Title</td><td><asp:DropDownList ID="DropDownListTitle" runat="server" /></td></tr>
        <tr><td>Forename</td><td><asp:TextBox ID="TextBoxForename" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TextBoxForename" ErrorMessage="Please enter your forename." Text="*" /></td></tr>
        <tr><td>Surname</td><td><asp:TextBox ID="TextBoxSurname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="TextBoxSurname" ErrorMessage="Please enter your surname." Text="*" /></td></tr>
        <tr><td>Company</td><td><asp:TextBox ID="TextBoxCompany" runat="server" /></td></tr>
        <tr><td>Email</td><td><asp:TextBox ID="TextBoxEmail" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="TextBoxEmail" ErrorMessage="Please enter your email address." Text="*" /></td></tr>
        <tr><td>Phone</td><td><asp:TextBox ID="TextBoxPhone" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="TextBoxPhone" ErrorMessage="Please enter your phone number." Text="*" /></td></tr>
        <tr><td>Mobile</td><td><asp:TextBox ID="TextBoxMobile" runat="server" /></td></tr>
        <tr><td>Street</td><td><asp:TextBox ID="TextBoxStreet" runat="server" TextMode="MultiLine" /></td></tr>
        <tr><td>Town / City</td><td><asp:TextBox ID="TextBoxCity" runat="server" /></td></tr>
        <tr><td>County</td><td><asp:TextBox ID="TextBoxCounty" runat="server" /></td></tr>
        <tr><td>Postcode</td><td><asp:TextBox ID="TextBoxPostcode" runat="server" /></td></tr>
        <tr><td>User name</td><td><asp:TextBox ID="TextBoxUsername" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="TextBoxUsername" ErrorMessage="Please choose a user name." Text="*" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="TextBoxPassword" runat="server" TextMode="Password" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="TextBoxPassword" ErrorMessage="Please choose a password." Text="*" /></td></tr>
    </table>
    <asp:Button ID="ButtonRegister" runat="server" Text="Register" OnClick="ButtonRegister_Click" />
    <asp:Button ID="ButtonCreateLogin" runat="server" Text="Create login" OnClick="ButtonCreateLogin_Click" />
    <asp:Label ID="LabelMessage" runat="server" />
</asp:Content>
