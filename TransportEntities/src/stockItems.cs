/*
 * Holds stock items and offers lookups, filters and text or weight summaries over them, mostly by
 * scanning the whole list. Many of these skip items flagged Deleted. An optional link to a stock
 * action lets StockSummary and SetExpected read and change that action's expected counts, so it
 * must be set before they run. Properties are marked XmlIgnore, so XML serialisation and the
 * gzip-capable byte helpers carry only the items.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TransportEntities
{
	[System.Serializable]
    public class stockItems : System.Collections.ArrayList
    {
        #region Variables

        /// <summary>
        /// StockSummary returns an empty list while this is null; SetExpected reads it without
        /// checking.
        /// </summary>
        private stockAction stockaction;
        private warehouseLocation warehouseLocation;
        
        #endregion

        #region Constructors

        public stockItems() { }

        /// <summary>
        /// Only the first table in the collection is read.
        /// </summary>
        public stockItems(DataTableCollection dtc)
        {
            foreach (DataRow dr in dtc[0].Rows)
            {
                this.Add(new stockItem(dr));
            }
        }

        public stockItems(DataTable dt)
        {
            foreach (DataRow dr in dt.Rows)
            {
                this.Add(new stockItem(dr));
            }
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public stockAction Stockaction
        {
            get { return stockaction; }
            set { stockaction = value; }
        }

        #endregion

        #region Constructors

        public stockItems(stockAction stockaction)
        {
            this.stockaction = stockaction;
        }

        public stockItems(warehouseLocation warehouseLocation)
        {
            this.warehouseLocation = warehouseLocation;
        }

        #endregion

        #region Methods

        public void RemoveStockItem(stockItem si)
        {
            // Every entry with the given Id is removed. Stepping i back re-checks the same index,
            // since later items shift down after a removal; for Ids A, A, B both A entries go.
            for (int i = 0; i < this.Count; i++) if (si.Id == (this[i] as stockItem).Id) { this.Remove(this[i]); i--; }
        }

        /// <summary>
        /// Each item joins the Items of the action matching its ActionID, unless that action
        /// already holds an item with the same Id. The same sa object is updated and returned.
        /// </summary>
        public stockActions SortStockItems(stockActions sa)
        {
            foreach (stockItem si in this)
            {
                if (sa.GetByID(si.ActionID).Items.GetByID(si.Id) == null) sa.GetByID(si.ActionID).Items.Add(si);
            }
            return sa;
        }

        public stockItem GetByID(Guid id)
        {
            // Returns the first match, or null when none is found.
            foreach (stockItem si in this) if (si.Id == id) return si;
            return null;
        }

        public stockItems StockItemHistory(stockItem si)
        {
            stockItems stockItemHistory = new stockItems();
            foreach (stockItem sitem in this)
            {
                // Several entries may share one Id, so every entry matching the given item's Id is
                // collected, deleted ones included.
                if (sitem.Id == si.Id) stockItemHistory.Add(sitem);
            }
            return stockItemHistory;
        }

        public void Copy(stockItems oldItems)
        {
            foreach (stockItem oldsi in oldItems)
            {
                // Each old item is copied into a new instance and appended; items already in this
                // list stay.
                stockItem newsi = new stockItem();
                newsi.Copy(oldsi);
                this.Add(newsi);
            }
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public int NotDeletedCount
        {
            get
            {
                int notDeletedCount = 0;
                foreach (stockItem si in this)
                {
                    if (!si.Deleted) notDeletedCount++;
                }
                return notDeletedCount;
            }
        }

        [XmlIgnore]
        public string Descriptions
        {
            get
            {
                string descriptions = string.Empty;
                foreach (stockItem si in this)
                {
                    // Each description is followed by a space and a newline.
                    if (!si.Deleted) descriptions += string.Format("{0} {1}", si.Description, Environment.NewLine);
                }
                return descriptions;
            }
        }

        [XmlIgnore]
        public List<stockActionExpected> StockSummary
        {
            get
            {
                // Entries come from the action's Expected list as shared objects, so setting
                // StockCount here also changes the action's own entries.
                List<stockActionExpected> summary = new List<stockActionExpected>();
                if (stockaction != null)
                {
                    summary.AddRange(stockaction.Expected);
                    foreach (stockItem si in this)
                    {
                        stockActionExpected found;
                        found = summary.Find(delegate(stockActionExpected p) { return p.ClientNumber == si.ClientNumber && p.StockType == si.StockTypeId; });
                        // When no entry matches the item's client number and stock type, a new one
                        // with ExpectedCount 0 is added to both the summary and the action, so
                        // reading this property can grow Expected. Counts use only non-deleted
                        // items: three live items of type T for client C1 give StockCount 3, while
                        // an item whose matches are all deleted still gets an entry, with count 0.
                        if (found == null)
                        {
                            stockActionExpected newS = new stockActionExpected();
                            newS.StockType = si.StockTypeId;
                            newS.ClientNumber = si.ClientNumber;
                            newS.StockCount = 1;
                            newS.ExpectedCount = 0;
                            newS.ActionId = stockaction.Id;
                            summary.Add(newS);
                            stockaction.Expected.Add(newS);
                            newS.StockCount = GetByTypeAndClientNumber(newS.StockType, newS.ClientNumber).Count;
                        }
                        else
                        {
                            found.StockCount = GetByTypeAndClientNumber(found.StockType, found.ClientNumber).Count;
                        }
                    }
                }
                return summary;
            }
        }

        [XmlIgnore]
        public string CategoriesDescriptions
        {
            get
            {
                string Descriptions = string.Empty;
                foreach (stockItem si in this)
                {
                    // Each line reads as the description followed by the delivery category in
                    // brackets.
                    if (!si.Deleted) Descriptions += string.Format("{0} ({1}){2}", si.Description, si.DeliveryCategoryDescription, Environment.NewLine);
                }
                return Descriptions;
            }
        }

        [XmlIgnore]
        public decimal Weight
        {
            get
            {
                decimal w = new decimal(0);
                // Deleted items add no weight; an empty list gives zero.
                foreach (stockItem si in this) if (!si.Deleted) w += si.Weight;
                return w;
            }
        }

        public stockItem GetByItemNumberType(stockItem matchitem)
        {
            foreach (stockItem si in this)
            {
                // Matches on both item number and stock type Id, returning the first hit or null.
                if (si.ItemNumber == matchitem.ItemNumber && si.StockType.Id == matchitem.StockType.Id) return si;
            }
            return null;
        }

        public stockItems GetByTypeAndClientNumber(Guid t, string cn)
        {
            stockItems siReturn = new stockItems();
            // NotDeleted builds a new list on every call, so StockSummary rebuilds it once per
            // item.
            foreach (stockItem si in this.NotDeleted)
            {
                if (si.StockTypeId == t && si.ClientNumber == cn) siReturn.Add(si);
            }
            return siReturn;
        }
         
        public bool HasNewer(stockItem matchitem)
        {
            foreach (stockItem si in this)
            {
                // True only if an entry with the same Id has a later Date than the given item.
                if (si.Id == matchitem.Id && si.Date > matchitem.Date) return true;
            }
            return false;
        }

        public stockItems GetParts(stockItem matchitem)
        {
            stockItems siReturn = new stockItems();
            foreach (stockItem si in this)
            {
                // Parts are items whose MasterPartId equals the given item's Id.
                if (si.MasterPartId == matchitem.Id) siReturn.Add(si);
            }
            return siReturn;
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public stockItems NotDeleted
        {
            get
            {
                stockItems siReturn = new stockItems();
                foreach (stockItem si in this) if (!si.Deleted) siReturn.Add(si);
                return siReturn;
            }
        }
        #endregion

        #region Methods

        public stockItems GetMasterItems()
        {
            stockItems siReturn = new stockItems();
            foreach (stockItem si in this)
            {
                // An empty MasterPartId marks a master item rather than a part.
                if (si.MasterPartId == Guid.Empty) siReturn.Add(si);
            }
            return siReturn;
        }

        public stockItems GetMasterItems(Guid deliveryCategoryId)
        {
            stockItems siReturn = new stockItems();
            foreach (stockItem si in this)
            {
                if (si.MasterPartId == Guid.Empty && si.DeliveryCategory.Id == deliveryCategoryId) siReturn.Add(si);
            }
            return siReturn;
        }
        #endregion

        #region Properties

        [XmlIgnore]
        public string StockTypes
        {
            get
            {
                System.Text.StringBuilder descriptions = new StringBuilder();
                Hashtable hs = new Hashtable();
                foreach (stockItem st in this)
                {
                    // The table uses each code as both key and value, so the value check also
                    // keeps Add from getting a duplicate key. Codes appear once each in first-seen
                    // order: codes A, B, A give "A, B". Deleted items are included.
                    if (!hs.ContainsValue(st.StockType.Code))
                    {
                        descriptions.Append(hs.Count > 0 ? ", " + st.StockType.Code : st.StockType.Code);
                        hs.Add(st.StockType.Code, st.StockType.Code);
                    }
                }
                return descriptions.ToString();
            }
        }

        #endregion

        #region Methods

        public stockItems GetByStockActionType(StockActionType actiontype)
        {
            stockItems siReturn = new stockItems();
            foreach (stockItem si in this)
            {
                if (si.Action == actiontype) {
                    siReturn.Add(si);
                }
            }
            return siReturn;
        }

        public List<stockActionExpected> SetExpected(Guid stocktype, string clientnumber, int expectedcount)
        {
            stockActionExpected oldS = null;
			// Requires stockaction to be set.
			oldS = stockaction.Expected.Find(delegate(stockActionExpected p) { return p.ClientNumber == clientnumber && p.StockType == stocktype; });
            if (oldS == null)
            {
                stockActionExpected newS = new stockActionExpected();
                newS.StockType = stocktype;
                newS.ClientNumber = clientnumber;
                newS.ExpectedCount = expectedcount;
                newS.ActionId = stockaction.Id;
                stockaction.Expected.Add(newS);
            }
            else
            {
                // Counts add up rather than replace: two calls for one type and client with 2 each
                // leave ExpectedCount 4.
                oldS.ExpectedCount = oldS.ExpectedCount + expectedcount;
            }
            // Returns the action's own list, not a copy.
            return stockaction.Expected;
        }

        public string ToXML()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<stock_items></stock_items>");
            foreach (stockItem si in this)
            {
                // Only items not yet Saved are written, each as a stock_item element under the
                // stock_items root.
                if (!si.Saved)
                {
                    XmlNode xe = xml.CreateNode(XmlNodeType.Element, "stock_item", "");
                    si.UpdateXml(xe, xml);
                    xml.DocumentElement.AppendChild(xe);
                }
            }
            return xml.OuterXml;
        }

        /// <summary>
        /// Builds the same stock_items document as ToXML.
        /// </summary>
        public string ToXMLWeb()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<stock_items></stock_items>");
            foreach (stockItem si in this)
            {
                if (!si.Saved)
                {
                    XmlNode xe = xml.CreateNode(XmlNodeType.Element, "stock_item", "");
                    si.UpdateXml(xe, xml);
                    xml.DocumentElement.AppendChild(xe);
                }
            }
            return xml.OuterXml;
        }

        private static XmlSerializer serialiser;
        public static System.Xml.Serialization.XmlSerializer Serialiser
        {
            // The serializer is created on first access and reused after that.
            get { return serialiser ?? (serialiser = new XmlSerializer(typeof(stockItems), new Type[] { typeof(stockItem) })); }
        }

        public static stockItems Deserialise(byte[] b, bool compressed)
        {
            MemoryStream ms;
            // The compressed flag must match how the bytes were produced by Serialise.
            if (compressed) ms = new MemoryStream(GZipTest.GZipDecompress(b)); else ms = new MemoryStream(b);
            return (stockItems)stockItems.Serialiser.Deserialize(ms);
        }

        public static byte[] Serialise(stockItems si, bool compressed)
        {
            MemoryStream ms = new MemoryStream();
            stockItems.Serialiser.Serialize(ms, si);
            byte[] results;
            if (compressed) results = GZipTest.GZipCompress(ms.ToArray()); else results = ms.ToArray();
            return results;
        }
        #endregion
    }
}
