/*
 * Keeps stock actions, each holding stock items for one job leg, action type and consignment.
 * ApplyAction and ApplyCD find a non-deleted action for a leg, type and consignment, or create one
 * and attach it to the leg. They then add items and set expected counts through the action's item
 * list. Filter members return new stockActions built from the matches, and summary properties join
 * or sum values across actions. ToXML, ToXMLParent and ToExpectedXML write only unsaved entries,
 * while Serialise and Deserialise move the whole list through a cached XmlSerializer with optional
 * gzip.
 */
using System;
using System.Collections;
using System.Data;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
	/// <summary>
	/// Entity that support all actions that can be made to/with stock.
	/// </summary>
	/// 
	[Serializable()]  
	public class stockActions : ArrayList
	{
		/// <summary>
		/// Defaults to Job; GetActionTypes takes its mode as an argument rather than reading this
		/// field.
		/// </summary>
		public ActionsMode Mode = ActionsMode.Job;

		public stockActions()
		{
		}

		public stockActions(DataTable dt)
		{

			foreach (DataRow dr in dt.Rows)
			{
				Add(new stockAction(dr));
			}
		}

		/// <summary>
		/// Like the table constructor, but each action is also given the owning job.
		/// </summary>
		public stockActions(job j, DataTable dt)
		{

			foreach (DataRow dr in dt.Rows)
			{
				Add(new stockAction(j,dr));
			}
		}

		/// <summary>
		/// Appends a clone of each action from oldActions; current entries stay.
		/// </summary>
		public void Copy(stockActions oldActions)
		{
			foreach (stockAction sa in oldActions) Add(sa.Clone());
		}

		/// <summary>
		/// Every action is given the same warehouseLocations instance.
		/// </summary>
		public void SetLocations(warehouseLocations wls)
		{
			foreach (stockAction sa in this) sa.WarehouseLocations = wls;
		}

		/// <summary>
		/// Both hold DateTime.MinValue until set.
		/// </summary>
		DateTime booked, completed;
		public DateTime Booked
		{
			get{return booked;}
			set{booked = value;}
		}
		public DateTime Completed
		{
			get{return completed;}
			set{completed = value;}
		}

		[XmlIgnore()]
		public bool Changed
		{
			get
			{
				// True as soon as any action's SavedState is not Clean; an empty list gives false.
				foreach (stockAction sa in this) if(sa.SavedState != EntitySavedState.Clean) return true;
				return false;
			}
		}

		[XmlIgnore()]
		public int NotDeletedItemCount
		{
			get{
				// Sums each action's NotDeletedCount across every action, including actions marked
				// deleted.
				int result=0;
				foreach (stockAction sa in this) 
					result += sa.Items.NotDeletedCount;
				return result;
			}
		}

		[XmlIgnore()]
		public stockActions NotDeleted
		{
			get{
				// Actions with Deleted set are dropped; the rest keep their order.
				stockActions result = new stockActions();
				foreach (stockAction sa in this) 
					if (!sa.Deleted) result.Add(sa);
				return result;
			}
		}

		public string StockTypes
		{
			get
			{
				StringBuilder sb = new StringBuilder();

				Hashtable alreadyadded = new Hashtable();

				foreach (stockAction sa in this)
				{
					// Each code is stored as both key and value, so this value check also keeps
					// Hashtable.Add from throwing on a repeat. With codes A, B, A the result is
					// "A, B".
					if (!alreadyadded.ContainsValue(sa.StockType.Code))
					{
						sb.Append(alreadyadded.Count>0?", "+sa.StockType.Code:sa.StockType.Code);
						alreadyadded.Add(sa.StockType.Code,sa.StockType.Code);
					}
				}
				return sb.ToString();
			}
		}

		public string StockActionsString
		{
			get 
			{
				StringBuilder sb = new StringBuilder();

				Hashtable alreadyadded = new Hashtable();

				foreach (stockAction sa in this)
				{
					// Keyed by ActionIndex, so only the first description seen for each index is
					// used; a comma and space precede every entry after the first.
					if (!alreadyadded.ContainsKey(sa.ActionIndex))
					{
						sb.Append(alreadyadded.Count>0?", " + sa.ActionDescription:sa.ActionDescription);
						alreadyadded.Add(sa.ActionIndex, sa.ActionDescription);
					}
				}
				return sb.ToString();
			}
		}

		public int ExpectedCount
		{
			get
			{
				int result = 0;
				foreach (stockAction sa in this)
				{
					result += sa.ExpectedCount;
				}
				return result;
			}
		}

		/// <summary>
		/// Appends unsaved actions under the root of the caller's xmlDoc, which must already have a
		/// document element. It returns the whole document's XML, including anything it already
		/// held.
		/// </summary>
		public string ToXMLParent(XmlDocument xmlDoc, Guid wareHouseTaskID)
		{
			XmlNode lNode;
			foreach (stockAction sa in this)
			{
				if (!sa.Saved)
				{
					lNode = xmlDoc.CreateNode(XmlNodeType.Element,"action","");
					sa.UpdateXml(lNode,xmlDoc);
					xmlDoc.DocumentElement.AppendChild(lNode);
				}

			}
			return xmlDoc.OuterXml;
		}

        public stockAction GetByID(Guid id)
        {
            foreach (stockAction sa in this)
                if (sa.Id == id) return sa;
            return null;
        }

		public stockItems GetActionsItems()
		{
			stockItems result = new stockItems();
			foreach (stockAction sa in this)
			{
				result.AddRange(sa.Items);
			}
			return result;
		}

		/// <summary>
		/// Finds the first item whose HistoryID matches, removes it through the RemoveStockItem of
		/// its own action's item list and stops. Actions whose Items is null are passed over.
		/// </summary>
		public void DeleteActionItem(Guid id)
		{
			stockItem item = null;
            foreach (stockAction sa in this)
            {
                if ( sa.Items != null)
                {
                    foreach (stockItem si in sa.Items)
                        if (si.HistoryID == id)
                        {
                            item = si;
                            break;
                        }
                    if (item != null)
                    {
                        sa.Items.RemoveStockItem(item);
                        break;
                    }
                }
            }
		}

		public stockActions GetByLegID(Guid legid)
		{
			stockActions result = new stockActions();
			foreach (stockAction sa in this)
				if (legid == sa.JobLegID) result.Add(sa);
			
			return result;
		}
		
		public stockActions GetByLegType(JobLegType t)
		{
			stockActions result = new stockActions();
			// Reads sa.JobLeg, so each action must have its leg object set, not only JobLegID.
			foreach (stockAction sa in this)
				if (t == sa.JobLeg.JobLegType) result.Add(sa);

			return result;
		}

		[XmlIgnore()]
		public stockActions ChangedItems
		{
			get
			{
				stockActions result = new stockActions();
				foreach (stockAction sa in this) 
					if (sa.SavedState != EntitySavedState.Clean) result.Add(sa);
				return result;
			}
		}

		public stockActions GetByLegActionConsignment(Guid legid, StockActionType action,string consignment)
		{
			stockActions result = new stockActions();
			
			// All three must match; consignment uses string equality, so null and empty count as
			// different.
			foreach (stockAction sa in this)
				if (legid == sa.JobLegID && sa.Action== action && sa.Consignment == consignment) 
					result.Add(sa);
			return result;

		}

		public void ApplyAction(StockActionType actiontype, jobLeg leg, lookup stocktype, string consignment, Guid location, stockItems stock, decimal count, string description, string cnum, Guid deliverycat, int expected, decimal sheight, decimal swidth, decimal slength, decimal sweight)
		{
			stockAction sa;
			// Get the correct actionleg
			stockActions ssa = NotDeleted.GetByLegActionConsignment(leg.Id, actiontype, consignment);
			// Reuses the first non-deleted action on this leg with the same type and consignment.
			// Location and stock type are applied only to a newly created action, so they have no
			// effect when one is reused.
			if (ssa.Count>0)
			{
				sa = ssa[0] as stockAction;
			}
			else
			{
				sa = new stockAction();
				sa.JobLeg = leg;
				sa.JobLegID = leg.Id;
				sa.Consignment = consignment;
				sa.WarehouseLocationID = location;
				sa.StockType = stocktype;
				sa.JobID = leg.JobID;
				sa.Action = actiontype;
				// The new action is attached to the leg's own list, not added to this collection
				// here.
				leg.StockActions.Add(sa);
			}

			// For each stock item in stock if this is a delivery actiontype we need to add a copy not a reference
			if (sa.Action == StockActionType.Delivery)
			{
				// Each source item is copied field by field into a new stockItem that keeps the
				// source Id. Each copy then calls SetExpected with a count of 1 for that item's
				// stock type and client number.
				foreach (object o in stock) 
				{
					stockItem s = (stockItem) o;
					stockItem ns = new stockItem();
					ns.ItemNumber = s.ItemNumber;
					ns.Id = s.Id;
					ns.Description = s.Description;
					ns.DeliveryCategory = s.DeliveryCategory;
					ns.Weight = s.Weight;
					ns.Width = s.Width;
					ns.Height = s.Height;
					ns.Length = s.Length;
					ns.StockType = s.StockType;
					ns.ClientNumber = s.ClientNumber;
					
					sa.AddJobItem(ns);
				
					sa.Items.SetExpected(ns.StockType.Id, ns.ClientNumber, 1);
				}
			}
			else if (sa.Action == StockActionType.Install)
			{
				foreach (object o in stock) 
				{
					stockItem s = (stockItem) o;
					stockItem ns = new stockItem();
					ns.ItemNumber = s.ItemNumber;
					ns.Id = s.Id;
					ns.Description = s.Description;
					ns.DeliveryCategory = s.DeliveryCategory;
					ns.Weight = s.Weight;
					ns.Width = s.Width;
					ns.Height = s.Height;
					ns.Length = s.Length;
					ns.StockType = s.StockType;
					ns.ClientNumber = s.ClientNumber;
					// Install copies also record the job's client as holder, which needs sa.Job
					// and its Client to be set.
					ns.HeldBy = sa.Job.Client.Id;
					
					sa.AddJobItem(ns);
					
					sa.Items.SetExpected(ns.StockType.Id, ns.ClientNumber, 1);
				}
			}
			else if (sa.Action == StockActionType.Remove  || sa.Action == StockActionType.Repair)
			{
				// Remove and Repair copy items the same way as Delivery.
				foreach (object o in stock)
				{
					stockItem s = (stockItem) o;
					stockItem ns = new stockItem();
					ns.ItemNumber = s.ItemNumber;
					ns.Id = s.Id;
					ns.Description = s.Description;
					ns.DeliveryCategory = s.DeliveryCategory;
					ns.Weight = s.Weight;
					ns.Width = s.Width;
					ns.Height = s.Height;
					ns.Length = s.Length;
					ns.StockType = s.StockType;
					ns.ClientNumber = s.ClientNumber;
					
					sa.AddJobItem(ns);
					
					sa.Items.SetExpected(ns.StockType.Id, ns.ClientNumber, 1);
				}
			}
			else if (sa.Action == StockActionType.Collection)
			{
				// Add N items
				
				for (int i = 0; i < count; i++)
				{
					// Count is a decimal, so positive fractions round up: 2.5 runs i = 0, 1, 2 and
					// adds three items. The expected count comes from the expected argument, not
					// from count.
					stockItem newly = new stockItem();
					newly.Description = description;
					newly.StockType = stocktype;
					newly.ClientNumber = cnum;
					newly.DeliveryCategoryId = deliverycat;
					newly.Weight = sweight;
					newly.Length = slength;
					newly.Width = swidth;
					newly.Height = sheight;
					
					sa.AddJobItem(newly);

					// Pauses 10 ms per item, so 50 items add about half a second.
					System.Threading.Thread.Sleep(10);
				}
				
				sa.Items.SetExpected(sa.StockType.Id, cnum, expected);
			}
			else
			{
				// Other action types add no items and only set the expected count.
				sa.Items.SetExpected(sa.StockType.Id, cnum, expected);
			}
		}

		public stockActions ApplyCD(jobLeg cLeg, lookup stocktype, string consignment, Guid location, jobLeg dLeg, decimal count, string description, string cnum, Guid deliverycat, int expected, decimal sheight, decimal swidth, decimal slength, decimal sweight)
		{
			stockAction csa;
			// Get the correct actionleg
			stockActions ssa = NotDeleted.GetByLegActionConsignment(cLeg.Id, StockActionType.Collection, consignment);
			if (ssa.Count>0)
			{
				csa = ssa[0] as stockAction;
			}
			else
			{
				csa = new stockAction();
				csa.JobLegID = cLeg.Id;
				csa.JobLeg = cLeg;
				csa.StockType = stocktype;
				csa.Consignment = consignment;
				csa.JobID = cLeg.JobID;
				csa.WarehouseLocationID = location;
				csa.Action = StockActionType.Collection;
				cLeg.StockActions.Add(csa);
			}
			stockAction dsa;
			// Get the correct actionleg
			ssa = NotDeleted.GetByLegActionConsignment(dLeg.Id, StockActionType.Delivery, consignment);
			if (ssa.Count>0)
			{
				dsa = ssa[0] as stockAction;
			}
			else
			{
				dsa = new stockAction();
				dsa.JobLegID = dLeg.Id;
				dsa.JobLeg = dLeg;
				dsa.Consignment = consignment;
				dsa.StockType = stocktype;
				dsa.JobID = dLeg.JobID;
				dsa.Action = StockActionType.Delivery;
				dLeg.StockActions.Add(dsa);
			}

			// Each pass makes a collection item and a paired delivery item. The delivery item
			// takes Id and ItemNumber from the collection item after csa.AddJobItem has run, so
			// the pair shares whatever values that item then holds.
			for (int i = 0; i < count; i++)
			{
				//CD
				stockItem cnewly = new stockItem();
				cnewly.Description = description;
				cnewly.StockType = csa.StockType;
				cnewly.ClientNumber = cnum;
				cnewly.DeliveryCategoryId = deliverycat;
				cnewly.Weight = sweight;
				cnewly.Length = slength;
				cnewly.Width = swidth;
				cnewly.Height = sheight;

				// Only the collection item gets LocatiobID set to the location.
				cnewly.LocatiobID = location;

				csa.AddJobItem(cnewly);
				stockItem dnewly = new stockItem();
				dnewly.Description = cnewly.Description;
				dnewly.Id = cnewly.Id;
				dnewly.StockType = cnewly.StockType;
				dnewly.ClientNumber = cnum;
				dnewly.ItemNumber = cnewly.ItemNumber;
				dnewly.Description = description;
				dnewly.DeliveryCategoryId = deliverycat;
				dnewly.Weight = sweight;
				dnewly.Length = slength;
				dnewly.Width = swidth;
				dnewly.Height = sheight;
				dsa.AddJobItem(dnewly);
				System.Threading.Thread.Sleep(10);
			}

			// Both actions get the same expected count; the returned list holds the collection
			// action first, then the delivery action.
			csa.Items.SetExpected(csa.StockType.Id, cnum, expected);
			dsa.Items.SetExpected(dsa.StockType.Id, cnum, expected);
			return new stockActions{csa,dsa};
		}
		
		public stockActions GetByType(StockActionType sat)
		{
			stockActions result = new stockActions();
			foreach (stockAction sa in this)
				if (sat == sa.Action) result.Add(sa);
			return result;
		}

		public string ToXML()
		{
			// For the webservice to make the changes to the database

			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.LoadXml("<actions></actions>");

			XmlNode lNode;

			foreach (stockAction sa in this)
			{
				// Saved actions are skipped, so an all-saved list gives an empty actions element.
				if (!sa.Saved)
				{
					lNode = xmlDoc.CreateNode(XmlNodeType.Element,"action","");
					sa.UpdateXml(lNode,xmlDoc);
					xmlDoc.DocumentElement.AppendChild(lNode);
				}

			}
			return xmlDoc.OuterXml;
		}

		public string ToExpectedXML()
		{
			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.LoadXml("<et_stock_action_expected_types></et_stock_action_expected_types>");

			XmlNode lNode;

			foreach (stockAction sa in this)
			{
				// Walks each action's StockSummary. A row is written only if it is unsaved and its
				// ExpectedCount is above zero, so zero or negative counts produce no element.
				foreach (stockActionExpected se in sa.Items.StockSummary)
					if (!se.Saved)
					{
						if (se.ExpectedCount > 0)
						{
							// Only create record if not 0 expected count for any existing records
							lNode = xmlDoc.CreateNode(XmlNodeType.Element,"et_stock_action_expected_type","");
							se.UpdateXml(lNode,xmlDoc);
							xmlDoc.DocumentElement.AppendChild(lNode);
						}
					}
			}



			return xmlDoc.OuterXml;
		}

		/// <summary>
		/// Returns Collection and Delivery in every mode, and Install, Remove and Repair only in
		/// Job mode: five lookups for Job, two otherwise. Each Name is the enum member's name.
		/// </summary>
		public static ArrayList GetActionTypes(ActionsMode actionsMode)
		{
			ArrayList result = new ArrayList();
			lookup l = new lookup();
			l.Name = StockActionType.Collection.ToString();
			l.Type = lookupTypes.Stock_Types;
			result.Add(l);

			l = new lookup();
			l.Name = StockActionType.Delivery.ToString();
			l.Type = lookupTypes.Client_Payments_and_Credit;
			result.Add(l);

			l = new lookup();
			l.Name = StockActionType.Install.ToString();
			l.Type = lookupTypes.Driver_Deductions;
			if (actionsMode == ActionsMode.Job)
				result.Add(l);

			l = new lookup();
			l.Name = StockActionType.MoveLocation.ToString();
			l.Type = lookupTypes.Client_Charges;


			l = new lookup();
			l.Name = StockActionType.Remove.ToString();
			l.Type = lookupTypes.Driver_Costs;
			if (actionsMode == ActionsMode.Job)
				result.Add(l);

			l = new lookup();
			l.Name = StockActionType.Repair.ToString();
			l.Type = lookupTypes.Phone_Networks;
			if (actionsMode == ActionsMode.Job)
				result.Add(l);

			return result;
		}

		/// <summary>
		/// The compressed flag must match how the bytes were written; the stream is disposed after
		/// reading.
		/// </summary>
		public static stockActions Deserialise(byte[] b, bool compressed)
		{
			if (compressed) b = GZipTest.GZipDecompress(b);
			using (MemoryStream stream = new MemoryStream(b))
			{
				return (stockActions) Serialiser.Deserialize(stream); 
			}
		}

		/// <summary>
		/// Serialises to XML first, then gzips the whole byte array when compressed is true.
		/// </summary>
		public static byte[] Serialise(stockActions s, bool compressed)
		{
			byte[] binsource;
			using (MemoryStream stream = new MemoryStream())
			{
				Serialiser.Serialize(stream, s);
				binsource = stream.ToArray();
				if (compressed) binsource = GZipTest.GZipCompress(binsource);
			}
			return binsource;					
		}

		private static XmlSerializer serialiser;
		[XmlIgnore()]
		public static XmlSerializer Serialiser
		{
			get
			{
				// Built once and kept. The extra types let the collection's
				// object elements be read back as stockAction and stockItem.
				return serialiser ?? (serialiser = new XmlSerializer(typeof(stockActions), 
					new Type[] { typeof(stockAction), typeof(stockItem) }));
			}
		}

	}
}
