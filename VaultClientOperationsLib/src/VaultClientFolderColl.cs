using System;
using System.Collections;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A list of VaultClientFolder.
	/// </summary>
	public class VaultClientFolderColl : ArrayList
	{
		/// <summary>
		/// The folder with the object ID nID, or null.
		/// </summary>
		public VaultClientFolder Get( long nID )
		{
			foreach ( VaultClientFolder f in this )
			{
				if ( f.ID == nID )
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// The folder named strName (case-insensitive), or null.
		/// </summary>
		public VaultClientFolder Get( string strName )
		{
			foreach ( VaultClientFolder f in this )
			{
				if ( string.Compare( f.Name, strName, StringComparison.OrdinalIgnoreCase ) == 0 )
				{
					return f;
				}
			}
			return null;
		}
	}
}
