/*
 * Represents a file item, adding length, delta sizes, CRC, mergeable and end-of-line settings to
 * the shared item state and fixing its type code to 2. Clone and ReferenceCopy build a new
 * VaultFile that receives both the shared fields and the file fields, with the transaction action
 * replaced by the given value.
 */
using VaultLib;

namespace VaultServiceBase
{
	public class VaultFile : VaultFSObject
	{
		/// <summary>
		/// EOL value of files with Unix line ends (LF), also used when none is stored.
		/// </summary>
		public const int EOL_UNIX = 2;

		protected long			_nFileLength;
		protected long			_nFileDeltaLength;
		protected long			_nDeltaFileInfoIDLength;
		/// <summary>
		/// Default CRC value all bits set, kept until a real CRC is assigned.
		/// </summary>
		protected uint			_nFileCRC = 0xffffffff;
		protected int			_nMergeable = 1;
		protected int			_nEOL;

		public VaultFile()
		{
			_nType = 2;
		}

		public VaultFile(long nObjVerID, long nObjID, long nObjVersion)
		{
			_nObjVerID = nObjVerID;
			_nObjID = nObjID;
			_nObjVersion = nObjVersion;

			_nType = 2;
		}

		public long FileLength
		{
			set { _nFileLength = value; }
			get { return _nFileLength; }
		}

		public long FileDeltaLength
		{
			set { _nFileDeltaLength = value; }
			get { return _nFileDeltaLength; }
		}

		public long DeltaFileInfoIDLength
		{
			set { _nDeltaFileInfoIDLength = value; }
			get { return _nDeltaFileInfoIDLength; }
		}

		public uint FileCRC
		{
			set { _nFileCRC = value; }
			get { return _nFileCRC; }
		}

		public int Mergeable
		{
			set { _nMergeable = value; }
			get { return _nMergeable; }
		}

		public int EOL
		{
			set { _nEOL = value; }
			get { return _nEOL; }
		}

		protected void CloneClassMembers(VaultFile vf)
		{
			_nFileLength = vf.FileLength;
			_nFileCRC = vf.FileCRC;
			_nFileDeltaLength = vf.FileDeltaLength;
			_nDeltaFileInfoIDLength = vf.DeltaFileInfoIDLength;
			_nMergeable = vf.Mergeable;
			_nEOL = vf.EOL;
		}

		public VaultFile Clone(int nTxAction)
		{
			VaultFile vfMain = new VaultFile();
			// Overload resolution picks the VaultFile overload here because the argument is a
			// VaultFile, so the file fields are copied as well as the base ones.
			vfMain.CloneMembers(this, nTxAction);
			return vfMain;
		}

		public VaultFile Clone()
		{
			return Clone(0);
		}

		protected void CloneMembers(VaultFile vf)
		{
			CloneMembers(vf, 0);
		}

		protected void CloneMembers(VaultFile vf, int nTxAction)
		{
			base.CloneMembers(vf, nTxAction);
			CloneClassMembers(vf);
		}

		public VaultFile ReferenceCopy(int nTxAction)
		{
			return Clone(nTxAction);
		}

		public VaultFile ReferenceCopy()
		{
			// Uses the fixed action code 12, whereas Clone() uses 0.
			return ReferenceCopy(12);
		}

		/// <summary>
		/// A file has no children, so only its own pinned parent is rewritten, and only when it
		/// currently equals the old folder value.
		/// </summary>
		public override void PropagatePinnedParentObjVerID(long nOldFolderObjVerID, long nNewFolderObjVerID)
		{
			if (_nPinnedParentObjVerID == nOldFolderObjVerID)
				_nPinnedParentObjVerID = nNewFolderObjVerID;
		}
	}
}
