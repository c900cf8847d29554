/*
 * An add-file change-set item that also carries a transaction item number, an object path and a
 * free-form tag. Its binary read and write extend the base ones so those two values follow the
 * base member data. Deserialize builds a placeholder item, fills it from either the version-2
 * layout or the export-file layout, and then sets the reader's underlying stream as the delta
 * source. Clone rebuilds an item of this same type from the base fields plus the transaction item
 * number and object path. The tag is not passed to the new instance.
 */
using System;
using System.IO;

using VaultLib;
using VaultClientOperationsLib;

//Derived version of ChangeSetItem_AddFile_Import that adds Write/Read methods that writes / reads in Import / Export Format (with object paths).
//It also contains a TxItem and a tag.

namespace VaultFolderExportImport
{
	[Serializable]
	internal class ChangeSetItem_AddFile_ImpExp : ChangeSetItem_AddFile_Import, IChangeSet_ImpExp
	{
		private int _nTxItem;
		private string _strObjPath = String.Empty;
		private object _tag = null;

		public ChangeSetItem_AddFile_ImpExp (int nTxItem, VaultDateTime time, long objID, long version, long objverid, long filelength, uint filecrc, long deltalength,
											 long deltalengthstreampos, long deltafilepos, uint deltacrc, Stream deltastream, string comment, string properties,
											 string repositoryPath, string strObjPath) :
											 base (time, objID, version, objverid, filelength, filecrc, deltalength, deltalengthstreampos, deltafilepos, deltacrc, deltastream,
												   comment, properties, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
		}

		/// <summary>
		/// For items with no delta data: the delta length, positions and CRC are zero and the delta
		/// stream is null.
		/// </summary>
		public ChangeSetItem_AddFile_ImpExp (int nTxItem, VaultDateTime time, long objID, long version, long objverid, long filelength, 
											 uint filecrc, string comment, string properties, string repositoryPath, string strObjPath) :
											 base (time, objID, version, objverid, filelength, filecrc, 0, 0, 0, 0, null, comment, properties, repositoryPath)
		{
			_nTxItem = nTxItem;
			_strObjPath = strObjPath;
		}

		public int TxItem
		{
			get
			{
				return _nTxItem;
			}
		}

		public string ObjPath
		{
			get
			{
				return _strObjPath;
			}
		}

		public object Tag
		{
			get
			{
				return _tag;
			}
			set
			{
				_tag = value;
			}
		}

		/// <summary>
		/// Hides the base ObjID and adds a setter that writes the underlying file ID field
		/// directly.
		/// </summary>
		public new long ObjID
		{
			get
			{
				return _fileID;
			}

			set
			{
				_fileID = value;
			}
		}

		/// <summary>
		/// Writes the base data first, then the transaction item number and object path.
		/// ReadMemberData must read in this same order, or the fields after the base data are
		/// misread.
		/// </summary>
		protected override void WriteMemberData (BinaryWriter bw, ushort version)
		{
			base.WriteMemberData (bw, version);
			bw.Write (_nTxItem);
			bw.Write (_strObjPath);
		}

		protected override void ReadMemberData (BinaryReader br, ushort version)
		{
			base.ReadMemberData (br, version);
			_nTxItem = br.ReadInt32();
			_strObjPath = br.ReadString();
		}

		/// <summary>
		/// In an export file the delta bytes follow the version-2 fields inline. The current
		/// position is recorded as the delta start, the reader skips _deltaLength bytes, and then
		/// it reads the CRC that comes after them. For example, with the delta starting at position
		/// 500 and a length of 100, the start is recorded as 500, the reader seeks to 600 and reads
		/// a 4-byte CRC, ending at 604, where the next record begins.
		/// </summary>
		public void ReadFromVaultExportFile (BinaryReader br)
		{
			this.ReadVersion2 (br);
			_deltaStreamPosition = br.BaseStream.Position;
			br.BaseStream.Seek (_deltaLength, SeekOrigin.Current);
			_deltaCRC = br.ReadUInt32();
		}

		public static ChangeSetItem_AddFile_ImpExp Deserialize (BinaryReader br, VaultDateTime dt, bool bFromExportFile)
		{
			// The zero and empty arguments are only placeholders. The read that follows replaces
			// the serialized fields.
			ChangeSetItem_AddFile_ImpExp csNew = new ChangeSetItem_AddFile_ImpExp (0, dt, 0, 0, 0, 0, 0, 0, 0, 0, 0, null, String.Empty, String.Empty, String.Empty, String.Empty);
			if (!bFromExportFile)
			{
				csNew.ReadVersion2 (br);
			}
			else
			{
				csNew.ReadFromVaultExportFile (br);
			}

			// The delta is later read from the reader's own stream at the recorded position, not
			// from a separate stream.
			csNew.DeltaStream = br.BaseStream;
			return csNew;
		}

		//Clone it, but of our own type.
		public override ChangeSetItem Clone()
		{	
			ChangeSetItem_AddFile_ImpExp csa = new ChangeSetItem_AddFile_ImpExp (_nTxItem, _time, _fileID, _fileVersion, _fileObjVerID, _fileLength, _fileCRC, 
																				 _deltaLength, _deltaLengthStreamPos, _deltaStreamPosition, _deltaCRC, _deltaStream, 
																				 _comment, _properties, _repositoryPath, _strObjPath);
			return csa;
		}
	}
}
