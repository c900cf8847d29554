/*
 * Records sharing an item into another folder, holding the object ID, the item's current path and
 * the target folder. Its display path is where the shared copy will appear. All three fields are
 * serialized after the base data, and Clone copies them into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Shares the item at RepositoryPath into the folder NewSharePath (one object, two places).
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Share : ChangeSetItem
	{
		protected long _objectID;
		protected string _repositoryPath;
		/// <summary>
		/// Holds the target folder only; the leaf name of the shared copy comes from
		/// _repositoryPath.
		/// </summary>
		protected string _newSharePath;

		public ChangeSetItem_Share( VaultDateTime time, string comment, string properties, long objectID, string repositoryPath, string newSharePath ) : base( time, comment, properties )
		{
			_objectID = objectID;
			_repositoryPath = repositoryPath;
			_newSharePath = newSharePath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Share; }
		}

		public override string DisplayRepositoryPath
		{
			// The VaultLib. prefix is needed because the class's own RepositoryPath property would
			// otherwise hide the static helper. Example: $/lib/util.cs shared into $/app shows as
			// $/app/util.cs.
			get { return VaultLib.RepositoryPath.Combine( _newSharePath, VaultLib.RepositoryPath.GetLeafName( _repositoryPath ) ); }
		}

		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The object that is shared.</summary>
		public long ObjectID
		{
			get { return _objectID; }
		}
		/// <summary>The folder the item is shared into.</summary>
		public string NewSharePath
		{
			get { return _newSharePath; }
		}
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _objectID );
			bw.Write( _repositoryPath );
			bw.Write( _newSharePath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_objectID = br.ReadInt64();
			_repositoryPath = br.ReadString();
			_newSharePath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Share( _time, _comment, _properties, _objectID, _repositoryPath, _newSharePath );
		}
	}
}
