// A small stand-in for the other DevExpress ASP.NET controls this project names (popup, callback, HTML
// editor, page control, nav bar, menu, site map data source), built on System.Web, with only the members
// this project uses. Plain HTML; what the page code sets for the browser is rendered as small plain script
// (ClientScripts below): no client script library.
//
// Markup shapes:
//   <dx:ASPxPopupControl ID="p" runat="server" HeaderText="..." ClientInstanceName="...">
//     <ContentCollection><dx:PopupControlContentControl runat="server"> ...controls... </dx:PopupControlContentControl></ContentCollection>
//   </dx:ASPxPopupControl>                      (a div; hidden with display:none unless ShowOnPageLoad)
//   <dx:ASPxPageControl ID="pc" runat="server">
//     <TabPages><dx:TabPage Text="General"><ContentCollection><dx:ContentControl runat="server"> ...controls...
//     </dx:ContentControl></ContentCollection></dx:TabPage></TabPages>
//   </dx:ASPxPageControl>                       (every tab page is shown, as a fieldset with its Text as legend)
//   <dx:ASPxNavBar ID="nb" runat="server"><Groups><dx:NavBarGroup Text="..."><Items>
//     <dx:NavBarItem Text="..." NavigateUrl="~/x.aspx" /></Items></dx:NavBarGroup></Groups></dx:ASPxNavBar>
//   <dx:ASPxSiteMapDataSource ID="sm" runat="server" ShowStartingNode="false" />
//   <dx:ASPxMenu ID="m" runat="server" DataSourceID="sm" />   (nested lists of links to the site map nodes)
//   <dx:ASPxCallback ID="cb" runat="server" ClientInstanceName="callback1" OnCallback="..." />
//   <dx:ASPxHtmlEditor ID="he" runat="server" />  (a textarea; its HTML is posted URI-escaped)
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web
{
    /// <summary>Placeholder: the project imports this namespace but uses no type from it.</summary>
    internal static class NamespacePlaceholder { }
}

namespace DevExpress.Web.ASPxClasses
{
    /// <summary>Base of the editors' ClientSideEvents: each handler ("function(s, e){...}") is rendered on its element.</summary>
    public abstract class ClientSideEvents { }

    /// <summary>
    /// The client side of the stand-in, one small script a page. Each element marked data-dx-name (a control's
    /// ClientInstanceName) becomes a global object, at load and after each partial update, with only the members
    /// the site's scripts call: Show/Hide of a popup, PerformCallback of a callback, GetChecked of a check box,
    /// GetText of a text box. A ClientSideEvents handler is called with (s, e): s made the same way, e empty.
    /// </summary>
    static class ClientScripts
    {
        const string Script = @"var dx = {
    client: function (el) {
        var c = {};
        if (el.type == 'checkbox') c.GetChecked = function () { return el.checked; };
        else if (el.type == 'text') c.GetText = function () { return el.value; };
        if (el.getAttribute('data-dx-popup') != null) {
            c.Show = function () { dx.show(el, true); };
            c.Hide = function () { dx.show(el, false); };
        }
        if (el.getAttribute('data-dx-callback') != null)
            c.PerformCallback = function (arg) { WebForm_DoCallback(el.getAttribute('data-dx-callback'), arg, function () { }, null, null, true); };
        return c;
    },
    show: function (el, shown) {
        el.style.display = shown ? 'block' : 'none';
        document.getElementById(el.id + '_shown').value = shown ? '1' : '0';
    },
    bind: function () {
        var els = document.querySelectorAll('[data-dx-name]');
        for (var i = 0; i < els.length; i++) window[els[i].getAttribute('data-dx-name')] = dx.client(els[i]);
    }
};
window.addEventListener('load', function () {
    dx.bind();
    if (window.Sys && Sys.WebForms) Sys.WebForms.PageRequestManager.getInstance().add_endRequest(dx.bind);
});";

        public static void Register(Control control)
        {
            if (control.Page != null) control.Page.ClientScript.RegisterClientScriptBlock(typeof(ClientScripts), "dx", Script, true);
        }

        /// <summary>The call of a handler, as the element's own event script; empty when there is none.</summary>
        public static string Call(string handler)
        {
            return string.IsNullOrEmpty(handler) ? "" : "(" + handler + ")(dx.client(this), {});";
        }

