/*
 * Keeps payment providers, one per row of a DataTable, and serialises them as payment_provider
 * elements under a single payment_providers root.
 */
using System.Collections;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
namespace TransportEntities
{
	public class paymentProviders:ArrayList
	{
		public paymentProviders(){}
		public paymentProviders(DataTable datatablepaymentProvider)
		{
			foreach(DataRow provider in datatablepaymentProvider.Rows)
			{
				this.Add(new paymentProvider(provider));
			}
		}

        [XmlIgnore]
		public paymentProvider Default
		{
			get
			{
				// Reading Default on an empty list adds a blank provider, so the getter changes
				// the list's Count.
				if(this.Count==0)this.Add(new paymentProvider());
				return this[0] as paymentProvider;
			}
		}

		public string ToXML()
		{
			XmlDocument xmlDoc=new XmlDocument();

			xmlDoc.LoadXml("<payment_providers></payment_providers>");

			foreach(paymentProvider provider in this)
			{
				XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.Element, "payment_provider", "");
				// Each provider writes its own attributes onto its new element.
				provider.UpdateXml(xmlNode, xmlDoc);
				xmlDoc.DocumentElement.AppendChild(xmlNode);
			}

			return xmlDoc.OuterXml;
		}
	}
}
