/*
 * Records bringing back a deleted item, holding its object ID, the repository path it returns to
 * and the ID of the deletion being undone. It reports the Undelete kind and shows the path as its
 * display path. Clone copies all three values into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Brings back a deleted item at RepositoryPath.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Undelete : ChangeSetItem
	{
		protected long _id;
		protected string _repositoryPath;
		protected long _deletionid;

		public ChangeSetItem_Undelete( VaultDateTime time, string comment, string properties, long id, string repositoryPath, long deletionID ) : base( time, comment, properties )
		{
			_id = id;
			_repositoryPath = repositoryPath;
			_deletionid = deletionID;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Undelete; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The deleted object.</summary>
		public long ID
		{
			get { return _id; }
		}
		/// <summary>Which deletion of the object is undone.</summary>
		public long DeletionID
		{
			get { return _deletionid; }
		}
		/// <summary>
		/// The stream order is the Int64 ID, then the path string, then the Int64 deletion ID.
		/// ReadMemberData reads them the same way, so the two methods must change together.
		/// </summary>
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _id );
			bw.Write( _repositoryPath );
			bw.Write( _deletionid );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_id = br.ReadInt64();
			_repositoryPath = br.ReadString();
			_deletionid = br.ReadInt64();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Undelete( _time, _comment, _properties, _id, _repositoryPath, _deletionid );
		}
	}
}
