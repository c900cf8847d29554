/*
 * Records a pending change that sets a file's properties, taken from the base Properties text,
 * against version ObjVerID at RepositoryPath. It is stored with the base stream methods: its own
 * two fields follow the base data and are read back in the same order. Unlike most other kinds,
 * both its fields can be changed after construction.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Changes a file's properties (those the item's Properties text gives) at the version
	/// ObjVerID.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_ChangeFileProperties : ChangeSetItem
	{
		protected long _objVerID;
		protected string _repositoryPath;

		public ChangeSetItem_ChangeFileProperties( VaultDateTime time, string comment, string properties, long objVerID, string repositoryPath ) : base( time, comment, properties )
		{
			_objVerID = objVerID;
			_repositoryPath = repositoryPath;
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.ChangeFileProperties; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryPath; }
		}

		/// <summary>The repository path of the file.</summary>
		public string RepositoryPath
		{
			get { return _repositoryPath; }
			set { _repositoryPath = value; }
		}

		/// <summary>The file version the change is made against.</summary>
		public long ObjVerID
		{
			get { return _objVerID; }
			set { _objVerID = value; }
		}

		/// <summary>
		/// Writes the version ID and then the path after the base time, comment and properties;
		/// ReadMemberData must read them in this exact order.
		/// </summary>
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

		/// <summary>
		/// Only the constructor's values are copied, so the copy's Request is null until it is
		/// committed itself.
		/// </summary>
		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_ChangeFileProperties( _time, _comment, _properties, _objVerID, _repositoryPath );
		}
	}
}
