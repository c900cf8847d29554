using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultTxDetailHistoryItemColl.cs
	/// Date		: 07/31/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultTxDetailHistoryItems to be stored

	public class VaultTxDetailHistoryItemColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultTxDetailHistoryItemColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultTxDetailHistoryItem"/> to the <see cref="VaultTxDetailHistoryItemColl"/> 
		/// </summary>
		public new int Add(VaultTxDetailHistoryItem vtdhi)
		{
			// Returns the zero-based index of the added item; the list does not reject duplicates.
			return base.Add(vtdhi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultTxDetailHistoryItem"/> from the <see cref="VaultTxDetailHistoryItemColl"/> 
		/// </summary>
		public new void Remove(VaultTxDetailHistoryItem vtdhi)
		{
			base.Remove(vtdhi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultTxDetailHistoryItem"/> from the <see cref="VaultTxDetailHistoryItemColl"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Private, so code outside the class still reaches the public ArrayList.RemoveAt.
			base.RemoveAt(index);
		}

		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultTxDetailHistoryItem"/> from the <see cref="VaultTxDetailHistoryItemColl"/>
		/// </summary>
		public new VaultTxDetailHistoryItem this[int index]
		{
			// The cast throws InvalidCastException for an item of another type stored through the
			// base list.
			get { return (VaultTxDetailHistoryItem)base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
