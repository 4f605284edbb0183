/*
 * Maps the numbers 0 to 4 to personal titles, and ToStringArray returns them in key order. It
 * looks up each index as a key, so the keys must run from 0 to Count - 1.
 */
using System.Collections;


namespace TransportEntities
{
	/// <summary>
	/// Summary description for title.
	/// </summary>
	public class titles : System.Collections.Hashtable
	{
		public titles()
		{
			this.Add(0,"Mr");
			this.Add(1,"Mrs");
			this.Add(2,"Miss");
			this.Add(3,"Ms");
			this.Add(4,"Dr");
		}

		public string[] ToStringArray
		{
			get
			{
				string[] stringArray = new string[this.Count];
				for(int i = 0;i < this.Count;i++)
				{
					stringArray.SetValue(this[i].ToString(),i);
				}	
				return stringArray;
			}
		}

	}
}
