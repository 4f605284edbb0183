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

        public contact(DataRow drContact):base(drContact) 
        {
            savedState = EntitySavedState.Clean;
        }

        public contact(DataTableCollection dtcContact):base(dtcContact)
        {
            Jobs = new jobSummaries(dtcContact[5]);
            Charges = new charges(dtcContact[6], this);
            Bills = new bills(dtcContact[7]);
            savedState = EntitySavedState.Clean;
        }

       public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc, Guid contact_owner)
        {
            XmlAttribute xmlAttribute1 = xmlDoc.CreateAttribute("person_id");
            xmlAttribute1.Value = this.id.ToString();
            xmlNode.Attributes.Append(xmlAttribute1);

            XmlAttribute xmlAttribute2 = xmlDoc.CreateAttribute("owner_id");
            xmlAttribute2.Value = contact_owner.ToString();
            xmlNode.Attributes.Append(xmlAttribute2);

            XmlAttribute xmlAttribute3 = xmlDoc.CreateAttribute("web_address");
            xmlAttribute3.Value = this.WebAddress.ToString();
            xmlNode.Attributes.Append(xmlAttribute3);

            XmlAttribute xmlAttribute8 = xmlDoc.CreateAttribute("type");
            xmlAttribute8.Value = ((int)this.PersonType).ToString();
            xmlNode.Attributes.Append(xmlAttribute8);

            XmlAttribute xmlAttribute9 = xmlDoc.CreateAttribute("firstname");
            xmlAttribute9.Value = this.Firstname;
            xmlNode.Attributes.Append(xmlAttribute9);

            XmlAttribute xmlAttribute11 = xmlDoc.CreateAttribute("middlename");
            xmlAttribute11.Value = this.Middlename;
            xmlNode.Attributes.Append(xmlAttribute11);

            XmlAttribute xmlAttribute12 = xmlDoc.CreateAttribute("suffix");
            xmlAttribute12.Value = this.Suffix;
            xmlNode.Attributes.Append(xmlAttribute12);

            XmlAttribute xmlAttribute13 = xmlDoc.CreateAttribute("title");
            xmlAttribute13.Value = this.Title;
            xmlNode.Attributes.Append(xmlAttribute13);

            XmlAttribute xmlAttribute14 = xmlDoc.CreateAttribute("lastname");
            xmlAttribute14.Value = this.Surname;
            xmlNode.Attributes.Append(xmlAttribute14);

            XmlAttribute xmlAttribute15 = xmlDoc.CreateAttribute("email");
            xmlAttribute15.Value = this.Email.ToString();
            xmlNode.Attributes.Append(xmlAttribute15);

            XmlAttribute xmlAttribute20 = xmlDoc.CreateAttribute("email_addres_2");
            xmlAttribute20.Value = this.EmailTwo.ToString();
            xmlNode.Attributes.Append(xmlAttribute20);

            XmlAttribute xmlAttribute21 = xmlDoc.CreateAttribute("email_addres_3");
            xmlAttribute21.Value = this.EmailThree.ToString();
            xmlNode.Attributes.Append(xmlAttribute21);

            XmlAttribute xmlAttribute22 = xmlDoc.CreateAttribute("image");
            xmlAttribute22.Value = this.Image != null ? System.Text.Encoding.Unicode.GetString(this.Image, 0, this.Image.Length) : null;
            xmlAttribute22.Value = null;
            xmlNode.Attributes.Append(xmlAttribute22);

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

            XmlAttribute xmlAttributeDeleted = xmlDoc.CreateAttribute("person_deleted");
            xmlAttributeDeleted.Value = this.deleted ? "1" : "0";
            xmlNode.Attributes.Append(xmlAttributeDeleted);

        }

    }
}
