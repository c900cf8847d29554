using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFolderDeltaColl.cs
	/// Date		: 09/29/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFolderDeltas to be stored
	
	public class VaultFolderDeltaColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultFolderDeltaColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultFolderDelta"/> to the <see cref="VaultFolderDeltaColl"/> 
		/// </summary>
		public new int Add(VaultFolderDelta vfd)
		{
			// Returns the zero-based position of the new item; duplicates are stored again.
			return base.Add(vfd);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderDelta"/> from the <see cref="VaultFolderDeltaColl"/> 
		/// </summary>
		public new void Remove(VaultFolderDelta vfd)
		{
			base.Remove(vfd);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFolderDelta"/> from the <see cref="VaultFolderDeltaColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			// Throws ArgumentOutOfRangeException when index is negative or not below Count.
			base.RemoveAt(index);
		}

		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFolderDelta"/> from the <see cref="VaultFolderDeltaColl"/>
		/// </summary>
		public new VaultFolderDelta this[int index]
		{
			// The cast returns null for a null item and throws InvalidCastException for any other
			// type.
			get { return (VaultFolderDelta) base[index]; }
			set { base[index] = value; }
		}

		#endregion Public Property Accessors
	}
}
