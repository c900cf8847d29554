using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Moves the item at _oldRepositoryPath into the folder _newOwnerPath (keeping its name).
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Move : ChangeSetItemNamespaceChange
	{
		protected long _objectID;
		protected string _oldRepositoryPath;
		protected string _newOwnerPath;
		[NonSerialized]
		private VaultClientTreeObject _affectedTreeObject = null;

		public ChangeSetItem_Move( VaultDateTime time, string comment, string properties, long objectID, string oldRepositoryPath, string newOwnerPath ) : base( time, comment, properties )
		{
			_objectID = objectID;
			_oldRepositoryPath = oldRepositoryPath;
			_newOwnerPath = newOwnerPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Move; }
		}

		public override long ObjectID
		{
			get { return _objectID; }
		}

		/// <summary>The folder the item moves into.</summary>
		public string NewOwnerPath
		{
			get { return _newOwnerPath; }
		}

		/// <summary>The item's path before the move.</summary>
		public string OldRepositoryPath
		{
			get { return _oldRepositoryPath; }
		}

		/// <summary>
		/// The file or folder that moves, as the client's tree holds it (set when the client
		/// hands out the pending change set); null when the tree does not hold it.
		/// </summary>
		public VaultClientTreeObject AffectedTreeObject
		{
			get { return _affectedTreeObject; }
			internal set { _affectedTreeObject = value; }
		}

		public override string SourceReposPath
		{
			get { return _oldRepositoryPath; }
		}

		public override string DestReposPath
		{
			get { return RepositoryPath.Combine( _newOwnerPath, RepositoryPath.GetLeafName( _oldRepositoryPath ) ); }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _objectID );
			bw.Write( _oldRepositoryPath );
			bw.Write( _newOwnerPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_objectID = br.ReadInt64();
			_oldRepositoryPath = br.ReadString();
			_newOwnerPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Move( _time, _comment, _properties, _objectID, _oldRepositoryPath, _newOwnerPath );
		}
	}
}
