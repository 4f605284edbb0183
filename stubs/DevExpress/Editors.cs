// A small stand-in for the DevExpress ASPx editors (DevExpress.Web.ASPxEditors), built on System.Web's
// own controls, with only the members this project uses. Plain HTML and ordinary postbacks; no client
// script library: a ClientInstanceName (of the text box) and the ClientSideEvents handlers are rendered as
// small plain script (ClientScripts, in Other.cs).
// The combo and radio list derive from ListEditBase (a WebControl) instead of DropDownList /
// RadioButtonList: their Items must be a ListEditItemCollection, and a "new Items" property makes the
// markup parser's property lookup ambiguous under Mono.
//
// web.config registers the tag prefix for every namespace of this assembly, e.g.
//   <add tagPrefix="dx" namespace="DevExpress.Web.ASPxEditors" assembly="DevExpress.Web"/>  (likewise
//   ASPxClasses, ASPxGridView, ASPxCallback, ASPxHtmlEditor, ASPxPopupControl, ASPxNavBar, ASPxMenu,
//   ASPxSiteMapControl, ASPxTabControl)
// Markup: <dx:ASPxButton ID="b" runat="server" Text="Save" OnClick="..." ClientSideEvents-Click="..." />
//   <dx:ASPxRadioButtonList ID="r" runat="server" AutoPostBack="true" OnSelectedIndexChanged="..." TextField="Description" ValueField="Id" />
//   <dx:ASPxComboBox ID="c" runat="server"><Items><dx:ListEditItem Text="Delivery" Value="1" /></Items></dx:ASPxComboBox>
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ButtonClientSideEvents : ClientSideEvents { public string Click { get; set; } }
    public class CheckBoxClientSideEvents : ClientSideEvents { public string CheckedChanged { get; set; } }

    public class ASPxTextBox : TextBox
    {
        public string ClientInstanceName { get; set; }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScripts.Register(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            ClientScripts.AddName(writer, ClientInstanceName);
            base.AddAttributesToRender(writer);
        }
    }

    public class ASPxLabel : Label { }

    public class ASPxButton : Button
    {
        readonly ButtonClientSideEvents clientSideEvents = new ButtonClientSideEvents();
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ButtonClientSideEvents ClientSideEvents { get { return clientSideEvents; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScripts.Register(this);
        }

        /// <summary>The Click handler runs before the button's own script (OnClientClick, then the postback).</summary>
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            string own = OnClientClick;
            OnClientClick = ClientScripts.Call(clientSideEvents.Click) + own;
            base.AddAttributesToRender(writer);
            OnClientClick = own;
        }
    }

    public class ASPxCheckBox : CheckBox
    {
        readonly CheckBoxClientSideEvents clientSideEvents = new CheckBoxClientSideEvents();
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CheckBoxClientSideEvents ClientSideEvents { get { return clientSideEvents; } }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientScripts.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(clientSideEvents.CheckedChanged)) InputAttributes["onclick"] = ClientScripts.Call(clientSideEvents.CheckedChanged);
            base.Render(writer);
        }
    }

    public class ASPxMemo : TextBox
    {
        public ASPxMemo() { TextMode = TextBoxMode.MultiLine; }
    }

    /// <summary>A number box; empty text reads as "0" (Number's default), so int.Parse(Text) works untouched.</summary>
    public class ASPxSpinEdit : TextBox
    {
        public override string Text
        {
            get { string t = base.Text; return string.IsNullOrEmpty(t) ? "0" : t; }
            set { base.Text = value; }
        }
        public decimal Number
        {
            get { decimal d; return decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out d) ? d : 0m; }
            set { Text = value.ToString(CultureInfo.CurrentCulture); }
        }
    }

    /// <summary>A text box holding a short date in the current culture; Date is DateTime.MinValue when empty or unreadable.</summary>
    public class ASPxDateEdit : TextBox
    {
        public DateTime Date
        {
            get { DateTime d; return DateTime.TryParse(Text, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) ? d : DateTime.MinValue; }
            set { Text = value == DateTime.MinValue ? "" : value.ToString("d", CultureInfo.CurrentCulture); }
        }
    }

    public class ListEditItem
    {
        internal ListEditItemCollection Owner;
        public ListEditItem() { }
        public ListEditItem(string text, object value) { Text = text; Value = value; }
        public string Text { get; set; }
        /// <summary>The value as added; after a postback it is the value's string form.</summary>
        public object Value { get; set; }
        public int Index { get { return Owner == null ? -1 : Owner.IndexOf(this); } }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
        public ListEditItem Add(string text, object value)
        {
            ListEditItem item = new ListEditItem(text, value);
            Add(item);
            return item;
        }
        protected override void InsertItem(int index, ListEditItem item) { item.Owner = this; base.InsertItem(index, item); }
        protected override void SetItem(int index, ListEditItem item) { item.Owner = this; base.SetItem(index, item); }
    }

    /// <summary>
    /// Shared part of ASPxComboBox and ASPxRadioButtonList: items (markup, Items.Add or DataSource with
    /// TextField/ValueField), SelectedIndex, Value, and SelectedIndexChanged raised on postback
    /// (immediately when AutoPostBack is true). Items and selection are kept in view state.
    /// </summary>
    [ParseChildren(true), PersistChildren(false)]
    public abstract class ListEditBase : WebControl, IPostBackDataHandler
    {
        readonly ListEditItemCollection items = new ListEditItemCollection();
        object pendingValue;
        bool hasPendingValue;

        protected ListEditBase(HtmlTextWriterTag tag) : base(tag) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ListEditItemCollection Items { get { return items; } }
        public object DataSource { get; set; }
        public string TextField { get { return (string)ViewState["TextField"] ?? ""; } set { ViewState["TextField"] = value; } }
        public string ValueField { get { return (string)ViewState["ValueField"] ?? ""; } set { ViewState["ValueField"] = value; } }
        public bool AutoPostBack { get { return (bool)(ViewState["AutoPostBack"] ?? false); } set { ViewState["AutoPostBack"] = value; } }
        public string ClientInstanceName { get; set; }
        public event EventHandler SelectedIndexChanged;

        public int SelectedIndex
        {
            get { int i = (int)(ViewState["SelectedIndex"] ?? -1); return i >= 0 && i < items.Count ? i : -1; }
            set { ViewState["SelectedIndex"] = value; hasPendingValue = false; }
        }

        ListEditItem SelectedItem { get { int i = SelectedIndex; return i < 0 ? null : items[i]; } }

        /// <summary>The selected item's value. Set before the items exist (before DataBind), it is applied once they do.</summary>
        public object Value
        {
            get { ListEditItem item = SelectedItem; return item == null ? null : item.Value; }
            set
            {
                string wanted = Convert.ToString(value, CultureInfo.InvariantCulture);
                for (int i = 0; i < items.Count; i++)
                    if (Convert.ToString(items[i].Value, CultureInfo.InvariantCulture) == wanted) { SelectedIndex = i; return; }
                SelectedIndex = -1;
                pendingValue = value;
                hasPendingValue = value != null;
            }
        }

        public string Text { get { ListEditItem item = SelectedItem; return item == null ? "" : item.Text; } }

        public override void DataBind()
        {
            OnDataBinding(EventArgs.Empty);
            IEnumerable data = GridDataHelper.AsEnumerable(DataSource);
            if (data == null) return;
            object value = hasPendingValue ? pendingValue : null;
            bool reselect = hasPendingValue;
            items.Clear();
            foreach (object o in data)
            {
                string text = TextField.Length > 0 ? Convert.ToString(DataBinder.Eval(o, TextField), CultureInfo.CurrentCulture) : Convert.ToString(o, CultureInfo.CurrentCulture);
                items.Add(text, ValueField.Length > 0 ? DataBinder.Eval(o, ValueField) : text);
            }
            if (reselect) Value = value;
        }

        protected override object SaveViewState()
        {
            string[] texts = new string[items.Count], values = new string[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                texts[i] = items[i].Text;
                values[i] = Convert.ToString(items[i].Value, CultureInfo.InvariantCulture);
            }
            return new Triplet(base.SaveViewState(), texts, values);
        }

        protected override void LoadViewState(object savedState)
        {
            Triplet t = (Triplet)savedState;
            string[] texts = (string[])t.Second, values = (string[])t.Third;
            items.Clear();
            for (int i = 0; i < texts.Length; i++) items.Add(texts[i], values[i]);
            base.LoadViewState(t.First);
        }

        bool IPostBackDataHandler.LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            int index;
            if (!int.TryParse(postCollection[postDataKey], out index) || index >= items.Count) index = -1;
            if (index == SelectedIndex) return false;
            SelectedIndex = index;
            return true;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent()
        {
            if (SelectedIndexChanged != null) SelectedIndexChanged(this, EventArgs.Empty);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (AutoPostBack && Page != null) Page.ClientScript.GetPostBackEventReference(this, "");
        }

        /// <summary>The script that posts the page back when the selection changes, or null.</summary>
        protected string PostBackScript { get { return AutoPostBack && Page != null ? Page.ClientScript.GetPostBackEventReference(this, "") : null; } }
    }

    /// <summary>Renders a &lt;select&gt;; option values are item indexes.</summary>
    public class ASPxComboBox : ListEditBase
    {
        public ASPxComboBox() : base(HtmlTextWriterTag.Select) { }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (PostBackScript != null) writer.AddAttribute("onchange", PostBackScript);
            base.AddAttributesToRender(writer);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            if (selected < 0) writer.Write("<option value=\"\" selected=\"selected\"></option>");
            for (int i = 0; i < Items.Count; i++)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString(CultureInfo.InvariantCulture));
                if (i == selected) writer.AddAttribute(HtmlTextWriterAttribute.Selected, "selected");
                writer.RenderBeginTag(HtmlTextWriterTag.Option);
                writer.WriteEncodedText(Items[i].Text ?? "");
                writer.RenderEndTag();
            }
        }
    }

    /// <summary>Renders radio inputs (value = item index) with labels, one a line unless RepeatDirection is Horizontal.</summary>
    public class ASPxRadioButtonList : ListEditBase
    {
        public ASPxRadioButtonList() : base(HtmlTextWriterTag.Div) { }

        public RepeatDirection RepeatDirection
        {
            get { return (RepeatDirection)(ViewState["RepeatDirection"] ?? RepeatDirection.Vertical); }
            set { ViewState["RepeatDirection"] = value; }
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            for (int i = 0; i < Items.Count; i++)
            {
                string id = ClientID + "_" + i.ToString(CultureInfo.InvariantCulture);
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "radio");
                writer.AddAttribute(HtmlTextWriterAttribute.Id, id);
                writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
                writer.AddAttribute(HtmlTextWriterAttribute.Value, i.ToString(CultureInfo.InvariantCulture));
                if (i == selected) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
                if (!Enabled) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
                if (PostBackScript != null) writer.AddAttribute(HtmlTextWriterAttribute.Onclick, PostBackScript);
                writer.RenderBeginTag(HtmlTextWriterTag.Input);
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.For, id);
                writer.RenderBeginTag(HtmlTextWriterTag.Label);
                writer.WriteEncodedText(Items[i].Text ?? "");
                writer.RenderEndTag();
                writer.Write(RepeatDirection == RepeatDirection.Horizontal ? "&nbsp;" : "<br />");
            }
        }
    }
}
