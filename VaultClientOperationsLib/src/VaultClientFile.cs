using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A file of the client's repository tree, with the length and CRC of its current
	/// version (which the working folder compares local files with).
	/// </summary>
	public class VaultClientFile : VaultClientTreeObject
	{
		/// <summary>Check out lock kind: only one user may hold the file.</summary>
		public const byte EXCLUSIVE_LOCK = 2;
		/// <summary>Check out lock kind: several users may hold the file.</summary>
		public const byte NON_EXCLUSIVE_LOCK = 1;

		private long _nFileLength = 0;
		private uint _nFileCRC = 0;
		private int _nEOL = 0;
		private int _nMergable = 0;
		private string _strGhostFileDiskPath = null;

		public VaultClientFile()
		{
		}

		/// <summary>
		/// A copy of another file's values (the parent is shared).
		/// </summary>
		public VaultClientFile( VaultClientFile other ) : base( other )
		{
			if ( other != null )
			{
				_nFileLength = other._nFileLength;
				_nFileCRC = other._nFileCRC;
				_nEOL = other._nEOL;
				_nMergable = other._nMergable;
				_strGhostFileDiskPath = other._strGhostFileDiskPath;
			}
		}

		/// <summary>
		/// A file made from its entry in a repository delta, under parent.
		/// </summary>
		public VaultClientFile( VaultFileDelta fd, VaultClientFolder parent )
		{
			Parent = parent;
			Assign( fd );
		}

		/// <summary>
		/// A ghost: a file on disk in a working folder that the repository does not have.
		/// </summary>
		public VaultClientFile( string strGhostFileDiskPath, VaultClientFolder parent )
		{
			_strGhostFileDiskPath = strGhostFileDiskPath;
			Name = System.IO.Path.GetFileName( strGhostFileDiskPath );
			Parent = parent;
			ID = -1;
		}

		/// <summary>
		/// Takes the values of a delta entry (the name too).
		/// </summary>
		public void Assign( VaultFileDelta fd )
		{
			ID = fd.ID;
			ObjVerID = fd.ObjVerID;
			Version = fd.Version;
			Name = fd.Name;
			PinFromObjVerID = fd.PinFromObjVerID;
			TxDate = fd.TxDate;
			ModifiedDate = fd.ModifiedDate;
			_nFileLength = fd.FileLength;
			_nFileCRC = fd.FileCRC;
			_nEOL = fd.EOL;
			_nMergable = fd.Mergeable;
		}

		/// <summary>The length of the current version, in bytes.</summary>
		public long FileLength
		{
			get { return _nFileLength; }
			set { _nFileLength = value; }
		}

		/// <summary>The CRC-32 of the current version.</summary>
		public uint FileCRC
		{
			get { return _nFileCRC; }
			set { _nFileCRC = value; }
		}

		/// <summary>The end-of-line style the server keeps for the file.</summary>
		public int EOL
		{
			get { return _nEOL; }
			set { _nEOL = value; }
		}

		/// <summary>Non-zero when the file can be merged (it is text).</summary>
		public int Mergable
		{
			get { return _nMergable; }
			set { _nMergable = value; }
		}

		/// <summary>True for a file on disk that the repository does not have.</summary>
		public bool IsGhost
		{
			get { return _strGhostFileDiskPath != null; }
		}

		/// <summary>Where a ghost file is on disk; null for a repository file.</summary>
		public string GhostFileDiskPath
		{
			get { return _strGhostFileDiskPath; }
		}
	}
}
