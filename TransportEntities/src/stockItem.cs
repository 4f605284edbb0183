/*
 * Represents one tracked stock item, loaded from a database row, edited through properties, and
 * written out as attributes on an XML node. Most setters store the field and then call the
 * inherited updated(), while SaveHolder, SaveLocation and InItem only store. Stock type and
 * delivery category are kept as Guids and resolved to lookups through the shared cache on each
 * read. Complete applies a finished stock action by choosing the new holder and location from the
 * actions mode and the action type, then sets the flags that UpdateXml writes as save_holder and
 * save_location. Copy overwrites this item from another and forces the state to Dirty.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Serialization;
using System.Data;
using System.Data.Common;


namespace TransportEntities
{
	[Serializable]
    public class stockItem : entity
	{
        //backing fields
        Guid stockType;
        Guid deliveryCategory;

        DateTime date;
        private StockActionType action;
        Guid historyID = Guid.Empty;
        string special = "";
        string itemNumber = "";
        string clientNumber = "";
        Guid actionID = Guid.Empty;
        Guid createdBy = Guid.Empty;
        Guid locationID = Guid.Empty;
        Guid owner_id = Guid.Empty;
        Guid heldBy = Guid.Empty;
        bool actual = false;
        /// <summary>
        /// inItem starts true and is only exposed through InItem, which is excluded from XML
        /// serialization.
        /// </summary>
        public bool inItem = true;
        /// <summary>
        /// save_holder and save_location are written by UpdateXml as "1" or "0"; Complete sets both
        /// to true.
        /// </summary>
        public bool save_holder = false;
        public bool save_location = false;

        Guid masterPartId = Guid.Empty;

        decimal weight = 0M;
        decimal height = 0M;
        decimal width = 0M;
        decimal length = 0M;

        string description = string.Empty;

        /// <summary>
        /// New items are stamped with the current time. The item number is built from the current
        /// date and time parts joined without padding, so month 3 contributes "3" rather than "03"
        /// and numbers vary in length.
        /// </summary>
        public stockItem()
		{
			date = DateTime.Now;
			historyID = System.Guid.Empty;
			//default to un-specified part type
			stockType = System.Guid.Empty;
			itemNumber = System.DateTime.Now.Year.ToString() + System.DateTime.Now.Month.ToString() + System.DateTime.Now.Day.ToString() + System.DateTime.Now.Hour.ToString() + System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString() + System.DateTime.Now.Millisecond.ToString();
		}
		/// <summary>
		/// Runs the default constructor first, then overwrites the fields from the row; each named
		/// column must exist. Null columns fall back to empty values, except created, which falls
		/// back to the current time, and action, which falls back to Collection. Guid, bool and
		/// decimal columns are unboxed directly, so they must hold those exact types. owner_id is
		/// not read and stays Guid.Empty.
		/// </summary>
		public stockItem(System.Data.DataRow dr) : this()
		{
			actionID = dr["action_id"] != DBNull.Value ? (System.Guid)dr["action_id"] : System.Guid.Empty;
			clientNumber = dr["customer_number"] != DBNull.Value ? dr["customer_number"].ToString() : "";
            description = dr["description"] != DBNull.Value ? dr["description"].ToString() : "";
			createdBy = dr["created_by"] != DBNull.Value ? (System.Guid)dr["created_by"] : System.Guid.Empty;
			date = dr["created"] != DBNull.Value ? (System.DateTime)dr["created"] : System.DateTime.Now;
			deleted = dr["stock_item_deleted"] != DBNull.Value ? (System.Boolean)dr["stock_item_deleted"] : false;
			heldBy = dr["held_by"] != DBNull.Value ? (System.Guid)dr["held_by"] : System.Guid.Empty;
			id = dr["stock_item_id"] != DBNull.Value ? (System.Guid)dr["stock_item_id"] : System.Guid.Empty;
			historyID = dr["stock_history_id"] != DBNull.Value ? (System.Guid)dr["stock_history_id"] : System.Guid.Empty;
			itemNumber = dr["item_number"] != DBNull.Value ? dr["item_number"].ToString() : "";
			special = dr["special"] != DBNull.Value ? dr["special"].ToString() : "";
			locationID = dr["location_id"] != DBNull.Value ? (System.Guid)dr["location_id"] : System.Guid.Empty;
			action = dr["action"] != DBNull.Value ? (StockActionType)dr["action"] : StockActionType.Collection;
			stockType = dr["stock_type"] != DBNull.Value ? (System.Guid)dr["stock_type"] : System.Guid.Empty;
            actual = dr["actual"] != DBNull.Value ? (System.Boolean)dr["actual"] : false;

            weight = dr["weight"] != DBNull.Value ? (decimal)dr["weight"] : 0M;
            length = dr["length"] != DBNull.Value ? (decimal)dr["length"] : 0M;
            height = dr["height"] != DBNull.Value ? (decimal)dr["height"] : 0M;
            width = dr["width"] != DBNull.Value ? (decimal)dr["width"] : 0M;

            masterPartId = dr["master_part_id"] != DBNull.Value ? (System.Guid)dr["master_part_id"] : System.Guid.Empty;
            deliveryCategory = dr["delivery_category"] != DBNull.Value ? (System.Guid)dr["delivery_category"] : System.Guid.Empty;
			// Marks the freshly loaded item as clean; the fields above were assigned directly, so
			// no setter's updated() call ran.
			savedState = EntitySavedState.Clean;
		}


        [XmlIgnore()]
        public bool InItem { get { return inItem; } set { inItem = value; } }
        /// <summary>
        /// Complete sets this through the setter, so updated() runs then.
        /// </summary>
        public bool Actual { 
            get { return actual; } 
            set { actual = value; 
                updated(); } 
        }
        /// <summary>
        /// Unlike most setters, these two do not call updated().
        /// </summary>
        public bool SaveHolder { get { return save_holder; } set { save_holder = value; } }
        public bool SaveLocation { get { return save_location; } set { save_location = value; } }
	
        public string ItemNumber
		{
			get{return itemNumber;}
			set
			{
				itemNumber = value;
				updated();
			}
		}

		public string ClientNumber
		{
			get{return clientNumber;}
			set
			{
				clientNumber = value;
				updated();
			}
		}
		public string SpecialInstructions
		{
			get{return special;}
			set
			{
				special = value;
				updated();
			}
		}

        [XmlIgnore()]
		public StockActionType Action
		{
			get{return action;}
			set
			{
				action = value;
				updated();
			}
		}
        /// <summary>
        /// Used for binding
        /// </summary>
        public int ActionId
        {
            // Exposes the enum's integer value for binding; the setter casts any int without
            // checking that it names a StockActionType.
            get { return (int)action; }
            set { action = (StockActionType)value; updated(); }
        }

        public DateTime Date
		{
			get{return date;}
			set
			{
				date = value;
				updated();
			}
		}
        [XmlIgnore()]
        public string StockTypeString { get { return this.StockType.Name; } }

        [XmlIgnore()]
        public int ActionIndex
        {
            // Maps actions to positions 0 to 5 in the order Collection, Delivery, Install,
            // MoveLocation, Remove, Repair, independent of the enum's numeric values. DriverStock
            // or any other value falls through to 0, the same as Collection.
            get
            {
                int index = 0; //0=Collection is the default 

                switch (this.action)
                {
                    case StockActionType.Collection:
                        index = 0;
                        break;
                    case StockActionType.Delivery:
                        index = 1;
                        break;
                    case StockActionType.Install:
                        index = 2;
                        break;
                    case StockActionType.MoveLocation:
                        index = 3;
                        break;
                    case StockActionType.Remove:
                        index = 4;
                        break;
                    case StockActionType.Repair:
                        index = 5;
                        break;
                }

                return index;
            }
        }
		public Guid ActionID
		{
			get{return actionID;}
			set
			{
				actionID = value;
				updated();
			}
		}
		public Guid LocatiobID
		{
			get{return locationID;}
			set
			{
				locationID = value;
				updated();
			}
		}
		
		public Guid HistoryID
		{
			get{return historyID;}
			set
			{
				historyID = value;
				updated();
			}
		}
		public Guid MasterPartId
		{
			get{return masterPartId;}
			set
			{
				masterPartId = value;
				updated();
			}
		}
		public Guid CreatedBy
		{
			get{return createdBy;}
			set
			{
				createdBy = value;
				updated();
			}
		}
		public Guid HeldBy
		{
			get{return heldBy;}
			set
			{
				heldBy = value;
				updated();
			}
		}
		public Guid OwnerId
        {
			get{return owner_id;}
			set
			{
				owner_id = value;
				updated();
			}
		}


		public lookup StockType
		{
			// Fetches the lookup from the cache by the stored Guid on each read; the setter keeps
			// only value.Id, not the lookup object.
			get{return cache.Lookups.GetLookupTypeValue(stockType);}
			set
			{
				stockType = value.Id;
				updated();
			}
		}


        /// <summary>
        /// Shares its backing Guid with StockType and is serialized as the XML attribute
        /// stocktypeid.
        /// </summary>
        [System.ComponentModel.DefaultValue("{00000000-0000-0000-0000-000000000000}"), System.Xml.Serialization.XmlAttribute("stocktypeid")]
        public Guid StockTypeId
        {
            get { return stockType; }
            set
            {
                stockType = value;
                updated();
            }
        }

        [XmlIgnore()]
        public lookup DeliveryCategory
        {
            get { return cache.Lookups.GetLookupTypeValue(deliveryCategory); }
            set
            {
                deliveryCategory = value.Id;
                updated();
            }
        }

        /// <summary>
        /// Serialized under the attribute name deliverydategoryid exactly as written here.
        /// </summary>
        [System.ComponentModel.DefaultValue("{00000000-0000-0000-0000-000000000000}"), System.Xml.Serialization.XmlAttribute("deliverydategoryid")]
        public Guid DeliveryCategoryId
        {
            get { return deliveryCategory; }
            set
            {
                deliveryCategory = value;
                updated();
            }
        }

        [XmlIgnore()]
        public string DeliveryCategoryDescription
        {
            // Reads the description from the cached delivery category lookup each time.
            get
            {
                return this.DeliveryCategory.Description;
            } set
            {
            }
        }


        public decimal Weight
        {
            get { return weight; }
            set { weight = value; updated(); }
        }

        public decimal Length
        {
            get { return length; }
            set { length = value; updated(); }
        }

        public decimal Height
        {
            get { return height; }
            set { height = value; updated(); }
        }

        public decimal Width
        {
            get { return width; }
            set { width = value; updated(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; updated();  }
        }

        /// <summary>
        /// Only two combinations allow a new item: Collection in Job mode and Delivery in Warehouse
        /// mode. Every other action, and any value not listed, returns false; for example Delivery
        /// with ActionsMode.Job gives false.
        /// </summary>
        public static bool AllowNew(ActionsMode m, StockActionType t)
        {
            bool allow = false;

            switch (t)
            {
                case StockActionType.Collection: allow = m == ActionsMode.Job; break;
                case StockActionType.Delivery: allow = m == ActionsMode.Warehouse; break;
                case StockActionType.Install: allow = false; break;
                case StockActionType.MoveLocation: allow = false; break;
                case StockActionType.Remove: allow = false; break;
                case StockActionType.Repair: allow = false; break;
                case StockActionType.DriverStock: allow = false; break;
            }


            return allow;
        }

        /// <summary>
        /// Appends one attribute per field to xmlNode. action_id, stock_type, delivery_category,
        /// master_part_id and created_by are left out when their Guid is empty, while
        /// stock_history_id, held_by, location_id and owner_id are always written, possibly as the
        /// empty Guid. Names mostly match the row constructor's columns, except client_number,
        /// which that constructor reads as customer_number.
        /// </summary>
        public void UpdateXml(System.Xml.XmlNode xmlNode, System.Xml.XmlDocument xmlDoc)
        {
            if (actionID != Guid.Empty)
            {
                XmlAttribute xmlActionID = xmlDoc.CreateAttribute("action_id");
                xmlActionID.Value = actionID.ToString();
                xmlNode.Attributes.Append(xmlActionID);
            }

            XmlAttribute xmlID = xmlDoc.CreateAttribute("stock_item_id");
            xmlID.Value = id.ToString();
            xmlNode.Attributes.Append(xmlID);

            XmlAttribute xmlHistoryID = xmlDoc.CreateAttribute("stock_history_id");
            xmlHistoryID.Value = historyID.ToString();
            xmlNode.Attributes.Append(xmlHistoryID);

            XmlAttribute xmlItemNumber = xmlDoc.CreateAttribute("item_number");
            xmlItemNumber.Value = itemNumber;
            xmlNode.Attributes.Append(xmlItemNumber);

            XmlAttribute xmlClientNumber = xmlDoc.CreateAttribute("client_number");
            xmlClientNumber.Value = clientNumber;
            xmlNode.Attributes.Append(xmlClientNumber);

            if (stockType != Guid.Empty)
            {
                XmlAttribute xmlStockType = xmlDoc.CreateAttribute("stock_type");
                xmlStockType.Value = stockType.ToString();
                xmlNode.Attributes.Append(xmlStockType);
            }

            if (deliveryCategory != Guid.Empty)
            {
                XmlAttribute xmlDeliveryCategoty = xmlDoc.CreateAttribute("delivery_category");
                xmlDeliveryCategoty.Value = deliveryCategory.ToString();
                xmlNode.Attributes.Append(xmlDeliveryCategoty);
            }


            XmlAttribute xmlAction = xmlDoc.CreateAttribute("action");
            // Written as the enum's integer value, matching how the row constructor casts the
            // action column back.
            xmlAction.Value = ((int)Action).ToString();
            xmlNode.Attributes.Append(xmlAction);

            XmlAttribute xmlDeleted = xmlDoc.CreateAttribute("stock_item_deleted");
            // Booleans are written as "1" or "0", the same convention as actual and the save flags
            // below.
            xmlDeleted.Value = deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlDeleted);

            XmlAttribute xmlCreated = xmlDoc.CreateAttribute("created");
            // Fixed format with the cached culture; HH gives 24-hour time, so quarter past two in
            // the afternoon is written 14:15:00.
            xmlCreated.Value = date.ToString("yyyy-MM-dd HH:mm:ss", cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlCreated);

            XmlAttribute xmlCreatedBy = xmlDoc.CreateAttribute("created_by");
            // The attribute is always created and filled, but only attached when a creator is set.
            xmlCreatedBy.Value = createdBy.ToString();
            if (createdBy != Guid.Empty)
                xmlNode.Attributes.Append(xmlCreatedBy);

            XmlAttribute xmlHeldBy = xmlDoc.CreateAttribute("held_by");
            xmlHeldBy.Value = heldBy.ToString();
            xmlNode.Attributes.Append(xmlHeldBy);

            XmlAttribute xmlLocationID = xmlDoc.CreateAttribute("location_id");
            xmlLocationID.Value = locationID.ToString();
            xmlNode.Attributes.Append(xmlLocationID);

            XmlAttribute xmlActual = xmlDoc.CreateAttribute("actual");
            xmlActual.Value = actual ? "1" : "0";
            xmlNode.Attributes.Append(xmlActual);
        

            if (masterPartId != Guid.Empty)
            {
                XmlAttribute xmlMasterPartId = xmlDoc.CreateAttribute("master_part_id");
                xmlMasterPartId.Value = masterPartId.ToString();
                xmlNode.Attributes.Append(xmlMasterPartId);
            }

            XmlAttribute xmlOwnerId = xmlDoc.CreateAttribute("owner_id");
            xmlOwnerId.Value = owner_id.ToString();
            xmlNode.Attributes.Append(xmlOwnerId);

            XmlAttribute xmlWeight = xmlDoc.CreateAttribute("weight");
            // The decimals use ToString() with no explicit culture, unlike created, so the decimal
            // separator follows the current culture.
            xmlWeight.Value = this.weight.ToString();
            xmlNode.Attributes.Append(xmlWeight);

            XmlAttribute xmlWidth = xmlDoc.CreateAttribute("width");
            xmlWidth.Value = this.width.ToString();
            xmlNode.Attributes.Append(xmlWidth);

            XmlAttribute xmlHeight = xmlDoc.CreateAttribute("height");
            xmlHeight.Value = this.height.ToString();
            xmlNode.Attributes.Append(xmlHeight);

            XmlAttribute xmlLength = xmlDoc.CreateAttribute("length");
            xmlLength.Value = this.length.ToString();
            xmlNode.Attributes.Append(xmlLength);

            XmlAttribute xmlDescription = xmlDoc.CreateAttribute("description");
            xmlDescription.Value = this.description;
            xmlNode.Attributes.Append(xmlDescription);

            XmlAttribute xmlSpecial = xmlDoc.CreateAttribute("special");
            xmlSpecial.Value = this.special;
            xmlNode.Attributes.Append(xmlSpecial);

            // Both save flags come from the public fields that Complete sets to true.
            XmlAttribute xmlSaveLocation = xmlDoc.CreateAttribute("save_location");
            xmlSaveLocation.Value = this.save_location ? "1" : "0";
            xmlNode.Attributes.Append(xmlSaveLocation);

            XmlAttribute xmlSaveHolder = xmlDoc.CreateAttribute("save_holder");
            xmlSaveHolder.Value = this.save_holder ? "1" : "0";
            xmlNode.Attributes.Append(xmlSaveHolder);

        }

        /// <summary>
        /// Copies fields directly from the other item, so updated() is not called except for
        /// ItemNumber, which goes through its setter. savedState is forced to Dirty whatever it
        /// was. inItem, save_holder and save_location are not copied and keep their current values.
        /// </summary>
        public void Copy(stockItem upDatedStockItem)
        {
            this.actionID = upDatedStockItem.actionID;
            this.clientNumber = upDatedStockItem.clientNumber;
            this.createdBy = upDatedStockItem.createdBy;
            this.date = upDatedStockItem.date;
            this.deleted = upDatedStockItem.deleted;
            this.heldBy = upDatedStockItem.heldBy;
            this.id = upDatedStockItem.id;
            this.historyID = upDatedStockItem.historyID;
            this.ItemNumber = upDatedStockItem.itemNumber;
            this.locationID = upDatedStockItem.locationID;
            this.action = upDatedStockItem.action;
            this.stockType = upDatedStockItem.stockType;
            this.deliveryCategory = upDatedStockItem.deliveryCategory;
            this.special = upDatedStockItem.special;
            this.masterPartId = upDatedStockItem.masterPartId;
            this.owner_id = upDatedStockItem.owner_id;

            this.savedState = EntitySavedState.Dirty;

            this.weight = upDatedStockItem.weight;
            this.description = upDatedStockItem.description;
            this.length = upDatedStockItem.length;
            this.width = upDatedStockItem.width;
            this.height = upDatedStockItem.height;
            this.actual = upDatedStockItem.actual;
        }

        /// <summary>
        /// In Job mode, Delivery, Install and Repair pass the item to the job's client, while
        /// Collection and Remove return it to the application owner; both use the action's
        /// warehouse location. In Warehouse mode, Delivery and MoveLocation go to the application
        /// owner at the warehouse location, and Collection goes to the job's client with an empty
        /// location. Any other combination leaves holder and location unchanged.
        /// </summary>
        public void Complete(ActionsMode actionsMode, stockAction Stockaction)
        {
            if (actionsMode == ActionsMode.Job)
            {
                if (Stockaction.Action == StockActionType.Delivery || Stockaction.Action == StockActionType.Install || Stockaction.Action == StockActionType.Repair)
                {
                    HeldBy = Stockaction.Job.Client.Id;
                    LocatiobID = Stockaction.WarehouseLocationID;
                }
                if (Stockaction.Action == StockActionType.Collection || Stockaction.Action == StockActionType.Remove)
                {
                    HeldBy = cache.AppOwner.Id;
                    LocatiobID = Stockaction.WarehouseLocationID;
                }
            }
            if (actionsMode == ActionsMode.Warehouse)
            {
                if (Stockaction.Action == StockActionType.Delivery || Stockaction.Action == StockActionType.MoveLocation)
                {
                    HeldBy = cache.AppOwner.Id;
                    LocatiobID = Stockaction.WarehouseLocationID;
                }
                if (Stockaction.Action == StockActionType.Collection)
                {
                    HeldBy = Stockaction.Job.Client.Id;
                    // Collection in warehouse mode clears the location instead of taking the
                    // action's warehouse location.
                    LocatiobID = System.Guid.Empty;
                }
            }
            // These run for every mode and action, including combinations that changed nothing
            // above; Actual goes through its setter, while the two save flags are set on the
            // fields directly.
            Actual = true;
            save_holder = true;
            save_location = true;
        }
	}
}
