using System;
using System.Collections;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// The client's copy of one repository's tree at revision RevID. The server sends the
	/// changes since a revision as a VaultRepositoryDelta, which Update applies.
	/// </summary>
	public class VaultClientRepository
	{
		private const int STREAM_VERSION = 2;
		private const byte TAG_FILE = 1;
		private const byte TAG_FOLDER = 2;

		private int _nRepID = -1;
		private string _strRepName = string.Empty;
		private long _nRevID = 0;
		private VaultClientFolder _root = null;
		private Hashtable _shares = new Hashtable();
		private VaultDateTime _dtStructureGetLastCheck = null;
		internal TreeCache _tcOwner = null;

		public VaultClientRepository()
		{
		}

		/// <summary>The repository's ID on the server.</summary>
		public int RepID
		{
			get { return _nRepID; }
			set { _nRepID = value; }
		}

		/// <summary>The repository's name.</summary>
		public string RepName
		{
			get { return _strRepName; }
			set { _strRepName = ( value != null ) ? value : string.Empty; }
		}

		/// <summary>The revision the tree is at; 0 for a tree never fetched.</summary>
		public long RevID
		{
			get { return _nRevID; }
			set { _nRevID = value; }
		}

		/// <summary>The root folder ("$"); null before the tree was fetched.</summary>
		public VaultClientFolder Root
		{
			get { return _root; }
			set { _root = value; ComputeShares(); }
		}

		/// <summary>
		/// The objects that appear more than once in the tree (shared), by object ID, each
		/// with the number of places it appears.
		/// </summary>
		public Hashtable Shares
		{
			get { return _shares; }
		}

		/// <summary>The server time of the last structure request (sent back with the next).</summary>
		public VaultDateTime RepositoryStructureGetLastCheck
		{
			get { return _dtStructureGetLastCheck; }
			set { _dtStructureGetLastCheck = value; }
		}

		/// <summary>
		/// Makes the root folder for a delta's root; a derived repository makes its own kind.
		/// </summary>
		protected virtual VaultClientFolder NewRoot( VaultFolderDelta fd )
		{
			return new VaultClientFolder( fd, null );
		}

		/// <summary>
		/// Applies delta to the tree and takes its target revision. A tree with no root, or
		/// a delta whose root is another object, takes the delta's root as a new tree; a delta
		/// from revision 0 holds the whole tree, so entries it does not list are removed. When
		/// tcSaveTo is given the tree is saved to it afterwards.
		/// </summary>
		public void Update( VaultRepositoryDelta delta, TreeCache tcSaveTo )
		{
			if ( delta.Root != null )
			{
				if ( _root == null || _root.ID != delta.Root.ID )
				{
					_root = NewRoot( delta.Root );
				}
				else
				{
					// a delta from revision 0 (the server diffed against an empty tree) lists the
					// whole tree: what it does not list is gone (a branch replaces a shared entry)
					_root.Assign( delta.Root );
					_root.ApplyDelta( delta.Root, delta.BaseRevision == 0 );
				}
			}
			if ( delta.TargetRevision > 0 )
			{
				_nRevID = delta.TargetRevision;
			}
			ComputeShares();
			if ( tcSaveTo != null )
			{
				tcSaveTo.Save();
			}
		}

		/// <summary>
		/// Applies delta to the tree; with bSave the tree cache that holds this repository
		/// saves it.
		/// </summary>
		public void Update( VaultRepositoryDelta delta, bool bSave )
		{
			Update( delta, bSave ? _tcOwner : null );
		}

		/// <summary>
		/// A deep copy of the repository (its tree included), belonging to no tree cache.
		/// </summary>
		public VaultClientRepository Clone()
		{
			using ( MemoryStream ms = new MemoryStream() )
			{
				Write( new BinaryWriter( ms ) );
				ms.Position = 0;
				VaultClientRepository r = (VaultClientRepository)Activator.CreateInstance( GetType() );
				r.Read( new BinaryReader( ms ) );
				return r;
			}
		}

		private void ComputeShares()
		{
			_shares = new Hashtable();
			if ( _root != null )
			{
				CountObjects( _root );
				ArrayList single = new ArrayList();
				foreach ( DictionaryEntry de in _shares )
				{
					if ( (int)de.Value < 2 )
					{
						single.Add( de.Key );
					}
				}
				foreach ( object key in single )
				{
					_shares.Remove( key );
				}
			}
		}

		private void CountObjects( VaultClientFolder f )
		{
			_shares[f.ID] = ( _shares.ContainsKey( f.ID ) ? (int)_shares[f.ID] : 0 ) + 1;
			foreach ( VaultClientFile file in f.Files )
			{
				_shares[file.ID] = ( _shares.ContainsKey( file.ID ) ? (int)_shares[file.ID] : 0 ) + 1;
			}
			foreach ( VaultClientFolder sub in f.Folders )
			{
				CountObjects( sub );
			}
		}

		#region Serialization

		/// <summary>
		/// Writes the repository and its tree.
		/// </summary>
		public void Write( BinaryWriter bw )
		{
			bw.Write( STREAM_VERSION );
			bw.Write( _nRepID );
			bw.Write( _strRepName );
			bw.Write( _nRevID );
			WriteDate( bw, _dtStructureGetLastCheck );
			bw.Write( _root != null );
			if ( _root != null )
			{
				WriteFolder( bw, _root );
			}
			bw.Flush();
		}

		/// <summary>
		/// Reads what Write wrote, replacing this repository's values.
		/// </summary>
		public void Read( BinaryReader br )
		{
			int nVersion = br.ReadInt32();
			// version 1 is the same without the folders' snapshot flags
			if ( nVersion != STREAM_VERSION && nVersion != 1 )
			{
				throw new InvalidDataException( "Unknown repository cache version " + nVersion.ToString() );
			}
			_nRepID = br.ReadInt32();
			_strRepName = br.ReadString();
			_nRevID = br.ReadInt64();
			_dtStructureGetLastCheck = ReadDate( br );
			_root = br.ReadBoolean() ? ReadFolder( br, null, nVersion ) : null;
			ComputeShares();
		}

		private static void WriteDate( BinaryWriter bw, VaultDateTime dt )
		{
			bw.Write( dt != null );
			if ( dt != null )
			{
				bw.Write( dt.GetDateTime().ToUniversalTime().Ticks );
			}
		}

		private static VaultDateTime ReadDate( BinaryReader br )
		{
			return br.ReadBoolean() ? new VaultDateTime( new DateTime( br.ReadInt64(), DateTimeKind.Utc ).ToLocalTime(), VaultDateTime.LocalKind ) : null;
		}

		private static void WriteObject( BinaryWriter bw, VaultClientTreeObject o )
		{
			bw.Write( o.ID );
			bw.Write( o.ObjVerID );
			bw.Write( o.Version );
			bw.Write( o.PinFromObjVerID );
			bw.Write( o.Name );
			WriteDate( bw, o.TxDate );
			WriteDate( bw, o.ModifiedDate );
		}

		private static void ReadObject( BinaryReader br, VaultClientTreeObject o )
		{
			o.ID = br.ReadInt64();
			o.ObjVerID = br.ReadInt64();
			o.Version = br.ReadInt64();
			o.PinFromObjVerID = br.ReadInt64();
			o.Name = br.ReadString();
			o.TxDate = ReadDate( br );
			o.ModifiedDate = ReadDate( br );
		}

		private void WriteFolder( BinaryWriter bw, VaultClientFolder f )
		{
			bw.Write( TAG_FOLDER );
			WriteObject( bw, f );
			bw.Write( f.Snapshot );
			bw.Write( f.Files.Count );
			foreach ( VaultClientFile file in f.Files )
			{
				bw.Write( TAG_FILE );
				WriteObject( bw, file );
				bw.Write( file.FileLength );
				bw.Write( file.FileCRC );
				bw.Write( file.EOL );
				bw.Write( file.Mergable );
			}
			bw.Write( f.Folders.Count );
			foreach ( VaultClientFolder sub in f.Folders )
			{
				WriteFolder( bw, sub );
			}
		}

		/// <summary>
		/// Makes an empty folder to read into; a derived repository makes its own kind.
		/// </summary>
		protected virtual VaultClientFolder NewEmptyFolder()
		{
			return new VaultClientFolder();
		}

		private VaultClientFolder ReadFolder( BinaryReader br, VaultClientFolder parent, int nVersion )
		{
			if ( br.ReadByte() != TAG_FOLDER )
			{
				throw new InvalidDataException( "The repository cache is damaged." );
			}
			VaultClientFolder f = NewEmptyFolder();
			f.Parent = parent;
			ReadObject( br, f );
			f.Snapshot = ( nVersion > 1 ) && br.ReadBoolean();
			int nFiles = br.ReadInt32();
			for ( int i = 0; i < nFiles; i++ )
			{
				if ( br.ReadByte() != TAG_FILE )
				{
					throw new InvalidDataException( "The repository cache is damaged." );
				}
				VaultClientFile file = new VaultClientFile();
				file.Parent = f;
				ReadObject( br, file );
				file.FileLength = br.ReadInt64();
				file.FileCRC = br.ReadUInt32();
				file.EOL = br.ReadInt32();
				file.Mergable = br.ReadInt32();
				f.Files.Add( file );
			}
			int nFolders = br.ReadInt32();
			for ( int i = 0; i < nFolders; i++ )
			{
				f.Folders.Add( ReadFolder( br, f, nVersion ) );
			}
			return f;
		}

		#endregion
	}
}
