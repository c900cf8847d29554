using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFolderHistoryItems.cs
	/// Date		: 8/23/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFolderHistoryItems to be stored
	
	public class VaultFolderHistoryItems : ArrayList
	{
		#region Constructors and Destructors
		public VaultFolderHistoryItems() : base()
		{
		}
		#endregion Constructors and Destructors

		#region Public Methods
		/// <summary> 
		/// Adds a <see cref="VaultFolderHistoryItem"/> to the <see cref="VaultFolderHistoryItems"/> 
		/// </summary>
		public new int Add(VaultFolderHistoryItem vfhi)
		{
			// Returns the zero-based index of the new item; repeats are stored again.
			return base.Add(vfhi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderHistoryItem"/> from the <see cref="VaultFolderHistoryItems"/> 
		/// </summary>
		public new void Remove(VaultFolderHistoryItem vfhi)
		{
			base.Remove(vfhi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderHistoryItem"/> from the <see cref="VaultFolderHistoryItems"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			// Items after index move down by one, so earlier positions become stale.
			base.RemoveAt(index);
		}
		#endregion Public Methods
	
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFolderHistoryItem"/> from the <see cref="VaultFolderHistoryItems"/>
		/// </summary>
		public new VaultFolderHistoryItem this[int index]
		{
			// A null item reads back as null; an item of another type throws InvalidCastException.
			get { return (VaultFolderHistoryItem) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
