using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A file or folder of the client's copy of a repository tree. The root folder is named
	/// "$"; a full path joins the names from the root with "/" ("$/src/a.cs").
	/// </summary>
	public class VaultClientTreeObject
	{
		protected long _nID = 0;
		protected long _nObjVerID = 0;
		protected long _nVersion = 0;
		protected long _nPinFromObjVerID = 0;
		protected string _strName = string.Empty;
		protected VaultClientFolder _parent = null;
		protected VaultDateTime _dtTx = null;
		protected VaultDateTime _dtModified = null;

		public VaultClientTreeObject()
		{
		}

		/// <summary>
		/// A copy of another object's values (the parent is shared, not copied).
		/// </summary>
		public VaultClientTreeObject( VaultClientTreeObject other )
		{
			if ( other != null )
			{
				_nID = other._nID;
				_nObjVerID = other._nObjVerID;
				_nVersion = other._nVersion;
				_nPinFromObjVerID = other._nPinFromObjVerID;
				_strName = other._strName;
				_parent = other._parent;
				_dtTx = other._dtTx;
				_dtModified = other._dtModified;
			}
		}

		/// <summary>The object's ID, the same for all its versions.</summary>
		public long ID
		{
			get { return _nID; }
			set { _nID = value; }
		}

		/// <summary>The ID of this version of the object.</summary>
		public long ObjVerID
		{
			get { return _nObjVerID; }
			set { _nObjVerID = value; }
		}

		/// <summary>The object's version number.</summary>
		public long Version
		{
			get { return _nVersion; }
			set { _nVersion = value; }
		}

		/// <summary>The version the object is pinned at; 0 (or less) when it is not pinned.</summary>
		public long PinFromObjVerID
		{
			get { return _nPinFromObjVerID; }
			set { _nPinFromObjVerID = value; }
		}

		/// <summary>True when the object is pinned at a version.</summary>
		public bool IsPinned
		{
			get { return _nPinFromObjVerID > 0; }
		}

		/// <summary>The object's name (its leaf).</summary>
		public string Name
		{
			get { return _strName; }
			set { _strName = ( value != null ) ? value : string.Empty; }
		}

		/// <summary>The folder that holds the object; null for the root.</summary>
		public VaultClientFolder Parent
		{
			get { return _parent; }
			set { _parent = value; }
		}

		/// <summary>The time of the transaction that made this version.</summary>
		public VaultDateTime TxDate
		{
			get { return _dtTx; }
			set { _dtTx = value; }
		}

		/// <summary>The modification time recorded for this version.</summary>
		public VaultDateTime ModifiedDate
		{
			get { return _dtModified; }
			set { _dtModified = value; }
		}

		/// <summary>
		/// The repository path: the names from the root joined with "/".
		/// </summary>
		public string FullPath
		{
			get { return ( _parent == null ) ? _strName : _parent.FullPath + "/" + _strName; }
		}

		/// <summary>
		/// The path made of object IDs from the root ("1/12/57"), which stays the same when
		/// an object on the way is renamed.
		/// </summary>
		public string ObjFullPath
		{
			get { return ( _parent == null ) ? _nID.ToString() : _parent.ObjFullPath + "/" + _nID.ToString(); }
		}

		public override string ToString()
		{
			return FullPath;
		}
	}
}
