/*
 * Holds one named application value as a string and moves it between a data row and XML
 * attributes. The DataRow constructor and UpdateXml use the same three names (app_dataId,
 * app_value, app_value_name), so a row read in can be written back as attributes on a node. Typed
 * properties reinterpret the single stored string as a bool, Guid, int or decimal for binding.
 */
using System;
using System.Data;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.SqlServer.Server;
using System.Data.SqlTypes;


namespace TransportEntities
{
	[Serializable]
    public class applicationInfo : entity
	{
		public applicationInfo()
		{
        }
        /// <summary>
        /// Null columns become empty strings or Guid.Empty; the id column is read as text and
        /// parsed, so it must hold a Guid in string form.
        /// </summary>
        public applicationInfo(DataRow drApp)
        {
            this._appValue = (drApp["app_value"] != DBNull.Value ? drApp["app_value"].ToString() : string.Empty);
            this._appValueName = (drApp["app_value_name"] != DBNull.Value ? drApp["app_value_name"].ToString() : string.Empty);
            this.Id = (drApp["app_dataId"] != DBNull.Value ? new Guid(drApp["app_dataId"].ToString()) : System.Guid.Empty);
        }
        string _appValueName = "";
        string _appValue = "";

        public string AppValueName
        {
            get
            {
                return _appValueName;
            }
            set
            {
                _appValueName = value;
            }
        }
        public string AppValue
        {
            get
            {
                return _appValue;
            }
            set
            {
                _appValue = value;
            }
        }

        ////This get, set to help with data binding

        [XmlIgnore()]
        public bool AppBoolValue
        {
            // Only the exact string "1" reads as true; "0", "true" and empty all read as false.
            get { return _appValue == "1"; }
            set { _appValue = (value ? "1" : "0"); }
        }

        [XmlIgnore()]
        public Guid AppIdValue
        {
            // Parses on every read, so an empty or non-Guid value throws rather than defaulting.
            get { return new Guid(_appValue ); }
            set { _appValue = value.ToString(); }
        }

        [XmlIgnore()]
        public int AppIntValue
        {
            // An empty value throws here; "42" reads as 42.
            get { return int.Parse(_appValue); }
            set { _appValue = value.ToString(); }
        }

        [XmlIgnore()]
        public decimal AppDecimalValue
        {
            get { return decimal.Parse(_appValue); }
            set { _appValue = value.ToString(); }
        }

        public void UpdateXml(System.Xml.XmlNode xmlNode, System.Xml.XmlDocument xmlDoc)
        {
            XmlAttribute xmlId = xmlDoc.CreateAttribute("app_dataId");
            xmlId.Value = id.ToString();
            xmlNode.Attributes.Append(xmlId);

            XmlAttribute xmlAppValue = xmlDoc.CreateAttribute("app_value");
            xmlAppValue.Value = this._appValue;
            xmlNode.Attributes.Append(xmlAppValue);

            XmlAttribute xmlAppValueName = xmlDoc.CreateAttribute("app_value_name");
            xmlAppValueName.Value = this._appValueName;
            xmlNode.Attributes.Append(xmlAppValueName);
        }
	}

}
