// A small stand-in for the DevExpress ASPxGridView (DevExpress.Web.ASPxGridView, DevExpress.Web.Data),
// built on System.Web, with only the members this project uses: a plain HTML table, one row per data
// item, no paging, sorting, editing or client script.
//
// Markup shape (tag prefix registered for DevExpress.Web.ASPxGridView):
//   <dx:ASPxGridView ID="g" runat="server" KeyFieldName="Id" OnBeforePerformDataSelect="..." OnHtmlRowPrepared="...">
//     <Columns>
//       <dx:GridViewDataColumn FieldName="Ref" Caption="Ref" VisibleIndex="0" />
//       <dx:GridViewDataColumn Name="Search" Caption="Search" VisibleIndex="1">
//         <DataItemTemplate> ...controls, <%# Eval("Id") %>, Container.KeyValue... </DataItemTemplate>
//       </dx:GridViewDataColumn>
//     </Columns>
//     <Templates><DetailRow> ...e.g. a child grid... </DetailRow></Templates>
//   </dx:ASPxGridView>
// Behaviour:
// - DataBind() raises BeforePerformDataSelect, then builds the rows from DataSource (IEnumerable or
//   IListSource). A grid never bound this request binds itself in PreRender when it has a DataSource
//   or a BeforePerformDataSelect handler (and no rows restored from view state).
// - Each row instantiates each column's DataItemTemplate in a GridViewDataItemTemplateContainer and,
//   when Templates.DetailRow is set, the detail template in a GridViewDetailRowTemplateContainer under
//   the row; the containers are data-bound, so a child grid in the detail row binds there and reads its
//   master row's key with GetMasterRowKeyValue().
// - The row keys (KeyFieldName), the column visibility and the template controls' own state are kept in
//   view state: on a postback the rows are rebuilt (without data items) so template buttons raise their
//   events and FindRowCellTemplateControl / FindVisibleIndexByKeyValue work without rebinding.
// - HtmlRowPrepared is raised for each row as it is rendered. RowValidating exists for markup wiring
//   only (there is no in-grid editing). EnableRowsCache is stored only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.Data
{
    public class ASPxDataValidationEventArgs : EventArgs
    {
        public string RowError { get; set; }
    }
    public delegate void ASPxDataValidationEventHandler(object sender, ASPxDataValidationEventArgs e);
}

namespace DevExpress.Web.ASPxGridView
{
    using DevExpress.Web.Data;

    public class ASPxGridViewTableRowEventArgs : EventArgs
    {
        public ASPxGridViewTableRowEventArgs(int visibleIndex, object keyValue) { VisibleIndex = visibleIndex; KeyValue = keyValue; }
        public int VisibleIndex { get; private set; }
        public object KeyValue { get; private set; }
    }
    public delegate void ASPxGridViewTableRowEventHandler(object sender, ASPxGridViewTableRowEventArgs e);

