<%@ Page Language="C#" MasterPageFile="~/home.master" AutoEventWireup="true" CodeBehind="NewBooking.aspx.cs" Inherits="fenberel.NewBooking" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <uc:Content ID="UcContent1" runat="server" ContentName="newbooking_top" />
    <dx:ASPxButton ID="btnAdmin" runat="server" Text="Administration" UseSubmitBehavior="false" OnClientClick="window.location='admin.aspx'; return false;" />
    <div class="jobheader">
        Status: <asp:Label ID="lblStatus" runat="server" /> <asp:Image ID="imgStatus" runat="server" AlternateText="" />
        Ref: <dx:ASPxLabel ID="lblRef" runat="server" />
    </div>
    <uc:Map ID="ucMap" runat="server" />

    <asp:UpdatePanel ID="udBooking" runat="server">
        <ContentTemplate>
            <table>
                <tr><td>Vehicle</td>
                    <td><dx:ASPxRadioButtonList ID="ASPxRadioButtonListVehicles" runat="server" AutoPostBack="true" TextField="Description" ValueField="Id"
                            OnSelectedIndexChanged="ASPxRadioButtonListVehicles_SelectedIndexChanged" /></td>
                    <td><img id="ImgVehicle" runat="server" src="images/blank.gif" alt="" /></td></tr>
                <tr><td>Service</td>
                    <td colspan="2"><dx:ASPxRadioButtonList ID="ASPxRadioButtonListService" runat="server" AutoPostBack="true" TextField="Description" ValueField="Id"
                            RepeatDirection="Horizontal" OnSelectedIndexChanged="ASPxRadioButtonListService_SelectedIndexChanged" /></td></tr>
                <tr><td>Rates</td>
                    <td colspan="2"><dx:ASPxGridView ID="ASPxGridViewChargeTypes" runat="server" OnBeforePerformDataSelect="ASPxGridViewChargeTypes_BeforePerformDataSelect">
                            <Columns>
                                <dx:GridViewDataColumn FieldName="Description" Caption="Rate" />
                                <dx:GridViewDataColumn FieldName="Cost" Caption="Cost" />
                            </Columns>
                        </dx:ASPxGridView></td></tr>
                <tr><td>Your reference</td><td colspan="2"><dx:ASPxTextBox ID="ASPxTextBoxCREF" runat="server" /></td></tr>
            </table>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress2" runat="server" AssociatedUpdatePanelID="udBooking"><ProgressTemplate>Please wait...</ProgressTemplate></asp:UpdateProgress>

    <asp:UpdatePanel ID="UpdatePanel1" runat="server">
        <ContentTemplate>
            <dx:ASPxGridView ID="ASPxGridViewJob" runat="server" KeyFieldName="Id" CssClass="job"
                OnBeforePerformDataSelect="ASPxGridViewJobs_BeforePerformDataSelect" OnHtmlRowPrepared="ASPxGridViewJob_HtmlRowPrepared">
                <Columns>
                    <dx:GridViewDataColumn Name="Search" Caption="Address">
                        <DataItemTemplate>
                            <div class="jobleg" data-leg='<%# Eval("Id") %>' data-latlong='<%# Eval("Address.LatLong") %>'>
                                <dx:ASPxTextBox ID="tbFindZip" runat="server" Columns="10" />
                                <dx:ASPxButton ID="btnFindAddress" runat="server" Text="Find" UseSubmitBehavior="false" OnClientClick="return false;" />
                                <dx:ASPxButton ID="btnMyAddress" runat="server" Text="My address" CommandArgument='<%# Eval("Id") %>' OnClick="btnMyAddress_Click" />
                                <dx:ASPxButton ID="btnAddressBook" runat="server" Text="Address book" OnClick="btnAddressBook_Click" />
                                <dx:ASPxButton ID="ASPxButtonEdit" runat="server" Text="Edit" CommandArgument='<%# Eval("Id") %>' OnClick="btnEditAddress_Click" />
                                <br /><dx:ASPxLabel ID="ASPxLabelDetails" runat="server" />
                                <br /><dx:ASPxLabel ID="ASPxLabelDist" runat="server" />
                                <dx:ASPxLabel ID="ASPxLabeTime" runat="server" />
                                <dx:ASPxLabel ID="ASPxLabelCost" runat="server" CssClass="charge" />
                            </div>
                        </DataItemTemplate>
                    </dx:GridViewDataColumn>
                    <dx:GridViewDataColumn Name="Stock" Caption="Stock">
                        <DataItemTemplate>
                            <dx:ASPxButton ID="btnAddStock" runat="server" Text="Add stock" CommandArgument='<%# Eval("Id") %>' OnClick="btnAddStock_Click" />
                        </DataItemTemplate>
                    </dx:GridViewDataColumn>
                </Columns>
                <Templates>
                    <DetailRow>
                        <dx:ASPxGridView ID="ASPxGridViewcdStock" runat="server" KeyFieldName="Id"
                            OnBeforePerformDataSelect="ASPxGridViewcdStock_BeforePerformDataSelect" OnRowValidating="ASPxGridViewcdStock_RowValidating">
                            <Columns>
                                <dx:GridViewDataColumn FieldName="ActionDescription" Caption="Action" />
                                <dx:GridViewDataColumn FieldName="Consignment" Caption="Consignment" />
                                <dx:GridViewDataColumn FieldName="StockTypeDescription" Caption="Type" />
                                <dx:GridViewDataColumn FieldName="Itemcount" Caption="Items" />
                            </Columns>
                            <Templates>
                                <DetailRow>
                                    <dx:ASPxGridView ID="ASPxGridViewItems" runat="server" KeyFieldName="Id" OnBeforePerformDataSelect="ASPxGridViewItems_BeforePerformDataSelect">
                                        <Columns>
                                            <dx:GridViewDataColumn FieldName="ItemNumber" Caption="Item" />
                                            <dx:GridViewDataColumn FieldName="ClientNumber" Caption="Your number" />
                                            <dx:GridViewDataColumn FieldName="Description" Caption="Description" />
                                            <dx:GridViewDataColumn FieldName="Weight" Caption="Weight" />
                                        </Columns>
                                    </dx:ASPxGridView>
                                </DetailRow>
                            </Templates>
                        </dx:ASPxGridView>
                        <dx:ASPxGridView ID="ASPxGridViewCharges" runat="server" KeyFieldName="Id" OnBeforePerformDataSelect="ASPxGridViewCharges_BeforePerformDataSelect">
                            <Columns>
                                <dx:GridViewDataColumn FieldName="Description" Caption="Charge" />
                                <dx:GridViewDataColumn FieldName="Cost" Caption="Cost" />
                            </Columns>
                        </dx:ASPxGridView>
                        <dx:ASPxGridView ID="ASPxGridViewPod" runat="server" KeyFieldName="Id" OnBeforePerformDataSelect="ASPxGridViewPod_BeforePerformDataSelect">
                            <Columns>
                                <dx:GridViewDataColumn FieldName="PODName" Caption="Signed by" />
                                <dx:GridViewDataColumn FieldName="PODTime" Caption="Time" />
                                <dx:GridViewDataColumn Name="Image" Caption="POD">
                                    <DataItemTemplate><a href='signature.aspx?id=<%# Eval("Id") %>'>View</a></DataItemTemplate>
                                </dx:GridViewDataColumn>
                            </Columns>
                        </dx:ASPxGridView>
                    </DetailRow>
                </Templates>
            </dx:ASPxGridView>
            <%-- The map script clicks it once a leg has its place, so the grid shows the leg's distance and cost. --%>
            <asp:Button ID="btnAddRoute" runat="server" OnClick="btnAddRoute_Click" style="display:none" />

    <%-- The grid's buttons open these popups, so they are re-rendered with the grid on a partial postback. --%>

    <dx:ASPxPopupControl ID="ASPxPopupControlJobLeg" runat="server" HeaderText="Address details" ClientInstanceName="JobLeg">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <uc:Address ID="ucAddress" runat="server" />
                <dx:ASPxButton ID="ASPxButtonSaveLeg" runat="server" Text="Save" ValidationGroup="JobLeg" OnClick="btnSaveLeg_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>

    <dx:ASPxPopupControl ID="ASPxPopupControlAddressBook" runat="server" HeaderText="Address book" ClientInstanceName="AddressBook">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <dx:ASPxGridView ID="ASPxGridViewAddressBook" runat="server" KeyFieldName="Id" OnHtmlRowPrepared="ASPxGridViewAddressBook_HtmlRowPrepared">
                    <Columns>
                        <dx:GridViewDataColumn Name="Select" Caption="">
                            <DataItemTemplate>
                                <dx:ASPxButton ID="btnSelectAddressBook" runat="server" Text="Select" UseSubmitBehavior="false" OnClientClick="return false;" />
                            </DataItemTemplate>
                        </dx:GridViewDataColumn>
                        <dx:GridViewDataColumn FieldName="LongAddress" Caption="Address" />
                    </Columns>
                </dx:ASPxGridView>
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>

    <dx:ASPxPopupControl ID="ASPxPopupControlAddStock" runat="server" HeaderText="Add stock" ClientInstanceName="AddStock">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <table>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel2" runat="server" Text="Action" /></td>
                        <td><dx:ASPxRadioButtonList ID="rblAction" runat="server" RepeatDirection="Horizontal">
                                <Items>
                                    <dx:ListEditItem Text="Collection + Delivery" Value="0" />
                                    <dx:ListEditItem Text="Delivery" Value="1" />
                                    <dx:ListEditItem Text="Collection" Value="2" />
                                </Items>
                            </dx:ASPxRadioButtonList></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel3" runat="server" Text="Consignment" /></td><td><dx:ASPxComboBox ID="cboConsignment" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel4" runat="server" Text="Stock type" /></td><td><dx:ASPxComboBox ID="cboStockType" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel5" runat="server" Text="Number of items" /></td><td><dx:ASPxSpinEdit ID="txtNumberOfItems" runat="server" Text="1" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel6" runat="server" Text="Your number" /></td><td><dx:ASPxTextBox ID="txtClientNumber" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel7" runat="server" Text="Description" /></td><td><dx:ASPxTextBox ID="txtDescription" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel8" runat="server" Text="Category" /></td><td><dx:ASPxComboBox ID="cboCategory" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel9" runat="server" Text="Weight" /></td><td><dx:ASPxSpinEdit ID="txtWeigth" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel10" runat="server" Text="Length" /></td><td><dx:ASPxSpinEdit ID="txtLength" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel11" runat="server" Text="Width" /></td><td><dx:ASPxSpinEdit ID="txtWidth" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel12" runat="server" Text="Height" /></td><td><dx:ASPxSpinEdit ID="txtHeigth" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel13" runat="server" Text="Collect from" /></td><td><dx:ASPxComboBox ID="cboPick" runat="server" /></td></tr>
                    <tr><td><dx:ASPxLabel ID="ASPxLabel14" runat="server" Text="Deliver to" /></td><td><dx:ASPxComboBox ID="cboDrop" runat="server" /></td></tr>
                </table>
                <dx:ASPxCallback ID="ASPxCallback1" runat="server" ClientInstanceName="callback1" OnCallback="ASPxCallback1_Callback" />
                <dx:ASPxGridView ID="ASPxGridViewCollectedItems" runat="server" KeyFieldName="Id" OnHtmlRowPrepared="ASPxGridViewCollectedItems_HtmlRowPrepared">
                    <Columns>
                        <dx:GridViewDataColumn Name="Select" Caption="">
                            <DataItemTemplate>
                                <dx:ASPxCheckBox ID="ChkAdd" runat="server" OnInit="chkboxControl_Init" />
                            </DataItemTemplate>
                        </dx:GridViewDataColumn>
                        <dx:GridViewDataColumn FieldName="ItemNumber" Caption="Item" />
                        <dx:GridViewDataColumn FieldName="ClientNumber" Caption="Your number" />
                        <dx:GridViewDataColumn FieldName="Description" Caption="Description" />
                    </Columns>
                </dx:ASPxGridView>
                <dx:ASPxLabel ID="lblinfo" runat="server" />
                <dx:ASPxButton ID="ASPxButtonSaveStock" runat="server" Text="Save" OnClick="ASPxButtonSaveStock_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>

        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:UpdateProgress ID="UpdateProgress1" runat="server" AssociatedUpdatePanelID="UpdatePanel1"><ProgressTemplate>Please wait...</ProgressTemplate></asp:UpdateProgress>

    <div class="charge">
        Total: <dx:ASPxLabel ID="ASPxLabelTotal" runat="server" />
        <dx:ASPxCheckBox ID="ASPxcbTerms" runat="server" Text="I accept the terms and conditions" />
        <dx:ASPxButton ID="ASPxButtonCompalte" runat="server" Text="Complete booking" OnClick="BtnComplete_Click" />
    </div>
    <uc:Content ID="Paragraph1" runat="server" ContentName="newbooking" />

    <asp:UpdatePanel ID="UpdatePanelNotes" runat="server">
        <ContentTemplate>
            <dx:ASPxGridView ID="ASPxGridViewNotes" runat="server" OnBeforePerformDataSelect="ASPxGridViewNotes_BeforePerformDataSelect">
                <Columns>
                    <dx:GridViewDataColumn Name="NoteType" Caption="">
                        <DataItemTemplate><img src='<%# GetNoteTypeImageName(Eval("NoteType")) %>' alt="" /></DataItemTemplate>
                    </dx:GridViewDataColumn>
                    <dx:GridViewDataColumn FieldName="Created" Caption="Created" />
                    <dx:GridViewDataColumn FieldName="NoteText" Caption="Note" />
                </Columns>
            </dx:ASPxGridView>
        </ContentTemplate>
    </asp:UpdatePanel>
    <input type="button" value="Add note" onclick="document.getElementById('<%= ASPxPopupControlAddNote.ClientID %>').style.display='block';" />
    <dx:ASPxPopupControl ID="ASPxPopupControlAddNote" runat="server" HeaderText="Add a note" ClientInstanceName="AddNote">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <dx:ASPxMemo ID="notesEditor" runat="server" Rows="4" Columns="50" />
                <dx:ASPxButton ID="btnSaveNote" runat="server" Text="Save note" OnClick="btnSaveNote_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>
    <asp:UpdateProgress ID="UpdateProgress3" runat="server" AssociatedUpdatePanelID="UpdatePanelNotes"><ProgressTemplate>Please wait...</ProgressTemplate></asp:UpdateProgress>
    <dx:ASPxPopupControl ID="ASPxPopupControlConfig" runat="server" HeaderText="Settings" />
</asp:Content>
