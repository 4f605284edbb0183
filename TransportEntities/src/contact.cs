/*
 * Represents a person record as a contact and writes its fields into XML attributes for saving. A
 * contact built with no arguments is marked New, and one built from a data row or a table
 * collection is marked Clean after the base person constructor has read it. The table-collection
 * form also reads the contact's jobs, charges and bills from fixed table positions. UpdateXml
 * fills one caller-supplied node per call, and the caller also supplies the owner id, which the
 * contact itself does not hold.
 */
using System;
using System.Data;
using System.Xml;

namespace TransportEntities
{
    [Serializable]
    public class contact : person
    {
        
        public contact(PersonType personType) : base(personType) { }
        public contact() 
        {
            savedState = EntitySavedState.New;
        }

        /// <summary>
        /// Clean is set after the base constructor has run, so this state replaces whatever the
        /// base set.
        /// </summary>
        public contact(DataRow drContact):base(drContact) 
        {
            savedState = EntitySavedState.Clean;
        }

        /// <summary>
        /// Tables are read by position: index 5 for jobs, 6 for charges and 7 for bills. The
        /// collection must hold at least eight tables or the indexer throws. Charges receives this
        /// contact as its owner.
        /// </summary>
        public contact(DataTableCollection dtcContact):base(dtcContact)
        {
            Jobs = new jobSummaries(dtcContact[5]);
            Charges = new charges(dtcContact[6], this);
            Bills = new bills(dtcContact[7]);
            savedState = EntitySavedState.Clean;
        }

       /// <summary>
       /// Each value becomes an attribute on xmlNode, and the node is not appended to xmlDoc here.
       /// owner_id comes from contact_owner, not from the contact. The type attribute is the
       /// integer PersonType value, so a Driver gives 2.
       /// </summary>
       public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc, Guid contact_owner)
        {
            XmlAttribute xmlAttributePersonId = xmlDoc.CreateAttribute("person_id");
            xmlAttributePersonId.Value = this.id.ToString();
            xmlNode.Attributes.Append(xmlAttributePersonId);

            XmlAttribute xmlAttributeOwnerId = xmlDoc.CreateAttribute("owner_id");
            xmlAttributeOwnerId.Value = contact_owner.ToString();
            xmlNode.Attributes.Append(xmlAttributeOwnerId);

            XmlAttribute xmlAttributeWebAddress = xmlDoc.CreateAttribute("web_address");
            xmlAttributeWebAddress.Value = this.WebAddress.ToString();
            xmlNode.Attributes.Append(xmlAttributeWebAddress);

            XmlAttribute xmlAttributeType = xmlDoc.CreateAttribute("type");
            xmlAttributeType.Value = ((int)this.PersonType).ToString();
            xmlNode.Attributes.Append(xmlAttributeType);

            XmlAttribute xmlAttributeFirstname = xmlDoc.CreateAttribute("firstname");
            xmlAttributeFirstname.Value = this.Firstname;
            xmlNode.Attributes.Append(xmlAttributeFirstname);

            XmlAttribute xmlAttributeMiddlename = xmlDoc.CreateAttribute("middlename");
            xmlAttributeMiddlename.Value = this.Middlename;
            xmlNode.Attributes.Append(xmlAttributeMiddlename);

            XmlAttribute xmlAttributeSuffix = xmlDoc.CreateAttribute("suffix");
            xmlAttributeSuffix.Value = this.Suffix;
            xmlNode.Attributes.Append(xmlAttributeSuffix);

            XmlAttribute xmlAttributeTitle = xmlDoc.CreateAttribute("title");
            xmlAttributeTitle.Value = this.Title;
            xmlNode.Attributes.Append(xmlAttributeTitle);

            XmlAttribute xmlAttributeLastname = xmlDoc.CreateAttribute("lastname");
            xmlAttributeLastname.Value = this.Surname;
            xmlNode.Attributes.Append(xmlAttributeLastname);

            XmlAttribute xmlAttributeEmail = xmlDoc.CreateAttribute("email");
            xmlAttributeEmail.Value = this.Email.ToString();
            xmlNode.Attributes.Append(xmlAttributeEmail);

            // The email_addres_2 and email_addres_3 attribute names are written exactly as
            // spelled, and readers of this XML must match them.
            XmlAttribute xmlAttributeEmail2 = xmlDoc.CreateAttribute("email_addres_2");
            xmlAttributeEmail2.Value = this.EmailTwo.ToString();
            xmlNode.Attributes.Append(xmlAttributeEmail2);

            XmlAttribute xmlAttributeEmail3 = xmlDoc.CreateAttribute("email_addres_3");
            xmlAttributeEmail3.Value = this.EmailThree.ToString();
            xmlNode.Attributes.Append(xmlAttributeEmail3);

            XmlAttribute xmlAttributeImage = xmlDoc.CreateAttribute("image");
            xmlAttributeImage.Value = this.Image != null ? System.Text.Encoding.Unicode.GetString(this.Image, 0, this.Image.Length) : null;
            xmlAttributeImage.Value = null;
            xmlNode.Attributes.Append(xmlAttributeImage);

            XmlAttribute xmlAttributeCompany = xmlDoc.CreateAttribute("company");
            xmlAttributeCompany.Value = this.Company;
            xmlNode.Attributes.Append(xmlAttributeCompany); 
            
            XmlAttribute xmlAttributeOffice = xmlDoc.CreateAttribute("office");
            xmlAttributeOffice.Value = this.Office;
            xmlNode.Attributes.Append(xmlAttributeOffice);

            XmlAttribute xmlAttributeJobTitle = xmlDoc.CreateAttribute("job_title");
            xmlAttributeJobTitle.Value = this.JobTitle;
            xmlNode.Attributes.Append(xmlAttributeJobTitle);

            XmlAttribute xmlAttributeDepartment = xmlDoc.CreateAttribute("department");
            xmlAttributeDepartment.Value = this.Department;
            xmlNode.Attributes.Append(xmlAttributeDepartment);

            // The deleted flag is written as "1" or "0", unlike the address addressbook flag,
            // which is written as True or False.
            XmlAttribute xmlAttributeDeleted = xmlDoc.CreateAttribute("person_deleted");
            xmlAttributeDeleted.Value = this.deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlAttributeDeleted);

        }

    }
}
