/*
 * Keeps lookup records in an untyped list that always starts with an "Any" entry whose Id is
 * Guid.Empty, added by the parameterless constructor. The populate overloads replace the contents
 * from a DataTable, and LoadItems attaches lookupItem rows to their parent lookup or merges
 * lookups into cache.Lookups. Queries by type, Id, code or item description return a default "Any"
 * lookup rather than null when nothing matches. ToXML, ItemsToXML and SaveItems pick unsaved
 * entries for writing. The Serialise and Deserialise pair round-trip the whole list through
 * XmlSerializer, optionally gzipped.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.Xml.Serialization;
using System.Xml;
using System.IO;

namespace TransportEntities
{
    public class lookups:ArrayList
    {
        /// <summary>
        /// Set only by the typed constructor and not read by any code in this class.
        /// </summary>
        private lookupTypes type;
        /// <summary>
        /// Chains to the parameterless constructor first, so the "Any" entry exists before the type
        /// is stored.
        /// </summary>
        public lookups(lookupTypes type):this()
        {
            this.type = type;
        }
        /// <summary>
        /// The "Any" entry uses Guid.Empty as its Id, and GetLookupTypeValue(Guid.Empty) finds it
        /// that way.
        /// </summary>
        public lookups()
        {
            lookup item = new lookup();
            item.Name="Any";
            item.Description="Any";
            item.Id = Guid.Empty;
            this.Add(item);
        }
        public void populate(DataTable datatableLookups)
        {
            populate(datatableLookups, null);
        }
        /// <summary>
        /// Populate a lookup table.
        /// Deleted items in the table are filtered depending on include_deleted boolean
        /// NULL means show all
        /// FALSE means don't show deleted items
        /// and TRUE means show all items
        /// </summary>
        /// <example>account numbers use null
        /// journals use FALSE to filter deleted ones</example>
        /// <param name="datatableLookups"></param>
        /// <param name="include_deleted"></param>
        public void populate(DataTable datatableLookups, bool? include_deleted)
        {
            // Clearing first also drops the constructor's "Any" entry, so a populated list holds
            // only table rows.
            this.Clear();
            foreach(DataRow row in datatableLookups.Rows)
            {
                lookup t = new lookup(row);
                //check if we want to display this item
                if (include_deleted!=null && !((bool)include_deleted))
                {
                    if (!t.Deleted)
                    {
                        this.Add(t);
                    }
                }
                else
                {//NULL or true...show all items in this version
                    this.Add(t);
                }
            }
        }
        /// <summary>
        /// Works on the shared cache.Lookups, not on this instance, removing what
        /// GetLookupTypeValue finds for each incoming Id before adding the incoming lookup.
        /// </summary>
        public void LoadItems(lookups l)
        {
            foreach(lookup li in l)
            {
                if (cache.Lookups.GetLookupTypeValue(li.Id) != null) cache.Lookups.Remove(cache.Lookups.GetLookupTypeValue(li.Id));
                cache.Lookups.Add(li);
            }
        }
        /// <summary>
        /// Each row is attached to the lookup whose Id equals the row's LookupId. When none
        /// matches, GetLookupTypeValue hands back a fresh default lookup that is not in this list,
        /// so that item does not appear here.
        /// </summary>
        public void LoadItems(DataTable dt, bool? include_deleted)
        {
            foreach(DataRow row in dt.Rows)
            {
                lookupItem t = new lookupItem(row);
                //check if we want to display this item
                if (include_deleted!=null && !((bool)include_deleted))
                {
                    if (!t.Deleted)
                    {
                        this.GetLookupTypeValue(t.LookupId).Items.Add(t);
                    }
                }
                else
                {//NULL or true...show all items in this version
                    this.GetLookupTypeValue(t.LookupId).Items.Add(t);
                }
            }
        }
        public ArrayList GetLookupTypeValues(lookupTypes lookupType)
        {
            return GetLookupTypeValues(lookupType, null, null);
        }
        public ArrayList GetLookupTypeValues(lookupTypes lookupType, bool? include_deleted)
        {
            return GetLookupTypeValues(lookupType, include_deleted, null);
        }
        /// <summary>
        /// Same filter rule as populate: only include_deleted == false removes deleted entries.
        /// With includeAny true, the "Any" lookup from GetLookupTypeValue(Guid.Empty) is appended
        /// last, after the typed matches.
        /// </summary>
        public ArrayList GetLookupTypeValues(lookupTypes lookupType, bool? include_deleted, bool? includeAny)
        {
            ArrayList ret = new ArrayList();
            foreach (lookup item in this)
            {
                if (item.Type == lookupType)
                {
                    if (include_deleted!=null && !((bool)include_deleted))
                    {
                        if (!item.Deleted){
                            ret.Add(item);
                        }
                    }else{
                        ret.Add(item);
                    }
                }
            }
            if (includeAny != null && (bool)includeAny) ret.Add(GetLookupTypeValue(Guid.Empty));
            return ret;
        }
        /// <summary>
        /// Returns the first lookup owning an item with both this description and this item type.
        /// If none does, it returns a new empty lookup, never null.
        /// </summary>
        public lookup GetByItemsDescription(String s, lookupItemType lit)
        {
            foreach (lookup lk in this)
            {
                if (lk.Items.Find(lki => lki.Description == s && lki.Type == lit) != null)
                {
                    return lk;
                }
            }
            return new lookup();
        }
        /// <summary>
        /// If no entry has this Id, the result is a new lookup with Id Guid.Empty, Description
        /// "Any" and empty Code. Callers can tell a miss only by checking for Guid.Empty.
        /// </summary>
        public lookup GetLookupTypeValue(Guid Id)
        {
            lookup ret = new lookup();
            ret.Id = Guid.Empty;
            ret.Description = "Any";
            ret.Code = String.Empty;
            foreach(lookup item in this)
            {
                if (item.Id == Id)
                {
                    return item;
                }
            }
            return ret;
        }
        /// <summary>
        /// Code comparison is exact and case-sensitive; a miss returns the same kind of default
        /// "Any" lookup as the Id overload.
        /// </summary>
        public lookup GetLookupTypeValue(String code)
        {
            lookup ret = new lookup();
            ret.Id = Guid.Empty;
            ret.Description = "Any";
            ret.Code = String.Empty;
            foreach (lookup item in this)
            {
                if (item.Code == code)
                {
                    return item;
                }
            }
            return ret;
        }      
        public String ToXML(bool save)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<lookups></lookups>");
            foreach (lookup l in this)
            {
                // The Guid.Empty "Any" entry is never written. Other entries are written when
                // unsaved, or always when save is true.
                if ((!(l.Saved)||save) && l.Id != Guid.Empty)
                {
                    XmlNode xmlNode = xmlDoc.CreateNode(
                        XmlNodeType.Element,  //The type of node to create.
                        "lookup",             //The name we give the node.
                        "");                  //The namespace we give the node.
                    //add stuff to the node.
                    l.UpdateXml(xmlNode, xmlDoc);
                    xmlDoc.DocumentElement.AppendChild(xmlNode);
                }
            }
            return xmlDoc.OuterXml;
        }
        /// <summary>
        /// Items from all lookups are flattened into one lookupitems element. Unlike ToXML, no
        /// Guid.Empty check is made here.
        /// </summary>
        public String ItemsToXML(bool save)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml("<lookupitems></lookupitems>");
            foreach (lookup l in this)
            {
                foreach (lookupItem li in l.Items)
                {
                    if (!li.Saved || save)
                    {
                        XmlNode xmlNode = xmlDoc.CreateNode(
                            XmlNodeType.Element,  //The type of node to create.
                            "lookupitem",             //The name we give the node.
                            "");                  //The namespace we give the node.
                        //add stuff to the node.
                        li.UpdateXml(xmlNode, xmlDoc);
                        xmlDoc.DocumentElement.AppendChild(xmlNode);
                    }
                }
            }
            return xmlDoc.OuterXml;
        }
        public lookups SaveItems()
        {
            // The new list starts with its own "Any" entry from the parameterless constructor, so
            // the result is never empty.
            lookups toSave = new lookups();
            foreach (lookup tempLookup in this) {
                if (!tempLookup.Saved) toSave.Add(tempLookup);
            }
            return toSave;
        }
        #region Serialisation
        private static XmlSerializer serialiser;
        [XmlIgnore]
        public static XmlSerializer Serialiser
        {
            // Built on first use and then reused; lookup and lookupItem are passed as extra types
            // so the untyped list elements can be written and read.
            get { return serialiser ?? (serialiser = new XmlSerializer(typeof(lookups), new Type[] { typeof(lookup), typeof(lookupItem) })); }
        }
        public static lookups Deserialise(byte[] b, bool compressed)
        {
            // Decompression happens before the stream is built, so the serializer always reads
            // plain XML.
            if(compressed)
                b = GZipTest.GZipDecompress(b);
            using(MemoryStream ms = new MemoryStream(b))
            {
                lookups lookups = (lookups)Serialiser.Deserialize(ms);
                // The constructor's own "Any" entry goes when the bytes held one too.
                if (lookups.Count > 1 && ((lookup)lookups[1]).Id == Guid.Empty) lookups.RemoveAt(0);
                    return lookups;
            }
        }

        /// <summary>
        /// The XML is fully written and copied out before the optional gzip step, so compression
        /// applies to the complete document.
        /// </summary>
        public static byte[] Serialise(lookups l, bool compressed)
        {
            byte []b;
            using (MemoryStream ms = new MemoryStream())
            {
                Serialiser.Serialize(ms, l);
                b = ms.ToArray();
            }
            if (compressed)
                b = GZipTest.GZipCompress(b);
            return b;
        }
        #endregion

    }

    /// <summary>
    /// Orders lookups based on their description
    /// </summary>
    public class lookupDescriptionOrder : IComparer
    {
        int IComparer.Compare(Object x, Object y)
        {
            // Orders by Description, ignoring case. Both arguments must be lookups, because
            // anything else makes the as-cast null and the property access throw.
            return (new CaseInsensitiveComparer()).Compare((x as lookup).Description, (y as lookup).Description);
        }
    }
}
