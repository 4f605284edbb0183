<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Content.ascx.cs" Inherits="fenberel.Controls.Content" %>
<div class="content">
    <asp:Literal ID="LiteralContent" runat="server" />
    <dx:ASPxButton ID="ASPxButtonEditContent" runat="server" Text="Edit" OnClientClick="this.nextElementSibling.style.display='block'; return false;" />
    <dx:ASPxPopupControl ID="ASPxPopupControl1" runat="server" HeaderText="Edit">
        <ContentCollection>
            <dx:PopupControlContentControl runat="server">
                <dx:ASPxHtmlEditor ID="ASPxHtmlEditorContent" runat="server" />
                <dx:ASPxButton ID="ASPxButtonSaveContent" runat="server" Text="Save" OnClick="ASPxButtonSaveContent_Click" />
            </dx:PopupControlContentControl>
        </ContentCollection>
    </dx:ASPxPopupControl>
</div>
