using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultCheckOutReleaseColl.cs
	/// Date		: 10/20/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultCheckOutReleases to be stored
	
	public class VaultCheckOutReleaseColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultCheckOutReleaseColl() : base()
		{
		}
		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultCheckOutRelease"/> to the <see cref="VaultCheckOutReleaseColl"/> 
		/// </summary>
		public new int Add(VaultCheckOutRelease vcor)
		{
			// Only VaultCheckOutRelease arguments bind here; other types fall through to
			// ArrayList.Add(object).
			return base.Add(vcor);
		}

		/// <summary> 
		/// Removes a <see cref="VaultCheckOutRelease"/> from the <see cref="VaultCheckOutReleaseColl"/> 
		/// </summary>
		public new void Remove(VaultCheckOutRelease vcor)
		{
			base.Remove(vcor);
		}

		/// <summary> 
		/// Removes a <see cref="VaultCheckOutRelease"/> from the <see cref="VaultCheckOutReleaseColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			// Throws ArgumentOutOfRangeException for a negative index or one at or past Count.
			base.RemoveAt(index);
		}
		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultCheckOutRelease"/> from the <see cref="VaultCheckOutReleaseColl"/>
		/// </summary>
		public new VaultCheckOutRelease this[int index]
		{
			// A null item reads back as null; an item of another type throws InvalidCastException.
			get { return (VaultCheckOutRelease) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
