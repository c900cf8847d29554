using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// An item type and the events a user is mailed about for it.
	/// </summary>
	[Serializable]
	public class EmailNotification
	{
		private int _itemTypeID;
		private EmailAction _emailAction;

		/// <summary>
		/// Creates an empty EmailNotification (XML serialization needs it).
		/// </summary>
		public EmailNotification()
		{
		}

		/// <summary>
		/// Creates a EmailNotification from the given values.
		/// </summary>
		public EmailNotification(int itemTypeID, EmailAction emailAction)
		{
			_itemTypeID = itemTypeID;
			_emailAction = emailAction;
		}

		/// <summary>
		/// Item type.
		/// </summary>
		public int ItemTypeID
		{
			get { return _itemTypeID; }
			set { _itemTypeID = value; }
		}

		/// <summary>
		/// Events mailed.
		/// </summary>
		public EmailAction EmailAction
		{
			get { return _emailAction; }
			set { _emailAction = value; }
		}
	}
}
