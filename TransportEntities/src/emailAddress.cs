/*
 * Models an email address that belongs to an owner identified by id and type. Each constructor
 * sets a saved state: New when built in code, Clean when loaded from a data row.
 */
using System;
using System.Data;
using System.Xml.Serialization;

namespace TransportEntities
{
	// a class to represent an email address
	[Serializable]
	public class emailAddress : entity
	{
		#region Variables
		private string email;
		private lookup addressType;
		private Guid	ownerId;
		private string  ownerType;
		#endregion

		#region emailAddress

		public emailAddress()
		{
            this.savedState = EntitySavedState.New;
		}
        public emailAddress(lookup addressType) : this()
		{
            this.addressType = addressType;
		}
		#endregion

		#region emailAddress (Datarow)
		/// <summary>
		/// Reads only the email and owner columns, so addressType stays null for addresses loaded
		/// this way; owner_Id must hold a Guid or the cast throws.
		/// </summary>
		public emailAddress (DataRow drEmailAddress)
		{
			this.email = drEmailAddress["email"].ToString();
			this.ownerId = (Guid)drEmailAddress["owner_Id"];
			this.ownerType = drEmailAddress["owner_Type"].ToString();
            this.savedState = EntitySavedState.Clean;
		}
		#endregion

		#region Email
		public string Email
		{
			get {return email;}
			// Assigns only when updated, given the field name and old and new values, returns
			// true.
			set 
			{if (updated("emailAddress1",this.email,value)) this.email = value;}
		}
		#endregion
	} //class
}//namespace
