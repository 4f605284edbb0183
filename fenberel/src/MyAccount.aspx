<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="MyAccount.aspx.cs" Inherits="fenberel.MyAccount" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>My account</h2>
    <p>See <a href="bookings.aspx">your bookings</a> or make a <a href="NewBooking.aspx?New=1">new booking</a>.</p>
</asp:Content>
