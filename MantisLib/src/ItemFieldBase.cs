using System;

namespace MantisLib
{
	/// <summary>
	/// Base of the item field values (projects, categories, milestones, ...) that are known by their ID.
	/// The Dragnet web service proxy names it as a known type for XML serialization.
	/// </summary>
	[Serializable]
	public class ItemFieldBase
	{
		private int _id;

		/// <summary>
		/// The value's ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}
	}
}
