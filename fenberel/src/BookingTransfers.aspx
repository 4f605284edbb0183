<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="BookingTransfers.aspx.cs" Inherits="fenberel.BookingTransfers" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Content ID="Paragraph2" runat="server" ContentName="transfers_top" />
    <asp:Wizard ID="wiz" runat="server" DisplaySideBar="false" OnNextButtonClick="wiz_NextButtonClick"
        OnFinishButtonClick="wiz_FinishButtonClick" OnPreviousButtonClick="wiz_PreviousButtonClick">
        <WizardSteps>
            <asp:WizardStep ID="Step1" runat="server" Title="Where from">
                <p>Your postcode:
                    <asp:TextBox ID="txtZip" runat="server" />
                    <asp:CustomValidator ID="CustomValidatorPostcodeCost" runat="server" ControlToValidate="txtZip" Display="Dynamic"
                        ErrorMessage="Sorry, we have no transfer for that postcode." Text="*" OnServerValidate="CustomValidatorPostcodeCost_ServerValidate" />
                </p>
                <p>Airport: <asp:DropDownList ID="DropDownListTransfers" runat="server" /></p>
                <div id="divTransfers" runat="server"></div>
            </asp:WizardStep>
            <asp:WizardStep ID="Step2" runat="server" Title="Your journey">
                <asp:RadioButtonList ID="rblTransferType" runat="server" AutoPostBack="true" RepeatDirection="Horizontal"
                    OnSelectedIndexChanged="rblTransferType_SelectedIndexChanged">
                    <asp:ListItem Text="To Airport" Value="To Airport" Selected="True" />
                    <asp:ListItem Text="From Airport" Value="From Airport" />
                </asp:RadioButtonList>
                <div id="divVehicle" runat="server">Vehicle:
                    <asp:DropDownList ID="ddlVehicles" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlVehicles_SelectedIndexChanged" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ddlVehicles" Display="Dynamic"
                        ErrorMessage="Please choose a vehicle." Text="*" />
                </div>
                <div id="divTimes" runat="server">
                    Date: <asp:TextBox ID="txtLegDate" runat="server" />
                    <ajax:CalendarExtender ID="cal" runat="server" TargetControlID="txtLegDate" Format="dd/MM/yyyy" />
                    <asp:CustomValidator ID="cvDate" runat="server" ControlToValidate="txtLegDate" ValidateEmptyText="true" Display="Dynamic" Text="*"
                        OnServerValidate="cvDate_ServerValidate" />
                    Time: <asp:DropDownList ID="ddlLegHour" runat="server">
                        <asp:ListItem>00</asp:ListItem>
                        <asp:ListItem>01</asp:ListItem>
                        <asp:ListItem>02</asp:ListItem>
                        <asp:ListItem>03</asp:ListItem>
                        <asp:ListItem>04</asp:ListItem>
                        <asp:ListItem>05</asp:ListItem>
                        <asp:ListItem>06</asp:ListItem>
                        <asp:ListItem>07</asp:ListItem>
                        <asp:ListItem>08</asp:ListItem>
                        <asp:ListItem>09</asp:ListItem>
                        <asp:ListItem>10</asp:ListItem>
                        <asp:ListItem>11</asp:ListItem>
                        <asp:ListItem>12</asp:ListItem>
                        <asp:ListItem>13</asp:ListItem>
                        <asp:ListItem>14</asp:ListItem>
                        <asp:ListItem>15</asp:ListItem>
                        <asp:ListItem>16</asp:ListItem>
                        <asp:ListItem>17</asp:ListItem>
                        <asp:ListItem>18</asp:ListItem>
                        <asp:ListItem>19</asp:ListItem>
                        <asp:ListItem>20</asp:ListItem>
                        <asp:ListItem>21</asp:ListItem>
                        <asp:ListItem>22</asp:ListItem>
                        <asp:ListItem>23</asp:ListItem>
                    </asp:DropDownList> :
                    <asp:DropDownList ID="ddlLegMinute" runat="server">
                        <asp:ListItem>00</asp:ListItem>
                        <asp:ListItem>05</asp:ListItem>
                        <asp:ListItem>10</asp:ListItem>
                        <asp:ListItem>15</asp:ListItem>
                        <asp:ListItem>20</asp:ListItem>
                        <asp:ListItem>25</asp:ListItem>
                        <asp:ListItem>30</asp:ListItem>
                        <asp:ListItem>35</asp:ListItem>
                        <asp:ListItem>40</asp:ListItem>
                        <asp:ListItem>45</asp:ListItem>
                        <asp:ListItem>50</asp:ListItem>
                        <asp:ListItem>55</asp:ListItem>
                    </asp:DropDownList>
                    <br />Flight number: <asp:TextBox ID="txtFlightNumber" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="txtFlightNumber" Display="Dynamic"
                        ErrorMessage="Please enter the flight number." Text="*" />
                    <br />Departing from / arriving from: <asp:TextBox ID="txtDepartCity" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="txtDepartCity" Display="Dynamic"
                        ErrorMessage="Please enter the city." Text="*" />
                    <br /><asp:CheckBox ID="cbReturn" runat="server" Text="Return trip" />
                </div>
                <asp:Panel ID="divReturn" runat="server">
                    Return date: <asp:TextBox ID="txtReturnDate" runat="server" />
                    <ajax:CalendarExtender ID="CalendarExtender1" runat="server" TargetControlID="txtReturnDate" Format="dd/MM/yyyy" />
                    <asp:CustomValidator ID="cvDateReturn" runat="server" ControlToValidate="txtReturnDate" Display="Dynamic" Text="*"
                        ErrorMessage="The return must be after the outward journey." OnServerValidate="cvDateReturn_ServerValidate" />
                    Time: <asp:DropDownList ID="ddlReturnHour" runat="server">
                        <asp:ListItem>00</asp:ListItem>
                        <asp:ListItem>01</asp:ListItem>
                        <asp:ListItem>02</asp:ListItem>
                        <asp:ListItem>03</asp:ListItem>
                        <asp:ListItem>04</asp:ListItem>
                        <asp:ListItem>05</asp:ListItem>
                        <asp:ListItem>06</asp:ListItem>
                        <asp:ListItem>07</asp:ListItem>
                        <asp:ListItem>08</asp:ListItem>
                        <asp:ListItem>09</asp:ListItem>
                        <asp:ListItem>10</asp:ListItem>
                        <asp:ListItem>11</asp:ListItem>
                        <asp:ListItem>12</asp:ListItem>
                        <asp:ListItem>13</asp:ListItem>
                        <asp:ListItem>14</asp:ListItem>
                        <asp:ListItem>15</asp:ListItem>
                        <asp:ListItem>16</asp:ListItem>
                        <asp:ListItem>17</asp:ListItem>
                        <asp:ListItem>18</asp:ListItem>
                        <asp:ListItem>19</asp:ListItem>
                        <asp:ListItem>20</asp:ListItem>
                        <asp:ListItem>21</asp:ListItem>
                        <asp:ListItem>22</asp:ListItem>
                        <asp:ListItem>23</asp:ListItem>
                    </asp:DropDownList> :
                    <asp:DropDownList ID="ddlReturnMinute" runat="server">
                        <asp:ListItem>00</asp:ListItem>
                        <asp:ListItem>05</asp:ListItem>
                        <asp:ListItem>10</asp:ListItem>
                        <asp:ListItem>15</asp:ListItem>
                        <asp:ListItem>20</asp:ListItem>
                        <asp:ListItem>25</asp:ListItem>
                        <asp:ListItem>30</asp:ListItem>
                        <asp:ListItem>35</asp:ListItem>
                        <asp:ListItem>40</asp:ListItem>
                        <asp:ListItem>45</asp:ListItem>
                        <asp:ListItem>50</asp:ListItem>
                        <asp:ListItem>55</asp:ListItem>
                    </asp:DropDownList>
                    <br />Return flight number: <asp:TextBox ID="txtReturnFlightNumber" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidatorReturnFlightNumber" runat="server" ControlToValidate="txtReturnFlightNumber" Display="Dynamic"
                        ErrorMessage="Please enter the return flight number." Text="*" Enabled="false" />
                    <br />Return city: <asp:TextBox ID="txtDepartCityReturn" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidatorReturnCity" runat="server" ControlToValidate="txtDepartCityReturn" Display="Dynamic"
                        ErrorMessage="Please enter the return city." Text="*" Enabled="false" />
                </asp:Panel>
                <ajax:CollapsiblePanelExtender ID="divReturn_CollapsiblePanelExtender" runat="server" TargetControlID="divReturn"
                    ExpandControlID="cbReturn" CollapseControlID="cbReturn" />
            </asp:WizardStep>
            <asp:WizardStep ID="Step3" runat="server" Title="Your details">
                Name: <asp:TextBox ID="txtName" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtName" Display="Dynamic"
                    ErrorMessage="Please enter your name." Text="*" />
                <uc:ucAddress ID="ucAddress" runat="server" />
                <br />Mobile: <asp:TextBox ID="txtMobile" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator8" runat="server" ControlToValidate="txtMobile" Display="Dynamic"
                    ErrorMessage="Please enter your mobile number." Text="*" />
                <br />Email: <asp:TextBox ID="txtEmail" runat="server" />
                <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtEmail" Display="Dynamic"
                    ErrorMessage="Please enter your email." Text="*" />
                <br />Special instructions: <asp:TextBox ID="txtSpecial" runat="server" TextMode="MultiLine" />
            </asp:WizardStep>
            <asp:WizardStep ID="Step4" runat="server" Title="Confirm and pay" StepType="Finish">
                <asp:GridView ID="GridViewLegs" runat="server" AutoGenerateColumns="false">
                    <Columns>
                        <asp:BoundField DataField="DateTime" HeaderText="When" />
                        <asp:BoundField DataField="FullAddress" HeaderText="Address" />
                        <asp:BoundField DataField="LegReference" HeaderText="Flight" />
                    </Columns>
                </asp:GridView>
            </asp:WizardStep>
        </WizardSteps>
    </asp:Wizard>
    <uc:Content ID="Paragraph1" runat="server" ContentName="transfers_bottom" />
    <div id="divLocation" runat="server"></div>
    <div id="divTotals" runat="server"></div>
    <asp:ValidationSummary ID="ValidationSummary1" runat="server" />
</asp:Content>
