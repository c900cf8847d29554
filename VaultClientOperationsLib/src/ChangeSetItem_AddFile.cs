/*
 * A change-set entry that records adding a local file at a repository path, with binary save and
 * load and a copy method.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Adds a local file to the repository at RepositoryPath.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_AddFile : ChangeSetItem
	{
		protected string _diskFile;
		protected string _repositoryPath;

		public ChangeSetItem_AddFile( VaultDateTime time, string comment, string properties, string diskFile, string repositoryPath ) : base( time, comment, properties )
		{
			_diskFile = diskFile;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.AddFile; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}
		/// <summary>The repository path of the item.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		/// <summary>The local file to add.</summary>
		public string DiskFile
		{
			get { return _diskFile; }
		}

		/// <summary>
		/// Writes the base class's fields first, then the disk file and the repository path;
		/// ReadMemberData must read them back in exactly this order or the strings are misread.
		/// </summary>
		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _diskFile );
			bw.Write( _repositoryPath );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_diskFile = br.ReadString();
			_repositoryPath = br.ReadString();
		}

		/// <summary>
		/// Builds a new item from the same field values, so the two items share string objects,
		/// which cannot change.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_AddFile( _time, _comment, _properties, _diskFile, _repositoryPath );
		}
	}
}
