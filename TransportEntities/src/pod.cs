/*
 * A proof-of-delivery record holding a number, name, time, image bytes, owner id, and owner and
 * pod types, created with defaults or loaded from a DataRow. The Date and Time setters each
 * replace one half of podTime, keep the other half, and then call updated(); the plain PODTime
 * setter does not call it. Serialise and Deserialise convert the record to and from XML bytes with
 * optional gzip.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using System.Data;

namespace TransportEntities
{
    [Serializable]
    public class pod : entity
    {
        private string podNumber;
        private string podName;
        private DateTime podTime;
        private byte[] podImage;
        private PODOwnerType podOwnerType;
        private PODType podType;
        private string filename;
        private Guid ownerid;
        
        public pod()
        {
            savedState = EntitySavedState.New;
            podTime = DateTime.Now;
            PODName = "Enter Name";
            podOwnerType = PODOwnerType.Unknown;
            podType = PODType.Unknown;
            filename = string.Empty;
        }

        /// <summary>
        /// A null image stays null, a null time becomes DateTime.MinValue, and a null owner type or
        /// pod type becomes Unknown. pod_type is read through its string form with int.Parse, while
        /// pod_owner_type is unboxed straight to the enum. pod_id has no null check, so that column
        /// must hold a Guid.
        /// </summary>
        public pod(DataRow drPOD)
        {
            podImage = drPOD["pod_image"] == DBNull.Value ? null : (byte[])drPOD["pod_image"];
            podName = drPOD["pod_name"].ToString();
            filename = drPOD["filename"].ToString();
            id = (Guid)drPOD["pod_id"];
            podNumber = drPOD["pod_number"].ToString();
            podTime = drPOD["pod_time"] == DBNull.Value ? DateTime.MinValue : (DateTime)drPOD["pod_time"];
            podOwnerType = drPOD["pod_owner_type"] == DBNull.Value ? PODOwnerType.Unknown : (PODOwnerType)drPOD["pod_owner_type"];
            podType = drPOD["pod_type"] == DBNull.Value ? PODType.Unknown : (PODType)int.Parse(drPOD["pod_type"].ToString());
            ownerid = drPOD["owner_id"] == DBNull.Value ? Guid.Empty : (Guid)drPOD["owner_id"];
        }

        public string PODName { get { return podName; } set { podName = value; } }
        public string PODNumber { get { return podNumber; } set { podNumber = value; } }
        public string Filename { get { return filename; } set { filename = value; } }
        public Guid OwnerID { get { return ownerid; }  set { ownerid = value; } }
        public PODOwnerType OwnerType { get { return podOwnerType; } set { podOwnerType = value; } }
        public PODType PodType { get { return podType; } set { podType = value; } }
        public DateTime PODTime { get { return podTime; } set { podTime = value; } }
        public DateTime Date
        {
            get { return podTime; }
            set
            {
                // Rebuilds the value by formatting the new date and the old time as short strings
                // and parsing them back in the current culture. Where the short time format omits
                // seconds, a podTime of 14:35:20 comes back as 14:35.
                podTime = DateTime.Parse(value.ToShortDateString() + " " + podTime.ToShortTimeString());
                updated();
            }
        }
        public DateTime Time
        {
            get { return podTime; }
            set
            {
                podTime = DateTime.Parse(podTime.ToShortDateString() + " " + value.ToShortTimeString());
                updated();
            }
        }

        public byte[] PODImage { get { return podImage; } set { podImage = value; } }

        public static pod Deserialise(byte[] b, Boolean compressed)
        {
            if (compressed) b = GZipTest.GZipDecompress(b);

            using (MemoryStream ms = new MemoryStream(b))
            {
                return (pod)Serialiser.Deserialize(ms);
            }
        }
        public static byte[] Serialise(pod p, Boolean compressed)
        {
            byte[] b;

            using (MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, p);
                b = ms.ToArray();
            }

            if (compressed) b = GZipTest.GZipCompress(b);

            return b;
        }
        /// <summary>
        /// A new XmlSerializer is created on every access, unlike the cached serializers in the
        /// collection and login types.
        /// </summary>
        [XmlIgnore]
        public static XmlSerializer Serialiser { get { return new XmlSerializer(typeof(pod)); } }
    }
}
