<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="Default.aspx.cs" Inherits="fenberel.Default" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Content ID="Paragraph1" runat="server" ContentName="home" />
</asp:Content>
