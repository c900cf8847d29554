/*
 * Records creating a folder at a repository path. It reports the CreateFolder kind and shows the
 * path as its display path. It serializes the path after the base class's data, and Clone copies
 * it into a new item.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Creates an empty folder in the repository.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_CreateFolder : ChangeSetItem
	{
		protected string _repositoryPath;

		public ChangeSetItem_CreateFolder( VaultDateTime time, string comment, string properties, string repositoryPath ) : base( time, comment, properties )
		{
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.CreateFolder; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}
		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
			// This is the only settable path among these item classes, so a change here also
			// changes DisplayRepositoryPath and what gets serialized.
			set { _repositoryPath = value; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _repositoryPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_repositoryPath = br.ReadString();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_CreateFolder( _time, _comment, _properties, _repositoryPath );
		}
	}
}
