<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Content.ascx.cs" Inherits="fenberel.Controls.Content" %>
<div class="content">
    <asp:Literal ID="LiteralContent" runat="server" />
    <dx:ASPxButton ID="ASPxButtonEdit" runat="server" Text="Edit" OnClientClick="this.nextElementSibling.style.display='block'; return false;" />
    <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" HeaderText="Edit">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <dx:ASPxHtmlEditor ID="ASPxHtmlEditorContent" runat="server" />
                <dx:ASPxButton ID="ASPxButtonSave" runat="server" Text="Save" OnClick="ASPxButtonSave_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>
</div>
