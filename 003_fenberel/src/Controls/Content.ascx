<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Content.ascx.cs" Inherits="fenberel.Controls.Content" %>
<div class="content">
    <asp:Literal ID="Literal1" runat="server" />
    <dx:ASPxButton ID="ASPxButton2" runat="server" Text="Edit" OnClientClick="this.nextElementSibling.style.display='block'; return false;" />
    <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" HeaderText="Edit">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <dx:ASPxHtmlEditor ID="ASPxHtmlEditor1" runat="server" />
                <dx:ASPxButton ID="ASPxButton1" runat="server" Text="Save" OnClick="ASPxButton1_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>
</div>
