/*
 * Holds one person's phones in a private ArrayList and exposes them as an ICollection with typed
 * indexing. The owner given at construction is used when GetPhoneType has to create a missing
 * phone, which takes the owner's Id. Changed and ToXML read each phone's saved state to report or
 * send pending edits.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TransportEntities
{
    [Serializable]
    public class phones : System.Collections.ICollection
    {
        System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
        private person owner;

        public phones()
        {
        }

        public phones(person owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Chains to the owner constructor first, so the owner is set before any rows are loaded.
        /// </summary>
        public phones(DataTable datatablePhones, person owner)
            : this(owner)
        {
            foreach (DataRow dr in datatablePhones.Rows)
            {
                arrayList.Add(new phone(dr));
            }
        }
        /// <summary>
        /// Adds each phone's Clone() result rather than the original instance.
        /// </summary>
        public void Copy(phones oldPhones)
        {
            foreach (phone oldPhone in oldPhones)
                Add(oldPhone.Clone());
        }
        public phone this[int index]
        {
            get
            {
                return (phone)arrayList[index];
            }
            set
            {
                arrayList[index] = value;
            }
        }

        #region ICollection Members

        public void CopyTo(Array array, int index)
        {
            arrayList.CopyTo(array, index);
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return arrayList.GetEnumerator();
        }

        public void Add(phone newPhone)
        {
            arrayList.Add(newPhone);
        }

        /// <summary>
        /// Returns the first phone whose type matches the case-insensitively parsed name; otherwise
        /// it creates, stores and returns a new phone for the owner, so a successful call always
        /// yields a phone that is in the list. An unknown name makes Enum.Parse throw, and with no
        /// owner the creation fails on owner.Id.
        /// </summary>
        public phone GetPhoneType(string type)
        {
            foreach (phone p in arrayList)
            {
                if (p.PhoneType == (PhoneType)Enum.Parse(typeof(PhoneType), type,true))
                    return p;
            }

            int i = arrayList.Add(new phone((PhoneType)Enum.Parse(typeof(PhoneType), type, true),owner.Id));
            return arrayList[i] as phone;
        }

        /// <summary>
        /// Only phones whose Saved flag is false are written.
        /// </summary>
        public string ToXML()
        {
            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            xdoc.LoadXml("<phones></phones>");

            System.Xml.XmlNode xmlNode;
            foreach (phone p in arrayList)
            {
                if (!p.Saved)
                {
                    xmlNode = xdoc.CreateNode(System.Xml.XmlNodeType.Element, "phone", "");
                    p.UpdateXml(xmlNode, xdoc);
                    xdoc.DocumentElement.AppendChild(xmlNode);
                }
            }

            return xdoc.OuterXml;
        }

        #endregion
        /// <summary>
        /// True if any phone is not Clean; an empty collection gives false.
        /// </summary>
        [XmlIgnore]
        public bool Changed
        {
            get
            {
                foreach (phone p in this)
                {
                    if (p.SavedState != EntitySavedState.Clean)
                        return true;
                }
                return false;
            }
        }

        #region ICollection Members


        public int Count
        {
            get { return arrayList.Count; }
        }

        /// <summary>
        /// Hands out the collection itself as the lock object; no member here takes that lock.
        /// </summary>
        public Object SyncRoot
        {
            get { return this; }
        }

        public bool IsSynchronized
        {
            get { return false; }
        }

        #endregion
    }
}
