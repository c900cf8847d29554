/*
 * Describes a shared object: its ID and version, its folder's ID and version, a 16-byte
 * parent-path hash, the parent path, the share time and a deletion ID. Every constructor that
 * takes values passes them to InitData. Omitted arguments become a null path, an empty date and a
 * deletion ID of 0. The hash is copied into a buffer owned by the hint. GetHashKey turns an object
 * ID and a hash into a string key. CompareTo orders hints by ParentPath, so sorting a list of
 * hints sorts them by path.
 */
using System;
using VaultLib;

namespace VaultServiceBase
{
	public class VaultShareHint : IComparable
	{
		/// <summary>
		/// Length in bytes of a parent path hash (an MD5).
		/// </summary>
		public const int DlMd5Size = 16;

		private long _nObjID = 0;
		private long _nObjVerID = 0;
		private long _nFolderObjID = 0;
		private long _nFolderObjVerID = 0;
		private byte[] _bufParentPathHash = null;
		private string _strParentPath = null;
		private long _nDeletionID = 0;
		/// <summary>
		/// The share time starts as VaultDate.EmptyDate(), not null.
		/// </summary>
		private VaultDateTime _dtShareWhen = VaultDate.EmptyDate();

		public VaultShareHint()
		{
		}

		public VaultShareHint(
			long nObjID,
			long nObjVerID,
			long nFolderObjID,
			long nFolderObjVerID,
			byte[] bufParentPathHash)
		{
			InitData(nObjID, nObjVerID, nFolderObjID, nFolderObjVerID, bufParentPathHash, null, VaultDate.EmptyDate(), 0);
		}

		public VaultShareHint(
			long nObjID,
			long nObjVerID,
			long nFolderObjID,
			long nFolderObjVerID,
			byte[] bufParentPathHash,
			string strParentPath,
			VaultDateTime dtShareWhen,
			long nDeletionID)
		{
			InitData(nObjID, nObjVerID, nFolderObjID, nFolderObjVerID, bufParentPathHash, strParentPath, dtShareWhen, nDeletionID);
		}

		public VaultShareHint(
			long nObjID,
			long nObjVerID,
			long nFolderObjID,
			long nFolderObjVerID,
			byte[] bufParentPathHash,
			string strParentPath,
			VaultDateTime dtShareWhen)
		{
			InitData(nObjID, nObjVerID, nFolderObjID, nFolderObjVerID, bufParentPathHash, strParentPath, dtShareWhen, 0);
		}

		public long ID
		{
			get { return _nObjID; }
			set { _nObjID = value; }
		}

		public long ObjVerID
		{
			get { return _nObjVerID; }
			set { _nObjVerID = value; }
		}

		public long FolderID
		{
			get { return _nFolderObjID; }
			set { _nFolderObjID = value; }
		}

		public long FolderObjVerID
		{
			get { return _nFolderObjVerID; }
			set { _nFolderObjVerID = value; }
		}

		public byte[] ParentPathHash
		{
			get { return _bufParentPathHash; }
			set 
			{ 
				if (value != null)
				{
					if (_bufParentPathHash == null)
						_bufParentPathHash = new byte[value.Length];
				
					// Once allocated, the buffer is reused and never resized. Each later hash must
					// be no longer than the first one, or Array.Copy throws.
					Array.Copy(value, _bufParentPathHash, value.Length);
				}
				else
					_bufParentPathHash = null;
			}
		}

		public string ParentPath
		{
			get { return _strParentPath; }
			set { _strParentPath = value; }
		}

		public VaultDateTime ShareWhen
		{
			get { return _dtShareWhen; }
			set { _dtShareWhen = value; }
		}

		public long DeletionID
		{
			get { return _nDeletionID; }
			set { _nDeletionID = value; }
		}

		public void InitData(	long nObjID,
								long nObjVerID,
								long nFolderObjID,
								long nFolderObjVerID,
								byte[] bufParentPathHash,
								string strParentPath,
								VaultDateTime dtShareWhen,
								long nDeletionID)
		{
			_nObjID = nObjID;
			_nObjVerID = nObjVerID;
			_nFolderObjID = nFolderObjID;
			_nFolderObjVerID = nFolderObjVerID;

			if (bufParentPathHash != null)
			{
				if (_bufParentPathHash == null)
					_bufParentPathHash = new byte[bufParentPathHash.Length];
				
				// Same reuse rule as the ParentPathHash setter. A null argument drops the buffer.
				Array.Copy(bufParentPathHash, _bufParentPathHash, bufParentPathHash.Length);
			}
			else
				_bufParentPathHash = null;

			_strParentPath = strParentPath;
			_dtShareWhen = dtShareWhen;
			_nDeletionID = nDeletionID;
		}

		/// <summary>
		/// The key is the object ID, a hyphen, then the text that
		/// Misc.GetStringMD5HashCodeHexString gives for the hash bytes with false as its second
		/// argument. For example, object 42 gives "42-" followed by that text.
		/// </summary>
		public static string GetHashKey(byte[] bufParentPathHash, long nObjID)
		{
			return string.Format("{0}-{1}", nObjID, Misc.GetStringMD5HashCodeHexString(bufParentPathHash, false));
		}

		public int CompareTo(Object obj)
		{
			// This hint's ParentPath must be non-null, and obj must be a VaultShareHint, or the
			// cast throws.
			return _strParentPath.CompareTo(((VaultShareHint) obj).ParentPath);
		}
	}
}
