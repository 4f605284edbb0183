/*
 * Models a person record (client, driver, warehouse man or contact) with name, company and email
 * fields, an image, and owned collections such as phones, addresses, bills, charges, account and
 * contacts. An instance is built empty, from one DataRow through populate, or from a set of tables
 * read by position. Setters of descriptive fields call updated(), while collection, type and owner
 * setters only assign. Fullname formats and parses names against cache.Titles, Copy fills another
 * person from this one, and UpdateXml, Serialise and Deserialise move the data to XML attributes
 * or to bytes that can be GZip-compressed.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

namespace TransportEntities
{
    [Serializable]
    public class person : entity
    {
        /// <summary>
        /// Most collections are created in the default constructor with this person passed as
        /// owner. chargeTypes is created without an owner, and jobs is left null until Jobs first
        /// reads it.
        /// </summary>
        private addresses addresses;
        private contacts contacts;
        private notes notes;
        private bills bills;
        private charges charges;
        private chargeTypes chargeTypes;

        private phones phones;
        private account account;
        private jobSummaries jobs;

        private string title;
        private string firstname;
        private string surname;
        private string middlename;
        private string suffix;
        private string email;
        private string emailTwo;
        private string emailThree;
        private string webAddress;
        private string company;
        private string office;
        private string department;
        private string job_title;
        /// <summary>
        /// Kept as raw bytes here, but exchanged as a base64 string both in the DataRow column and
        /// in the XML attribute.
        /// </summary>
        private byte[] image;
        /// <summary>
        /// Guid.Empty means no owner; UpdateXml leaves out the owner_id attribute in that case.
        /// </summary>
        private Guid contact_owner;
        protected PersonType personType;
        /// <summary>
        /// Typed as object. populate only sets it for clients, where it holds a ClientState; for
        /// other types it keeps whatever was set before.
        /// </summary>
        private object personState;

        /// <summary>
        /// firstname starts as "Unknown" rather than empty, so Fullname and ToString return a
        /// non-empty name before any data is loaded. The state starts as New until populate marks
        /// it Clean.
        /// </summary>
        public person()
        {
            firstname = "Unknown";
            middlename = string.Empty;
            suffix = string.Empty;
            surname = string.Empty;
            company = string.Empty;
            office = string.Empty;
            department = string.Empty;
            job_title = string.Empty;
            title = string.Empty;
            email = string.Empty;
            emailTwo = string.Empty;
            emailThree = string.Empty;
            contact_owner = Guid.Empty;
            webAddress = string.Empty;
            savedState = EntitySavedState.New;
            phones = new phones(this);
            bills = new bills(this);
            charges = new charges(this);
            addresses = new addresses(this);
            account = new account(this);
            Notes = new notes(this);
            chargeTypes = new chargeTypes();
        }

        /// <summary>
        /// The defaults from this() run first and populate then overwrites them. populate also
        /// replaces the chargeTypes and account the default constructor made.
        /// </summary>
        public person(DataRow drPerson): this()
        {
            populate(drPerson);
        }

        const int PERSON = 0;
        const int ADDRESS = 1;
        const int CONTACT = 4;
        const int PHONE = 2;
        const int ACCOUNT = 3;
        /// <summary>
        /// Tables are read by position: 0 person, 1 addresses, 2 phones, 3 account and 4 contacts.
        /// The contacts table may be absent. The collections person() makes that are not loaded
        /// here stay empty.
        /// </summary>
        public person(DataTableCollection dtcPerson)
            : this()
        {
            // Rows[0] of the person table is required; an empty table makes the DataRowCollection
            // indexer throw.
            populate(dtcPerson[PERSON].Rows[0]);
            Phones = new phones(dtcPerson[PHONE], this);
            // This addresses constructor is given no owner, so the owner is set on the next line.
            Addresses = new addresses(dtcPerson[ADDRESS]);
            Addresses.owner = this;
            // An account is loaded only when the table has exactly one row; zero or several rows
            // give a fresh account owned by this person.
            if (dtcPerson[ACCOUNT].Rows.Count == 1)
                Account = new account(dtcPerson[ACCOUNT].Rows[0]);
            else
                Account = new account(this);

            // A contacts table exists only when there are at least five tables. When it has rows,
            // contacts receives the whole table collection rather than just that table.
            if (dtcPerson.Count > CONTACT)
            {
                if (dtcPerson[CONTACT].Rows.Count > 0) Contacts = new contacts(dtcPerson);
                else Contacts = new contacts();
            }
            else
            {
                Contacts = new contacts();
            }
        }

        /// <summary>
        /// Account is rebuilt here even though the default constructor already made one.
        /// </summary>
        public person(PersonType personType) : this()
        {
            this.personType = personType;
            Account = new account(this);
        }

        public object PersonState
        {
            get { return personState; }
            set { personState = value; }
        }


        public jobSummaries Jobs
        {
            get
            {
                // Created on first read, so Jobs never returns null unless null is assigned
                // through the setter.
                if (jobs == null) jobs = new jobSummaries();
                return jobs;
            }
            set { jobs = value; }
        }

        /// <summary>
        /// Clients and any type not listed get the company before the name, without trimming. For
        /// example, an empty company and Fullname "Ann Lee" give " Ann Lee" with a leading space.
        /// </summary>
        public override string ToString()
        {
            switch (personType)
            {
                case PersonType.Client: 
                    return string.Format("{0} {1}", company, Fullname);

                case PersonType.Driver:
                case PersonType.WareHouseMan:
                    return Fullname;

                default:
                    return string.Format("{0} {1}", company, Fullname);
            }
        }


        /// <summary>
        /// This and the other collection setters assign without calling updated(), so swapping a
        /// whole collection does not mark the person as changed.
        /// </summary>
        public charges Charges
        {
            get { return charges; }

            set { charges = value; }
        }

        public chargeTypes ChargeTypes
        {
            get { return chargeTypes; }

            set { chargeTypes = value; }
        }

        /// <summary>
        /// Notes and Contacts are skipped by XmlSerializer. After Deserialise, notes is the one the
        /// default constructor made and contacts is null.
        /// </summary>
        [XmlIgnore]
        public notes Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        [XmlIgnore]
        public contacts Contacts
        {
            get { return contacts; }
            set
            {
                contacts = value;
            }
        }

        public addresses Addresses
        {
            get { return addresses; }
            set { addresses = value; }
        }

        public bills Bills
        {
            get { return bills; }
            set { bills = value; }
        }


        public phones Phones
        {
            get { return phones; }
            set { phones = value; }
        }

        public account Account
        {
            get { return account; }
            set { account = value; }
        }
        
        public byte[] Image
        {
            get { return image; }
            set { image = value; updated(); }
        }

        /// <summary>
        /// Unlike the name and company setters, changing the type does not call updated().
        /// </summary>
        public PersonType PersonType
        {
            get { return personType; }

            set { personType = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; updated(); }
        }

        public string Company
        {
            get { return company; }
            set { company = value; updated(); }
        }

        public string Office
        {
            get { return office; }
            set { office = value; updated(); }
        }


        public string Department
        {
            get { return department; }
            set { department = value; updated(); }
        }

        public string JobTitle
        {
            get { return job_title; }
            set { job_title = value; updated(); }
        }


        public string Surname
        {
            get { return surname; }
            set { surname = value; updated(); }
        }

        public string Suffix
        {
            get { return suffix; }
            set { suffix = value; updated(); }
        }

        public string Middlename
        {
            get { return middlename; }
            set { middlename = value; updated(); }
        }

        public string Firstname
        {
            get { return firstname; }
            set { firstname = value; updated(); }
        }



        public string Email
        {
            get { return email; }
            set { email = value; updated(); }
        }


        public string EmailTwo
        {
            get { return emailTwo; }
            set { emailTwo = value; updated(); }
        }

        public string EmailThree
        {
            get { return emailThree; }
            set { emailThree = value; updated(); }
        }


        public Guid ContactOwner
        {
            get { return contact_owner; }
            set { contact_owner = value; }
        }


        public string WebAddress
        {
            get { return webAddress; }
            set { webAddress = value; updated(); }
        }


        /// <summary>
        /// Gives direct read and write access to the saved state inherited from entity.
        /// </summary>
        public EntitySavedState PersonSavedState
        {
            get { return savedState; }
            set { savedState = value; }
        }

        /// <summary>
        /// Only the ends are trimmed, so an empty middle part leaves two spaces. For example, title
        /// "", firstname "Jan", middlename "" and surname "Ek" give "Jan  Ek". Clients and contacts
        /// get the company in front.
        /// </summary>
        [XmlIgnore]
        public string Description
        {
            get
            {
                if (personType == PersonType.Client || personType == PersonType.Contact)
                {
                    return string.Format(
                        "{0} {1} {2} {3} {4}", 
                        company, title, firstname, middlename, surname).Trim();
                }
                else
                {
                    return string.Format("{0} {1} {2} {3}",
                        title, firstname, middlename, surname).Trim();
                }
            }
        }

        [XmlIgnore]
        public string Fullname
        {
            // Each non-empty part is followed by one space, and Trim then drops the last one;
            // empty parts add nothing. For example, "", "Ann", "", "Lee" give "Ann Lee". The
            // suffix is never included.
            get { return string.Format(
                "{0}{1}{2}{3}{4}{5}{6}{7}", 
                title, title.Length > 0 ? " " : string.Empty,
                firstname, firstname.Length > 0 ? " " : string.Empty,
                middlename, middlename.Length > 0 ? " " : string.Empty,
                surname, surname.Length > 0 ? " " : string.Empty).Trim(); }
            set
            {
                // Splits on single spaces, so a double space produces an empty token that still
                // counts toward the length. A null value throws here.
                string[] name = value.Split(' ');

                // The first token becomes the title only when cache.Titles holds it as a value.
                // Fields that a branch does not assign keep their old values, so setting "Ann"
                // leaves an existing surname in place.
                if (name.Length == 1)
                {
                    if (cache.Titles.ContainsValue(name[0]))
                    {
                        title = name[0];
                    }
                    else
                        firstname = name[0];
                }
                else if (name.Length == 2)
                {
                    if (cache.Titles.ContainsValue(name[0]))
                    {
                        title = name[0];
                        firstname = name[1];
                    }
                    else
                    {
                        firstname = name[0];
                        surname = name[1];
                    }
                }
                else if (name.Length == 3)
                {
                    if (cache.Titles.ContainsValue(name[0]))
                    {
                        title = name[0];
                        firstname = name[1];
                        surname = name[2];
                    }
                    else
                    {
                        firstname = name[0];
                        middlename = name[1];
                        surname = name[2];
                    }
                }
                else if (name.Length == 4)
                {
                    // Four tokens hold either title, first, middle and surname, or first, middle,
                    // surname and suffix.
                    if (cache.Titles.ContainsValue(name[0]))
                    {
                        title = name[0];
                        firstname = name[1];
                        middlename = name[2];
                        surname = name[3];
                    }
                    else
                    {
                        firstname = name[0];
                        middlename = name[1];
                        surname = name[2];
                        suffix = name[3];
                    }
                }
                else if (name.Length == 5)
                {
                    if (cache.Titles.ContainsValue(name[0]))
                    {
                        title = name[0];
                        firstname = name[1];
                        middlename = name[2];
                        surname = name[3];
                        suffix = name[4];
                    }
                    else
                    {
                        firstname = name[0];
                        middlename = name[1];
                        surname = name[2];
                        suffix = name[3];
                    }
                }
                // Also reached when there are more than five tokens, in which case no name field
                // changes.
                updated();
            }
        }

        /// <summary>
        /// The default constructor supplies ret's empty collections, which the overload below
        /// fills.
        /// </summary>
        public person Copy() { return Copy(new person()); }

        /// <summary>
        /// account, addresses and bills are replaced with the result of each source collection's
        /// Copy(). charges, phones and contacts are copied into ret's existing collections. The
        /// image array itself is shared between the two persons. contact_owner, chargeTypes, notes
        /// and jobs keep the values ret already had.
        /// </summary>
        public person Copy (person ret)
        {
            ret.account = account.Copy();
            ret.addresses = addresses.Copy();
            ret.bills = bills.Copy();
            ret.charges.Copy(charges);
            ret.company = company;
            if (contacts != null)
            {
                // ret.contacts can be null, for example when ret was deserialised.
                if (ret.contacts == null) ret.contacts = new contacts();
                ret.contacts.Copy(contacts);
            }
            ret.deleted = deleted;
            ret.department = department;
            ret.email = email;
            ret.emailThree = emailThree;
            ret.emailTwo = emailTwo;
            ret.firstname = firstname;
            ret.image = image;
            ret.job_title = job_title;
            ret.middlename = middlename;
            ret.office = office;
            ret.id = id;
            ret.phones.Copy(phones);
            ret.savedState = savedState;
            ret.suffix = suffix;
            ret.surname = surname;
            ret.title = title;
            ret.webAddress = webAddress;
            ret.personType = personType;
            ret.personState = personState;
            return ret;
        }

        /// <summary>
        /// The lastname column fills surname. For the string columns, DBNull.ToString() gives an
        /// empty string. person_id, type and owner_id map DBNull to Guid.Empty or
        /// PersonType.Unknown.
        /// </summary>
        protected void populate(DataRow drPerson)
        {
            firstname = drPerson["firstname"].ToString();
            middlename = drPerson["middlename"].ToString();
            suffix = drPerson["suffix"].ToString();
            surname = drPerson["lastname"].ToString();
            title = drPerson["title"].ToString();
            email = drPerson["email"].ToString();
            company = drPerson["company"] != DBNull.Value ? drPerson["company"].ToString() : string.Empty;
            id = drPerson["person_id"] == DBNull.Value ? Guid.Empty : (Guid)drPerson["person_id"];
            personType = drPerson["type"] == DBNull.Value ? PersonType.Unknown : (PersonType)drPerson["type"];
            image = drPerson["image"] != DBNull.Value ? Convert.FromBase64String(drPerson["image"].ToString()) : null;
            // owner_id is optional: the column is read only when the table has it, and otherwise
            // contact_owner keeps its current value.
            if (drPerson.Table.Columns.Contains("owner_id")) contact_owner = drPerson["owner_id"] == DBNull.Value ? Guid.Empty : (Guid)drPerson["owner_id"];

            // The office, department and job_title columns are read only for clients and contacts,
            // so rows of other types do not need them.
            if (personType == PersonType.Client || personType == PersonType.Contact)
            {
                office = drPerson["office"] != DBNull.Value ? drPerson["office"].ToString() : string.Empty;
                department = drPerson["department"] != DBNull.Value ? drPerson["department"].ToString() : string.Empty;
                job_title = drPerson["job_title"] != DBNull.Value ? drPerson["job_title"].ToString() : string.Empty;
            }
            
            // Set through the Deleted property; a null column counts as not deleted.
            Deleted = drPerson["person_deleted"] != DBNull.Value && (bool)drPerson["person_deleted"];
            if (personType == PersonType.Client)
            {
                // A null state column defaults to ClientState.Basic.
                personState = drPerson["person_state"] == DBNull.Value ? ClientState.Basic : (ClientState)drPerson["person_state"];
            }
            
            // Both are reset on every populate, so any charge types or account held before are
            // dropped.
            chargeTypes = new chargeTypes();
            account = new account(this);
            // Set last, after all assignments, so the freshly loaded person counts as unchanged.
            savedState = EntitySavedState.Clean;
        }


        /// <summary>
        /// Attribute names follow the column names populate reads, for example surname is written
        /// as lastname. The type is written as its integer value, and owner_id appears only when an
        /// owner is set.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute id_attr= xmlDoc.CreateAttribute("person_id");
            id_attr.Value = id.ToString();
            xmlNode.Attributes.Append(id_attr);
            if (contact_owner != Guid.Empty)
            {
                XmlAttribute owner_attr = xmlDoc.CreateAttribute("owner_id");
                owner_attr.Value = contact_owner.ToString();
                xmlNode.Attributes.Append(owner_attr);
            }
            XmlAttribute ptype_attr = xmlDoc.CreateAttribute("type");
            ptype_attr.Value = ((int)personType).ToString();
            xmlNode.Attributes.Append(ptype_attr);
            XmlAttribute firstname_attr = xmlDoc.CreateAttribute("firstname");
            firstname_attr.Value = firstname;
            xmlNode.Attributes.Append(firstname_attr);
            XmlAttribute middlename_attr = xmlDoc.CreateAttribute("middlename");
            middlename_attr.Value = middlename;
            xmlNode.Attributes.Append(middlename_attr);
            XmlAttribute suffix_attr = xmlDoc.CreateAttribute("suffix");
            suffix_attr.Value = suffix;
            xmlNode.Attributes.Append(suffix_attr);
            XmlAttribute title_attr = xmlDoc.CreateAttribute("title");
            title_attr.Value = title;
            xmlNode.Attributes.Append(title_attr);
            XmlAttribute lastname_attr = xmlDoc.CreateAttribute("lastname");
            lastname_attr.Value = surname;
            xmlNode.Attributes.Append(lastname_attr);
            XmlAttribute email_attr = xmlDoc.CreateAttribute("email");
            email_attr.Value = email;
            xmlNode.Attributes.Append(email_attr);
            XmlAttribute image_attr = xmlDoc.CreateAttribute("image");
            image_attr.Value = image != null ? Convert.ToBase64String(image) : null;
            xmlNode.Attributes.Append(image_attr);
            XmlAttribute company_attr = xmlDoc.CreateAttribute("company");
            company_attr.Value = company;
            xmlNode.Attributes.Append(company_attr);
            XmlAttribute office_attr = xmlDoc.CreateAttribute("office");
            office_attr.Value = office;
            xmlNode.Attributes.Append(office_attr);
            XmlAttribute job_title_attr = xmlDoc.CreateAttribute("job_title");
            job_title_attr.Value = job_title;
            xmlNode.Attributes.Append(job_title_attr);
            XmlAttribute dept_attr = xmlDoc.CreateAttribute("department");
            dept_attr.Value = department;
            xmlNode.Attributes.Append(dept_attr);
        }

        /// <summary>
        /// Cached in a static field and built on first use. The extra types are passed so the
        /// serializer can handle those element types inside the collections.
        /// </summary>
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(person),
                    new Type[] { typeof(charge), typeof(bill), typeof(address), typeof(phone), typeof(jobLeg), typeof(jobSummary), typeof(chargeType), typeof(contact) }));
            }
        }

        /// <summary>
        /// The compressed flag must match the one given to Serialise, since compressed bytes are
        /// first expanded with GZipTest.GZipDecompress.
        /// </summary>
        public static person Deserialise(byte[] b, bool compressed)
        {
            MemoryStream m;
            if (compressed)
                m = new MemoryStream(GZipTest.GZipDecompress(b));
            else
                m = new MemoryStream(b);
            return (person)person.Serialiser.Deserialize(m); 
        }

        public static byte[] Serialise(person p, bool compressed)
        {
            MemoryStream m = new MemoryStream();
            // The whole XML document is written to memory first, and is only then GZip-compressed
            // when compressed is true.
            person.Serialiser.Serialize(m, p);

            byte[] ret;
            if (compressed)
                ret = GZipTest.GZipCompress(m.ToArray());
            else
                ret = m.ToArray();

            return ret;
        }

    }
}
