/*
 * A serializable charge rule that is loaded from a DataRow, edited through setters that call
 * updated(), tested against a stock action and written out as XML attributes. The DataRow
 * constructor fills the fields directly and then marks the entity clean, so loading is not counted
 * as an edit. The lookup and vehicle-type properties store only an Id and resolve it through cache
 * on each read. IsMatch decides whether the rule applies to a stock action, and UpdateXml writes
 * the same fields back in the integer and Guid forms the constructor reads.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace TransportEntities
{
	[Serializable]
	public class chargeType:entity
	{
		
		private decimal cost;
		private int number_count;
		private string description;
		/// <summary>
		/// Guid.Empty means "not set". UpdateXml omits these attributes, and IsMatch skips the
		/// postcode test when region is empty.
		/// </summary>
		private Guid cost_type_id = Guid.Empty;
		private Guid stock_type_id = Guid.Empty;
		private Guid owner_id = Guid.Empty;
		private Guid vehicle_type_id = Guid.Empty;
		private Guid delivery_category = Guid.Empty;
		private Guid delivery_service = Guid.Empty;
		private Guid region= Guid.Empty;
		
		private string owner_type;
		private DeliveryServiceChargeType charge_mode;
		
		private StockActionType action;
		
		public decimal Cost
		{
			get{return cost;}
			set {cost=value;updated();}
		}
		
		public int NumberCount
		{
			get{return number_count;}
			set {number_count=value;updated();}
		}
		public string Description
		{
			get{return description;}
			set {description=value;updated();}
		}
		public Guid OwnerId
		{
			get {return owner_id;}
			set {owner_id=value;updated();}
		}
		public string OwnerType
		{
			get {return owner_type;}
			set {owner_type=value;updated();}
		}
		
		/// <summary>
		/// The getter returns the enum name, but the constructor and UpdateXml use the integer
		/// value. The setter parses names case-insensitively. An unknown name makes Enum.Parse
		/// throw before updated() runs, leaving action unchanged.
		/// </summary>
		public string Action
		{
			get{return action.ToString();}
			set {action=(StockActionType)Enum.Parse(typeof(StockActionType),value,true);updated();}
		}
		public string Mode
		{
			get{return charge_mode.ToString();}
			set {charge_mode=(DeliveryServiceChargeType)Enum.Parse(typeof(DeliveryServiceChargeType),value,true);updated();}
		}
	
	
		public chargeType(DataRow drCharge):this()
		{
			// These four columns are read without checking that they exist. A missing column, or a
			// DBNull in cost, number_count or charge_type_id, makes the read or cast throw.
			cost = (decimal) (drCharge["cost"]);
			number_count=(int)(drCharge["number_count"]);
			description=drCharge["description"].ToString();
			id=(Guid)(drCharge["charge_type_id"]);
			// Each optional column falls back to a default when it is absent from the table or
			// holds DBNull. Here the default is false, so a row without a deleted column loads as
			// not deleted.
			deleted=(drCharge.Table.Columns["charge_type_deleted"]!=null ? (drCharge["charge_type_deleted"]!=DBNull.Value?(bool)drCharge["charge_type_deleted"]:false):false);
			cost_type_id=(drCharge.Table.Columns["cost_type_id"]!=null ?(drCharge["cost_type_id"]!=DBNull.Value?(Guid)drCharge["cost_type_id"]:Guid.Empty):Guid.Empty);
			stock_type_id=(drCharge.Table.Columns["stock_type_id"]!=null ?(drCharge["stock_type_id"]!=DBNull.Value?(Guid)drCharge["stock_type_id"]:Guid.Empty):Guid.Empty);
			owner_id=(drCharge.Table.Columns["owner_id"]!=null ?(drCharge["owner_id"]!=DBNull.Value?(Guid)drCharge["owner_id"]:Guid.Empty):Guid.Empty);
			owner_type=(drCharge.Table.Columns["owner_type"]!=null ?(drCharge["owner_type"]!=DBNull.Value?drCharge["owner_type"].ToString():string.Empty):string.Empty);
			vehicle_type_id=(drCharge.Table.Columns["vehicle_type_id"]!=null ?(drCharge["vehicle_type_id"]!=DBNull.Value?(Guid)drCharge["vehicle_type_id"]:Guid.Empty):Guid.Empty);
			delivery_category=(drCharge.Table.Columns["delivery_category"]!=null ?(drCharge["delivery_category"]!=DBNull.Value?(Guid)drCharge["delivery_category"]:Guid.Empty):Guid.Empty);
			delivery_service=(drCharge.Table.Columns["delivery_service"]!=null ?(drCharge["delivery_service"]!=DBNull.Value?(Guid)drCharge["delivery_service"]:Guid.Empty):Guid.Empty);
			region=(drCharge.Table.Columns["region"]!=null ?(drCharge["region"]!=DBNull.Value?(Guid)drCharge["region"]:Guid.Empty):Guid.Empty);
			// Action and mode are stored as integer text and cast to the enum after int.Parse. A
			// missing or null value gives Retrieve and Saturday.
			action=(drCharge.Table.Columns["action"]!=null ?(drCharge["action"]!=DBNull.Value?(StockActionType)int.Parse(drCharge["action"].ToString()):StockActionType.Retrieve):StockActionType.Retrieve);
			charge_mode=(drCharge.Table.Columns["mode"]!=null ?(drCharge["mode"]!=DBNull.Value?(DeliveryServiceChargeType)int.Parse(drCharge["mode"].ToString()):DeliveryServiceChargeType.Saturday):DeliveryServiceChargeType.Saturday);
			
			// The fields above are assigned directly, so updated() never runs. Setting Clean last
			// leaves a freshly loaded charge unmodified.
			savedState=EntitySavedState.Clean;
		}
		
		public chargeType()
		{
		}
		

		
		public vehicleType VehicleTypeId
		{
			// Each read looks the Id up in cache again. The setter reads value.Id, so assigning
			// null throws.
			get { return cache.VehicleTypes.ById(vehicle_type_id);	}
			set
			{
				vehicle_type_id=value.Id;
				updated();
			}
		}
		public lookup DeliveryCategory
		{
			get{return cache.Lookups.GetLookupTypeValue(delivery_category);}
			set
			{
				delivery_category=value.Id;
				updated();
			}
		}
		
		public lookup DeliveryService
		{
			get{return cache.Lookups.GetLookupTypeValue(delivery_service);}
			set
			{
				delivery_service=value.Id;
				updated();
			}
		}
		
		public lookup Region
		{
			get{return cache.Lookups.GetLookupTypeValue(region);}
			set
			{
				region=value.Id;
				updated();
			}
		}
		
		public lookup StockType
		{
			get{return cache.Lookups.GetLookupTypeValue(stock_type_id);}
			set
			{
				stock_type_id=value.Id;
				updated();
			}
		}

		public lookup CostType
		{
			get{return cache.Lookups.GetLookupTypeValue(cost_type_id);}
			set
			{
				cost_type_id=value.Id;
				updated();
			}
		}
		
		[XmlIgnore]
		public chargeType Obj
		{
			get{return this;}
			
		}
		
		
		/// <summary>
		/// Returns false if any test fails. The count of non-deleted master items in
		/// delivery_category must equal number_count. Stock type, job delivery service and action
		/// must match. When region is set, at least one non-deleted region item must act as a
		/// postcode prefix: its description, with underscores read as spaces, must be shorter than
		/// the postcode and equal its start, ignoring case. For example, "AB1_" matches "AB1 2CD"
		/// because "AB1 " has length 4, which is less than 7. Vehicle type, cost type and owner are
		/// not compared.
		/// </summary>
		public bool IsMatch(stockAction sa)
		{
			bool isMatch=true;
			if (sa.Items.GetMasterItems(delivery_category).NotDeletedCount != number_count||
				(Region.Items.FindAll(delegate(lookupItem p){
				
				return sa.JobLeg.Postcode.Length>p.Description.Length && 
					p.Description.Replace('_',' ').ToUpper()==sa.JobLeg.Postcode.Substring(0,p.Description.Length).ToUpper()
					&& !p.Deleted;}).Count==0 &&this.region!=Guid.Empty)||
			sa.StockType.Id!=stock_type_id||
			sa.Job.DeliveryService.Id!=delivery_service||
			
			sa.Action!=action
			)
		{
				isMatch=false;
			}
			
			return isMatch;
			
		}
		
		/// <summary>
		/// Appends attributes to xmlNode, so xmlNode must belong to xmlDoc. Id, cost, number_count,
		/// mode, action, description and the deleted flag are always written. Guid fields are
		/// written only when set.
		/// </summary>
		public void UpdateXml(System.Xml.XmlNode xmlNode,System.Xml.XmlDocument xmlDoc)
		{
									System.Xml.XmlAttribute xa=xmlDoc.CreateAttribute("charge_type_id");
									xa.Value=this.id.ToString();
									xmlNode.Attributes.Append(xa);
									
									if (this.region!=Guid.Empty){
										xa=xmlDoc.CreateAttribute("region");
										xa.Value=this.region.ToString();
										xmlNode.Attributes.Append(xa);
										}
									
									if( this.vehicle_type_id!=Guid.Empty){
									xa=xmlDoc.CreateAttribute("vehicle_type_id");
									xa.Value=this.vehicle_type_id.ToString();
									xmlNode.Attributes.Append(xa);
									}
									
									if( this.stock_type_id!=Guid.Empty){
									xa=xmlDoc.CreateAttribute("stock_type_id");
									xa.Value=this.stock_type_id.ToString();
									xmlNode.Attributes.Append(xa);
									}
									
									if (this.delivery_category!=Guid.Empty){
										xa=xmlDoc.CreateAttribute("delivery_category");
										xa.Value=this.delivery_category.ToString();
										xmlNode.Attributes.Append(xa);
									}
									
									if (this.delivery_service!=Guid.Empty){
										xa=xmlDoc.CreateAttribute("delivery_service");
										xa.Value=this.delivery_service.ToString();
										xmlNode.Attributes.Append(xa);
									}
									if(this.cost_type_id!=Guid.Empty){
									xa=xmlDoc.CreateAttribute("cost_type_id");
									xa.Value=this.cost_type_id.ToString();
									xmlNode.Attributes.Append(xa);
									}
									xa=xmlDoc.CreateAttribute("cost");
									// Cost is formatted with cache.MyCultureInfo, so the decimal
									// separator follows that culture.
									xa.Value=this.cost.ToString(cache.MyCultureInfo);
									xmlNode.Attributes.Append(xa);
									
									xa=xmlDoc.CreateAttribute("number_count");
									xa.Value=this.number_count.ToString();
									xmlNode.Attributes.Append(xa);
									
									xa=xmlDoc.CreateAttribute("mode");
									// Mode and action are written as integers, the same form the
									// DataRow constructor parses with int.Parse.
									xa.Value=((int)this.charge_mode).ToString();
									xmlNode.Attributes.Append(xa);
									
									xa=xmlDoc.CreateAttribute("action");
									xa.Value=((int)this.action).ToString();
									xmlNode.Attributes.Append(xa);
									
									xa=xmlDoc.CreateAttribute("description");
									xa.Value=this.description;
									xmlNode.Attributes.Append(xa);
									
									xa=xmlDoc.CreateAttribute("charge_type_deleted");
									xa.Value=this.deleted?"1":"0";
									xmlNode.Attributes.Append(xa);
									
									// owner_type is written only together with a set owner_id.
									if (this.owner_id!=Guid.Empty){
										xa=xmlDoc.CreateAttribute("owner_id");
										xa.Value=this.owner_id.ToString();
										xmlNode.Attributes.Append(xa);

										xa=xmlDoc.CreateAttribute("owner_type");
										xa.Value=this.owner_type;
										xmlNode.Attributes.Append(xa);
									}
		}
		
	}
						
}
