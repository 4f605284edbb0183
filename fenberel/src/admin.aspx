<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="admin.aspx.cs" Inherits="fenberel.Admin" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h1>Administration</h1>
    <asp:Label ID="lblDbError" runat="server" CssClass="error" />
    <dx:ASPxPageControl ID="ASPxPageControl1" runat="server">
        <TabPages>
            <dx:TabPage Text="Database and mail">
                <ContentCollection><dx:ContentControl runat="server">
                    <p>Connection string: <asp:TextBox ID="txtDb" runat="server" Width="600" /></p>
                    <p>Mail server: <asp:TextBox ID="txtEmailServer" runat="server" />
                        User name: <asp:TextBox ID="txtSmtpUsername" runat="server" />
                        Password: <asp:TextBox ID="txtSmtpPassword" runat="server" /></p>
                    <p>Site e-mail address: <asp:TextBox ID="txtEmail" runat="server" /></p>
                    <p>Style name: <asp:TextBox ID="txtStyleName" runat="server" /></p>
                    <p><asp:Button ID="btnSaveConfig" runat="server" Text="Save web.config" OnClick="btnSaveConfig_Click" />
                        <asp:Button ID="btnCreateDb" runat="server" Text="Create database" OnClick="btnCreateDb_Click"
                            OnClientClick="return confirm('Create the database? This runs createdb.sql.');" />
                        <asp:Button ID="btnUpdateDb" runat="server" Text="Update database" OnClick="btnUpdateDb_Click" />
                        <asp:Button ID="btnReloadSettings" runat="server" Text="Reload settings" OnClick="btnReloadSettings_Click" /></p>
                </dx:ContentControl></ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="General">
                <ContentCollection><dx:ContentControl runat="server">
                    <p><asp:CheckBox ID="cbSecureConfig" runat="server" Text="Configuration secured" />
                        <asp:CheckBox ID="cbSecureHtml" runat="server" Text="Only administrators edit web text" /></p>
                    <p>Application key: <asp:TextBox ID="txtKey" runat="server" Width="300" /></p>
                    <p>Web site mode: <asp:DropDownList ID="ddMode" runat="server">
                            <asp:ListItem Text="Bookings" Value="0" />
                            <asp:ListItem Text="Stock" Value="1" />
                        </asp:DropDownList></p>
                    <p>Culture: <asp:DropDownList ID="ddlCulture" runat="server" />
                        Time zone: <asp:DropDownList ID="ddlTime" runat="server" /></p>
                    <p><asp:CheckBox ID="cbNotifyMsgSvr" runat="server" Text="Notify message server" />
                        Message server IP: <asp:TextBox ID="txtMsgSvrIp" runat="server" />
                        port: <asp:TextBox ID="txMsgSvrPort" runat="server" /></p>
                    <p><asp:CheckBox ID="cbBook" runat="server" Text="Show booking" />
                        <asp:CheckBox ID="cbNewClient" runat="server" Text="Show new client" />
                        <asp:CheckBox ID="cbForceLogin" runat="server" Text="Force login" /></p>
                </dx:ContentControl></ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="Bookings">
                <ContentCollection><dx:ContentControl runat="server">
                    <p><asp:CheckBox ID="cbAllowBoolings" runat="server" Text="Allow bookings" />
                        <asp:CheckBox ID="cbAllowPayment" runat="server" Text="Allow payment" />
                        <asp:CheckBox ID="cbShowService" runat="server" Text="Show service" /></p>
                    <p>Booking page: <asp:DropDownList ID="ddlBookingPage" runat="server">
                            <asp:ListItem Text="booking.aspx" Value="booking.aspx" />
                            <asp:ListItem Text="NewBooking.aspx" Value="NewBooking.aspx" />
                        </asp:DropDownList>
                        Booking complete page: <asp:DropDownList ID="ddlBookingCompletePage" runat="server">
                            <asp:ListItem Text="bookings.aspx" Value="bookings.aspx" />
                            <asp:ListItem Text="payment.aspx" Value="payment.aspx" />
                        </asp:DropDownList>
                        View job page: <asp:DropDownList ID="ddlViewJob" runat="server">
                            <asp:ListItem Text="booking.aspx" Value="booking.aspx" />
                            <asp:ListItem Text="viewjob.aspx" Value="viewjob.aspx" />
                        </asp:DropDownList></p>
                    <p>Cash customer: <asp:DropDownList ID="ddlWebCash" runat="server" AppendDataBoundItems="true">
                            <asp:ListItem Text="(none)" Value="00000000-0000-0000-0000-000000000000" />
                        </asp:DropDownList></p>
                    <p>Delay: <asp:TextBox ID="txtDelay" runat="server" />
                        Hours in advance: <asp:TextBox ID="txtAdvanceBooking" runat="server" /></p>
                    <p>Postcode pattern: <asp:TextBox ID="txtPostcodeValid" runat="server" Width="400" /></p>
                    <p>Next reference: <asp:TextBox ID="txtReference" runat="server" />
                        Prefix: <asp:TextBox ID="txtRefPrefix" runat="server" />
                        Rounding: <asp:DropDownList ID="ddlRounding" runat="server">
                            <asp:ListItem Text="None" Value="0" />
                            <asp:ListItem Text="Up" Value="1" />
                            <asp:ListItem Text="Down" Value="2" />
                        </asp:DropDownList></p>
                </dx:ContentControl></ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="Payment">
                <ContentCollection><dx:ContentControl runat="server">
                    <p>Provider: <asp:DropDownList ID="ddlPaymentType" runat="server">
                            <asp:ListItem Text="WorldPay" Value="1" />
                        </asp:DropDownList></p>
                    <p>Installation id: <asp:TextBox ID="txtPayID" runat="server" />
                        Password: <asp:TextBox ID="txtPayPassword" runat="server" /></p>
                    <p>Provider URL: <asp:TextBox ID="txtPayURL" runat="server" Width="400" /></p>
                    <p>Currency: <asp:TextBox ID="txtCurrencyCode" runat="server" />
                        Test mode (1 = on): <asp:TextBox ID="txtTestMode" runat="server" /></p>
                </dx:ContentControl></ContentCollection>
            </dx:TabPage>
            <dx:TabPage Text="Map">
                <ContentCollection><dx:ContentControl runat="server">
                    <asp:UpdatePanel ID="up_findaddress" runat="server">
                        <ContentTemplate>
                            <p>Default location: <asp:TextBox ID="txtBingLocation" runat="server" />
                                <asp:Button ID="btnFindDefaultMap" runat="server" Text="Find" OnClientClick="return false;" /></p>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                    <p>Country: <asp:TextBox ID="txtBingCountry" runat="server" />
                        Average speed: <asp:TextBox ID="txtSpeed" runat="server" /></p>
                    <p>Units: <asp:DropDownList ID="ddlBingUnit" runat="server">
                            <asp:ListItem Text="Miles" Value="0" />
                            <asp:ListItem Text="Kilometres" Value="1" />
                        </asp:DropDownList>
                        Optimise: <asp:DropDownList ID="ddlBingOptimise" runat="server">
                            <asp:ListItem Text="Time" Value="0" />
                            <asp:ListItem Text="Distance" Value="1" />
                        </asp:DropDownList></p>
                    <asp:RadioButtonList ID="rblBingMapControl" runat="server" RepeatDirection="Horizontal">
                        <asp:ListItem Text="Full map control" Value="0" />
                        <asp:ListItem Text="Small map control" Value="1" />
                        <asp:ListItem Text="No map control" Value="2" />
                    </asp:RadioButtonList>
                    <uc:Map ID="ucMap" runat="server" />
                </dx:ContentControl></ContentCollection>
            </dx:TabPage>
        </TabPages>
    </dx:ASPxPageControl>
    <dx:ASPxButton ID="btnSaveSettings" runat="server" Text="Save settings" OnClick="btnSaveSettings_Click" />
</asp:Content>
