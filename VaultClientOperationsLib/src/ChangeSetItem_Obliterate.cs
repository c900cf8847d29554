/*
 * Records destroying a deleted item and its history, holding the item's repository path, its
 * object ID and the version it was deleted at. It reports the Obliterate kind and shows the path
 * as its display path. Clone copies all three values into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Destroys a deleted item with its history.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Obliterate : ChangeSetItem
	{
		protected string _repositoryPath;
		protected long _itemID;
		protected long _version;

		public ChangeSetItem_Obliterate( VaultDateTime time, string comment, string properties, string repositoryPath, long itemID, long version ) : base( time, comment, properties )
		{
			_repositoryPath = repositoryPath;
			_itemID = itemID;
			_version = version;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Obliterate; }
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

		/// <summary>The deleted object to destroy.</summary>
		public long ItemID
		{
			get { return _itemID; }
		}
		/// <summary>The version it was deleted at.</summary>
		public long Version
		{
			get { return _version; }
		}
		/// <summary>
		/// Unlike the other items here, the path goes first, followed by the two Int64 values.
		/// ReadMemberData reads the same order, and changing one side alone would misread every
		/// field after the base data.
		/// </summary>
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _repositoryPath );
			bw.Write( _itemID );
			bw.Write( _version );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_repositoryPath = br.ReadString();
			_itemID = br.ReadInt64();
			_version = br.ReadInt64();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Obliterate( _time, _comment, _properties, _repositoryPath, _itemID, _version );
		}
	}
}