        public static void AddName(HtmlTextWriter writer, string clientInstanceName)
        {
            if (!string.IsNullOrEmpty(clientInstanceName)) writer.AddAttribute("data-dx-name", clientInstanceName);
        }
    }

    /// <summary>A container for markup content (in a popup's or tab page's ContentCollection).</summary>
    [ParseChildren(false), PersistChildren(true)]
    public class ContentControl : Control { }

    /// <summary>Items added here become children of the owner control.</summary>
    public class ContentControlCollection : Collection<ContentControl>
    {
        readonly Control owner;
        public ContentControlCollection(Control owner) { this.owner = owner; }
        protected override void InsertItem(int index, ContentControl item) { base.InsertItem(index, item); owner.Controls.Add(item); }
    }

    static class GridDataHelper
    {
        /// <summary>DataSource as a sequence of data items (IListSource such as DataTable, or IEnumerable); null if none.</summary>
        public static IEnumerable AsEnumerable(object dataSource)
        {
            IListSource listSource = dataSource as IListSource;
            return listSource != null ? listSource.GetList() : dataSource as IEnumerable;
        }
    }
}

namespace DevExpress.Web.ASPxHtmlEditor
{
    /// <summary>
    /// A textarea for the HTML. The form field is a hidden input holding the HTML URI-escaped (kept in step
    /// with the textarea by a one-line oninput handler), so postbacks pass ASP.NET request validation.
    /// </summary>
    public class ASPxHtmlEditor : WebControl, IPostBackDataHandler
    {
        public ASPxHtmlEditor() : base(HtmlTextWriterTag.Div) { }
        public string Html { get { return (string)ViewState["Html"] ?? ""; } set { ViewState["Html"] = value; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            string hiddenId = ClientID + "_Html";
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, hiddenId);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Uri.EscapeDataString(Html));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.AddAttribute(HtmlTextWriterAttribute.Rows, "10");
            writer.AddAttribute(HtmlTextWriterAttribute.Cols, "60");
            writer.AddAttribute("oninput", "document.getElementById('" + hiddenId + "').value=encodeURIComponent(this.value)");
            writer.RenderBeginTag(HtmlTextWriterTag.Textarea);
            writer.WriteEncodedText(Html);
            writer.RenderEndTag();
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            string posted = postCollection[postDataKey];
            if (posted == null) return false;
            Html = Uri.UnescapeDataString(posted);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}

namespace DevExpress.Web.ASPxPopupControl
{
    public class PopupControlContentControl : ContentControl { }

    /// <summary>A div, hidden unless ShowOnPageLoad. The client's Show/Hide post back as ShowOnPageLoad (a hidden
    /// field), as the popup's state does.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxPopupControl : WebControl, IPostBackDataHandler
    {
        readonly ContentControlCollection content;
        public ASPxPopupControl() : base(HtmlTextWriterTag.Div) { content = new ContentControlCollection(this); }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentControlCollection ContentCollection { get { return content; } }
        public bool ShowOnPageLoad { get { return (bool)(ViewState["ShowOnPageLoad"] ?? false); } set { ViewState["ShowOnPageLoad"] = value; } }
        public string HeaderText { get; set; }
        public string ClientInstanceName { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScripts.Register(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            if (!ShowOnPageLoad) writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.AddAttribute("data-dx-popup", "");
            ClientScripts.AddName(writer, ClientInstanceName);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<input type=\"hidden\" id=\"" + ClientID + "_shown\" name=\"" + UniqueID + "\" value=\"" + (ShowOnPageLoad ? "1" : "0") + "\" />");
            if (!string.IsNullOrEmpty(HeaderText))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.H3);
                writer.WriteEncodedText(HeaderText);
                writer.RenderEndTag();
            }
            base.RenderContents(writer);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            ShowOnPageLoad = postCollection[postDataKey] == "1";
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}

namespace DevExpress.Web.ASPxCallback
{
    public class CallbackEventArgs : EventArgs
    {
        public CallbackEventArgs(string parameter) { Parameter = parameter; }
        public string Parameter { get; private set; }
        public string Result { get; set; }
    }
    public delegate void CallbackEventHandler(object source, CallbackEventArgs e);

    /// <summary>Raises Callback for an ASP.NET client callback (__CALLBACKID = its UniqueID, __CALLBACKPARAM = the
    /// parameter), which the client's PerformCallback(arg) sends; renders a hidden span for its client object.</summary>
    public class ASPxCallback : Control, ICallbackEventHandler
    {
        string parameter;
        public string ClientInstanceName { get; set; }
        public event CallbackEventHandler Callback;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            Page.ClientScript.GetCallbackEventReference(this, "arg", "null", "null"); // registers the callback script
            ClientScripts.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.AddAttribute("data-dx-callback", UniqueID);
            ClientScripts.AddName(writer, ClientInstanceName);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.RenderEndTag();
        }

