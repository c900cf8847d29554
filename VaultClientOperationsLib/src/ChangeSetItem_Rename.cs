/*
 * Records renaming an item inside its own folder, holding its object ID, its path before the
 * rename and the new leaf name. As a namespace change it gives the old path as its source and
 * derives the destination from it. The three fields are serialized after the base data, and Clone
 * copies them into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Renames the item at _oldRepositoryPath to _newName (in the same folder).
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Rename : ChangeSetItemNamespaceChange
	{
		protected long _objectID;
		protected string _oldRepositoryPath;
		protected string _newName;

		public ChangeSetItem_Rename( VaultDateTime time, string comment, string properties, long objectID, string oldRepositoryPath, string newName ) : base( time, comment, properties )
		{
			_objectID = objectID;
			_oldRepositoryPath = oldRepositoryPath;
			_newName = newName;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Rename; }
		}

		public override long ObjectID
		{
			get { return _objectID; }
		}

		/// <summary>The item's new name.</summary>
		public string NewName
		{
			get { return _newName; }
		}

		/// <summary>The item's path before the rename.</summary>
		public string OldRepositoryPath
		{
			get { return _oldRepositoryPath; }
		}

		public override string SourceReposPath
		{
			get { return _oldRepositoryPath; }
		}

		public override string DestReposPath
		{
			// RepositoryPath here is the static helper, since this class has no member of that
			// name. Example: old path $/src/a.cs with new name b.cs gives the folder $/src joined
			// with b.cs, which is $/src/b.cs.
			get { return RepositoryPath.Combine( RepositoryPath.GetFolder( _oldRepositoryPath ), _newName ); }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _objectID );
			bw.Write( _oldRepositoryPath );
			bw.Write( _newName );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_objectID = br.ReadInt64();
			_oldRepositoryPath = br.ReadString();
			_newName = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Rename( _time, _comment, _properties, _objectID, _oldRepositoryPath, _newName );
		}
	}
}
