/*
 * A change-set entry that records setting name/value properties on a repository item, with binary
 * save and load and a copy method. The pairs are held in a jagged string array and written with
 * length prefixes so that ReadMemberData can rebuild its shape.
 */
using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Sets an item's extended properties: name/value pairs kept with the item on the server.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_ChangeExtProperties : ChangeSetItem
	{
		protected string _repositoryItemPath;
		protected string[][] _nameValues;

		public ChangeSetItem_ChangeExtProperties( VaultDateTime time, string comment, string properties, string repositoryItemPath, string[][] nameValues ) : base( time, comment, properties )
		{
			_repositoryItemPath = repositoryItemPath;
			// A null pairs argument becomes an empty array, so the write loop and Clone don't meet
			// a null from the constructor.
			_nameValues = ( nameValues != null ) ? nameValues : new string[0][];
		}

		public override ChangeSetItemType Type
		{
			get { return ChangeSetItemType.ChangeExtProperties; }
		}

		public override string DisplayRepositoryPath
		{
			get { return _repositoryItemPath; }
		}

		/// <summary>The repository path of the item.</summary>
		public string RepositoryItemPath
		{
			get { return _repositoryItemPath; }
			set { _repositoryItemPath = value; }
		}

		/// <summary>The properties to set: { names, values }, a value for each name.</summary>
		public string[][] NameValuePairs
		{
			get { return _nameValues; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _repositoryItemPath );
			// The outer count is written first, then each inner array's count followed by its
			// strings; for example { {a,b}, {1,2} } writes 2, 2, a, b, 2, 1, 2.
			bw.Write( _nameValues.Length );
			foreach ( string[] list in _nameValues )
			{
				bw.Write( list.Length );
				// A null string is written as empty, so it is read back as an empty string rather
				// than null.
				foreach ( string str in list )
					bw.Write( ( str != null ) ? str : string.Empty );
			}
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_repositoryItemPath = br.ReadString();
			// The counts are read in the order they were written, and each one sizes its array
			// before the strings are read into it.
			_nameValues = new string[br.ReadInt32()][];
			for ( int i = 0; i < _nameValues.Length; i++ )
			{
				_nameValues[i] = new string[br.ReadInt32()];
				for ( int j = 0; j < _nameValues[i].Length; j++ )
					_nameValues[i][j] = br.ReadString();
			}
		}

		public override ChangeSetItem Clone()
		{
			// Cloning the outer array is shallow: the copy gets its own outer array but shares the
			// inner string arrays with this item.
			return new ChangeSetItem_ChangeExtProperties( _time, _comment, _properties, _repositoryItemPath, (string[][])_nameValues.Clone() );
		}
	}
}
