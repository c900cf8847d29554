using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace    : VaultServiceBase
	/// Filename    : VaultObjectVersionInfoColl.cs
	/// Date        : 12/07/2005
	/// Version        : 1.0
	/// Comments    : ArrayList that only allows VaultObjectVersionInfos to be stored

	public class VaultObjectVersionInfoColl : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// No typed indexer; items read by index come back as object.
		/// </summary>
		public VaultObjectVersionInfoColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods
		/// <summary> 
		/// Adds a <see cref="VaultObjectVersionInfo"/> to the <see cref="VaultObjectVersionInfoColl"/> 
		/// </summary>
		public new int Add(VaultObjectVersionInfo ovi)
		{
			// Returns the zero-based index where the item was stored.
			return base.Add(ovi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultObjectVersionInfo"/> from the <see cref="VaultObjectVersionInfoColl"/> 
		/// </summary>
		public new void Remove(VaultObjectVersionInfo ovi)
		{
			base.Remove(ovi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultObjectVersionInfo"/> from the <see cref="VaultObjectVersionInfoColl"/> by index 
		/// </summary>
		private new void RemoveAt(int index)
		{
			// Private, so callers outside the class still get the public ArrayList.RemoveAt.
			base.RemoveAt(index);
		}

		#endregion Public Methods
	}
}
