using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// One Vault item of a change set linked to a comment.
	/// </summary>
	[Serializable]
	public class VaultChangeSetItem
	{
		private long _id;
		private long _version;
		private long _objVerID;
		private string _fullPath;

		/// <summary>
		/// Creates an empty VaultChangeSetItem (XML serialization needs it).
		/// </summary>
		public VaultChangeSetItem()
		{
		}

		/// <summary>
		/// Object ID.
		/// </summary>
		public long ID
		{
			get { return _id; }
			set { _id = value; }
		}

		/// <summary>
		/// Object version.
		/// </summary>
		public long Version
		{
			get { return _version; }
			set { _version = value; }
		}

		/// <summary>
		/// Object version ID.
		/// </summary>
		public long ObjVerID
		{
			get { return _objVerID; }
			set { _objVerID = value; }
		}

		/// <summary>
		/// Repository path.
		/// </summary>
		public string FullPath
		{
			get { return _fullPath; }
			set { _fullPath = value; }
		}
	}
}
