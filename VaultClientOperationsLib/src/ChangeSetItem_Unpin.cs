/*
 * Records a pending unpin of the item at RepositoryPath, with ObjVerID as its pinned version. A
 * commit turns it into an unpin request for that path alone. The item is saved as the base data
 * followed by the version and then the path.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Unpin an item at a version.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Unpin : ChangeSetItem
	{
		protected long _objVerID;
		protected string _repositoryPath;

		public ChangeSetItem_Unpin( VaultDateTime time, string comment, string properties, long objVerID, string repositoryPath ) : base( time, comment, properties )
		{
			_objVerID = objVerID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Unpin; }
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

		/// <summary>The version the item is pinned at (Pin) or was pinned at (Unpin).</summary>
		public long ObjVerID
		{
			get { return _objVerID; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _objVerID );
			bw.Write( _repositoryPath );
		}

		/// <summary>
		/// The version is read before the path to match WriteMemberData; swapping them would read
		/// the string's bytes as the version.
		/// </summary>
		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_objVerID = br.ReadInt64();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Unpin( _time, _comment, _properties, _objVerID, _repositoryPath );
		}
	}
}
