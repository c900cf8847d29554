using System.Collections;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The files of a repository that are checked out, by file ID.
	/// </summary>
	public class VaultClientCheckOutList : ArrayList
	{
		private long _nRevision = 0;

		/// <summary>
		/// The server's check out list revision this list reflects (0 before the first refresh).
		/// </summary>
		public long Revision
		{
			get { return _nRevision; }
			set { _nRevision = value; }
		}

		/// <summary>
		/// The check out record of the file nFileID, or null when nobody has it checked out.
		/// </summary>
		public VaultClientCheckOutItem FindByID( long nFileID )
		{
			foreach ( VaultClientCheckOutItem item in this )
			{
				if ( item.FileID == nFileID )
				{
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Replaces the record of item.FileID (a record without users removes it).
		/// </summary>
		public void Set( VaultClientCheckOutItem item )
		{
			VaultClientCheckOutItem old = FindByID( item.FileID );
			if ( old != null )
			{
				Remove( old );
			}
			if ( item.CheckOutUsers.Length > 0 )
			{
				Add( item );
			}
		}
	}
}
