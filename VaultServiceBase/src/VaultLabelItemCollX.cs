using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultLabelItemCollX.cs
	/// Date		: 3/1/2005
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultLabelItemXs to be stored

	public class VaultLabelItemCollX : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// No typed indexer, and RemoveAt below is private, so callers outside the class still see
		/// ArrayList's public RemoveAt and object indexer.
		/// </summary>
		public VaultLabelItemCollX() : base() {}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> Adds a <see cref="VaultLabelItemX"/> to the <see cref="VaultLabelItemCollX"/> </summary>
		public new int Add(VaultLabelItemX vli) { return base.Add(vli); }

		/// <summary> Removes a <see cref="VaultLabelItemX"/> from the <see cref="VaultLabelItemCollX"/> </summary>
		public new void Remove(VaultLabelItemX vli) { base.Remove(vli); }

		/// <summary> Removes a <see cref="VaultLabelItemX"/> from the <see cref="VaultLabelItemCollX"/> by index </summary>
		private new void RemoveAt(int index) { base.RemoveAt(index); }

		#endregion Public Methods
	}
}
