using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFolderExportTxInfos.cs
	/// Date		: 04/23/2004
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFolderExportTxInfos to be stored

	public class VaultFolderExportTxInfos : ArrayList
	{
		#region Constructors and Destructors

		public VaultFolderExportTxInfos() : base()
		{
		}

		#endregion Constructors and Destructors
		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultFolderExportTxInfo"/> to the <see cref="VaultFolderExportTxInfos"/> 
		/// </summary>
		public new int Add(VaultFolderExportTxInfo item)
		{
			// Returns the zero-based index of the item; nothing prevents adding it twice.
			return base.Add(item);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderExportTxInfo"/> from the <see cref="VaultFolderExportTxInfos"/> 
		/// </summary>
		public new void Remove(VaultFolderExportTxInfo item)
		{
			base.Remove(item);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderExportTxInfo"/> from the <see cref="VaultFolderExportTxInfos"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Private, so callers outside the class still reach the public ArrayList.RemoveAt.
			base.RemoveAt(index);
		}

		#endregion Public Methods
		#region Public Property Accessors
		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFolderExportTxInfo"/> from the <see cref="VaultFolderExportTxInfos"/>
		/// </summary>
		public new VaultFolderExportTxInfo this[int index]
		{
			// A null item reads back as null; an item of another type throws InvalidCastException.
			get { return (VaultFolderExportTxInfo) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
