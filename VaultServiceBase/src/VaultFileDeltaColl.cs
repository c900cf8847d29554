using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultFileDeltaColl.cs
	/// Date		: 09/29/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultFileDeltas to be stored
	
	public class VaultFileDeltaColl : ArrayList
	{
		#region Constructors and Destructors

		public VaultFileDeltaColl() : base()
		{
		}
		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultFileDelta"/> to the <see cref="VaultFileDeltaColl"/> 
		/// </summary>
		public new int Add(VaultFileDelta vfd)
		{
			// There is no duplicate check; the same delta can be stored twice, and Remove drops
			// only the first.
			return base.Add(vfd);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFileDelta"/> from the <see cref="VaultFileDeltaColl"/> 
		/// </summary>
		public new void Remove(VaultFileDelta vfd)
		{
			base.Remove(vfd);
		}

		/// <summary> 
		/// Removes a <see cref="VaultFileDelta"/> from the <see cref="VaultFileDeltaColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}
		#endregion Public Methods
		#region Public Property Accessors

		/// <summary> 
		/// Gets/Sets the indexed <see cref="VaultFileDelta"/> from the <see cref="VaultFileDeltaColl"/>
		/// </summary>
		public new VaultFileDelta this[int index]
		{
			// Throws InvalidCastException if an item of another type was stored through the
			// ArrayList base.
			get { return (VaultFileDelta) base[index]; }
			set { base[index] = value; }
		}
		#endregion Public Property Accessors
	}
}
