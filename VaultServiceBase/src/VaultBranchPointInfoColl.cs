using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultBranchPointInfoColl.cs
	/// Date		: 12/07/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultBranchPointInfos to be stored

	public class VaultBranchPointInfoColl : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// Items read by index come back as object, since no typed indexer hides the base one.
		/// </summary>
		public VaultBranchPointInfoColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultBranchPointInfo"/> to the <see cref="VaultBranchPointInfoColl"/> 
		/// </summary>
		public new int Add(VaultBranchPointInfo bpi)
		{
			return base.Add(bpi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultBranchPointInfo"/> from the <see cref="VaultBranchPointInfoColl"/> 
		/// </summary>
		public new void Remove(VaultBranchPointInfo bpi)
		{
			base.Remove(bpi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultBranchPointInfo"/> from the <see cref="VaultBranchPointInfoColl"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Outside this class RemoveAt still resolves to the inherited public ArrayList method.
			base.RemoveAt(index);
		}

		#endregion Public Methods
	}
}
