using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A saved item query.
	/// </summary>
	[Serializable]
	public class SavedQuery
	{
		private int _queryID;
		private string _name;
		private MantisItemQueryFilter _queryFilter;

		/// <summary>
		/// Creates an empty SavedQuery (XML serialization needs it).
		/// </summary>
		public SavedQuery()
		{
		}

		/// <summary>
		/// Creates a SavedQuery from the given values.
		/// </summary>
		public SavedQuery(int queryID, string name)
		{
			_queryID = queryID;
			_name = name;
		}

		/// <summary>
		/// Query ID.
		/// </summary>
		public int QueryID
		{
			get { return _queryID; }
			set { _queryID = value; }
		}

		/// <summary>
		/// Query name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// The saved filter.
		/// </summary>
		public MantisItemQueryFilter QueryFilter
		{
			get { return _queryFilter; }
			set { _queryFilter = value; }
		}
	}
}
