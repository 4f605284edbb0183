/*
 * Represents a text note attached to an owning entity and to a master entity, both held as Guids,
 * together with the owner's type name. Notes created in code start in the New saved state with a
 * fresh id, while notes loaded from a DataRow start Clean, and most setters call updated() so
 * edits mark the note as changed. UpdateXml writes the stored fields as attributes onto a
 * caller-supplied element.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using System.Xml;

namespace TransportEntities
{
    [Serializable]
    public class note : entity
    {

        private Guid ownerId;  //this will be table you want, so clientid, warehouse id, vehicle id, driver id , job id, client document_id
        private Guid masterId; //always job id for warehouse notes
        private string noteText;
        private string ownerType;
        private DateTime created;
        private DateTime edited;
        private NoteType noteType;    

        public note()
        {
            // Every note built in code, including through the two entity-based constructors that
            // chain here, gets a new Guid and starts as New with type System.
            savedState = EntitySavedState.New;
            id = Guid.NewGuid();
            this.noteType = NoteType.System;
        }

        /// <summary>
        /// this(obj) runs first and sets both ids to obj's Id; the body then replaces masterId with
        /// mobj's Id. Both arguments must be entity instances or the casts throw
        /// InvalidCastException.
        /// </summary>
        public note(object obj, object mobj)
            : this(obj)
        {
            this.masterId = ((entity)mobj).Id;
        }


        public note(object obj)
            : this()
        {
            this.ownerId = ((entity)obj).Id;
            this.masterId = ((entity)obj).Id;
            this.noteText = string.Empty;
            // Stores the owner's full type name, namespace included, as GetType().ToString()
            // returns it.
            this.ownerType = obj.GetType().ToString();
        }

        /// <summary>
        /// Does not chain to the parameterless constructor, so no new id is made: a null note_id
        /// leaves the id as Guid.Empty, and null dates default to the load time.
        /// </summary>
        public note(DataRow drNote)
        {
            this.ownerId = drNote["owner_id"] != System.DBNull.Value ? (Guid)drNote["owner_id"] : Guid.Empty;
            this.masterId = drNote["master_id"] != System.DBNull.Value ? (Guid)drNote["master_id"] : Guid.Empty;
            this.created = drNote["created_date"] != System.DBNull.Value ? (DateTime)drNote["created_date"] : DateTime.Now;
            this.edited = drNote["edited_date"] != System.DBNull.Value ? (DateTime)drNote["edited_date"] : DateTime.Now;
            this.noteText = drNote["note_text"] != System.DBNull.Value ? drNote["note_text"].ToString() : string.Empty;
            this.ownerType = drNote["owner_type"] != System.DBNull.Value ? drNote["owner_type"].ToString() : string.Empty;
            this.id = drNote["note_id"] != System.DBNull.Value ? (Guid)drNote["note_id"] : Guid.Empty;
            // A null type gives NoteType.System. A non-null value must unbox as an int-based
            // NoteType.
            this.noteType = drNote["type"] != System.DBNull.Value ? (NoteType)drNote["type"] : NoteType.System;
            // Marks the freshly loaded note as matching its stored row.
            this.savedState = EntitySavedState.Clean;
            this.deleted = drNote["note_deleted"] != System.DBNull.Value ? (bool)drNote["note_deleted"] : false;
        }

        /// <summary>
        /// OwnerId and MasterId change without calling updated(), unlike the other setters, so
        /// reassigning them alone does not mark the note as changed.
        /// </summary>
        public Guid OwnerId
        {
            get { return this.ownerId; }
            set { this.ownerId = value; }
        }

        public Guid MasterId
        {
            get { return this.masterId; }
            set { this.masterId = value; }
        }

        public string NoteText
        {
            get { return this.noteText; }
            set { this.noteText = value; this.updated(); }
        }

        public string OwnerType
        {
            get { return this.ownerType; }
            set { this.ownerType = value; this.updated(); }
        }

        public DateTime Created
        {
            get { return created; }
            set { created = value; this.updated(); }
        }

        public DateTime Edited
        {
            get { return this.edited; }
            set { this.edited = value; this.updated(); }
        }

        public NoteType NoteType
        {
            get { return this.noteType; }
            set { this.noteType = value; this.updated(); }
        }

        /// <summary>
        /// xmlNode must belong to xmlDoc, since appending an attribute created by another document
        /// throws ArgumentException; noteText must also be non-null, which the parameterless
        /// constructor by itself leaves unset.
        /// </summary>
        public void UpdateXml(XmlNode xmlNode, XmlDocument xmlDoc)
        {
            XmlAttribute xmlAtt;

            xmlAtt = xmlDoc.CreateAttribute("note_id");
            xmlAtt.Value = this.id.ToString();
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("owner_id");
            xmlAtt.Value = this.ownerId.ToString();
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("master_id");
            xmlAtt.Value = this.masterId.ToString();
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("owner_type");
            xmlAtt.Value = this.ownerType;
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("note_text");
            xmlAtt.Value = this.noteText.ToString();
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("type");
            // The type is written as its integer value rather than its name, and the deleted flag
            // below as "True" or "False".
            xmlAtt.Value = ((int)this.noteType).ToString();
            xmlNode.Attributes.Append(xmlAtt);

            xmlAtt = xmlDoc.CreateAttribute("note_deleted");
            xmlAtt.Value = this.deleted.ToString();
            xmlNode.Attributes.Append(xmlAtt);
        }
    }
}
