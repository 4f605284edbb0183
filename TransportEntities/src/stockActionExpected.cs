/*
 * An expected stock count for one stock type within a stock action, loaded from a row and written
 * back as XML attributes. Only the ExpectedCount setter flags the entity as changed. scount is
 * neither read from the row nor written to XML.
 */
using System;
using System.Xml;

namespace TransportEntities
{
    [Serializable]
    public class stockActionExpected : entity
    {
        #region Declarations
        public Guid StockType;
         string cnumber;
        public int scount;
        Guid actionId;
        int ecount;
        #endregion

        #region Constructors
        /// <summary>
        /// Sets empty Guids, an empty client number and zero counts, so every field has a value
        /// before the row constructor fills it.
        /// </summary>
        public stockActionExpected()
        {
            StockType = Guid.Empty;
            actionId = Guid.Empty;
            cnumber = string.Empty;
            ecount = 0;
            scount = 0;
        }

        /// <summary>
        /// Chains to the default constructor, so scount stays 0. The row's key column is
        /// stock_action_expected_type_id, and expected_count must hold an int or the cast throws.
        /// </summary>
        public stockActionExpected(System.Data.DataRow dr)
            :this()
        {
            id = (Guid)dr["stock_action_expected_type_id"];
            StockType = (Guid)dr["stock_type_id"];
            actionId = (Guid)dr["stock_action_id"];
            cnumber = dr["client_number"].ToString();
            ecount = (int)dr["expected_count"];
        }
        #endregion

        #region get set

        public string ClientNumber
        {
            get { return cnumber; }
            set { cnumber = value; }
        }

        public int StockCount
        {
            get { return scount; }
            set { scount = value; }
        }


        public Guid ActionId
        {
            get { return actionId; }
            set { actionId = value; }
        }

        /// <summary>
        /// Stores the value and then calls updated(); the other setters change their fields without
        /// calling it.
        /// </summary>
        public int ExpectedCount
        {
            get { return ecount; }
            set
            {
                ecount = value;
                updated();
            }
        }

        /// <summary>
        /// Resolved from the cached lookups on each read, with StockType as the key.
        /// </summary>
        public String StockTypeDesc
        {
            get { return cache.Lookups.GetLookupTypeValue(StockType).Name; }
        }

        #endregion


        #region IXMLUpdateable Members

        /// <summary>
        /// Writes five attributes named like the row columns, so the output matches what the row
        /// constructor reads; StockCount is left out.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xmlId = xmlDoc.CreateAttribute("stock_action_expected_type_id");
            xmlId.Value = id.ToString();
            xmlNode.Attributes.Append(xmlId);

            XmlAttribute xmlActionId = xmlDoc.CreateAttribute("stock_action_id");
            xmlActionId.Value = actionId.ToString();
            xmlNode.Attributes.Append(xmlActionId);

            XmlAttribute xmlStockType = xmlDoc.CreateAttribute("stock_type_id");
            xmlStockType.Value = StockType.ToString();
            xmlNode.Attributes.Append(xmlStockType);

            XmlAttribute xmlClientNumber = xmlDoc.CreateAttribute("client_number");
            xmlClientNumber.Value = ClientNumber.ToString();
            xmlNode.Attributes.Append(xmlClientNumber);

            XmlAttribute xmlExpectedCount = xmlDoc.CreateAttribute("expected_count");
            xmlExpectedCount.Value = ExpectedCount.ToString();
            xmlNode.Attributes.Append(xmlExpectedCount);

        }
        #endregion
    }
}
