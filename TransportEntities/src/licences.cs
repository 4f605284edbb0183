/*
 * Holds licence entities that can be loaded from XML bytes or from a data table. SetNewLicences
 * compares keys with an earlier list and marks new licences Dirty. ToXML writes those that are not
 * Saved for upload. UserCount totals seats across licences that are still active. Serialise and
 * Deserialise convert the list to and from XML bytes, optionally gzip-compressed.
 */
using System;
using System.IO;
using System.Data;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Collections;

namespace TransportEntities
{
	public class licences : System.Collections.ArrayList
    {
        public licences()
		{ }

        /// <summary>
        /// The bytes must be uncompressed XML; they are deserialised into a separate list whose
        /// items are copied in, because a constructor cannot replace its own instance.
        /// </summary>
        public licences(byte[] bLicences)
        {
			XmlSerializer xs = new XmlSerializer(typeof(licences), new Type[] { typeof(licence) });
            MemoryStream ms = new MemoryStream(bLicences);
            TransportEntities.licences le = (TransportEntities.licences)xs.Deserialize(ms);
            this.AddRange(le);
        }

        public licences(DataTable datatableLicences)
        {
            foreach (DataRow dr in datatableLicences.Rows)
            {
                this.Add(new TransportEntities.licence(dr));
            }
        }

        /// <summary>
        /// model a merge so that the uploaded licences are updated back on the server
        /// </summary>
        public void SetNewLicences(licences oldLicence)
        {
            // A licence whose Key appears nowhere in oldLicence is marked Dirty; licences with a
            // matching key keep their current state.
            bool found;
            foreach (licence l in this)
            {
                found = false;
                foreach (licence oldL in oldLicence)
                {
                    if (oldL.Key == l.Key) found = true;
                }
                if (!found) l.SavedState = EntitySavedState.Dirty;
            }
        }

        /// <summary>
        /// With three licences allowing the type, holding 5, 3 and 4 users, where the third has
        /// RemainingDays of -1, the result is 8.
        /// </summary>
        public int UserCount(Nullable<PersonType> type)
        {
            int i = 0;
            foreach (licence l in this)
            {
                if (l.AllowedPersonType(type) && l.RemainingDays > -1) i += l.UserCount;
            }
            return i;
        }

        public string ToXML()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<licences></licences>");
            foreach (licence l in this)
            {
                // Saved licences are skipped, so an all-saved list yields just an empty licences
                // root element.
                if (!l.Saved)
                {
                    XmlNode xn = xml.CreateNode(XmlNodeType.Element, "licence", "");
                    l.UpdateXml(xn, xml);
                    xml.DocumentElement.AppendChild(xn);
                }
            }
            return xml.OuterXml;
        }
        #region Serialise

        /// <summary>
        /// The same compressed flag must be passed to Deserialise when reading the bytes back.
        /// </summary>
        public byte[] Serialise(bool compressed)
        {
            byte[] arr = null;
            using (MemoryStream ms = new MemoryStream())
            {
                licences.Serialiser.Serialize(ms, this);
                arr = ms.ToArray();
                if (compressed)
                {
                    arr = GZipTest.GZipCompress(arr);
                }
            }
            return arr;
        }

		public static System.Xml.Serialization.XmlSerializer Serialiser
		{
            // Each access builds a new serializer, which registers licence as an extra type.
            get { return new XmlSerializer(typeof(licences), new Type[] { typeof(licence) }); }
        }

        public static licences Deserialise(byte[] b, bool compressed)
        {
            if (compressed) b = GZipTest.GZipDecompress(b);
            using (MemoryStream ms = new MemoryStream(b))
            {
                return (licences)licences.Serialiser.Deserialize(ms);
            }
        }
        #endregion
    }
}
