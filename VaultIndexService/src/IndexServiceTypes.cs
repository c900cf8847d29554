using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultIndexService
{
	/// <summary>
	/// Internal class that represents a processing node for walking trees: both
	/// the Vault repository tree and the Vault client folder tree.
	/// </summary>
	class DeltaFolderClientFolderWalker
	{
		public VaultLib.VaultFolderDelta DeltaFolder { get; set; }
		public PluginFolder ClientFolder { get; set; }

		public DeltaFolderClientFolderWalker()
		{
			DeltaFolder = null;
			ClientFolder = null;
		}

		public DeltaFolderClientFolderWalker(VaultFolderDelta df, PluginFolder pf)
		{
			DeltaFolder = df;
			ClientFolder = pf;
		}
	}

	/// <summary>
	/// Internal class used to track which obj version ids (IDs) need to
	/// be processed (indexed) and their refcount.  Multiple files (obj
	/// version ids) may share the same SHA hash, so we track this.
	/// </summary>
	class UpdateIndexDeltaItem
	{
		public long OtherObjVerID;
		public int RefCount;

		public UpdateIndexDeltaItem() { }
		public UpdateIndexDeltaItem(long nObjVerID) { OtherObjVerID = nObjVerID; }
		public UpdateIndexDeltaItem(long nObjVerID, int nCnt)
		{
			OtherObjVerID = nObjVerID;
			RefCount = nCnt;
		}
	}

	/// <summary>
	/// Helper class to hash obj ver ids (IDs) to update index delta items.
	/// </summary>
	class ObjVerIDToUpdateIndexDeltaItem : Dictionary<long, UpdateIndexDeltaItem>
	{
		public ObjVerIDToUpdateIndexDeltaItem() { }
		public ObjVerIDToUpdateIndexDeltaItem(int capacity) : base(capacity) { }
	}

	/// <summary>
	/// Helper class to hash obj ver ids (IDs) to the number of times
	/// they are referenced by a collection pointing to them)...
	/// </summary>
	class ObjVerIDToRefCountHash : Dictionary<long, int>
	{
		public ObjVerIDToRefCountHash() { }
	}

	/// <summary>
	/// Class that stores the index status of a file.
	/// </summary>
	public partial class VaultClientFileIndexStatus
	{
		public VaultClientFile File { get; set; }
		public int IndexStatus { get; set; }

		public VaultClientFileIndexStatus()
		{
			File = null;
			IndexStatus = 0;
		}

		public VaultClientFileIndexStatus(VaultClientFile f, int nStatus)
		{
			File = f;
			IndexStatus = nStatus;
		}
	}

	/// <summary>
	/// Represents the state change of the repository in terms of
	/// index registry changes, reset operations, TxIDs, and other
	/// settings to communicate from repository scanning routines
	/// and other places.
	/// </summary>
	public class RepositoryIndexStateChange
	{
		public int RepID = -1;
		public bool PurgeExistingData = false;
		public RepositoryIndexInfo.RepositoryIndexStatus IndexStatus =
			RepositoryIndexInfo.RepositoryIndexStatus.STATUSNOTSET;

		// This is intentionally not serialized in the checkpoint XML collection,
		// since Vault has scrapped TxIDs, and we do not want to accidentally leak
		// and make disaster by propagating this meta-data to the new DB.
		[System.Xml.Serialization.XmlIgnore()]
		private Stack<long> _stackTxIDs = null;

		/// <summary>
		/// Pushes under a lock on this object; callers rely on TxIDs arriving in increasing order
		/// so the top is the newest.
		/// </summary>
		public void AddTxID(long nTxID)
		{
			lock (this)
			{
				if (_stackTxIDs == null)
					_stackTxIDs = new Stack<long>();
				_stackTxIDs.Push(nTxID); // TxIDs should *always* be increasing...
			}
		}

		/// <summary>
		/// Returns -1 when no TxID is stored; with bClearAllStoredTxIDS the older entries are
		/// discarded after the newest is popped.
		/// </summary>
		public long PopLastTxID(bool bClearAllStoredTxIDS)
		{
			long nTxID = -1;
			int nLen = 0;
			lock (this)
			{
				if (null != _stackTxIDs)
				{
					nLen = _stackTxIDs.Count;
					if ((_stackTxIDs != null) && nLen > 0)
					{
						nTxID = _stackTxIDs.Pop();
						if (bClearAllStoredTxIDS && nLen > 1)
							_stackTxIDs.Clear();
					}
				}
			}
			return nTxID;
		}

		/// <summary>
		/// Returns the newest TxID without removing it, or -1 when none is stored.
		/// </summary>
		public long PeekLastTxID()
		{
			long nTxID = -1;
			lock (this)
			{
				if ((_stackTxIDs != null) && (_stackTxIDs.Count > 0))
				{
					nTxID = _stackTxIDs.Peek();
				}
			}
			return nTxID;
		}
	}

	/// <summary>
	/// Represents a parsed file (cat and line data).
	/// </summary>
	public class ParsedFile
	{
		VaultClientRepository _vcr;
		VaultClientFile _vcf;
		// This is where the data is stored...
		SortedList<uint, string> _parsedLines = new SortedList<uint, string>();
		long _nCharCount; // grows as unique lines are *added* to the _parsedLines collection!
		long _nLineCount; // grows as unique lines are *added* to the _parsedLines collection!

		public long ObjID { get { return ((null != _vcf) ? _vcf.ID : 0); } }
		public long ObjVersion { get { return ((null != _vcf) ? _vcf.Version : 0); } }
		public long ObjVerID { get { return ((null != _vcf) ? _vcf.ObjVerID : 0); } }
		public string RepositoryPath { get { return ((null != _vcf) ? _vcf.FullPath : string.Empty); } }

		public long OldObjVerID { get; set; }
		public Dictionary<string, byte[]> ObjVerIDLineHashes { get; set; }
		public byte[] FileSignature { get; set; }
		public bool ParseCompleted { get; set; }

		public ParsedFile(VaultClientRepository r, VaultClientFile f)
		{
			_vcr = r;
			_vcf = f;
			OldObjVerID = 0;
			FileSignature = null;
			ObjVerIDLineHashes = null;
			ParseCompleted = false;
		}

		public void AddParsedLine(uint nLineNumber, string str)
		{
			// Duplicate line numbers are ignored and the first text kept, so the char and line
			// counters count each line only once.
			bool bLinePresent = _parsedLines.ContainsKey(nLineNumber);
			// A null line is stored as an empty string so length counting and later XML output
			// never see null.
			string strToStore = (null != str) ? str : string.Empty;
			if (!bLinePresent)
			{
				_parsedLines.Add(nLineNumber, strToStore);
				_nCharCount += strToStore.Length;
				_nLineCount++;
			}
		}

		public void ClearParsedIndexData()
		{
			if (_parsedLines.Count > 0)
				_parsedLines.Clear();
			// Both counters are reset with the lines so the bucket size estimate drops to zero for
			// this file.
			_nLineCount = _nCharCount = 0;
		}

		public void ConvertToXmlForStringBuilder(int nFileID, SHA256Managed sha256, 
			ref StringBuilder sb, ref StringBuilder sbLines)
		{
			long[] vFileSigAsInt8s = null;
			Misc.ConvertSHA256BufferToSqlInt64s(this.FileSignature, out vFileSigAsInt8s);
			long nMinLine = 0;
			const string strFormat =
				"<f x=\"{0}\" a=\"{1}\" b=\"{2}\" c=\"{3}\" d=\"{4}\" " +
				"o=\"{5}\" " + // File ObjID
				"v=\"{6}\" " + // File ObjVersion
				"vid=\"{7}\" " + // File ObjVerID
				"ovid=\"{8}\" " + // File PreviousObjVerID
				"l=\"{9}\" " + // min line
				"h=\"{10}\" " + // max line
				"p=\"{11}\" " + // parsed boolean
				"mv=\"{12}\">"; // Min file version (file/all branches/shares)
			//
			// Keys in SortedList are sorted so that first key = min line number present on x
			long nMaxLine = 0;
			int nLineCount = _parsedLines.Count;
			if (null != _parsedLines && nLineCount > 0)
			{
				// SortedList keys are ordered, so index 0 is the lowest line number and the last
				// index the highest; an empty file reports 0 for both.
				nMinLine = _parsedLines.Keys[0];
				nMaxLine = _parsedLines.Keys[nLineCount-1];
			}
			// Attempt to figure out the minimum object version of the file (or share) --
			// this is used in the XSL file right now to selectively remove file data that
			// should not be displayed in the UI after a CheckIn or ChangeState op has
			// occurred and multiple versions of the same rowkey are present in the FTI...
			// We're using the VaultClientFile minimum version across all files and all
			// branches (if shared)...
			long nMinFileVersion = -1;
			// mv stays -1 for files whose parse did not complete.
			if (ParseCompleted)
			{
				nMinFileVersion = ObjVersion;
				// Shared files can sit at different versions in several places; the minimum across
				// all tree objects with this ObjID becomes mv, e.g. versions 7 and 4 give mv="4".
				if (null != _vcr.Shares && _vcr.Shares.ContainsKey(ObjID))
				{
					VaultClientTreeObjectColl vcos = new VaultClientTreeObjectColl();
					_vcr.Root.FindTreeObjectsRecursive(ObjID, ref vcos);
					foreach (VaultClientTreeObject vco in vcos)
					{
						nMinFileVersion = Math.Min(nMinFileVersion, vco.Version);
					}
				}
			}
			//
			sb.AppendFormat(strFormat, nFileID,
				vFileSigAsInt8s[0], vFileSigAsInt8s[1], vFileSigAsInt8s[2], vFileSigAsInt8s[3],
				ObjID, ObjVersion, ObjVerID, OldObjVerID, 
				nMinLine, nMaxLine, (ParseCompleted ? 1 : 0), // 1 = true, 0 = false
				nMinFileVersion);
			//
			if (nLineCount > 0)
			{
				// Start lines section, but first enclose [] items in V/U, then convert
				// the V/U to <![CDATA]]> sections...
				string text, textClean;
				// The control characters stand in for square brackets so raw "[" and "]" in line
				// text cannot end a CDATA section early with "]]>"; "]" alone in a line would
				// otherwise be fine, but "]]>" would break the XML.
				const string CHAR_LBRAK = "\u0002";
				const string CHAR_RBRAK = "\u0003";
				// This character is stripped from the stored text, so it can later act as a
				// delimiter without clashing with line content.
				const string UNICODE_OR_DELIM = "\uFFFF";
				// sbLines is shared across calls and must start empty, or a previous file's lines
				// would be appended to this file.
				if (sbLines.Length > 0)
					sbLines.Clear();
				foreach (KeyValuePair<uint, string> kvp in this._parsedLines)
				{
					text = textClean = string.Empty;
					if (kvp.Value.Length > 0)
					{
						text = kvp.Value.Replace("[", CHAR_LBRAK).Replace("]", CHAR_RBRAK).
							Replace(UNICODE_OR_DELIM, "");
						textClean = text.ToUpper();
					}
					byte[] vHashBytes = null;
					if (null != sha256)
					{
						// The hash is taken over the original line value, before bracket
						// substitution and upper-casing, so it matches hashes computed from the
						// raw line text.
						vHashBytes = sha256.ComputeHash(
							System.Text.Encoding.Unicode.GetBytes(kvp.Value));
						string strHash = Misc.GetHexString(vHashBytes);
						// Make new hash: remove items in ObjVerIDLineHashes if matched
						if (null != this.ObjVerIDLineHashes && this.ObjVerIDLineHashes.ContainsKey(strHash))
							this.ObjVerIDLineHashes.Remove(strHash);
					}
					// The file signature array is reused here for the line hash; when sha256 is
					// null the line gets the same conversion of a null buffer as a missing
					// FileSignature.
					vFileSigAsInt8s = null;
					Misc.ConvertSHA256BufferToSqlInt64s(vHashBytes, out vFileSigAsInt8s);

					string strz = "<l n=\"{0}\" " +
						"a=\"{1}\" b=\"{2}\" c=\"{3}\" d=\"{4}\" " +
						"l=\"{5}\"><v><![CDATA[{6}]]></v><u><![CDATA[{7}]]></u></l>";
					sbLines.AppendFormat(strz, (int)kvp.Key,
						vFileSigAsInt8s[0], vFileSigAsInt8s[1], vFileSigAsInt8s[2], vFileSigAsInt8s[3],
						kvp.Value.Length,
						text, textClean);
				}
				// End lines section
			}
			if (sbLines.Length > 0)
			{
				// The StringBuilder used in this code is a reusable object
				// that should be cleared out before it is re-used to store
				// other data.
				sb.AppendFormat("{0}</f>", sbLines.ToString());
				sbLines.Clear();
			}
			else
				sb.Append("</f>");
		}

		public long GetParsedFileLineCount() { return _nLineCount; }
		public long GetParsedFileCharCount() { return _nCharCount; }

		/// <summary>
		/// Appends to the caller's list rather than replacing it, so hashes from several files
		/// accumulate in one list.
		/// </summary>
		public void RemainingObjVerIDLineHashesToList(ref List<byte[]> list)
		{
			if (null != ObjVerIDLineHashes && ObjVerIDLineHashes.Count > 0)
			{
				foreach (KeyValuePair<string, byte[]> kvp in ObjVerIDLineHashes)
				{
					list.Add(kvp.Value);
				}
			}
		}
	}

	/// <summary>
	/// This is a class used to schedule a block of files to feed to the
	/// file index pipeline and to convert their parsed data to XML.
	/// </summary>
	public class ParsedFileBucket
	{
		Dictionary<long, ParsedFile> _hashFileParsedData = new Dictionary<long, ParsedFile>();

		public void ClearParsedIndexData()
		{
			foreach (KeyValuePair<long, ParsedFile> kvp in _hashFileParsedData)
			{
				kvp.Value.ClearParsedIndexData();
			}
		}

		public void EmptyBucket()
		{
			ClearParsedIndexData();
			_hashFileParsedData.Clear();
		}

		public bool IsBucketFull()
		{
			ulong nCharEst = 0;
			foreach (KeyValuePair<long, ParsedFile> kvp in _hashFileParsedData)
			{
				// Estimated size: two bytes per character plus 15 per line for markup, e.g.
				// 1,000,000 chars over 40,000 lines gives 2,600,000, still under the 3,145,728
				// limit.
				nCharEst += ((ulong)(2 * kvp.Value.GetParsedFileCharCount() 
					+ 15 * kvp.Value.GetParsedFileLineCount()));
			}
			// New limitation: 3 meg of data max per bucket...
			// But too much data per bucket causes the RPC to fail...
			return (nCharEst > (3 * 1024 * 1024));
		}

		public ParsedFile GetParsedFile(VaultClientRepository r, 
			VaultClientFile f, bool bCreateIfNotExists)
		{
			ParsedFile pf = null;
			// Files are keyed by ObjVerID; a second version of the same object gets its own entry.
			if (!_hashFileParsedData.TryGetValue(f.ObjVerID, out pf))
			{
				if (bCreateIfNotExists)
				{
					// Without bCreateIfNotExists a missing file returns null.
					_hashFileParsedData[f.ObjVerID] = pf = new ParsedFile(r, f);
				}
			}
			return pf;
		}

		public ParsedFile RemoveParsedFile(long nObjVerID)
		{
			ParsedFile pf = null;
			if (_hashFileParsedData.TryGetValue(nObjVerID, out pf))
			{
				// The removed ParsedFile is returned intact, so a caller can re-add it without
				// losing its parsed lines.
				_hashFileParsedData.Remove(nObjVerID);
			}
			return pf;
		}

		private void AddParsedFile(ParsedFile pf)
		{
			// Overwrites *must* be done with RemoveParsedFile() first, so that
			// the records are not blown away (overwritten!) here...
			if (!_hashFileParsedData.ContainsKey(pf.ObjVerID))
			{
				_hashFileParsedData[pf.ObjVerID] = pf;
			}
		}

		public int GetFileCountInBucket() { return _hashFileParsedData.Count; }

		public ulong GetLineCountInBucket()
		{
			ulong nCount = 0;
			foreach (KeyValuePair<long, ParsedFile> kvp in _hashFileParsedData)
			{
				nCount += ((ulong)kvp.Value.GetParsedFileLineCount());
			}
			return nCount;
		}

		public string ToXml()
		{
			StringBuilder sb = new StringBuilder();
			StringBuilder sbLines = new StringBuilder();
			SHA256Managed sha256 = new SHA256Managed();
			// File ids restart at 1 for each ToXml call, so they are only unique within one
			// document.
			int nFileID = 1; // Usage by XpsPush.xsl, 1-based index!

			sb.Append("<ROOT>");
			// Process every ParsedFile stored in this bucket...
			foreach (KeyValuePair<long, ParsedFile> kvp in _hashFileParsedData)
			{
				//
				// At the file level, we need:
				// Range of rows present in XML: 
				//	add attributes for min and max line to each file in answer
				// ObjID
				// ObjVersion
				// Parsed Boolean to Answer file element
				ParsedFile pf = kvp.Value;
				pf.ConvertToXmlForStringBuilder(nFileID++, sha256, 
					ref sb, ref sbLines);
			}
			sb.Append("</ROOT>");

			return sb.ToString();
		}

		/// <summary>
		/// Collect up all unused hashes from Object Version IDs that
		/// have been successfully parsed and then emptied.  This is
		/// important to note that files that had an exception during
		/// parsing are an *exclusion* to the algorithm, so we don't
		/// delete data from the index that wasn't succesfully parsed.
		/// </summary>
		/// <returns>List of hashes to remove from the index DB.</returns>
		public List<byte[]> GetUnusedHashesFromCompletedFiles()
		{
			List<byte[]> list = new List<byte[]>();
			foreach (KeyValuePair<long, ParsedFile> kvp in _hashFileParsedData)
			{
				ParsedFile pf = kvp.Value;
				// Files whose parse did not complete contribute no hashes, so their lines are not
				// deleted from the index.
				if (pf.ParseCompleted)
				{
					pf.RemainingObjVerIDLineHashesToList(ref list);
				}
			}
			return list;
		}

		public string GetBucketRepositoryPaths()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<long, ParsedFile> kvp in this._hashFileParsedData)
			{
				sb.AppendFormat("{0}, ", kvp.Value.RepositoryPath);
			}
			// Trims the trailing ", " left after the last path; an empty bucket yields an empty
			// string.
			if (sb.Length > 2)
				sb.Length -= 2;
			return sb.ToString();
		}
	}

	/// <summary>
	/// This is an internal class used to indicate error states as well as
	/// startup error states from the repository processor. The class
	/// encapsulates the statuses that should be used when an error occurs
	/// to set the index status.
	/// </summary>
	class IndexServiceRepositoryProcessingError
	{
		public enum ProcessingErrorType : int
		{
			GENERAL = 0,
			STARTUP = 1,
			ENABLED = 2,
			UPDATING = 3,
		};

		public ProcessingErrorType ErrorType { get; set; }
		public int StatusCode { get; set; }

		public IndexServiceRepositoryProcessingError()
		{
			ErrorType = ProcessingErrorType.GENERAL;
			// The default status code is 1 with GENERAL type.
			StatusCode = 1;
		}

		public IndexServiceRepositoryProcessingError(ProcessingErrorType t, int n)
		{
			ErrorType = t;
			StatusCode = n;
		}
	}
}
