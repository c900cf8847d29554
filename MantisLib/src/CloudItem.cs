using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One value of a cloud (facet): its name, ID, item count and weight.
	/// </summary>
	[Serializable]
	public class CloudItem
	{
		private string _name;
		private int _id;
		private int _count;
		private float _weight;

		/// <summary>
		/// Creates an empty CloudItem (XML serialization needs it).
		/// </summary>
		public CloudItem()
		{
		}

		/// <summary>
		/// Creates a CloudItem from the given values.
		/// </summary>
		public CloudItem(string name, int count, float weight)
		{
			_name = name;
			_count = count;
			_weight = weight;
		}

		/// <summary>
		/// Creates a CloudItem from the given values.
		/// </summary>
		public CloudItem(string name, int id, int count, float weight)
		{
			_name = name;
			_id = id;
			_count = count;
			_weight = weight;
		}

		/// <summary>
		/// Value name.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		/// <summary>
		/// Value ID.
		/// </summary>
		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Number of items.
		/// </summary>
		public int Count
		{
			get { return _count; }
			set { _count = value; }
		}

		/// <summary>
		/// Relative weight.
		/// </summary>
		public float Weight
		{
			get { return _weight; }
			set { _weight = value; }
		}

		/// <summary>
		/// Creates a CloudItem, naming it strNone when its ID is nNoneID (no value set).
		/// </summary>
		public CloudItem(string name, int id, int count, float weight, int nNoneID, string strNone)
			: this((id == nNoneID) ? strNone : name, id, count, weight)
		{
		}
	}
}
