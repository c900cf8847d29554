using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultLabeledItemColl.cs
	/// Date		: 02/11/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultLabeledItems to be stored

	public class VaultLabeledItemColl : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// No typed indexer; items read by index come back as object.
		/// </summary>
		public VaultLabeledItemColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultLabeledItem"/> to the <see cref="VaultLabeledItemColl"/> 
		/// </summary>
		public new int Add(VaultLabeledItem vli)
		{
			return base.Add(vli);
		}

		/// <summary> 
		/// Removes a <see cref="VaultLabeledItem"/> from the <see cref="VaultLabeledItemColl"/> 
		/// </summary>
		public new void Remove(VaultLabeledItem vli)
		{
			base.Remove(vli);
		}

		/// <summary> 
		/// Removes a <see cref="VaultLabeledItem"/> from the <see cref="VaultLabeledItemColl"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Private, so callers outside the class still get the public ArrayList.RemoveAt.
			base.RemoveAt(index);
		}

		#endregion Public Methods
	}
}
