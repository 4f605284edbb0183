<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="ContactUs.aspx.cs" Inherits="fenberel.ContactUs" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Content ID="Paragraph2" runat="server" ContentName="contactus_top" />
    <table>
        <tr><td>Name</td><td><asp:TextBox ID="TextBoxname" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="TextBoxname" ErrorMessage="Please enter your name." /></td></tr>
        <tr><td>E-mail</td><td><asp:TextBox ID="TextBoxEmail" runat="server" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="TextBoxEmail" ErrorMessage="Please enter your e-mail address." /></td></tr>
        <tr><td>Company</td><td><asp:TextBox ID="TextBoxCompany" runat="server" /></td></tr>
        <tr><td>Phone</td><td><asp:TextBox ID="TextBoxPhone" runat="server" /></td></tr>
        <tr><td>How did you hear of us?</td><td><asp:DropDownList ID="ddlhear" runat="server">
            <asp:ListItem>Search engine</asp:ListItem>
            <asp:ListItem>Recommendation</asp:ListItem>
            <asp:ListItem>Advertisement</asp:ListItem>
            <asp:ListItem>Other</asp:ListItem>
        </asp:DropDownList></td></tr>
        <tr><td>Message</td><td><asp:TextBox ID="TextBoxMessage" runat="server" TextMode="MultiLine" Rows="6" Columns="50" /></td></tr>
        <tr><td></td><td><asp:Button ID="ButtonSend" runat="server" Text="Send" OnClick="ButtonSend_Click" />
            <asp:Label ID="Labelmessage" runat="server" /></td></tr>
    </table>
    <uc:Content ID="Paragraph1" runat="server" ContentName="contactus" />
</asp:Content>
