using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFSObjects.cs
	/// Date		: 03/07/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFSObject to be stored

	public class VaultFSObjects : ArrayList
	{
		#region Constructors and Destructors

		public VaultFSObjects() : base()
		{
		}

		public VaultFSObjects(int nSize) : base(nSize)
		{
		}

		/// <summary>
		/// Copies the item references from c; the VaultFSObject instances are shared, not cloned.
		/// </summary>
		public VaultFSObjects(ICollection c) : base(c)
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultFSObject"/> to the <see cref="VaultFSObjects"/> 
		/// </summary>
		public new int Add(VaultFSObject vf)
		{
			return base.Add(vf);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFSObject"/> from the <see cref="VaultFSObjects"/> 
		/// </summary>
		public new void Remove(VaultFSObject vf)
		{
			base.Remove(vf);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFSObject"/> from the <see cref="VaultFSObjects"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		/// <summary> 
		/// Sorts <see cref="VaultFSObjects"/>  by name
		/// </summary>
		public void SortByName()
		{
			// ArrayList.Sort is not stable, so items whose names compare equal may change their
			// relative order.
			this.Sort(new VaultFSObjectNameComparer());
		}

		#endregion Public Methods

		#region Public Property Accessors
		
		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFSObject"/> from the <see cref="VaultFSObjects"/>
		/// </summary>
		public new VaultFSObject this[int index]
		{
			get { return (VaultFSObject) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
		#region Public Methods

		/// <summary> 
		/// Converts a <see cref="VaultFSObjects"/> to a string path starting at nStart and ending nLen.  false if it uses folder the name instead of the searchname
		/// </summary> 
		public string PathStringFromArray(int nStart, int nLen, bool bCaseInsensitive)
		{
			string strPath = string.Empty;

			// A negative nStart yields an empty string. nLen is an exclusive end index, not a
			// count, and is capped at Count. With items a, b, c, the call (1, 3, false) gives
			// "b/c".
			if (nStart >= 0)
			{ 
				if (nLen > this.Count)
					nLen = this.Count;

				for(int i = nStart; i < nLen; i++)
					strPath += ((bCaseInsensitive) ? this[i].SearchName : this[i].Name) + '/'; 

				// Drops the trailing slash; the guard skips Remove when the range produced
				// nothing.
				if (strPath.Length > 0)
					strPath = strPath.Remove(strPath.Length - 1, 1);
			}

			return strPath;
		}

		/// <summary> 
		/// Converts a <see cref="VaultFSObjects"/> and returns it as a string path starting at the root.  bCaseInsensitive specifies the name to use.
		/// </summary> 
		public string PathStringFromArray(bool bCaseInsensitive)
		{
			return PathStringFromArray(0, this.Count, bCaseInsensitive);
		}

		/// <summary> 
		/// Converts a <see cref="VaultFSObjects"/> to a Object ID path starting at nStart and ending nLen. 
		/// </summary> 
		public string ObjIDPathStringFromArray(int nStart, int nLen)
		{
			string strPath = string.Empty;

			if (nStart >= 0)
			{
				if (nLen > this.Count)
					nLen = this.Count;

				// Same range rules as PathStringFromArray; IDs 5 and 9 give "5/9".
				for(int i = nStart; i < nLen; i++)
					strPath += this[i].ID.ToString() + '/'; 

				if (strPath.Length > 0)
					strPath = strPath.Remove(strPath.Length - 1, 1);
			}
			return strPath;
		}

		/// <summary> 
		/// Converts a <see cref="VaultFSObjects"/> and returns it as a object ID path string starting at the root.
		/// </summary> 
		public string ObjIDPathStringFromArray()
		{
			return ObjIDPathStringFromArray(0, this.Count);
		}
		#endregion
	}
}
