using System;
using System.Xml;
using System.Collections;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities {
   /// <summary>
   /// Description of addresses.
   /// </summary>
   [Serializable]
   public class addresses : ArrayList {

      /// <summary>
      /// Extra property to keep track of who the owner of the address is - person or a job
      /// </summary>
      [XmlIgnore]
      public person owner;

      /// <summary>
      /// Address list with an optional owner. The owner is used only to stamp PersonID on addresses
      /// created by GetAddressType.
      /// </summary>
      public addresses() {
      }

      public addresses( person owner ) {
         this.owner = owner;
      }

      public address MainAddress {
         get { return null; }
         set { }
      }

      [XmlIgnore]
      public bool Changed {
         get {
            foreach( address ad in this ) {
               // True when any address is not Clean. An empty list gives false.
               if( ad.SavedState != EntitySavedState.Clean ) return true;
            }
            return false;
         }
      }

      /// <summary>
      /// find address in collection of given type and create a new one if doesn't exist
      /// </summary>
      /// <param name="type"></param>
      /// <returns></returns>
      public address GetAddressType( string type ) {
         foreach( address ad in this ) {
            // The type name is parsed ignoring case, and an unknown name throws. The first match
            // wins; otherwise a new address is added, so the list grows.
            if( ad.AddressType == (AddressType)Enum.Parse(typeof(AddressType), type, true ) ) return ad;
         }
         int myidx = Add( new address( (AddressType)Enum.Parse(typeof(AddressType), type, true ) ) );
         // The new address gets a PersonID only when the list has an owner.
         if( owner!= null ) ((address)this[myidx]).PersonID = owner.Id;
         return (address) this[myidx];
      }

      /// <summary>
      /// return address with the correct id if exists otherwise null
      /// </summary>
      /// <param name="id"></param>
      /// <returns></returns>
      public address GetByID( Guid id ) {
         foreach( address ad in this ) {
            if (ad.Id == id) return ad;
         }
         return null;
      }

      /// <summary>
      /// return address with the correct full address (or null) - used by terminal to find address when user selects from available addresses
      /// </summary>
      /// <param name="s"></param>
      /// <returns></returns>
      public address GetByFullAddress(string s) {
         foreach (address ad in this) {
            // Exact, case-sensitive string match. The first match wins.
            if (ad.FullAddress == s) return ad;
         }
         return null;
      }

      /// <summary>
      /// Create a duplicate copy of the address collection for use in temporary changes (e.g. editing)
      /// </summary>
      /// <returns></returns>
      public addresses Copy() {
         // The copied list has no owner set, so addresses later created on it through
         // GetAddressType get no PersonID.
         addresses retAddresses = new addresses();
         address copy;
         foreach(address source in this) {
            copy = new address();
            copy.Copy(source, false);
            retAddresses.Add(copy);
         }
         return retAddresses;
   }


      /// <summary>
      /// Create addresses from a datatable - usually obtained from various data queries
      /// </summary>
      /// <param name="datatableAddress"></param>
      public addresses( DataTable datatableAddress ) {
         foreach( DataRow myAddress in datatableAddress.Rows ) {
            this.Add(new address( myAddress ) );
         }
      }

      /// <summary>
      /// Generate xml from the property settings
      /// </summary>
      /// <returns></returns>
      public string ToXML() {
         // address list
         XmlDocument xmlAddressList = new XmlDocument();
         xmlAddressList.LoadXml( "<addresses></addresses>" );
         XmlNode xmlNodeAddress;
         foreach( address myaddress in this ) {
            // Only unsaved addresses go into the XML. Saved ones are left out entirely.
            if( !myaddress.Saved ) {
               xmlNodeAddress = xmlAddressList.CreateNode( XmlNodeType.Element, "address", "" );
               myaddress.UpdateXml( xmlNodeAddress, xmlAddressList );
               xmlAddressList.DocumentElement.AppendChild( xmlNodeAddress );
            }
         }
         return xmlAddressList.OuterXml;

      }

   }
}
