using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultCheckOutItemColl.cs
	/// Date		: 10/20/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultCheckOutItems to be stored
	
	public class VaultCheckOutItemColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultCheckOutItemColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultCheckOutItem"/> to the <see cref="VaultCheckOutItemColl"/> 
		/// </summary>
		public new int Add(VaultCheckOutItem vcoi)
		{
			// Returns the zero-based index of the new item; the same item can be added more than
			// once.
			return base.Add(vcoi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultCheckOutItem"/> from the <see cref="VaultCheckOutItemColl"/> 
		/// </summary>
		public new void Remove(VaultCheckOutItem vcoi)
		{
			base.Remove(vcoi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultCheckOutItem"/> from the <see cref="VaultCheckOutItemColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			// Later items shift down by one, so indexes held from before the call are stale.
			base.RemoveAt(index);
		}
		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultCheckOutItem"/> from the <see cref="VaultCheckOutItemColl"/>
		/// </summary>
		public new VaultCheckOutItem this[int index]
		{
			// The cast throws InvalidCastException for any stored item that is not a
			// VaultCheckOutItem.
			get { return (VaultCheckOutItem) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
