<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="BookedLocation.aspx.cs" Inherits="fenberel.BookedLocation" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>Booked location</h2>
    <p>Thank you: your booking has been received. You can follow it under <a href="bookings.aspx">My bookings</a>.</p>
</asp:Content>
