/*
 * Models a client on top of the person base: a client-specific view of the person state, the
 * collections a client owns (jobs, charges, bills, notes, charge types, contacts), a combined
 * change check, and XML transport with optional GZip compression. The data-table constructor fills
 * the collections from fixed table positions in the set it receives. Changed reads its own saved
 * state and the change flags of several of those collections.
 */
using System;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities
{
    [Serializable()]
	public class client : person
	{
		public event WebClientChangeDelegate WebClientChanged;

		/// <summary>
		/// Stored in the inherited PersonState through a cast. The setter raises WebClientChanged
		/// before assigning, and only when the current state is Web_Client and the new value
		/// differs. For example, Web_Client to Basic raises it, while Basic to Web_Client does not.
		/// </summary>
		public ClientState ClientState
		{
			get
			{
				return (ClientState)this.PersonState;
			}
			set
			{
				if(WebClientChanged!=null 
					&& this.ClientState == ClientState.Web_Client
					&& this.ClientState!=value)
				{
					WebClientChanged();
				}
				this.PersonState = value;
			}
		}

		public client()
		{
			this.Jobs = new jobSummaries();
			this.personType = PersonType.Client;
            // Goes through the property, but no handler can be attached yet, so no event is
            // raised.
            this.ClientState = ClientState.Basic;
            this.ChargeTypes = new chargeTypes();
            this.Contacts = new contacts();
		}
		public client(PersonType personType):base(personType)
		{
			this.Jobs = new jobSummaries();
            this.ClientState = ClientState.Basic;
            this.ChargeTypes = new chargeTypes();
            this.Contacts = new contacts();
		}

		/// <summary>
		/// Tables 13, 14, 15, 17 and 18 of the set supply jobs, charges, bills, notes and charge
		/// types. Charges, bills and notes are also passed this client.
		/// </summary>
		public client(DataTableCollection dtcPerson):base(dtcPerson)
		{
			this.Jobs = new jobSummaries(dtcPerson[13]);
			this.Charges = new charges(dtcPerson[14],this );
			this.Bills = new bills(dtcPerson[15],this);
			this.Notes = new notes(dtcPerson[17],this);
            this.ChargeTypes = new chargeTypes(dtcPerson[18]);
        }

        [XmlIgnore]
        public bool Changed
        {
            get
            {
                // Jobs, Notes and ChargeTypes are not consulted, so changes held only in them do
                // not make this true.
                if (this.savedState != EntitySavedState.Clean ||
                    this.Bills.Changed ||
                    this.Account.Changed ||
                    this.Phones.Changed ||
                    this.Addresses.Changed ||
                    this.Charges.Changed ||
                    this.Contacts.Changed)
                     return true;

                return false;
            }
        }

		#region Networking

        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                // Built on first use and reused afterwards. The extra types let the serializer
                // handle those member types inside a client.
                return serialiser ?? (serialiser = new XmlSerializer(typeof(client), new Type[] { 
                    typeof(charge), 
                    typeof(bill), 
                    typeof(address), 
                    typeof(phone),  
                    typeof(jobLeg), 
                    typeof(jobSummary), 
                    typeof(chargeType), 
                    typeof(person)
                }));
            }
        }

        public static client Deserialise(byte[] bclient, bool compressed)
        {
            System.IO.MemoryStream m;
            // Decompression runs before XML parsing, so the flag must match the one Serialise was
            // given.
            if (compressed)
                m = new System.IO.MemoryStream(GZipTest.GZipDecompress(bclient));
            else
                m = new System.IO.MemoryStream(bclient);

            return (client)Serialiser.Deserialize(m);
        }

        public static byte[] Serialise(client oClient, bool compressed)
        {
            System.IO.MemoryStream m = new System.IO.MemoryStream();
            Serialiser.Serialize(m, oClient);
            byte[] bData;
            if (compressed)
                bData = GZipTest.GZipCompress(m.ToArray());
            else
                bData = m.ToArray();

            return bData;

        }
		#endregion
	}
}