        void ICallbackEventHandler.RaiseCallbackEvent(string eventArgument) { parameter = eventArgument; }

        string ICallbackEventHandler.GetCallbackResult()
        {
            CallbackEventArgs e = new CallbackEventArgs(parameter);
            if (Callback != null) Callback(this, e);
            return e.Result;
        }
    }
}

namespace DevExpress.Web.ASPxTabControl
{
    /// <summary>A tab page: its ContentCollection's controls are its children; it renders as a fieldset.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class TabPage : Control
    {
        readonly ContentControlCollection content;
        public TabPage() { content = new ContentControlCollection(this); }
        public string Text { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ContentControlCollection ContentCollection { get { return content; } }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.RenderBeginTag(HtmlTextWriterTag.Fieldset);
            writer.RenderBeginTag(HtmlTextWriterTag.Legend);
            writer.WriteEncodedText(Text ?? "");
            writer.RenderEndTag();
            RenderChildren(writer);
            writer.RenderEndTag();
        }
    }

    public class TabPageCollection : Collection<TabPage>
    {
        readonly Control owner;
        public TabPageCollection(Control owner) { this.owner = owner; }
        protected override void InsertItem(int index, TabPage item) { base.InsertItem(index, item); owner.Controls.Add(item); }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxPageControl : WebControl
    {
        readonly TabPageCollection tabPages;
        public ASPxPageControl() : base(HtmlTextWriterTag.Div) { tabPages = new TabPageCollection(this); }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public TabPageCollection TabPages { get { return tabPages; } }
    }
}

namespace DevExpress.Web.ASPxNavBar
{
    public class NavBarItem
    {
        public string Text { get; set; }
        public string NavigateUrl { get; set; }
    }

    public class NavBarGroup
    {
        readonly Collection<NavBarItem> items = new Collection<NavBarItem>();
        public string Text { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<NavBarItem> Items { get { return items; } }
    }

    /// <summary>Renders each group as a heading followed by a list of its items' links.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public class ASPxNavBar : WebControl
    {
        readonly Collection<NavBarGroup> groups = new Collection<NavBarGroup>();
        public ASPxNavBar() : base(HtmlTextWriterTag.Div) { }
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public Collection<NavBarGroup> Groups { get { return groups; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            foreach (NavBarGroup group in groups)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.H4);
                writer.WriteEncodedText(group.Text ?? "");
                writer.RenderEndTag();
                writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                foreach (NavBarItem item in group.Items)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(item.NavigateUrl ?? ""));
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.WriteEncodedText(item.Text ?? "");
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}

namespace DevExpress.Web.ASPxSiteMapControl
{
    public class ASPxSiteMapDataSource : SiteMapDataSource { }
}

namespace DevExpress.Web.ASPxMenu
{
    /// <summary>Renders the site map of the SiteMapDataSource named by DataSourceID as nested lists of links.</summary>
    public class ASPxMenu : WebControl
    {
        public ASPxMenu() : base(HtmlTextWriterTag.Ul) { }
        public string DataSourceID { get { return (string)ViewState["DataSourceID"] ?? ""; } set { ViewState["DataSourceID"] = value; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            Control found = null;
            for (Control nc = NamingContainer; found == null && nc != null && DataSourceID.Length > 0; nc = nc.NamingContainer)
                found = nc.FindControl(DataSourceID);
            SiteMapDataSource source = found as SiteMapDataSource;
            if (source == null || source.Provider == null || source.Provider.RootNode == null) return;
            SiteMapNode root = source.Provider.RootNode;
            RenderNodes(writer, source.ShowStartingNode ? new SiteMapNodeCollection(root) : root.ChildNodes);
        }

        void RenderNodes(HtmlTextWriter writer, SiteMapNodeCollection nodes)
        {
            foreach (SiteMapNode node in nodes)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                if (!string.IsNullOrEmpty(node.Url)) writer.AddAttribute(HtmlTextWriterAttribute.Href, ResolveClientUrl(node.Url));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.WriteEncodedText(node.Title ?? "");
                writer.RenderEndTag();
                if (node.HasChildNodes)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Ul);
                    RenderNodes(writer, node.ChildNodes);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }
}
