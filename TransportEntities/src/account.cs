/*
 * Holds a person's billing account details, loaded from a database row or created new, and tracks
 * whether they still need saving. The property setters call updated() after they change a field,
 * and Changed reports any state other than Clean. ToXML and UpdateXml write unsaved data as an
 * account element whose attribute names match the column names the DataRow constructor reads. Copy
 * duplicates every field, including the saved state and id.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Data ;
namespace TransportEntities
{
    [Serializable]
    public class account : entity
    {
        private string vatNumber;
        private string payTo;
        private string companyNumber;
        private string sortCode;
        private string accountNumber;
        private Guid personID;
        private bool paysVat;
        private decimal creditLimit;

        /// <summary>
        /// Maps one database row onto the fields and marks the account Clean. Text columns go
        /// through ToString, so a DBNull there becomes an empty string; a DBNull in person_id,
        /// account_id, pay_vat or credit_limit makes the cast throw.
        /// </summary>
        public account(DataRow drAccount)
        {
            this.personID = (Guid)drAccount["person_id"];
            this.vatNumber = drAccount["vat_number"].ToString();
            this.payTo = drAccount["pay_to"].ToString();
            this.companyNumber = drAccount["company_number"].ToString();
            this.sortCode = drAccount["sort_code"].ToString();
            this.accountNumber = drAccount["account_number"].ToString();
            this.id = (Guid)drAccount["account_id"];
            this.paysVat = (bool)drAccount["pay_vat"];
            this.creditLimit = (decimal)drAccount["credit_limit"];
            savedState = EntitySavedState.Clean;
        }
        /// <summary>
        /// A new, unsaved account: empty strings, VAT paid by default, a credit limit of 0, and no
        /// owning person until PersonID is set.
        /// </summary>
        public account()
        {
            savedState = EntitySavedState.New;
            vatNumber = string.Empty;
            payTo = string.Empty;
            companyNumber = string.Empty;
            sortCode = string.Empty;
            accountNumber = string.Empty;
            paysVat = true;
            personID = Guid.Empty;
            creditLimit = 0;
        }
        /// <summary>
        /// Runs the default constructor first, then links the account to the given person's Id.
        /// </summary>
        public account(person p)
            : this()
        {
            this.personID = p.Id;
        }
        /// <summary>
        /// Left out of XML serialisation because it is derived from the saved state; only Clean
        /// counts as unchanged.
        /// </summary>
        [XmlIgnore]
        public bool Changed
        {
            get
            {
                if (SavedState == EntitySavedState.Clean)
                    return false;
                else
                    return true;
            }
        }

        public string VATNumber
        {
            get
            {
                return this.vatNumber;
            }
            set
            {
                vatNumber = value; updated();
            }
        }

        public string PayTo
        {
            get
            {
                return this.payTo;
            }
            set
            {
                payTo = value; updated();
            }
        }

        public string CompanyNumber
        {
            get
            {
                return this.companyNumber;
            }
            set
            {
                companyNumber = value; updated();
            }
        }

        public string SortCode
        {
            get
            {
                return this.sortCode;
            }
            set
            {
                sortCode = value;
                updated();
            }
        }

        public string AccountNumber
        {
            get
            {
                return this.accountNumber;
            }
            set
            {
                accountNumber = value;
                updated();
            }
        }

        public decimal CreditLimit
        {
            get
            {
                return creditLimit;
            }
            set
            {
                creditLimit = value;
                updated();
            }
        }

        public bool PayVAT
        {
            get
            {
                return this.paysVat;
            }
            set
            {
                paysVat = value;
                updated();
            }
        }

        public Guid PersonID
        {
            get
            {
                return this.personID;
            }
            // Unlike every other setter in this class, assigning the owning person does not call
            // updated().
            set
            {
                personID = value;
            }
        }

        /// <summary>
        /// Starts from a new account but then overwrites every field, including savedState, id and
        /// deleted. The copy therefore has the same identity and save status as the source rather
        /// than showing as New.
        /// </summary>
        public account Copy()
        {
            account ret=new account() ;
            ret.accountNumber=accountNumber;
            ret.companyNumber = companyNumber;
            ret.creditLimit = creditLimit;
            ret.deleted = deleted;
            ret.paysVat = paysVat;
            ret.payTo = payTo;
            ret.personID = personID;
            ret.savedState = savedState;
            ret.sortCode = sortCode;
            ret.vatNumber = vatNumber;
            ret.id = id;
            return ret;
        }

        /// <summary>
        /// Returns an accounts root holding one account element when the account is not Saved, and
        /// an empty accounts root otherwise. The string carries no XML declaration.
        /// </summary>
        public string ToXML(person person)
        {
            
            XmlDocument xmlDoc=new XmlDocument();
            xmlDoc.LoadXml("<accounts></accounts>");
            if (!Saved)
            {

                XmlNode xmlAccount = xmlDoc.CreateNode(XmlNodeType.Element, "account", "");
                UpdateXml(xmlAccount, xmlDoc);
                xmlDoc.DocumentElement.AppendChild(xmlAccount);



            }
            return xmlDoc.OuterXml;

    }


        /// <summary>
        /// Appends one attribute per field to the given node. The node must belong to xmlDoc,
        /// because xmlDoc creates the attributes. Guids are written in their default string form.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {

            

            XmlAttribute xmlPersonIDAtt = xmlDoc.CreateAttribute("person_id");
            xmlPersonIDAtt.Value = this.personID.ToString();
            xmlNode.Attributes.Append(xmlPersonIDAtt);

            XmlAttribute xmlAccountIDAtt = xmlDoc.CreateAttribute("account_id");
            xmlAccountIDAtt.Value = this.id.ToString();
            xmlNode.Attributes.Append(xmlAccountIDAtt);

            XmlAttribute xmlAccountNumAtt = xmlDoc.CreateAttribute("account_number");
            xmlAccountNumAtt.Value = this.accountNumber;
            xmlNode.Attributes.Append(xmlAccountNumAtt);

            XmlAttribute xmlCompanyNumAtt = xmlDoc.CreateAttribute("company_number");
            xmlCompanyNumAtt.Value = this.companyNumber;
            xmlNode.Attributes.Append(xmlCompanyNumAtt);

            XmlAttribute xmlCredLimAtt = xmlDoc.CreateAttribute("credit_limit");
            // Formatted with the shared cache.MyCultureInfo rather than the thread's current
            // culture.
            xmlCredLimAtt.Value = this.creditLimit.ToString(cache.MyCultureInfo);
            xmlNode.Attributes.Append(xmlCredLimAtt);

            XmlAttribute xmlPayVatAtt = xmlDoc.CreateAttribute("pay_vat");
            // bool.ToString writes True or False here, whereas lookup writes its flags as 1 or 0.
            xmlPayVatAtt.Value = this.paysVat.ToString();
            xmlNode.Attributes.Append(xmlPayVatAtt);

            XmlAttribute xmlPayToAtt = xmlDoc.CreateAttribute("pay_to");
            xmlPayToAtt.Value = this.payTo;
            xmlNode.Attributes.Append(xmlPayToAtt);

            XmlAttribute xmlSortCodeAtt = xmlDoc.CreateAttribute("sort_code");
            xmlSortCodeAtt.Value = this.sortCode;
            xmlNode.Attributes.Append(xmlSortCodeAtt);

            XmlAttribute xmlVatNumAtt = xmlDoc.CreateAttribute("vat_number");
            xmlVatNumAtt.Value = this.vatNumber;
            xmlNode.Attributes.Append(xmlVatNumAtt);
        }
    }

}
