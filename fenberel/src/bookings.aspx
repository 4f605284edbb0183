<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="Bookings.aspx.cs" Inherits="fenberel.Bookings" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <h2>My bookings</h2>
    <dx:ASPxGridView ID="ASPxGridViewJobs" runat="server" KeyFieldName="Id">
        <Columns>
            <dx:GridViewDataColumn Name="Progress" Caption="" VisibleIndex="0">
                <DataItemTemplate><img src='<%# fenberel.Classes.CurrentUser.GetProgressImageName(Eval("JobProgressState")) %>' alt='<%# Eval("JobProgressState") %>' /></DataItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn Name="Ref" Caption="Ref" VisibleIndex="1">
                <DataItemTemplate><a href='NewBooking.aspx?id=<%# Eval("Id") %>'><%# Eval("Ref") %></a></DataItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn FieldName="CRef" Caption="Your ref" VisibleIndex="2" />
            <dx:GridViewDataColumn FieldName="Time" Caption="Time" VisibleIndex="3" />
            <dx:GridViewDataColumn FieldName="Address" Caption="Address" VisibleIndex="4" />
            <dx:GridViewDataColumn FieldName="Postcode" Caption="Postcode" VisibleIndex="5" />
            <dx:GridViewDataColumn FieldName="Vehicle" Caption="Vehicle" VisibleIndex="6" />
            <dx:GridViewDataColumn FieldName="JobState" Caption="State" VisibleIndex="7" />
            <dx:GridViewDataColumn FieldName="ClientCost" Caption="Cost" VisibleIndex="8" />
            <dx:GridViewDataColumn Name="Waiting" Caption="Waiting" VisibleIndex="9">
                <DataItemTemplate><img src='<%# GetImageName(Eval("Waiting")) %>' alt="" /></DataItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn Name="InProgress" Caption="In progress" VisibleIndex="10">
                <DataItemTemplate><img src='<%# GetImageName(Eval("InProgress")) %>' alt="" /></DataItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn Name="DriverCompleted" Caption="Delivered" VisibleIndex="11">
                <DataItemTemplate><img src='<%# GetImageName(Eval("DriverCompleted")) %>' alt="" /></DataItemTemplate>
            </dx:GridViewDataColumn>
            <dx:GridViewDataColumn Name="Completed" Caption="Completed" VisibleIndex="12">
                <DataItemTemplate><img src='<%# GetImageName(Eval("Completed")) %>' alt="" /></DataItemTemplate>
            </dx:GridViewDataColumn>
        </Columns>
        <Templates>
            <DetailRow>
                <dx:ASPxGridView ID="ASPxGridViewLegs" runat="server" KeyFieldName="Id" OnBeforePerformDataSelect="ASPxGridViewLegs_BeforePerformDataSelect">
                    <Columns>
                        <dx:GridViewDataColumn FieldName="Order" Caption="Leg" VisibleIndex="0" />
                        <dx:GridViewDataColumn FieldName="DateTime" Caption="Time" VisibleIndex="1" />
                        <dx:GridViewDataColumn FieldName="FullAddress" Caption="Address" VisibleIndex="2" />
                        <dx:GridViewDataColumn FieldName="LegReference" Caption="Reference" VisibleIndex="3" />
                        <dx:GridViewDataColumn FieldName="ClientLegCost" Caption="Cost" VisibleIndex="4" />
                        <dx:GridViewDataColumn Name="IsRouted" Caption="Routed" VisibleIndex="5">
                            <DataItemTemplate><img src='<%# GetImageName(Eval("IsRouted")) %>' alt="" /></DataItemTemplate>
                        </dx:GridViewDataColumn>
                        <dx:GridViewDataColumn Name="IsDriverCompleted" Caption="Done" VisibleIndex="6">
                            <DataItemTemplate><img src='<%# GetImageName(Eval("IsDriverCompleted")) %>' alt="" /></DataItemTemplate>
                        </dx:GridViewDataColumn>
                    </Columns>
                </dx:ASPxGridView>
            </DetailRow>
        </Templates>
    </dx:ASPxGridView>
    <a href="NewBooking.aspx?New=1">New booking</a>
</asp:Content>
