/*
 * Records one stock movement, such as a collection, delivery, install, move, removal or repair,
 * along with the stock items it touches, the expected counts per type and client, a warehouse
 * location and a consignment number. An action is either created fresh with defaults and marked
 * New, or loaded from a DataRow and marked Clean; from then on most property setters call
 * updated() so the entity knows it has changed. Related objects are held two ways: as ids, which
 * are what the row, the XML and the serializer carry, and as optional object links (job, leg,
 * location list) that a caller must attach. UpdateXml writes attributes under the same names the
 * row constructor reads. AddJobItem and Complete are the paths by which items join the action and
 * get finished against it.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace TransportEntities
{
    public enum StockListAction { Add, Update, Delete };
    

    [Serializable]
    public class stockAction : entity
    {
        /// <summary>
        /// Owned item list, created with this action as its owner.
        /// </summary>
        private stockItems items;
        /// <summary>
        /// Raw expected count from the row; it is written to XML but is separate from
        /// ExpectedCount, which sums the Expected list.
        /// </summary>
        private int expected;
        private byte[] image;
        /// <summary>
        /// Ids are kept apart from the job and jobLeg objects because those objects are
        /// XmlIgnore'd, so only the ids survive serialization.
        /// </summary>
        private Guid jobID, jobLegID;
        private job job;
        private jobLeg jobLeg;
        /// <summary>
        /// Stock type and region are stored only as lookup ids and resolved through cache.Lookups
        /// each time they are read.
        /// </summary>
        private Guid stockType;
        private Guid region;
        private StockActionType action;
        private DateTime time;
        private Guid warehouseLocationID;
        private List<stockActionExpected> stockActionsExpected;
        private string warehouseDescription = string.Empty;
        private string expectedClientNumber = string.Empty;
        private string consignmentNumber;

        /// <summary>
        /// Supplied by the caller through WarehouseLocations; nothing in this class loads it.
        /// </summary>
        private warehouseLocations _warehouseLocations;
        
        public stockAction()
        {
            stockType = Guid.Empty;
            // Passing this gives the item list a back-reference to its owning action.
            items = new stockItems(this);
            expected = 0;
            jobID = Guid.Empty;
            jobLegID = Guid.Empty;
            warehouseLocationID = Guid.Empty;
            // The default consignment is the date and time, each part at its full width.
            consignmentNumber = DateTime.Now.ToString("yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
            action = StockActionType.Collection;
            time = DateTime.Now;
            // A fresh action starts as New; the row constructor later overwrites this with Clean.
            savedState = EntitySavedState.New;
            stockActionsExpected = new List<stockActionExpected>();
        }

        /// <summary>
        /// Columns expected, job_id, action, action_time, action_deleted and stock_action_id are
        /// required; the others are read only when the table has them, else they keep their
        /// defaults.
        /// </summary>
        public stockAction(DataRow dr) : this()
        {
            // expected and the other required columns are cast directly, so a DBNull value there
            // fails the cast rather than defaulting.
            expected = (int)dr["expected"];
            jobID = dr["job_id"] != DBNull.Value ? (Guid)dr["job_id"] : Guid.Empty;
            if (dr.Table.Columns.Contains("consignment"))
                consignmentNumber = dr["consignment"] != DBNull.Value ? dr["consignment"].ToString() : string.Empty;
            if (dr.Table.Columns.Contains("job_leg_id")) jobLegID = dr["job_leg_id"] != DBNull.Value ? (Guid)dr["job_leg_id"] : Guid.Empty;
            if (dr.Table.Columns.Contains("warehouse_location_id")) warehouseLocationID = dr["warehouse_location_id"] != DBNull.Value ? (Guid)dr["warehouse_location_id"] : Guid.Empty;
            if (dr.Table.Columns.Contains("expected_client_number")) expectedClientNumber = dr["expected_client_number"] != DBNull.Value ? (string)dr["expected_client_number"] : string.Empty;
            if (dr.Table.Columns.Contains("description")) warehouseDescription = dr["description"] != DBNull.Value ? (string)dr["description"] : string.Empty;
            action = (StockActionType)dr["action"];
            // A missing column (Columns[...] returns null) and a DBNull value both end up as
            // Guid.Empty.
            stockType = dr.Table.Columns["stock_type"] != null ? dr["stock_type"] != DBNull.Value ? (Guid)dr["stock_type"] : Guid.Empty : Guid.Empty;
            time = (DateTime)dr["action_time"];
            deleted = (bool)dr["action_deleted"];
            // Fields are set directly here rather than through setters, so updated() is never
            // triggered, and the action stays Clean after loading.
            savedState = EntitySavedState.Clean;
            id = (Guid)dr["stock_action_id"];
            region = dr.Table.Columns["region"] != null ? dr["region"] != DBNull.Value ? (Guid)dr["region"] : Guid.Empty : Guid.Empty;
        }

        /// <summary>
        /// Runs the row constructor first, then links the job so JobLeg can be resolved from the
        /// job's legs.
        /// </summary>
        public stockAction(job j, DataRow dr) : this(dr)
        {
            job = j;
        }

        public lookup Region
        {
            get { return cache.Lookups.GetLookupTypeValue(region); }
            // Only the id is kept, so a null lookup here throws before updated() runs.
            set { region = value.Id; updated(); }
        }

        public string WarehouseDescription
        {
            get { return warehouseDescription; }
            set { warehouseDescription = value; updated(); }
        }

        public string ExpectedClientNumber
        {
            get { return expectedClientNumber; }
            set { expectedClientNumber = value; updated(); }
        }

        public Guid WarehouseLocationID
        {
            get { return warehouseLocationID; }
            // updated() fires only on a real change; WarehouseDescription and
            // ExpectedClientNumber, by contrast, flag a change on every assignment.
            set { if (!warehouseLocationID.Equals(value)) { warehouseLocationID = value; updated(); } }
        }

        [XmlIgnore]
        public warehouseLocation WarehouseLocation
        {
            get
            {
                // With no location set, a placeholder named Not Set is returned instead of looking
                // up the list; otherwise WarehouseLocations must have been set first.
                if (warehouseLocationID == Guid.Empty) return new warehouseLocation() { Description = "Not Set", Id = warehouseLocationID };

                else return _warehouseLocations.GetByID(warehouseLocationID);
            }
            set
            {
                if (!warehouseLocationID.Equals(value.Id))
                {
                    warehouseLocationID = value.Id; updated();
                }
            }
        }

        [XmlIgnore]
        public warehouseLocations WarehouseLocations
        {
            get { return _warehouseLocations; }
            set { _warehouseLocations = value; }
        }

        [XmlIgnore()]
        public stockAction Obj
        {
            get
            {
                return this;
            }
        }

        [XmlIgnore()]
        public string Summary
        {
            get
            {
                string summary = string.Empty;
                foreach (stockActionExpected sta in items.StockSummary)
                {
                    // One line per summary entry with type, client number and expected count, each
                    // followed by a newline.
                    summary += string.Format("t:{0} c:{1} ({2}) \n", sta.StockTypeDesc, sta.ClientNumber, sta.ExpectedCount);
                }
                return summary;
            }
        }

        [XmlIgnore]
        public byte[] Image
        {
            get { return image; }
            set { image = value; }
        }

        public stockItems Items
        {
            get { return items; ; }
            set { items = value; }
        }

        public Guid JobLegID
        {
            get { return jobLegID; }
            set { if (!jobLegID.Equals(value)) { jobLegID = value; updated(); } }
        }

        public Guid JobID
        {
            get { return jobID; }
            set { if (!jobID.Equals(value)) { jobID = value; updated(); } }
        }

        [XmlIgnore]
        public jobLeg JobLeg
        {
            // A linked job takes priority: the leg is looked up by id in the job's legs rather
            // than returning the stored leg.
            get
            {
                if (job != null) return job.JobLegs.GetByID(jobLegID);
                else if (jobLeg != null) return jobLeg;
                else return null;
            }
            set
            {
                jobLeg = value;
                // The leg object is kept even when its id is unchanged; updated() fires only when
                // the id differs.
                if (value.Id != jobLegID) { jobLegID = value.Id; updated(); }
            }
        }
                
        public StockActionType Action
        {
            get { return action; }
            set { action = value; updated(); }
        }

        [System.ComponentModel.DefaultValue("")]
        [XmlAttribute("consignment")]
        public string Consignment
        {
            get { return consignmentNumber; }
            set { consignmentNumber = value; updated(); }
        }

        [XmlIgnore]
        public string ActionDescription
        {
            get { return action.ToString(); }
            // Parses case-insensitively, and unlike Action this setter does not call updated().
            set { action = (StockActionType)Enum.Parse(typeof(StockActionType), value.ToString(), true); }
        }

        public lookup ActionFromLookup
        {
            get
            {
                // Maps the action to a lookup type by the enum's number, so the two enums must
                // keep matching values.
                return new lookup() { Name = action.ToString(), Type = (lookupTypes)action };
            }
            set
            {
                // Converts back by number, the same as the getter does.
                action = (StockActionType)value.Type;
                updated();
            }
        }

        public lookup StockType
        {
            get { return cache.Lookups.GetLookupTypeValue(stockType); }
            set { stockType = value.Id; updated(); }
        }

        [XmlIgnore]
        public string StockTypeDescription
        {
            // Resolves through the lookup cache on every read.
            get { return StockType.Name; }
        }

        [XmlIgnore]
        public int Actualcount
        {
            get
            {
                int count = 0;
                // Counts only top-level items, not sub-parts that carry a master part id, and only
                // those marked Actual.
                foreach (stockItem si in items.NotDeleted)
                {
                    if (si.MasterPartId == Guid.Empty)
                        if (si.Actual)
                            count++;
                }
                return count;
            }
            // Empty setters let serializers and bindings write this computed value without effect;
            // the same holds for Itemcount.
            set { }
        }

        /// <summary>
        /// Holds the per-type, per-client expectations that Summary-style views and ExpectedCount
        /// work from.
        /// </summary>
        public List<stockActionExpected> Expected
        {
            get
            {
                return stockActionsExpected;
            }
            set
            {
                stockActionsExpected = value;
            }
        }

        [XmlIgnore]
        public int ExpectedCount
        {
            get
            {
                int count = 0;
                // Sums the list entries; an empty list gives 0, whatever the expected field holds.
                foreach (var item in stockActionsExpected)
                    count += item.ExpectedCount;
                return count;
            }
        }

        [XmlIgnore]
        public int Itemcount
        {
            get
            {
                int count = 0;
                // Counts top-level live items whether or not they are Actual; with 3 top-level
                // items of which 2 are Actual, Itemcount is 3 and Actualcount is 2.
                foreach (stockItem si in items.NotDeleted)
                {
                    if (si.MasterPartId == Guid.Empty) count++;
                }
                return count;
            }
            set { }
        }

        [XmlIgnore]
        public job Job
        {
            get
            {
                return job;
            }
            set
            {
                job = value;

                // Assigning null drops the object but leaves jobID as it was.
                if (value != null)
                {
                    jobID = value.Id;
                }
            }
        }

        /// <summary>
        /// Position of the action in a fixed list; unknown values fall back to 0, the same as
        /// Collection.
        /// </summary>
        [XmlIgnore()]
        public int ActionIndex
        {
            get
            {
                switch (action)
                {
                    case StockActionType.Collection: return 0;
                    case StockActionType.Delivery: return 1;
                    case StockActionType.Install: return 2;
                    case StockActionType.MoveLocation: return 3;
                    case StockActionType.Remove: return 4;
                    case StockActionType.Repair: return 5;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Copies fields into a new action with the same id; items are copied through Copy, while
        /// region, expected client number, expected list, image and location list are not copied.
        /// </summary>
        public stockAction Clone()
        {
            // The new action's fresh consignment and time are overwritten below, and its saved
            // state is taken from this one, so the copy is not forced to New.
            stockAction copy = new stockAction();
            copy.action = this.action;
            copy.deleted = this.deleted;
            copy.expected = this.expected;
            copy.items.Copy(this.items);
            // The job and leg objects are shared with the copy, not duplicated.
            copy.job = this.job;
            copy.jobID = this.jobID;
            copy.jobLeg = this.jobLeg;
            copy.jobLegID = this.jobLegID;
            copy.savedState = this.savedState;
            copy.id = this.id;
            copy.stockType = this.stockType;
            copy.time = this.time;
            copy.warehouseDescription = this.warehouseDescription;
            copy.warehouseLocationID = this.warehouseLocationID;
            copy.consignmentNumber = this.consignmentNumber;
           

            return copy;
        }

        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute attrib;

            // The action is written as its integer value so the row constructor's enum cast can
            // read it back.
            attrib = xmlDoc.CreateAttribute("stock_action_id"); attrib.Value = id.ToString();
            xmlNode.Attributes.Append(attrib);

            attrib = xmlDoc.CreateAttribute("action"); attrib.Value = ((int)action).ToString();
            xmlNode.Attributes.Append(attrib);

            // Empty ids and an empty description are left out entirely, not written as empty
            // attributes.
            if (stockType != Guid.Empty)
            {
                attrib = xmlDoc.CreateAttribute("stock_type"); attrib.Value = stockType.ToString();
                xmlNode.Attributes.Append(attrib);
            }

            attrib = xmlDoc.CreateAttribute("expected"); attrib.Value = expected.ToString();
            xmlNode.Attributes.Append(attrib);

            // actual is written as the count of all items, including deleted ones and sub-parts,
            // unlike Actualcount.
            attrib = xmlDoc.CreateAttribute("actual"); attrib.Value = Items.Count.ToString();
            xmlNode.Attributes.Append(attrib);

            attrib = xmlDoc.CreateAttribute("consignment"); attrib.Value = consignmentNumber;
            xmlNode.Attributes.Append(attrib);

            // Deleted is written as 1 or 0.
            attrib = xmlDoc.CreateAttribute("action_deleted"); attrib.Value = deleted ? "1" : "0";
            xmlNode.Attributes.Append(attrib);
            if (jobLegID != Guid.Empty)
            {
                attrib = xmlDoc.CreateAttribute("job_leg_id"); attrib.Value = jobLegID.ToString();
                xmlNode.Attributes.Append(attrib);
            }

            if (warehouseDescription != string.Empty)
            {
                attrib = xmlDoc.CreateAttribute("description"); attrib.Value = warehouseDescription.ToString();
                xmlNode.Attributes.Append(attrib);
            }
            if (warehouseLocationID != Guid.Empty)
            {
                attrib = xmlDoc.CreateAttribute("warehouse_location_id"); attrib.Value = warehouseLocationID.ToString();
                xmlNode.Attributes.Append(attrib);
            }
            if (jobID != Guid.Empty)
            {
                attrib = xmlDoc.CreateAttribute("job_id"); attrib.Value = jobID.ToString();
                xmlNode.Attributes.Append(attrib);
            }

            if (region != Guid.Empty)
            {
                attrib = xmlDoc.CreateAttribute("region"); attrib.Value = region.ToString();
                xmlNode.Attributes.Append(attrib);
            }

            // action_time uses a fixed sortable pattern so it can be read back regardless of the
            // local culture.
            attrib = xmlDoc.CreateAttribute("action_time"); attrib.Value = time.ToString("yyyy-MM-dd HH:mm:ss", cache.MyCultureInfo);
            xmlNode.Attributes.Append(attrib);

            // Always written, even when empty, unlike the optional id attributes above.
            attrib = xmlDoc.CreateAttribute("expected_client_number"); attrib.Value = expectedClientNumber;
            xmlNode.Attributes.Append(attrib);
        }

        public void SetStockItemsLocationIDs()
        {
            // Every item, deleted ones included, gets this action's id as its LocatiobID.
            foreach (stockItem si in items)
            {
                si.LocatiobID = id;
            }
        }

        /// <summary>
        /// Only items not yet marked Actual are completed, so a repeated call leaves finished items
        /// alone.
        /// </summary>
        public void Complete(ActionsMode am)
        {
            foreach (stockItem si in items)
            {
                // The action itself is passed so the item can read this action's details while
                // completing.
                if (!si.Actual) si.Complete(am, this);
            }
        }

        /// <summary>
        /// Stamps the item with this action's details and a new history id before adding it.
        /// Delivered or installed stock is held by the client, collected or removed stock by the
        /// driver; other actions leave HeldBy as it was.
        /// </summary>
        public void AddJobItem(stockItem si)
        {
            si.Action = Action;
            si.ActionID = id;
            // Each add gets a new history id, so adding the same item twice gives it two different
            // history ids.
            si.HistoryID = Guid.NewGuid();
            si.StockType = StockType;
            // The item's date is the current time, not the action's own time.
            si.Date = DateTime.Now;
            
            // Without a linked job, HeldBy is left untouched whatever the action is.
            if (Job != null)
            {
                if (Action == StockActionType.Delivery || Action == StockActionType.Install) si.HeldBy = Job.Client.Id;
                else if (Action == StockActionType.Collection || Action == StockActionType.Remove) si.HeldBy = Job.Driver.Id;
            }

            // The item is added after stamping, so it enters the list already carrying this
            // action's details.
            items.Add(si);
        }
    }
}
