/*
 * Holds a list of contacts. It is built either from one table or from a set of tables in which
 * table 4 holds the contacts and later tables hold their addresses and phones. When more than
 * seven tables are present, it also loads job summaries, charges, bills and accounts, each
 * attached to its owner through GetByPersonID. Aggregate properties flatten every person's child
 * lists into new collections on each read, and Changed reports whether anything still needs
 * saving. ToXML and AccountsToXML write only unsaved entries, while Serialise and Deserialise move
 * the whole list through one shared XmlSerializer, optionally gzipped.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace TransportEntities
{
	/// <summary>
	/// Summary description for contacts.
	/// </summary>
	/// 
	[Serializable()]

	public class contacts : ArrayList
	{
		public contacts()
		{
		}

        public contacts(DataTable datatableContacts)
        {
            foreach (DataRow r in datatableContacts.Rows)
            {
                Add(new contact(r));
            }
        }

		/// <summary>
		/// Table indexes are fixed: 4 contacts, 5 addresses, 6 phones, then 8, 9, 10 and 12 for job
		/// summaries, charges, bills and accounts. Contacts are loaded first because every later
		/// row is attached by looking up its owner id among them.
		/// </summary>
		public contacts(System.Data.DataTableCollection dataTableCollectionContacts)
		{
			foreach (DataRow dr in dataTableCollectionContacts[4].Rows)
			{
				Add(new contact(dr));
			}

			address a;
			foreach (DataRow dr in dataTableCollectionContacts[5].Rows)
			{
				a = new address(dr);
				// Address, phone, charge, bill and account rows must name a loaded contact,
				// because the lookup result is used directly; only job summaries are checked for
				// null and skipped.
				GetByPersonID(a.PersonID).Addresses.Add(a);
			}

			phone p;
			foreach (DataRow dr in dataTableCollectionContacts[6].Rows)
			{
				p = new phone(dr);
				GetByPersonID(p.PersonID).Phones.Add(p);
			}
			if (dataTableCollectionContacts.Count > 7)
			{
				jobSummary js;
				foreach (DataRow dr in dataTableCollectionContacts[8].Rows)
				{
					js = new jobSummary(dr);
					if (GetByPersonID(js.ContactID) != null)
						GetByPersonID(js.ContactID).Jobs.Add(js);
				}
			
				charge c;
				foreach (DataRow dr in dataTableCollectionContacts[9].Rows)
				{
					c = new charge(dr);
					GetByPersonID(c.PersonID).Charges.Add(c);
				}
			
				bill b;
				foreach (DataRow dr in dataTableCollectionContacts[10].Rows)
				{
					b = new bill(dr);
					GetByPersonID(b.OwnerID).Bills.Add(b);
				}
			
				account a2;
				foreach (DataRow dr in dataTableCollectionContacts[12].Rows)
				{
					a2 = new account(dr);
					// A later account row for the same person replaces the earlier one, so each
					// person ends with at most one account.
					GetByPersonID(a2.PersonID).Account = a2;
				}
			}
		}

		/// <summary>
		/// Appends a copy of each person from oldContacts; entries already in this list are kept.
		/// </summary>
		public void Copy(contacts oldContacts)
		{
			foreach (person p in oldContacts)
			{
				Add(p.Copy());
			}
		}

		// Get the first person in the array that is the contact type passed in
		public person GetPersonContactType(string type)
		{
			foreach (person p in this)
			{
				// The type name is parsed case-insensitively on each pass, so an unknown name
				// throws before any match is tried.
				if (p.PersonType == (PersonType)Enum.Parse(typeof(PersonType),type,true))
					return p;
			}
			// None found so we add one			
			int personindex = Add(new person((PersonType)Enum.Parse(typeof(PersonType),type,true)));

			// When no person matched, a new person of that type has just been appended, so a later
			// call with the same type finds and returns it.
			return this[personindex] as person;
		}

		/// <summary>
		/// Builds a people document with one person element for each unsaved person, filled by
		/// person.UpdateXml; if every person is saved the result is an empty people element.
		/// </summary>
		public string ToXML(Guid personId)
		{

			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.LoadXml("<people></people>");

			
            XmlNode lNode;

			foreach (person p in this)
			{
				if (!p.Saved)
				{
					lNode = xmlDoc.CreateNode(XmlNodeType.Element,"person","");
					p.UpdateXml(lNode,xmlDoc);
					xmlDoc.DocumentElement.AppendChild(lNode);
				}

			}
			return xmlDoc.OuterXml;
		}

		/// <summary>
		/// Linear search by Id; returns the first match, or null when none matches or the list is
		/// empty.
		/// </summary>
		public person GetByPersonID(Guid id)
		{
			foreach (person p in this)
				if (p.Id == id) return p;
			return null;
		}

		private static XmlSerializer serialiser;
		[XmlIgnore()]
		public static XmlSerializer Serialiser
		{
			get
			{
				// Built on first read and cached in the static field; the type list covers the
				// entity classes that can appear inside the list and its people.
				return serialiser ?? (serialiser = new XmlSerializer(typeof(contacts), 
                    new Type[] { typeof(contact), typeof(person), typeof(user), typeof(charge), typeof(bill), typeof(address), typeof(phone), typeof(jobLeg), typeof(jobSummary) }));
			}
		}

		/// <summary>
		/// The compressed flag must match how the bytes were produced by Serialise, or the XML will
		/// not parse.
		/// </summary>
		public static contacts Deserialise(byte[] bitems, bool compressed)
		{
			MemoryStream mstrrdr;
			if (compressed) 
				mstrrdr = new MemoryStream(GZipTest.GZipDecompress(bitems));
			else
				mstrrdr = new MemoryStream(bitems);

			return (contacts) Serialiser.Deserialize(mstrrdr);
		}

		public static byte[] Serialise(contacts items, bool compressed)
		{
			MemoryStream mstr = new MemoryStream();
			Serialiser.Serialize(mstr, items);
			byte[] binsource;
			if (compressed) 
				binsource = GZipTest.GZipCompress(mstr.ToArray());
			else
				binsource = mstr.ToArray();
			return binsource;		
		}

		[XmlIgnore()]
		public notes Notes
		{
			get
			{
				// A fresh collection is built on each read, holding every person's notes in list
				// order.
				notes result = new notes();
				foreach (person p in this)
				{
					foreach (note cn in p.Notes)
					{
						result.Add(cn);
					}
				
				}
				return result;
			}
		}

		[XmlIgnore()]
		public bool Changed
		{
			get
			{
				foreach (person p in this)
				{
					// One unsaved person or one changed child list is enough to return true; an
					// empty list gives false.
					if (p.SavedState != EntitySavedState.Clean || p.Bills.Changed || p.Account.Changed || p.Phones.Changed  || p.Addresses.Changed || p.Charges.Changed) 
						return true;
				}
				return false;
			}
		}

		[XmlIgnore()]
		public jobSummaries Jobs
		{
			get
			{
				jobSummaries result = new jobSummaries();
				foreach (person p in this)
				{
					foreach (jobSummary js in p.Jobs)
					{
						result.Add(js);
					}
				
				}
				return result;
			}
		}

		[XmlIgnore()]
		public ArrayList Accounts
		{
			get
			{
				// One entry per person in list order, so the count equals the number of people.
				ArrayList result = new ArrayList();
				foreach (person p in this)
				{
					result.Add(p.Account);
				}
				return result;
			}
		}
		
		public string AccountsToXML()
		{

			XmlDocument xmlDoc=new XmlDocument();
			xmlDoc.LoadXml("<accounts></accounts>");

			
			XmlNode lNode;

			foreach (person p in this)
			{
				// Only accounts not yet saved are written, each as an account element filled by
				// account.UpdateXml.
				if (!p.Account.Saved)
				{
					lNode = xmlDoc.CreateNode(XmlNodeType.Element,"account","");
					p.Account.UpdateXml(lNode,xmlDoc);
					xmlDoc.DocumentElement.AppendChild(lNode);
				}

			}
			return xmlDoc.OuterXml;
		}

		[XmlIgnore()]
		public bills Bills
		{
			get
			{
				bills result = new bills();
				foreach (person p in this)
				{
					foreach (bill b in p.Bills)
					{
						result.Add(b);
					}
				
				}
				return result;
			}
		}

        [XmlIgnore()]
        public charges Charges
        {
            get
            {
                charges result = new charges();
                foreach (person p in this)
                {
                    foreach (charge b in p.Charges)
                    {
                        result.Add(b);
                    }
                
                }
                return result;
            }
        }

		[XmlIgnore()]
		public addresses Addresses
		{
			get
			{
				addresses result = new addresses();
				foreach (person p in this)
				{
					foreach (address a in p.Addresses)
					{
						result.Add(a);
					}
				
				}
				return result;
			}
		}

		[XmlIgnore()]
		public phones Phones
		{
			get
			{
				phones result = new phones();
				foreach (person p in this)
				{
					foreach (phone ph in p.Phones)
					{
						result.Add(ph);
					}
				
				}
				return result;
			}
		}

	}
}
