using System;
using System.Collections;
using VaultLib;

namespace VaultServiceBase 
{
	/// namespace	: VaultServiceBase
	/// Filename	: VaultBackupColl.cs
	/// Date		: 09/22/2003
	/// Version		: 1.0
	/// Comments	: ArrayList that only allows VaultBackupInfo to be stored

	public class VaultBackupColl : ArrayList
	{
		#region Constructors and Destructors

		/// <summary>
		/// There is no typed indexer here, so items read back by index are object and need a cast.
		/// </summary>
		public VaultBackupColl() : base()
		{
		}

		#endregion Constructors and Destructors

		#region Public Methods

		/// <summary> 
		/// Adds a <see cref="VaultBackup"/> to the <see cref="VaultBackupColl"/> 
		/// </summary>
		public new int Add(VaultBackup vbi)
		{
			return base.Add(vbi);
		}

		/// <summary> 
		/// Determines whether <see cref="filename"/>  is in the <see cref="VaultBackupColl"/> 
		/// </summary>
		public bool Contains(string filename)
		{
			bool result = false;

			foreach(VaultBackup tempVU in this)
			{
				// FileName is compared ordinally and case-sensitively; a stored item that is not a
				// VaultBackup throws InvalidCastException.
				if (tempVU.FileName == filename)
				{
					result = true;
					break;
				}
			}
				
			return result;
		}

		/// <summary> 
		/// Removes a <see cref="VaultBackup"/> from the <see cref="VaultBackupColl"/> 
		/// </summary>
		public new void Remove(VaultBackup vbi)
		{
			base.Remove(vbi);
		}

		/// <summary> 
		/// Removes a <see cref="VaultBackup"/> from the <see cref="VaultBackupColl"/> by index 
		/// </summary>
		public new void RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		#endregion Public Methods
	}
}
