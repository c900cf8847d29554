using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// <summary>
	///		namespace		: VaultServiceBase
	///		Filename		: VaultShareHints.cs
	///		Date			: 08/26/2005
	///		Version			: 2.3.4.2050
	///		Descriptions	: ArrayList that holds VaultShareHints.
	/// </summary>
	
	public class VaultShareHints : ArrayList
	{
		/// <summary>
		/// This constructor will create a new instance of the <see cref="VaultShareHints"/> object.
		/// </summary>
		public VaultShareHints() : base()
		{
		}

		public VaultShareHints(int nSize) : base(nSize)
		{
		}

		/// <summary>
		/// Shallow copy: the new list shares its VaultShareHint objects with vsh.
		/// </summary>
		public VaultShareHints(VaultShareHints vsh) : base(vsh)
		{
		}

		/// <summary>
		/// This method will add a <see cref="VaultShareHint"/> to the collection.
		/// </summary>
		/// <param name="vsh">The object to add to the list of share hints.</param>
		/// <returns>This method returns the position in the collection that the new share hint was placed.</returns>
		public new int Add(VaultShareHint vsh)
		{
			return base.Add(vsh);
		}

		/// <summary>
		/// This method will remove the <see cref="VaultShareHint"/> from the collection.
		/// </summary>
		/// <param name="vsh">The object to remove from the list of share hints.</param>
		public new void Remove(VaultShareHint vsh)
		{
			base.Remove(vsh);
		}

		/// <summary>
		/// This method will remove the <see cref="VaultShareHint"/> from the collection at the specified index.
		/// </summary>
		/// <param name="index">The position in the list of share hints that you wish to remove the object from.</param>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		/// <summary>
		/// This property will get or set the indexed <see cref="VaultShareHint"/> object in the <see cref="VaultShareHints"/> collection.
		/// </summary>
		public new VaultShareHint this[int index]
		{
			get { return (VaultShareHint) base[index]; }
			set { base[index] = value; }
		}

		/// <summary>
		/// Returns a set of object IDs: key and value are both the boxed long ID, so repeated IDs
		/// collapse to one entry.
		/// </summary>
		public Hashtable GetObjIDs()
		{
			Hashtable result = new Hashtable();

			foreach(VaultShareHint vsh in this)
			{
				// Keys are boxed long, so a lookup with an int key does not match. The indexer
				// overwrites a repeat, where Hashtable.Add would throw.
				result[vsh.ID] = vsh.ID;
			}

			return result;
		}
	}
}
