/*
 * Keeps a list of note objects tied to an owner, filled row by row from a DataTable or left empty.
 * ToXML builds a notes document from the notes whose Saved flag is not true. The Get methods
 * filter by master id, owner id, type or deleted flag.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;

namespace TransportEntities
{
	/// <summary>
	/// Strongly typed ArrayList of Note Objects.
	/// 
	/// </summary>
	///
	[Serializable]
	public class notes : ArrayList 
	{
		private object _owner;

		public notes(object owner)
		{
			_owner = owner;
		}

		public notes()
		{
		}

		public notes(DataTable datatableNotes, object owner)
		{
			_owner = owner;
			foreach (DataRow drNote in datatableNotes.Rows)
			{
				note newNote = new note (drNote);
				this.Add(newNote);
			}
		}

		/// <summary>
		/// renders the unsaved notes
		/// of this object
		/// and returns a string of the xml
		/// in format:
		/// &lt;notes&gt;
		/// &lt;note/&gt;
		/// &lt;/notes&gt;
		/// </summary>
		/// <returns></returns>
		public string ToXML()
		{
			XmlDocument xmlDoc = new XmlDocument();

			xmlDoc.LoadXml("<notes></notes>");

			foreach (note note in this)
			{
				// Saved notes are skipped, so when every note is saved the result is an empty
				// notes element.
				if(note.Saved != true)
				{
					XmlNode nodeXml;
					nodeXml = xmlDoc.CreateNode(XmlNodeType.Element, "note", "");
					note.UpdateXml(nodeXml, xmlDoc);
					xmlDoc.DocumentElement.AppendChild(nodeXml);
				}
				
			}
			
			return xmlDoc.OuterXml;
		}

		/// <summary>
		/// Each filter returns a new notes list with no owner, holding the same note objects; it is
		/// empty when nothing matches.
		/// </summary>
		public notes GetByMasterID(Guid id)
		{
			notes notes = new notes();
			foreach(note note in this)
			{
				if(note.MasterId == id)
					notes.Add(note);
			}
			return notes;
		}


		public notes GetByOwnerID(Guid id)
		{
			notes notes = new notes();
			foreach(note note in this)
			{
				if(note.OwnerId == id)
					notes.Add(note);
			}
			return notes;
		}

	
		public notes GetByType(NoteType nt)
		{
			notes notes = new notes();
			foreach(note note in this)
			{
				if(note.NoteType == nt)
					notes.Add(note);
			}
			return notes;
		}

		public notes GetNotDeleted()
		{
			notes notes = new notes();
			foreach(note note in this)
			{
				if(!note.Deleted)
					notes.Add(note);
			}
return notes;
		}
	}
}
