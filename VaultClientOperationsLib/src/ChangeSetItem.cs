using System;
using System.Collections;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// One pending change of the change set: when it was made, its comment and property
	/// text, and what it changes (in the derived kinds). Items are kept on disk with
	/// WriteVersion2 / ReadVersion2; a kind writes its own data after the base's in
	/// WriteMemberData and reads it back in the same order in ReadMemberData.
	/// </summary>
	[Serializable]
	public abstract class ChangeSetItem
	{
		/// <summary>The stream format WriteVersion2 writes.</summary>
		public const ushort STREAM_VERSION_2 = 2;

		protected VaultDateTime _time;
		protected string _comment;
		protected string _properties;
		[NonSerialized]
		protected VaultRequestItem _request;

		protected ChangeSetItem( VaultDateTime time, string comment, string properties )
		{
			_time = ( time != null ) ? time : VaultDateTime.Now;
			_comment = ( comment != null ) ? comment : string.Empty;
			_properties = ( properties != null ) ? properties : string.Empty;
		}

		/// <summary>When the change was made.</summary>
		public VaultDateTime Time
		{
			get { return _time; }
		}

		/// <summary>The comment the change is committed with.</summary>
		public string Comment
		{
			get { return _comment; }
			set { _comment = ( value != null ) ? value : string.Empty; }
		}

		/// <summary>Extra properties sent with the change.</summary>
		public string Properties
		{
			get { return _properties; }
			set { _properties = ( value != null ) ? value : string.Empty; }
		}

		/// <summary>
		/// The server request the item was last committed with (its Response says how the
		/// server took it); null before a commit.
		/// </summary>
		public VaultRequestItem Request
		{
			get { return _request; }
			set { _request = value; }
		}

		/// <summary>The kind of change.</summary>
		public abstract ChangeSetItemType Type { get; }

		/// <summary>The repository path the change is shown under.</summary>
		public abstract string DisplayRepositoryPath { get; }

		/// <summary>The kind of change as text ("Add File", "Rename").</summary>
		public virtual string TypeString
		{
			get
			{
				string strType = TypeName( Type );
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				for ( int i = 0; i < strType.Length; i++ )
				{
					if ( i > 0 && char.IsUpper( strType[i] ) )
					{
						sb.Append( ' ' );
					}
					sb.Append( strType[i] );
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// The pending change name of a kind: the first declared name of its value (a kind
		/// also named as history names it, Add for AddFile, keeps its pending change name).
		/// </summary>
		private static string TypeName( ChangeSetItemType type )
		{
			foreach ( System.Reflection.FieldInfo fi in typeof( ChangeSetItemType ).GetFields( System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static ) )
			{
				if ( (ChangeSetItemType)fi.GetValue( null ) == type )
				{
					return fi.Name;
				}
			}
			return type.ToString();
		}

		/// <summary>The name of the item the change is about (the leaf of its path).</summary>
		public virtual string DisplayName
		{
			get { return RepositoryPath.GetLeafName( DisplayRepositoryPath ); }
		}

		/// <summary>A copy of the item.</summary>
		public abstract ChangeSetItem Clone();

		/// <summary>
		/// Writes the base data: time, comment, properties.
		/// </summary>
		protected virtual void WriteMemberData( BinaryWriter bw, ushort version )
		{
			bw.Write( _time.GetDateTime().ToUniversalTime().Ticks );
			bw.Write( _comment );
			bw.Write( _properties );
		}

		/// <summary>
		/// Reads what WriteMemberData wrote.
		/// </summary>
		protected virtual void ReadMemberData( BinaryReader br, ushort version )
		{
			_time = new VaultDateTime( new DateTime( br.ReadInt64(), DateTimeKind.Utc ).ToLocalTime(), VaultDateTime.LocalKind );
			_comment = br.ReadString();
			_properties = br.ReadString();
		}

		/// <summary>
		/// Writes the item: the format version, then its data.
		/// </summary>
		public void WriteVersion2( BinaryWriter bw )
		{
			bw.Write( STREAM_VERSION_2 );
			WriteMemberData( bw, STREAM_VERSION_2 );
		}

		/// <summary>
		/// Reads an item written by WriteVersion2 into this one.
		/// </summary>
		public void ReadVersion2( BinaryReader br )
		{
			ushort version = br.ReadUInt16();
			if ( version != STREAM_VERSION_2 )
			{
				throw new InvalidDataException( "Unknown change set item format " + version.ToString() );
			}
			ReadMemberData( br, version );
		}

		public override string ToString()
		{
			return TypeString + " " + DisplayRepositoryPath;
		}

		/// <summary>
		/// Orders items as the server must apply them: folders are created before what goes
		/// in them (shorter paths first), deletions come last and deeper ones first.
		/// </summary>
		public class RepositoryDeltaComparer : IComparer
		{
			private static int Rank( ChangeSetItem item )
			{
				switch ( item.Type )
				{
					case ChangeSetItemType.DeleteFile:
					case ChangeSetItemType.DeleteFolder:
						return 2;
					case ChangeSetItemType.CreateFolder:
					case ChangeSetItemType.AddFolder:
						return 0;
					default:
						return 1;
				}
			}

			public int Compare( object x, object y )
			{
				ChangeSetItem a = (ChangeSetItem)x;
				ChangeSetItem b = (ChangeSetItem)y;
				int nRet = Rank( a ).CompareTo( Rank( b ) );
				if ( nRet == 0 )
				{
					int nDepthA = a.DisplayRepositoryPath.Split( '/' ).Length;
					int nDepthB = b.DisplayRepositoryPath.Split( '/' ).Length;
					nRet = ( Rank( a ) == 2 ) ? nDepthB.CompareTo( nDepthA ) : nDepthA.CompareTo( nDepthB );
				}
				if ( nRet == 0 )
				{
					nRet = string.Compare( a.DisplayRepositoryPath, b.DisplayRepositoryPath, StringComparison.OrdinalIgnoreCase );
				}
				return nRet;
			}
		}
	}
}
