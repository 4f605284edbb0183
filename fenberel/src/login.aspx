<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="login.aspx.cs" Inherits="fenberel.Login" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Log in</h2>
    <table>
        <tr><td>User name</td><td><asp:TextBox ID="txtUsername" runat="server" /></td></tr>
        <tr><td>Password</td><td><asp:TextBox ID="txtPassword" runat="server" TextMode="Password" /></td></tr>
        <tr><td></td><td><asp:Button ID="btnLogin" runat="server" Text="Log in" OnClick="btnLogin_Click" />
            <asp:Label ID="lblMessage" runat="server" /></td></tr>
    </table>
    <p><a href="NewAccount.aspx">Register</a></p>
</asp:Content>
