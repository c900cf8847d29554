using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Rolls a file back to an earlier version (a new version with its content).
	/// </summary>
	[Serializable]
	public class ChangeSetItem_Rollback : ChangeSetItem
	{
		protected long _objVerID;
		protected string _repositoryPath;

		public ChangeSetItem_Rollback( VaultDateTime time, string comment, string properties, long objVerID, string repositoryPath ) : base( time, comment, properties )
		{
			_objVerID = objVerID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.Rollback; }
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

		/// <summary>The version the item is rolled back to.</summary>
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

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_objVerID = br.ReadInt64();
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_Rollback( _time, _comment, _properties, _objVerID, _repositoryPath );
		}
	}
}
