using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One change in an item's history.
	/// </summary>
	[Serializable]
	public class AuditTrail
	{
		private int _itemID;
		private int _uid;
		private string _userName;
		private DateTime _changed;
		private string _field;
		private string _oldValue;
		private string _newValue;

		/// <summary>
		/// Creates an empty AuditTrail (XML serialization needs it).
		/// </summary>
		public AuditTrail()
		{
		}

		/// <summary>
		/// Creates a AuditTrail from the given values.
		/// </summary>
		public AuditTrail(int itemID, int uid, string userName, DateTime changed, string field, string oldValue, string newValue)
		{
			_itemID = itemID;
			_uid = uid;
			_userName = userName;
			_changed = changed;
			_field = field;
			_oldValue = oldValue;
			_newValue = newValue;
		}

		/// <summary>
		/// Item.
		/// </summary>
		public int ItemID
		{
			get { return _itemID; }
			set { _itemID = value; }
		}

		/// <summary>
		/// User who changed it.
		/// </summary>
		public int UID
		{
			get { return _uid; }
			set { _uid = value; }
		}

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName
		{
			get { return _userName; }
			set { _userName = value; }
		}

		/// <summary>
		/// When.
		/// </summary>
		public DateTime Changed
		{
			get { return _changed; }
			set { _changed = value; }
		}

		/// <summary>
		/// Field changed.
		/// </summary>
		public string Field
		{
			get { return _field; }
			set { _field = value; }
		}

		/// <summary>
		/// Value before.
		/// </summary>
		public string OldValue
		{
			get { return _oldValue; }
			set { _oldValue = value; }
		}

		/// <summary>
		/// Value after.
		/// </summary>
		public string NewValue
		{
			get { return _newValue; }
			set { _newValue = value; }
		}
	}
}
