/*
 * Holds one payment service's settings for a person: currency, provider type, key, business email
 * and three dates. Values come either from constructor defaults or from a data row whose columns
 * are cast straight to the field types. They are changed through plain get/set properties and
 * leave through UpdateXml, which copies them onto a caller's XML node as attributes named like the
 * row's columns. Enums leave as integers, and the constructor casts the same columns back to the
 * enum types.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;

namespace TransportEntities
{
    /// <summary>
    /// A paymentProvider holds the settings of a payment service used to take payments.
    /// It belongs to a person through person_id.
    /// </summary>
    public class paymentProvider : entity
    {
        #region Private Variables
        /// <summary>
        /// Not read from the row, so it stays 0 unless set; UpdateXml writes the entity id as
        /// payment_provider_id.
        /// </summary>
        private int paymentProviderID;
        private string businessEmail;
        private DateTime deletedDate;
        private DateTime createdDate;
        private DateTime editDate;
        private paymentProviderCurrencies currency;
        /// <summary>
        /// No property exposes this, so only the DataRow constructor sets it; a provider made with
        /// the parameterless constructor writes person_id as 0.
        /// </summary>
        private int personID;
        private paymentProviderTypes provider;
        private string key;
        #endregion

        #region Constructors
        public paymentProvider()
        {
            // A new provider defaults to Paypal_IPN in GBP until the properties are set.
            provider = paymentProviderTypes.Paypal_IPN;
            currency = paymentProviderCurrencies.GBP;
            // Empty rather than null, since UpdateXml calls ToString on key and business email.
            key = String.Empty;
            businessEmail = String.Empty;
            // All three dates, the deleted date included, start at the local time of construction.
            createdDate = DateTime.Now;
            deletedDate = DateTime.Now;
            editDate = DateTime.Now;
        }


        /// <summary>
        /// Construct paymentProvider from ADO row.
        /// </summary>
        /// <param name="drPaymentProvider"></param>
        public paymentProvider(DataRow drPaymentProvider)
        {
            // Every column is cast directly, so a null in currency, provider, person_id or any
            // date column throws here.
            id = (Guid)drPaymentProvider["payment_provider_id"]; 
            // The column value must unbox to the enum type, and no range check is made, so an
            // undefined number is kept as it stands.
            currency = (paymentProviderCurrencies)drPaymentProvider["currency"];
            provider = (paymentProviderTypes)drPaymentProvider["provider"];
            personID = (int)drPaymentProvider["person_id"];
            // ToString turns a DBNull email or key into an empty string instead of throwing.
            businessEmail = drPaymentProvider["business_email"].ToString();
            deletedDate = (DateTime)drPaymentProvider["payment_provider_deleted"];
            createdDate = (DateTime)drPaymentProvider["payment_provider_created"];
            editDate = (DateTime)drPaymentProvider["payment_provider_edited"];
            key = drPaymentProvider["key"].ToString();
            // Property setters below do not mark the entity updated, so edits leave it Clean.
            savedState = EntitySavedState.Clean;
        }
        #endregion

        #region Properties
        public string Email
        {
            get { return businessEmail; }
            set { businessEmail = value; }
        }

        public paymentProviderTypes Provider
        {
            get { return provider; }
            set { provider = value; }
        }

        public paymentProviderCurrencies Currency
        {
            get { return currency; }
            set { currency = value; }
        }

        public string Key
        {
            get { return key;}
            set { key = value; }
        }
        #endregion
        #region Non-db Properties
        public int PaymentProviderID
        {
            get { return paymentProviderID; }
            set { paymentProviderID = value; }
        }

        /// <summary>
        /// Like the deleted and edited dates, this is read from payment_provider_created in the row
        /// and written back by UpdateXml.
        /// </summary>
        public DateTime Created
        {
            get { return createdDate; }
            set { createdDate = value; }
        }

        public DateTime DeletedDate
        {
            get { return deletedDate; }
            set { deletedDate = value; }
        }
        public DateTime Edited
        {
            get { return editDate; }
            set { editDate = value; }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Appends nine attributes in a fixed order; xmlDoc must own xmlNode or the attribute
        /// Append throws, and an attribute already on the node under the same name is replaced.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute paymentProviderIdAtt = xmlDoc.CreateAttribute("payment_provider_id");
            // The Guid is written in its default hyphenated form.
            paymentProviderIdAtt.Value = this.id.ToString();
            xmlNode.Attributes.Append(paymentProviderIdAtt);

            XmlAttribute personIdAtt = xmlDoc.CreateAttribute("person_id");
            personIdAtt.Value = this.personID.ToString();
            xmlNode.Attributes.Append(personIdAtt);

            XmlAttribute keyAtt = xmlDoc.CreateAttribute("key");
            // Key and Email must be non-null here, since ToString is called on them.
            keyAtt.Value = key.ToString();
            xmlNode.Attributes.Append(keyAtt);

            XmlAttribute currencyAtt = xmlDoc.CreateAttribute("currency");
            // Currency and provider are written as their numbers, not their names, matching the
            // casts in the DataRow constructor.
            currencyAtt.Value = ((int)currency).ToString();
            xmlNode.Attributes.Append(currencyAtt);

            XmlAttribute providerAtt = xmlDoc.CreateAttribute("provider");
            providerAtt.Value = ((int)provider).ToString();
            xmlNode.Attributes.Append(providerAtt);

            XmlAttribute businessEmailAtt = xmlDoc.CreateAttribute("business_email");
            businessEmailAtt.Value = businessEmail.ToString();
            xmlNode.Attributes.Append(businessEmailAtt);

            XmlAttribute deletedDateAtt = xmlDoc.CreateAttribute("payment_provider_deleted");
            // Dates are written in a sortable, culture-independent form, e.g. 2020-01-31 14:05:09,
            // and to the second only.
            deletedDateAtt.Value = deletedDate.ToString("yyyy-MM-dd HH:mm:ss");
            xmlNode.Attributes.Append(deletedDateAtt);

            XmlAttribute createdDateAtt = xmlDoc.CreateAttribute("payment_provider_created");
            createdDateAtt.Value = createdDate.ToString("yyyy-MM-dd HH:mm:ss");
            xmlNode.Attributes.Append(createdDateAtt);

            XmlAttribute editDateAtt = xmlDoc.CreateAttribute("payment_provider_edited");
            editDateAtt.Value = editDate.ToString("yyyy-MM-dd HH:mm:ss");
            xmlNode.Attributes.Append(editDateAtt);
        }

        #endregion
    }
}