    public class GridViewColumn
    {
        public GridViewColumn() { Visible = true; VisibleIndex = -1; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; }
        /// <summary>Display order among the visible columns; -1 keeps the markup order.</summary>
        public int VisibleIndex { get; set; }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDataItemTemplateContainer))]
        public ITemplate DataItemTemplate { get; set; }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        /// <summary>The column whose Name, else FieldName, else Caption is <paramref name="name"/>; null if none.</summary>
        public GridViewColumn this[string name]
        {
            get
            {
                foreach (GridViewColumn c in this) if (c.Name == name) return c;
                foreach (GridViewColumn c in this) { GridViewDataColumn d = c as GridViewDataColumn; if (d != null && d.FieldName == name) return c; }
                foreach (GridViewColumn c in this) if (c.Caption == name) return c;
                return null;
            }
        }
    }

    public class GridViewTemplates
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(GridViewDetailRowTemplateContainer))]
        public ITemplate DetailRow { get; set; }
    }

    public abstract class GridViewBaseRowTemplateContainer : Control, INamingContainer, IDataItemContainer
    {
        protected GridViewBaseRowTemplateContainer(object dataItem, object keyValue, int visibleIndex)
        {
            DataItem = dataItem; KeyValue = keyValue; VisibleIndex = visibleIndex;
        }
        /// <summary>The row's data item while the grid binds; null on a postback that did not rebind.</summary>
        public object DataItem { get; private set; }
        public object KeyValue { get; private set; }
        public int VisibleIndex { get; private set; }
        int IDataItemContainer.DataItemIndex { get { return VisibleIndex; } }
        int IDataItemContainer.DisplayIndex { get { return VisibleIndex; } }
    }

    public class GridViewDataItemTemplateContainer : GridViewBaseRowTemplateContainer
    {
        public GridViewDataItemTemplateContainer(object dataItem, object keyValue, int visibleIndex) : base(dataItem, keyValue, visibleIndex) { }
    }

    public class GridViewDetailRowTemplateContainer : GridViewBaseRowTemplateContainer
    {
        public GridViewDetailRowTemplateContainer(object dataItem, object keyValue, int visibleIndex) : base(dataItem, keyValue, visibleIndex) { }
    }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : WebControl, INamingContainer
    {
        class Row
        {
            public object Key;
            public GridViewDataItemTemplateContainer[] Cells;
            public GridViewDetailRowTemplateContainer Detail;
        }

        readonly GridViewColumnCollection columns = new GridViewColumnCollection();
        readonly GridViewTemplates templates = new GridViewTemplates();
        readonly List<Row> rows = new List<Row>();
        bool rowsBuilt;

        public ASPxGridView() : base(HtmlTextWriterTag.Table) { }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewColumnCollection Columns { get { return columns; } }
        [PersistenceMode(PersistenceMode.InnerProperty), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GridViewTemplates Templates { get { return templates; } }
        public string KeyFieldName { get { return (string)ViewState["KeyFieldName"] ?? ""; } set { ViewState["KeyFieldName"] = value; } }
        public object DataSource { get; set; }
        public bool EnableRowsCache { get { return (bool)(ViewState["EnableRowsCache"] ?? true); } set { ViewState["EnableRowsCache"] = value; } }

        public event EventHandler BeforePerformDataSelect;
        public event ASPxGridViewTableRowEventHandler HtmlRowPrepared;
        /// <summary>For markup wiring only: never raised, as there is no in-grid editing.</summary>
        public event ASPxDataValidationEventHandler RowValidating { add { } remove { } }

        /// <summary>The key of the master row whose detail row holds this grid; null outside a detail row.</summary>
        public object GetMasterRowKeyValue()
        {
            for (Control c = Parent; c != null; c = c.Parent)
            {
                GridViewDetailRowTemplateContainer detail = c as GridViewDetailRowTemplateContainer;
                if (detail != null) return detail.KeyValue;
            }
            return null;
        }

        public int FindVisibleIndexByKeyValue(object keyValue)
        {
            string wanted = Convert.ToString(keyValue, CultureInfo.InvariantCulture);
            for (int i = 0; i < rows.Count; i++)
                if (Equals(rows[i].Key, keyValue) || (rows[i].Key != null && Convert.ToString(rows[i].Key, CultureInfo.InvariantCulture) == wanted)) return i;
            return -1;
        }

        /// <summary>Finds a control by ID in the row's cell for <paramref name="column"/>; a null column, or one of
        /// another grid, searches every cell of the row.</summary>
        public Control FindRowCellTemplateControl(int visibleIndex, GridViewDataColumn column, string id)
        {
            if (visibleIndex < 0 || visibleIndex >= rows.Count) return null;
            GridViewDataItemTemplateContainer[] cells = rows[visibleIndex].Cells;
            int ci = column == null ? -1 : columns.IndexOf(column);
            if (ci >= 0) return cells[ci].FindControl(id);
            foreach (GridViewDataItemTemplateContainer cell in cells)
            {
                Control found = cell.FindControl(id);
                if (found != null) return found;
            }
            return null;
        }

        public override void DataBind()
        {
            if (BeforePerformDataSelect != null) BeforePerformDataSelect(this, EventArgs.Empty);
            OnDataBinding(EventArgs.Empty);
            Controls.Clear();
            ClearChildViewState();
            rows.Clear();
            ArrayList keys = new ArrayList();
            IEnumerable data = GridDataHelper.AsEnumerable(DataSource);
            if (data != null)
                foreach (object item in data)
                {
                    object key = KeyFieldName.Length > 0 ? DataBinder.GetPropertyValue(item, KeyFieldName) : null;
                    keys.Add(key);
                    BuildRow(keys.Count - 1, item, key);
                }
            ViewState["Keys"] = keys;
            rowsBuilt = true;
        }

        void BuildRow(int visibleIndex, object dataItem, object key)
        {
            bool binding = dataItem != null;
            string suffix = visibleIndex.ToString(CultureInfo.InvariantCulture);
            Row row = new Row { Key = key, Cells = new GridViewDataItemTemplateContainer[columns.Count] };
            rows.Add(row);
            for (int ci = 0; ci < columns.Count; ci++)
            {
                GridViewDataItemTemplateContainer cell = new GridViewDataItemTemplateContainer(dataItem, key, visibleIndex);
                cell.ID = "c" + suffix + "_" + ci.ToString(CultureInfo.InvariantCulture);
                row.Cells[ci] = cell;
                Controls.Add(cell);
                GridViewDataColumn dc = columns[ci] as GridViewDataColumn;
                if (dc != null && dc.DataItemTemplate != null)
                    dc.DataItemTemplate.InstantiateIn(cell);
                else
                {
                    Literal text = new Literal { Mode = LiteralMode.Encode };
                    cell.Controls.Add(text);
                    if (binding && dc != null && !string.IsNullOrEmpty(dc.FieldName))
                        text.Text = Convert.ToString(DataBinder.Eval(dataItem, dc.FieldName), CultureInfo.CurrentCulture);
                }
                if (binding) cell.DataBind();
            }
            if (templates.DetailRow != null)
            {
                row.Detail = new GridViewDetailRowTemplateContainer(dataItem, key, visibleIndex) { ID = "d" + suffix };
                Controls.Add(row.Detail);
                templates.DetailRow.InstantiateIn(row.Detail);
                if (binding) row.Detail.DataBind();
            }
        }

        protected override object SaveViewState()
        {
            bool[] visible = new bool[columns.Count];
            for (int i = 0; i < visible.Length; i++) visible[i] = columns[i].Visible;
            return new Pair(base.SaveViewState(), visible);
        }

        protected override void LoadViewState(object savedState)
        {
            Pair p = (Pair)savedState;
            base.LoadViewState(p.First);
            bool[] visible = (bool[])p.Second;
            for (int i = 0; i < visible.Length && i < columns.Count; i++) columns[i].Visible = visible[i];
            ArrayList keys = (ArrayList)ViewState["Keys"];
            if (keys == null || rowsBuilt) return;
            // Rebuild the rows (no data items) so the template controls get their own view state and postback data.
            Controls.Clear();
            rows.Clear();
            for (int i = 0; i < keys.Count; i++) BuildRow(i, null, keys[i]);
            rowsBuilt = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            if (!rowsBuilt && (DataSource != null || BeforePerformDataSelect != null)) DataBind();
            base.OnPreRender(e);
        }

        List<int> VisibleColumns()
        {
            List<int> order = new List<int>();
            for (int i = 0; i < columns.Count; i++) if (columns[i].Visible) order.Add(i);
            // Stable sort by VisibleIndex (markup position when unset).
            order.Sort((a, b) =>
            {
                int ka = columns[a].VisibleIndex < 0 ? a : columns[a].VisibleIndex, kb = columns[b].VisibleIndex < 0 ? b : columns[b].VisibleIndex;
                return ka != kb ? ka.CompareTo(kb) : a.CompareTo(b);
            });
            return order;
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<int> visible = VisibleColumns();
            string span = Math.Max(visible.Count, 1).ToString(CultureInfo.InvariantCulture);
            writer.RenderBeginTag(HtmlTextWriterTag.Tr);
            foreach (int ci in visible)
            {
                GridViewColumn c = columns[ci];
                GridViewDataColumn dc = c as GridViewDataColumn;
                writer.RenderBeginTag(HtmlTextWriterTag.Th);
                writer.WriteEncodedText(c.Caption ?? (dc != null ? dc.FieldName : null) ?? c.Name ?? "");
                writer.RenderEndTag();
            }
            writer.RenderEndTag();
            for (int i = 0; i < rows.Count; i++)
            {
                if (HtmlRowPrepared != null) HtmlRowPrepared(this, new ASPxGridViewTableRowEventArgs(i, rows[i].Key));
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                foreach (int ci in visible)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    rows[i].Cells[ci].RenderControl(writer);
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
                if (rows[i].Detail != null)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, span);
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    rows[i].Detail.RenderControl(writer);
                    writer.RenderEndTag();
                    writer.RenderEndTag();
                }
            }
            if (rows.Count == 0)
                writer.Write("<tr><td colspan=\"" + span + "\">No data to display</td></tr>");
        }
    }
}
