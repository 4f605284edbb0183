/*
 * A list of named application settings that is loaded from a DataTable, looked up by name with a
 * default supplied on demand, and moved as XML. Serialise and Deserialise send the whole list
 * through one shared XmlSerializer, with optional GZip, and both calls must be given the same
 * compressed flag. ToXML is separate: it writes only the entries whose Saved flag is false, each
 * through applicationInfo.UpdateXml. The static string fields at the end hold setting names.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Data;

namespace TransportEntities
{
    [Serializable]
    public class applicaionInfos : System.Collections.ArrayList
    {
		public applicaionInfos() : base()
        {
             
        }

        /// <summary>
        /// Builds one applicationInfo per row, in row order; an empty table gives an empty list.
        /// </summary>
        public applicaionInfos(System.Data.DataTable datatable)
        {
            foreach (System.Data.DataRow dr in datatable.Rows)
            {
                this.Add(new applicationInfo(dr));
            }
        }



        /// <summary>
        /// Searches the list in order with case-sensitive ordinal string equality and returns the
        /// first entry whose AppValueName matches, so a later duplicate is never reached. On a miss
        /// it creates an entry with a fresh Guid, the name and the supplied default, and appends
        /// it, so the list grows as a side effect. Example: the first GetByValueName("rounding",
        /// "2") on a list without that name adds an entry holding "2". A later
        /// GetByValueName("rounding", "5") returns that same entry, still holding "2", because the
        /// default applies only on a miss.
        /// </summary>
        public applicationInfo GetByValueName(string name, string defaulvalue)
        {
            foreach (applicationInfo appdata in this)
            {
                if (appdata.AppValueName == name)
                    return appdata;
            }

            applicationInfo ai = new applicationInfo();
            ai.Id = Guid.NewGuid();
            ai.AppValueName = name;
            ai.AppValue = defaulvalue;
            this.Add(ai);

            return ai;
        }

        #region Serialise
        /// <summary>
        /// Serialises this list to XML in memory, then gzips the bytes when compressed is true;
        /// Deserialise must be given the same flag.
        /// </summary>
        public byte[] Serialise(bool compressed)
        {
            byte[] saveData = null;
            using (MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, this);
                saveData = ms.ToArray();
                if (compressed)
                {
                    saveData = GZipTest.GZipCompress(saveData);
                }
            }

            return saveData;
        }

        /// <summary>
        /// Shared by all instances and built on first use; applicationInfo is listed as an extra
        /// type so the serializer knows the element type held in the untyped list.
        /// </summary>
        private static XmlSerializer serialiser;
        public static XmlSerializer Serialiser
        {
            get
            {
                return serialiser ?? (serialiser = new XmlSerializer(typeof(applicaionInfos), new Type[] { typeof(applicationInfo) }));
            }
        }

        /// <summary>
        /// Reverses Serialise: it decompresses first when compressed is true, then casts the
        /// XmlSerializer result back to this list type.
        /// </summary>
        public static applicaionInfos Deserialise(byte[] b, bool compressed)
        {

            if (compressed)
                b = GZipTest.GZipDecompress(b);
            using (System.IO.MemoryStream ms = new MemoryStream(b))
            {
                return (applicaionInfos)Serialiser.Deserialize(ms);
            }
        }

        /// <summary>
        /// Starts from an empty appdatas root and appends one appdata element for each entry whose
        /// Saved is false; if the list is empty or every entry is saved, only the bare root element
        /// is returned.
        /// </summary>
        public string ToXML()
        {
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml("<appdatas></appdatas>");

            XmlNode componentsNode;

            foreach (applicationInfo ai in this)
            {
                if (!ai.Saved)
                {
                    componentsNode = xmldoc.CreateNode(XmlNodeType.Element, "appdata", "");
                    ai.UpdateXml(componentsNode, xmldoc);
                    xmldoc.DocumentElement.AppendChild(componentsNode);
                }
            }

            return xmldoc.OuterXml;
        }

        #endregion

        #region constants

        /// <summary>
        /// Setting name strings; they are static fields rather than const, so any code can reassign
        /// them at run time.
        /// </summary>
        public static string ROUNDING = "rounding";

        public static string DECIMAL_PLACE = "decimalplace";

        public static string DISTANCE_ROUNDING = "distance_rounding";

        public static string DISTANCE_DECIMAL_PLACE = "distance_decimal_place";

        public static string DISTANCE_TYPE = "distance_type";

        public static string DEFAULT_COUNTRY = "default_country";

        public static string AVERAGE_SPEED = "average_speed";

        public static string MAP_CONTROL = "map_control";

        public static string MAP_OPTIMISE_TYPE = "routetype";

        public static string WAGE_NUMBER = "wage_number";

        public static string DB_VERSION = "db_version";

        public static string INVOICE_NUMBER = "invoice_number";

        public static string JOB_REF = "job_reference";

        public static string JOB_BOX_REF = "job_box_reference";

        public static string COMPANY_PERSON_ID = "company_person_id";

        public static string SYSTEM_TYPE = "system_type";

        public static string APP_KEY = "app_key";

        public static string WEB_APP_KEY = "web_app_key";

        public static string INVOICE_TEXT = "invoiceText";

        public static string INVOICE_REPORT = "invoiceReport";

		
		public static string HIGHLIGHT_UNASSIGNED = "highlightunassigned";		

        public static string EMAIL_SERVER = "email_server";

        public static string EMAIL_USER = "email_user";

        public static string EMAIL_PWD = "email_pwd";

        public static string EMAIL_SYNC = "email_sync";

        public static string MONITOR_LEAD_HOURS = "monitor_lead_hours";
        
        public static string MONITOR_ELAPSED_HOURS = "monitor_elapsed_hours";

        public static string AUTO_ASSIGN_JOB_DISTANCE_COSTS = "assign_distance_costs";

        public static string AUTO_ASSIGN_JOB_DISTANCE_DRIVER_COSTS = "assign_distance_driver_costs";

        public static string AUTO_SAVE_POD_WEBSITE = "save_pod_to_website";

        public static string SHOW_LAST_LEG = "show_last_leg";

        public static string ADV_BK_HRS = "adv_bk_hrs";

        public static string POSTCODE_VALID = "postcode_valid";

        public static string APP_CULTURE = "app_culture";

        public static string APP_TIMEZONE = "app_timezone";

        public static string WEBSITE_URL = "website_url";

        public static string WEBSITE_USERNAME = "website_username";

        public static string WEBSITE_PASSWORD = "website_password";

        public static string SMS_USERNAME = "sms_username";

        public static string SMS_ACCOUNT = "sms_account";

        public static string SMS_PASSWORD = "sms_password";

        public static string WEBSITE_CASH = "web_cash_client";
        
        public static string WEBSITE_DB = "web_db";

        public static string WEBSITE_SMTP = "smtp_server";

        public static string WEBSITE_EMAIL = "website_email";

        public static string WEBSITE_ENABLED = "website_enabled";

        public static string WEBSITE_SHOW_SERVICE = "website_show_service";

        public static string WEBSITE_SHOW_FIRSTLEG = "website_show_firstleg";

        public static string WEBSITE_SHOW_SIGNATURES = "website_show_signatures";

        public static string WEBSITE_SHOW_INPROGRESS = "website_show_inprogress";

        public static string PAYMENT_PROVIDER_URL = "payment_provider_url";

        public static string PAYMENT_PROVIDER_ID = "payment_provider_id";

        public static string PAYMENT_PROVIDER_TEST = "payment_provider_test";

        public static string PAYMENT_PROVIDER_CUR = "payment_provider_cur";

        public static string PAYMENT_PROVIDER = "payment_provider";

        public static string MESSAGE_PORT = "message_port";

        public static string MESSAGE_IP = "message_ip";

        /// <summary>
        /// Holds a {0} placeholder for string.Format, e.g. string.Format(BOOKED_ROUTE, 3) gives
        /// "booked_route3".
        /// </summary>
        public static string BOOKED_ROUTE = "booked_route{0}";

        public static string TRANSFER = "transfer";

        public static string REGISTERED_USERNAME = "registered_username";

        #endregion
    }
}
