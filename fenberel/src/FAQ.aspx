<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="FAQ.aspx.cs" Inherits="fenberel.FAQ" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Frequently asked questions</h2>
    <h3>How do I book?</h3>
    <p><a href="NewAccount.aspx">Register</a>, <a href="login.aspx">log in</a> and choose <a href="NewBooking.aspx?New=1">New booking</a>.
       Airport transfers can be booked without an account on the <a href="BookingTransfers.aspx">transfers</a> page.</p>
    <h3>Where do I see my bookings?</h3>
    <p>Under <a href="bookings.aspx">My bookings</a> once you are logged in.</p>
    <h3>How do I reach you?</h3>
    <p>Through the <a href="ContactUs.aspx">contact</a> page.</p>
</asp:Content>
