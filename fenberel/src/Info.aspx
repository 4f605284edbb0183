<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="admin.aspx.cs" Inherits="fenberel.Info" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Content ID="Paragraph1" runat="server" />
</asp:Content>
