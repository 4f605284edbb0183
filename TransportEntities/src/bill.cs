/*
 * Represents a bill for a person: the amount paid, creation and payment dates, a billing number,
 * the owner's id and, optionally, the owner itself, plus text and a logo for an invoice report. A
 * bill is built new with default values, loaded from a database row, or copied. Setters of the
 * tracked fields call updated(), so the entity's saved state follows edits. Charges and deductions
 * are not stored here; they are filtered from the owner's charges by this bill's id, so they need
 * Owner to be set. UpdateXml writes the fields as attributes named like the row columns that the
 * DataRow constructor reads.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities
{
   /// <summary>
   /// Description of bill.
   /// </summary>
   [Serializable]
   public class bill : entity
   {

      #region private store

      private DateTime
         created, 
         payment_date;
      private decimal
         amount;
      private int
         billingNumber;
      private Guid
         ownerID;
      private person
         owner;


      // report details
      private byte[]
         rptLogo;
      private string
         rptCustomerAddress,
         rptCompanyAddress,
         rptInvoiceText;
      




      #endregion

      #region constructors

      /// <summary>
      /// Marks the bill New so it is treated as unsaved, whereas the DataRow constructor marks a
      /// loaded bill Clean.
      /// </summary>
      public bill() {
          created = DateTime.Now;
          payment_date = DateTime.Now;
          amount = 0;
          billingNumber = 0;
          savedState = EntitySavedState.New;
      }

      /// <summary>
      /// Runs the default constructor first, then links the owner; owner must not be null, since
      /// its Id is read.
      /// </summary>
      public bill(person owner)
         : this() {
         this.owner = owner;
         ownerID = owner.Id;
      }

      /// <summary>
      /// Loading from a row marks the bill Clean. billing_number and payment_date may be null in
      /// the row and fall back to 0 and the current time. The other columns are cast directly and
      /// must hold values of the matching type.
      /// </summary>
      public bill( DataRow datarowBill ){
         amount = (decimal) datarowBill["amount_paid"];
         id = (Guid) datarowBill["bill_id"];
         // backwards compatibility - needed for web bills
         billingNumber = (datarowBill["billing_number"] != DBNull.Value) ? (int)datarowBill["billing_number"] : 0;
         // backwards compatibility - needed for client bills
         payment_date = (datarowBill["payment_date"] != DBNull.Value) ? (DateTime)datarowBill["payment_date"] : DateTime.Now;
         created = (DateTime) datarowBill["created"];
         deleted = (bool) datarowBill["bill_deleted"];
         ownerID  = (Guid) datarowBill["person_id"];
         savedState = EntitySavedState.Clean;
      }

      /// <summary>
      /// The owner's Id replaces the person_id read from the row.
      /// </summary>
      public bill( DataRow datarowBill, person owner ) : this( datarowBill )
      {
         this.owner = owner;
         ownerID = owner.Id;
      }

      #endregion

      #region properties

      /// <summary>
      /// Report variables
      /// </summary>
      public byte[] Logo
      {
          get { return this.rptLogo; }
          set { this.rptLogo = value; }
      }
      public string InvoiceText
      {
          get { return this.rptInvoiceText; }
          set { this.rptInvoiceText = value; }
      }
      public string CustomerAddress
      {
          get { return this.rptCustomerAddress; }
          set { this.rptCustomerAddress = value; }
      }
      public string CompanyAddress
      {
          get { return this.rptCompanyAddress; }
          set { this.rptCompanyAddress = value; }
      } 

      /// <summary>
      /// Unlike Amount, Created and PaymentDate, the BillingNumber and OwnerID setters do not call
      /// updated().
      /// </summary>
      public int BillingNumber {
         get { return billingNumber; }
         set { billingNumber = value; }
      }

      public Guid OwnerID{
         get{ return ownerID; }
         set{ ownerID= value; }
      }

      public decimal Amount {
         get { return amount; }
         set { amount = value; updated(); }
      }

      public DateTime Created {
         get { return created; }
         set { created = value; updated(); }
      }

      public DateTime PaymentDate {
          get { return payment_date; }
          set { payment_date = value; updated(); }
      }

      [XmlIgnore]
      public person Owner{
         get { return owner; }
         // Setting null clears the owner but keeps the previous ownerID.
         set { owner = value;
                  updated();
                  if (value != null) ownerID = owner.Id;
         }
      }

      /// <summary>
      /// Reads owner.Charges, so this throws if Owner is null; the filter also uses the owner's
      /// person type.
      /// </summary>
      [XmlIgnore]
      public charges Charges{
         get { return owner.Charges.GetChargesByBillId( id, owner.PersonType ); }
      }

      [XmlIgnore]
      public charges Deductions{
         get { return owner.Charges.GetDeductionsByBillId( id, owner.PersonType ); }
      }

      #endregion

      #region public methods

      /// <summary>
      /// Create a copy of a bill (used on a bill to copy itself and return as a new bill)
      /// </summary>
      /// <returns></returns>
      public bill Copy() {

         // The object initializer runs the parameterless constructor first, so its defaults are
         // overwritten here; the owner is copied through its own Copy rather than shared.
         return new bill {
            amount = this.amount,
            id = this.id,
            billingNumber = this.billingNumber,
            created = this.created,
            owner = this.owner == null ? null : this.owner.Copy(),
            ownerID = this.ownerID,
            savedState = this.savedState,
             payment_date = this.payment_date
         };
      }

      /// <summary>
      /// utility function to add xml to passed in node for all properties
      /// </summary>
      /// <param name="xmlNode"></param>
      /// <param name="xmlDoc"></param>
      public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc) {

         XmlAttribute xmlAttributeBillId = xmlDoc.CreateAttribute("bill_id");
         xmlAttributeBillId.Value = id.ToString();
         xmlNode.Attributes.Append( xmlAttributeBillId );

         XmlAttribute xmlAttributeAmount = xmlDoc.CreateAttribute("amount_paid");
         xmlAttributeAmount.Value = amount.ToString();
         xmlNode.Attributes.Append( xmlAttributeAmount );

         XmlAttribute xmlAttributeCreated = xmlDoc.CreateAttribute("created");
         // Dates use a fixed 24-hour pattern, so 2:07:09 PM is written as 14:07:09. They are
         // formatted with the culture named in the application settings, which is en-GB when
         // unset.
         xmlAttributeCreated.Value = created.ToString( "yyyy-MM-dd HH:mm:ss", cache.MyCultureInfo );                             // note - needs culture setting for correct formatting
         xmlNode.Attributes.Append( xmlAttributeCreated );
         // DateTime.MinValue counts as no payment date, so the attribute is left out.
         if (payment_date != DateTime.MinValue)
         {
             XmlAttribute xmlAttributeDate = xmlDoc.CreateAttribute("payment_date");
             xmlAttributeDate.Value = payment_date.ToString("yyyy-MM-dd HH:mm:ss", cache.MyCultureInfo);                             // note - needs culture setting for correct formatting
             xmlNode.Attributes.Append(xmlAttributeDate);
         }
         XmlAttribute xmlAttributeDeleted = xmlDoc.CreateAttribute("bill_deleted");
         // The deleted flag is written as 1 or 0, matching the bill_deleted column.
         xmlAttributeDeleted.Value = (deleted) ? "1" : "0";
         xmlNode.Attributes.Append( xmlAttributeDeleted );

         XmlAttribute xmlAttributeOwnerId = xmlDoc.CreateAttribute("person_id");
         xmlAttributeOwnerId.Value = ownerID.ToString();
         xmlNode.Attributes.Append( xmlAttributeOwnerId );

         XmlAttribute xmlAttributeBillingNumber = xmlDoc.CreateAttribute("billing_number");
         xmlAttributeBillingNumber.Value = billingNumber.ToString();
         xmlNode.Attributes.Append(xmlAttributeBillingNumber);

      }

      #endregion

   }
}
