using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Adds a file whose content comes from a folder export instead of a local file: the
	/// exported object (ID, version, object version), its length and CRC, and the delta that
	/// makes it, DeltaLength bytes at DeltaStreamPosition of DeltaStream (the export file),
	/// checked by DeltaCRC. In the stream format the delta length is written last, and
	/// DeltaLengthStreamPos is where, so a writer can patch it once the real length is known.
	/// </summary>
	[Serializable]
	public class ChangeSetItem_AddFile_Import : ChangeSetItem_AddFile, IChangeSetItemImportDelta
	{
		protected long _fileID;
		protected long _fileVersion;
		protected long _fileObjVerID;
		protected long _fileLength;
		protected uint _fileCRC;
		protected long _deltaLength;
		protected long _deltaLengthStreamPos;
		protected long _deltaStreamPosition;
		protected uint _deltaCRC;
		[NonSerialized]
		protected Stream _deltaStream;

		public ChangeSetItem_AddFile_Import( VaultDateTime time, long objID, long version, long objverid, long filelength, uint filecrc, long deltalength,
			long deltalengthstreampos, long deltafilepos, uint deltacrc, Stream deltastream, string comment, string properties, string repositoryPath )
			: base( time, comment, properties, string.Empty, repositoryPath )
		{
			_fileID = objID;
			_fileVersion = version;
			_fileObjVerID = objverid;
			_fileLength = filelength;
			_fileCRC = filecrc;
			_deltaLength = deltalength;
			_deltaLengthStreamPos = deltalengthstreampos;
			_deltaStreamPosition = deltafilepos;
			_deltaCRC = deltacrc;
			_deltaStream = deltastream;
		}

		/// <summary>The exported file's object ID.</summary>
		public long FileID
		{
			get { return _fileID; }
		}

		/// <summary>The exported file's object ID (as FileID).</summary>
		public long ObjID
		{
			get { return _fileID; }
		}

		/// <summary>The exported version.</summary>
		public long Version
		{
			get { return _fileVersion; }
		}

		/// <summary>The exported object version.</summary>
		public long FileObjVerID
		{
			get { return _fileObjVerID; }
		}

		/// <summary>The file's length.</summary>
		public long FileLength
		{
			get { return _fileLength; }
		}

		/// <summary>The CRC of the whole file.</summary>
		public uint FileCRC
		{
			get { return _fileCRC; }
		}

		/// <summary>The length of the delta.</summary>
		public long DeltaLength
		{
			get { return _deltaLength; }
			set { _deltaLength = value; }
		}

		/// <summary>Where the delta length was last written in a stream (0: not written).</summary>
		public long DeltaLengthStreamPos
		{
			get { return _deltaLengthStreamPos; }
			set { _deltaLengthStreamPos = value; }
		}

		/// <summary>Where the delta starts in DeltaStream.</summary>
		public long DeltaStreamPosition
		{
			get { return _deltaStreamPosition; }
			set { _deltaStreamPosition = value; }
		}

		/// <summary>The CRC of the delta.</summary>
		public uint DeltaCRC
		{
			get { return _deltaCRC; }
			set { _deltaCRC = value; }
		}

		/// <summary>The stream holding the delta (shared with other items; not owned).</summary>
		public Stream DeltaStream
		{
			get { return _deltaStream; }
			set { _deltaStream = value; }
		}

		protected override void WriteMemberData( BinaryWriter bw, ushort version )
		{
			base.WriteMemberData( bw, version );
			bw.Write( _fileID );
			bw.Write( _fileVersion );
			bw.Write( _fileObjVerID );
			bw.Write( _fileLength );
			bw.Write( _fileCRC );
			_deltaLengthStreamPos = bw.BaseStream.CanSeek ? bw.BaseStream.Position : 0;
			bw.Write( _deltaLength );
		}

		protected override void ReadMemberData( BinaryReader br, ushort version )
		{
			base.ReadMemberData( br, version );
			_fileID = br.ReadInt64();
			_fileVersion = br.ReadInt64();
			_fileObjVerID = br.ReadInt64();
			_fileLength = br.ReadInt64();
			_fileCRC = br.ReadUInt32();
			_deltaLengthStreamPos = br.BaseStream.CanSeek ? br.BaseStream.Position : 0;
			_deltaLength = br.ReadInt64();
		}

		public override ChangeSetItem Clone()
		{
			return new ChangeSetItem_AddFile_Import( _time, _fileID, _fileVersion, _fileObjVerID, _fileLength, _fileCRC, _deltaLength, _deltaLengthStreamPos,
				_deltaStreamPosition, _deltaCRC, _deltaStream, _comment, _properties, _repositoryPath );
		}
	}
}
