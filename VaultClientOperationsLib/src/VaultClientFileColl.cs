using System;
using System.Collections;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A list of VaultClientFile.
	/// </summary>
	public class VaultClientFileColl : ArrayList
	{
		/// <summary>
		/// The file with the object ID nID, or null.
		/// </summary>
		public VaultClientFile Get( long nID )
		{
			foreach ( VaultClientFile f in this )
			{
				if ( f.ID == nID )
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// The file named strName (case-insensitive, as repository names are), or null.
		/// </summary>
		public VaultClientFile Get( string strName )
		{
			foreach ( VaultClientFile f in this )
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
