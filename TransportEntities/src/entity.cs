/*
 * Base for entities whose changes are tracked. A new instance gets a fresh Guid and the New state.
 * The protected updated overloads mark it dirty and move any state other than New to Dirty. The
 * keyed overload also records each attribute's first old value and latest new value in a
 * Hashtable, which GetAudit reads.
 */
using System;
using System.Collections;

namespace TransportEntities
{
	[Serializable()]
	public class entity
	{
		protected Guid id;
		protected EntitySavedState savedState = EntitySavedState.New;
		protected bool deleted = false;
		protected bool isDirty = false;
		protected bool selected = false;
		/// <summary>
		/// Holds two keys per changed attribute: the name maps to the value before the first
		/// change, and name + ":new" maps to the latest value.
		/// </summary>
		protected Hashtable changes = new Hashtable();

		protected entity()
		{
			savedState = EntitySavedState.New;
			deleted = false;
			id = Guid.NewGuid();
			isDirty = false;
			selected = false;
		}

		[System.Xml.Serialization.XmlIgnore()]
		public virtual bool Saved
		{
			get
			{
				if(savedState != EntitySavedState.Clean || isDirty)
					return false;
				return true;
			}
		}
	
		public bool Deleted
		{
			get{ return deleted;}
			set{ deleted = value;}
		}
		public bool Selected
		{
			get{ return selected;}
			set{ selected = value;}
		}

		public EntitySavedState SavedState 
		{
			get
			{
				return savedState;
			}
			set
			{
				savedState = value;
			}
		}
		public Guid Id 
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		#region Delete
		
		public void Delete()
		{
			updated("deleted",false,true);
			deleted = true;
		}
		
		#endregion

		#region Update Methods
		protected void updated()
		{
			if(savedState != EntitySavedState.New)
				savedState = EntitySavedState.Dirty;			
			isDirty = true;
		}
		/// <summary>
		/// Returns false and leaves state alone when the old value is non-null and equals the new
		/// one. Trace: "name" going from "A" to "B" stores A and B; a later change from "B" back to
		/// "A" matches the stored original, so both keys are dropped, yet the entity stays dirty.
		/// </summary>
		protected bool updated(string attribute, object oldval, object newval)
		{
			if(oldval == null || !oldval.Equals(newval))
			{
				if(savedState != EntitySavedState.New)
					savedState = EntitySavedState.Dirty;
				isDirty = true;

		  
				// The first change adds the entry, a null original value included.
				if(!changes.ContainsKey(attribute))
				{
					changes.Add(attribute,oldval);
					changes.Add(attribute+":new",newval);
				}
				else
				{
					if(Equals(changes[attribute], newval))
					{
						changes.Remove(attribute);
						changes.Remove(attribute+":new");
					}
					else
					{
						changes[attribute+":new"] = newval;
					}
				}
				return true;
			}
			else 
				return false;
	

		}
		#endregion

		#region Get Auditing string
		/// <summary>
		/// Entries are joined with no separator, in Hashtable enumeration order rather than the
		/// order of the changes.
		/// </summary>
		public string GetAudit()
		{
			string log = string.Empty;
			foreach(string key in changes.Keys)
			{
				if(key.EndsWith(":new"))
					continue;
				log += string.Format("{0} changed from {1} to {2}",key,changes[key],changes[key+":new"]);
			}

			return log;
		}
		#endregion
	}
}
