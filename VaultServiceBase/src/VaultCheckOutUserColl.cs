using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultCheckOutUserColl.cs
	/// Date		: 10/20/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultCheckOutUsers to be stored

	public class VaultCheckOutUserColl : ArrayList
	{
		#region Constructors and Destructors
		public VaultCheckOutUserColl() : base()
		{
		}
		#endregion Constructors and Destructors

		#region Public Methods
		
		/// <summary> 
		/// Adds a <see cref="VaultCheckOutUser"/> to the <see cref="VaultCheckOutUserColl"/> 
		/// </summary>
		public new int Add(VaultCheckOutUser vcou)
		{
			// Arguments of other types bypass this overload and go to ArrayList.Add(object).
			return base.Add(vcou);
		}
		
		/// <summary> 
		/// Removes a <see cref="VaultCheckOutUser"/> from the <see cref="VaultCheckOutUserColl"/> 
		/// </summary>
		public new void Remove(VaultCheckOutUser vcou)
		{
			// Removes the first item that is equal by Equals; an absent item is ignored without
			// error.
			base.Remove(vcou);
		}
		
		/// <summary> 
		/// Removes a <see cref="VaultCheckOutUser"/> from the <see cref="VaultCheckOutUserColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		#endregion Public Methods

		#region Public Property Accessors
		
		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultCheckOutUser"/> from the <see cref="VaultCheckOutUserColl"/>
		/// </summary>
		public new VaultCheckOutUser this[int index]
		{
			// A null item comes back as null; items of other types throw InvalidCastException.
			get { return (VaultCheckOutUser) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
