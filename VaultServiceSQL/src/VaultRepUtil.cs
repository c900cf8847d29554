/*
 * Builds in-memory repository trees and their deltas from SQL result rows, compares two trees into
 * a permission-filtered delta, and repairs a loaded tree after items are undeleted or unpinned.
 * BuildTree and BuildTreeDelta read rows whose parents come before their children and find each
 * parent through a dictionary keyed by path hash. Both also record which nodes are shared, in the
 * caller's htSharedItems table. DiffRepTrees starts a mutual recursion between DiffSubFolders and
 * DiffFolderEntries, which asks CheckFolderPermissions at each folder and threads a difference
 * counter by ref. UpdateUndeletedFolder/Item and UpdateUnpinnedFolder/Item are two more mutually
 * recursive pairs that swap tree entries for newer or shared instances while keeping
 * htNewRefParents, rep.SharedItems and pinned-parent IDs in step. The remaining helpers count
 * delta nodes, list every path to an object, prune a delta by rights, drop a share owner, and
 * write a delta to a file.
 */
using System;

using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Data;
using System.Data.SqlClient;

using VaultPluginLib;
using VaultLib;
using VaultServiceBase;

namespace VaultServiceSQL
{
	public partial class VaultRepUtil
	{
		#region Private Classes

		#region BuildTreeSecShares

		/// <summary>
		/// Used only inside BuildTree, in its htSASVFolders table: one instance per folder
		/// ObjVerID, holding every path hash at which that folder version was registered. The same
		/// folder version can sit at several paths, so a child row is matched against a particular
		/// occurrence by checking that its parent's path hash is in this table and maps to that
		/// same parent instance.
		/// </summary>
		internal class BuildTreeSecShares	// ObjVerID -> PathHashHashTable
		{
			private Hashtable			_htPathHashes = new Hashtable();

			public BuildTreeSecShares()
			{
			}

			/// <summary>
			/// Starts the table with the one occurrence that BuildTree registers first; later
			/// occurrences of the same ObjVerID are added through PathHashesHash.
			/// </summary>
			public BuildTreeSecShares(VaultFolder vf, string strPathHashKey)
			{
				_htPathHashes[strPathHashKey] = vf;
			}

			// Used when building tree with security enabled (this is a PathHash -> VaultFolder collection)
			public Hashtable PathHashesHash
			{
				get { return _htPathHashes; }
			}

			// Returns the folder object that is enabled with security
			public VaultFolder GetFolder(string strPathHashKey)
			{
				// Gives null when the path hash was never registered, since Hashtable's indexer
				// gives null for a missing key.
				return (VaultFolder)_htPathHashes[strPathHashKey];
			}
		}

		#endregion

		#region BuildRepositoryDeltaFolderEntries

		/// <summary>
		/// Holds one folder delta and the growable lists of its child files and folders while
		/// BuildTreeDelta reads rows; the lists become the folder's Files and Folders arrays only
		/// after the last row is read.
		/// </summary>
		internal class BuildRepositoryDeltaFolderEntries
		{
			private VaultFolderDelta			_vfdFolder;
			private VaultFolderDeltaColl		_vfdcFolders;
			private VaultFileDeltaColl			_vfdcFiles;

			public BuildRepositoryDeltaFolderEntries() { }

			public BuildRepositoryDeltaFolderEntries(VaultFolderDelta folder, VaultFolderDeltaColl folders, VaultFileDeltaColl files)
			{
				_vfdFolder = folder;
				_vfdcFolders = folders;
				_vfdcFiles = files;
			}

			public VaultFolderDelta Folder
			{
				get { return _vfdFolder; }
			}
            public VaultFolderDeltaColl Folders
			{
				get { return _vfdcFolders; }
			}
            public VaultFileDeltaColl Files
			{
				get { return _vfdcFiles; }
			}
		}

		#endregion

		#endregion

		public VaultRepUtil() { }
		/// <summary>
		/// Turns an ordered tree query into a linked VaultFolder tree and returns the level-0
		/// folder through vfRoot. Each row at level above 0 is attached to the parent found in
		/// htSFolders, so a parent row must be read before any of its children. Items named by a
		/// share hint are built once and reused under every unpinned owner, with the owners
		/// collected in htSharedItems. Every object built here gets the same nTxAction and
		/// direct-modified setting.
		/// </summary>
		public static void BuildTree(SqlDataReader dr, long nBaseRevID, long nTargetRevID,
									Hashtable htSharedHints, Hashtable htSharedItems,
									HybridDictionary htTxModifiedItems, int nTxAction,
									bool bTxDirectModified, long nRootPinFromObjVerID,
									ref VaultFolder vfRoot)
		{
			if (dr != null)
			{
				int iTreeLevel;
				int iMergeable, iEOL;
				short nBaseAction;
				uint nFileCRC;
				long nParentFolderObjVerID = -1, nObjVerID, nObjVerIDMostRecent, nNodeID;
				long nPinFromObjVerID, nFileLength, nDeltaLength;
				string strPath, strPath2, strShareHintKey, strParentPathHash, strPathHash;
				// Both buffers are reused for every row; GetBytes overwrites the 16 bytes in
				// place, so their contents from an earlier row must not be kept.
				byte [] bytePathHash = new byte[16];
				byte [] byteParentPathHash = new byte[16];
				VaultDateTime vdModDate, vdTxDate;
				bool bSecurityEnabled = false;
				// Reset on every folder row that reads it; holds the BuildTreeSecShares of the
				// current row's parent version, if any.
				BuildTreeSecShares bsCurrentFolderShares = null;

				// Path hash hex string to VaultFolder for every folder built so far; children find
				// their parent here.
				Hashtable htSFolders = new Hashtable();
				// Folder ObjVerID to BuildTreeSecShares, filled only for folders under a shared
				// unpinned folder or under another folder already tracked here.
				Hashtable htSASVFolders = new Hashtable();
				VaultFSObject vfso = null, vfso2 = null;
				VaultFolder vfParent = null;
				VaultFile vFile = null;
				VaultShareFolderEntry sfe = null;

				// The tables made here are local, because neither parameter is passed by ref; a
				// caller that passes null gets no share results back.
				if (htSharedItems == null)
				{
					htSharedItems = new Hashtable();
				}

				if (htSharedHints == null)
				{
					htSharedHints = new Hashtable();
				}

				while (dr.Read())
				{
					iTreeLevel = dr.GetInt32(0);
					// The column-1 hash is the one used to find the parent in htSFolders and to
					// build the share hint key, while the column-17 hash below becomes the key
					// under which this row's own folder is stored.
					dr.GetBytes(1, 0, bytePathHash, 0, 16);
					strParentPathHash = Misc.GetStringMD5HashCodeHexString(bytePathHash, false);
					nParentFolderObjVerID = dr.GetInt64(2);
					nObjVerID = dr.GetInt64(3);
					nNodeID = dr.GetInt64(4);
					nObjVerIDMostRecent = dr.GetInt64(5);
					strPath = dr.GetString(6);
					strPath2 = dr.GetString(7);
					nBaseAction = dr.GetInt16(8);
					nPinFromObjVerID = dr.GetInt64(9);
					// Both dates are converted from the reader's value to local time before being
					// wrapped as local VaultDateTime values.
					vdModDate = new VaultDateTime(dr.GetDateTime(10).ToLocalTime(), VaultDateTime.LocalKind);
					vdTxDate = new VaultDateTime(dr.GetDateTime(11).ToLocalTime(), VaultDateTime.LocalKind);
					nFileLength = dr.GetInt64(12);
					// A CRC above int.MaxValue comes back as a negative Int32; the unchecked cast
					// to uint restores the same 32 bits.
					nFileCRC = (uint)dr.GetInt32(13);
					nDeltaLength = dr.GetInt64(14);
					iMergeable = (int)dr.GetInt16(15);
					iEOL = (int)dr.GetInt16(16);
					dr.GetBytes(17, 0, byteParentPathHash, 0, 16);
					strPathHash = Misc.GetStringMD5HashCodeHexString(byteParentPathHash, false);
					// Combines the column-1 bytes with the node ID, so the same node reached
					// through different parents gets different hint keys.
					strShareHintKey = VaultShareHint.GetHashKey(bytePathHash, nNodeID);

					// Level 0 is the root; any other level needs its parent already present.
					if (iTreeLevel > 0)
					{
						vfParent = (VaultFolder)htSFolders[strParentPathHash];
						// A missing parent means rows arrived out of order or a parent row was
						// absent; the whole build stops with an exception that carries both hashes
						// for diagnosis.
						if (vfParent == null)
						{
							throw new VaultDbTreeException(nBaseRevID, nTargetRevID, iTreeLevel, nParentFolderObjVerID, nNodeID, nObjVerIDMostRecent, strPath, nPinFromObjVerID, bytePathHash, byteParentPathHash);
						}

						// Cleared for each row so share state from the previous row cannot leak
						// into this one.
						sfe = null;
						vfso2 = null;
						// nBaseAction is a bit set: 2 file, 1 folder, 4 branched, 8 snapshot, 16
						// virtual. A value with both bits 1 and 2 is built as a file, and a row
						// with neither is skipped and never stored as a parent.
						if ((nBaseAction & 2) == 2) // file
						{
							vFile = null;
							if (htSharedHints.ContainsKey(strShareHintKey))
							{
								if (htSharedItems.ContainsKey(nNodeID))
								{
									sfe = (VaultShareFolderEntry)htSharedItems[nNodeID];
									// The shared instance is reused only when neither this row nor
									// its parent is pinned; a pinned occurrence gets its own
									// object so it can hold a different version.
									if (nPinFromObjVerID == 0 && vfParent.PinnedParentObjVerID == 0)
									{
										vFile = (VaultFile)sfe.FSObject;
									}
								}
							}

							if (vFile == null)
							{
								// When this parent instance is tracked under this exact path hash,
								// an entry with the same name already present in the parent is
								// taken instead of a second copy being built.
								bsCurrentFolderShares = (BuildTreeSecShares)htSASVFolders[vfParent.ObjVerID];
								if (bsCurrentFolderShares != null)
								{
									if ((bsCurrentFolderShares.PathHashesHash.ContainsKey(strParentPathHash)) &&
										(vfParent == bsCurrentFolderShares.GetFolder(strParentPathHash)))
									{
										vFile = (VaultFile)vfParent.GetFolderEntry(strPath);
									}
								}
							}
							if (vFile == null)
							{
								vFile = new VaultFile();
								vFile.ObjVerID = nObjVerID;
								vFile.ID = nNodeID;
								vFile.Version = nObjVerIDMostRecent;
								vFile.Name = strPath;
								vFile.Name2 = strPath2;
								vFile.PinFromObjVerID = nPinFromObjVerID;
								// A pinned row becomes the pin root for its subtree and records
								// its parent's ObjVerID; an unpinned row inherits its parent's
								// value, so 0 means no pinned ancestor.
								vFile.PinnedParentObjVerID = ((nPinFromObjVerID != 0) ? nParentFolderObjVerID : vfParent.PinnedParentObjVerID);
								vFile.ModifiedDate = vdModDate;
								vFile.TxDate = vdTxDate;
								vFile.TxAction = nTxAction;
								vFile.SetTxDirectModified(bTxDirectModified, htTxModifiedItems);
								vFile.Mergeable = iMergeable;
								// An EOL of 0 or less is stored as 1; for example a column value
								// of 0 gives EOL 1 and a value of 3 stays 3.
								if (iEOL > 0)
								{
									vFile.EOL = iEOL;
								}
								else
								{
									vFile.EOL = 1;
								}
								vFile.FileLength = nFileLength;
								vFile.FileCRC = nFileCRC;
								vFile.FileDeltaLength = nDeltaLength;
								vFile.Branched = (nBaseAction & 4) == 4;
								vFile.Snapshot = (nBaseAction & 8) == 8;
								vFile.Virtual = (nBaseAction & 16) == 16;
							}

							// Called even when vFile was reused, so the same instance is attached
							// to every parent that lists it.
							vfParent.AddFolderEntryForBuild(nTargetRevID, vFile);
							if (htSharedHints.ContainsKey(strShareHintKey))
							{
								// Only a fully unpinned occurrence may become the shared instance;
								// a pinned occurrence is still recorded as an owner but with a
								// null object.
								if (vFile.PinnedParentObjVerID == 0 && vFile.PinFromObjVerID == 0)
								{
									vfso2 = vFile;
								}
								else
								{
									vfso2 = null;
								}
								// The first occurrence creates the entry; later occurrences find
								// it in htSharedItems and only add themselves as owners.
								if (sfe == null)
								{
									sfe = new VaultShareFolderEntry(nNodeID, vfParent, vfso2);
									htSharedItems[nNodeID] = sfe;
								}
								// A pinned first occurrence leaves FSObject null, so the first
								// unpinned occurrence read later fills it in.
								if ((sfe.FSObject == null) && (vfso2 != null))
								{
									sfe.FSObject = vfso2;
								}

								sfe.AddOwner(vfParent);
							}
						}
						else if ((nBaseAction & 1) == 1) // folder
						{
							vfso = null;
							if (htSharedHints.ContainsKey(strShareHintKey))
							{
								if (htSharedItems.ContainsKey(nNodeID))
								{
									sfe = (VaultShareFolderEntry)htSharedItems[nNodeID];
									if (nPinFromObjVerID == 0 && vfParent.PinnedParentObjVerID == 0)
									{
										vfso = (VaultFolder)sfe.FSObject;
									}
								}
							}

							if (vfso == null)
							{
								bsCurrentFolderShares = (BuildTreeSecShares)htSASVFolders[vfParent.ObjVerID];
								if (bsCurrentFolderShares != null)
								{
									if ((bsCurrentFolderShares.PathHashesHash.ContainsKey(strParentPathHash)) &&
										(vfParent == bsCurrentFolderShares.GetFolder(strParentPathHash)))
									{
										vfso = (VaultFolder)vfParent.GetFolderEntry(strPath);
									}
								}
							}

							if (vfso == null)
							{
								vfso = new VaultFolder();
								vfso.ObjVerID = nObjVerID;
								vfso.ID = nNodeID;
								vfso.Version = nObjVerIDMostRecent;
								vfso.Name = strPath;
								vfso.Name2 = strPath2;
								vfso.PinFromObjVerID = nPinFromObjVerID;
								vfso.PinnedParentObjVerID = ((nPinFromObjVerID != 0) ? nParentFolderObjVerID : vfParent.PinnedParentObjVerID);
								vfso.ModifiedDate = vdModDate;
								vfso.TxDate = vdTxDate;
								vfso.TxAction = nTxAction;
								vfso.SetTxDirectModified(bTxDirectModified, htTxModifiedItems);
								vfso.Branched = (nBaseAction & 4) == 4;
								vfso.Snapshot = (nBaseAction & 8) == 8;
								vfso.Virtual = (nBaseAction & 16) == 16;
							}

							vfParent.AddFolderEntryForBuild(nTargetRevID, vfso);
							if (htSharedHints.ContainsKey(strShareHintKey))
							{
								if (vfso.PinnedParentObjVerID == 0 && vfso.PinFromObjVerID == 0)
								{
									vfso2 = vfso;
								}
								else
								{
									vfso2 = null;
								}
								if (sfe == null)
								{
									sfe = new VaultShareFolderEntry(nNodeID, vfParent, vfso2);
									htSharedItems[nNodeID] = sfe;
								}
								if ((sfe.FSObject == null) && (vfso2 != null))
								{
									sfe.FSObject = vfso2;
								}

								sfe.AddOwner(vfParent);
							}
							
							// Security-share tracking starts at a shared, unpinned folder and then
							// follows its descendants; once a parent version is tracked, every
							// child folder row of it is checked here.
							if (((sfe != null) &&  ((vfso as VaultFolder).PinnedParentObjVerID == 0)) ||
								(htSASVFolders.ContainsKey(vfParent.ObjVerID)))
							{
								// If the parent version is untracked, this folder starts tracking;
								// if it is tracked, the child is tracked only when the parent
								// occurrence at this exact path hash was registered.
								bSecurityEnabled = !htSASVFolders.ContainsKey(vfParent.ObjVerID);
								if (bSecurityEnabled == false)
								{
									bSecurityEnabled = ((BuildTreeSecShares)htSASVFolders[vfParent.ObjVerID]).PathHashesHash.ContainsKey(strParentPathHash);
								}
								if (bSecurityEnabled == true)
								{
									// A folder version met at a second path keeps one
									// BuildTreeSecShares and gains another path hash in it.
									if (!htSASVFolders.ContainsKey(nObjVerID))
									{
										htSASVFolders[nObjVerID] = new BuildTreeSecShares((VaultFolder)vfso, strPathHash);
									}
									else
									{
										(((BuildTreeSecShares)htSASVFolders[nObjVerID]).PathHashesHash)[strPathHash] = (VaultFolder)vfso;
									}
								}
							}
							// Stored for every folder row, including reused instances, so children
							// at this path can find their parent.
							htSFolders[strPathHash] = (VaultFolder)vfso;							
						}											
					}
					else
					{
						vfso = new VaultFolder();
						vfso.ObjVerID = nObjVerID;
						vfso.ID = nNodeID;
						vfso.Version = nObjVerIDMostRecent;
						vfso.Name = strPath;
						vfso.Name2 = strPath2;
						// A non-zero nRootPinFromObjVerID overrides the row's pin, and the root
						// records the same value as its pinned parent, so its descendants inherit
						// it through PinnedParentObjVerID.
						vfso.PinFromObjVerID = (nRootPinFromObjVerID != 0) ? nRootPinFromObjVerID : nPinFromObjVerID;
                        vfso.PinnedParentObjVerID = vfso.PinFromObjVerID;

						vfso.ModifiedDate = vdModDate; 
						vfso.TxDate = vdTxDate;
						vfso.TxAction = nTxAction;
						vfso.SetTxDirectModified(bTxDirectModified, htTxModifiedItems);
						vfso.Branched = (nBaseAction & 4) == 4;
						vfso.Snapshot = (nBaseAction & 8) == 8;
						vfso.Virtual = (nBaseAction & 16) == 16;

						vfRoot = (VaultFolder)vfso;
						htSFolders[strPathHash] = vfso;						
					}						
				}

				// An entry whose OwnerCount is 1 or less was reached through one parent only and
				// is not kept as shared. Keys are gathered first because a Hashtable cannot be
				// changed while its Values are enumerated.
				if (htSharedItems != null)
				{
					ArrayList keysToRemove = new ArrayList();

					foreach (VaultShareFolderEntry sfEntry in htSharedItems.Values)
					{
						if (sfEntry.OwnerCount <= 1)
						{
							keysToRemove.Add(sfEntry.ID);
						}
					}

					foreach (long key in keysToRemove)
					{
						htSharedItems.Remove(key);
					}
				}
			}
		}

		/// <summary>
		/// Same build with no root pin override, so the root keeps the pin read from its own row.
		/// </summary>
		public static void BuildTree(SqlDataReader dr, long nBaseRevID, long nTargetRevID,
									Hashtable htSharedHints, Hashtable htSharedItems,
									HybridDictionary htTxModifiedItems, int nTxAction, bool bTxDirectModified,
									ref VaultFolder vfRoot)
		{
			VaultRepUtil.BuildTree(dr, nBaseRevID, nTargetRevID, htSharedHints, htSharedItems, htTxModifiedItems, nTxAction, bTxDirectModified, 0, ref vfRoot);
		}

		/// <summary>
		/// Builds a delta tree from rows in parent-before-child order and returns the level-0
		/// folder delta, or null when the reader is null or has no level-0 row. Files and folders
		/// are collected per parent and copied into arrays only after the last row; a folder with
		/// no children keeps whatever arrays the new VaultFolderDelta starts with.
		/// </summary>
		public static VaultFolderDelta BuildTreeDelta(SqlDataReader dr, long nBaseRevID, long nTargetRevID, Hashtable htSharedItems)
		{
			Hashtable htSFolders = new Hashtable();
			BuildRepositoryDeltaFolderEntries brParentFolderEntry = null;
			VaultFolderDelta vfdRoot = null, vfd = null;
			VaultFileDelta fd = null;
			int iTreeLevel, nChange, iMergeable, iEOL;
			long nParentFolderObjVerID = -1, nObjVerID, nObjVerIDMostRecent, nNodeID;
			long nPinFromObjVerID;
			string strPath, strPathHash, strDictKey;
			short nBaseAction;
			uint nFileCRC;
			byte [] bytePathHash = new byte[16];
			byte [] byteParentPathHash = new byte[16];
			VaultDateTime vdModDate, vdTxDate;
			long nFileLength;

			if (dr != null)
			{
				while(dr.Read())
				{
					iTreeLevel = dr.GetInt32(0);
					// Unlike BuildTree, column 1 holds this row's own path hash and column 2 its
					// parent's, and the columns after them are in a different order.
					dr.GetBytes(1, 0, bytePathHash, 0, 16);
					dr.GetBytes(2, 0, byteParentPathHash, 0, 16);
					nParentFolderObjVerID = dr.GetInt64(3);
					nObjVerID = dr.GetInt64(4);
					nNodeID = dr.GetInt64(5);
					nObjVerIDMostRecent = dr.GetInt64(6);
					strPath = dr.GetString(7);
					nChange = dr.GetInt32(8);
					vdModDate = new VaultDateTime(dr.GetDateTime(9).ToLocalTime(), VaultDateTime.LocalKind);
					vdTxDate = new VaultDateTime(dr.GetDateTime(10).ToLocalTime(), VaultDateTime.LocalKind);
					nPinFromObjVerID = dr.GetInt64(11);
					nBaseAction = dr.GetInt16(12);
					iMergeable = (int)dr.GetInt16(13);
					iEOL = (int)dr.GetInt16(14);
					nFileLength = dr.GetInt64(15);
					nFileCRC = (uint)dr.GetInt32(16);

					if (iTreeLevel > 0)
					{
						strPathHash = Misc.GetStringMD5HashCodeHexString(byteParentPathHash, false);
						// Parents are keyed by hash plus an ID so that one path hash may hold
						// several entries. A child's column 3 must equal the parent row's column
						// 5, because a folder registers itself with its node ID; for example hash
						// "ab…" and node 42 make the key "ab…-42".
						strDictKey = String.Format("{0}-{1}", strPathHash, nParentFolderObjVerID);
						brParentFolderEntry = (BuildRepositoryDeltaFolderEntries)htSFolders[strDictKey];
						if (brParentFolderEntry == null)
						{
							// The exception receives 0 as the parent ObjVerID and the hashes with
							// the parent first, the reverse of BuildTree's order.
							throw new VaultDbTreeException(nBaseRevID, nTargetRevID, iTreeLevel, 0, nNodeID, nObjVerIDMostRecent, strPath, nPinFromObjVerID, byteParentPathHash, bytePathHash);
						}

						// Only bit 2 is tested; every other non-root row, whatever its bits, is
						// treated as a folder.
						if ((nBaseAction & 2) == 2) // file
						{
							fd = new VaultFileDelta();
							fd.ObjVerID = nObjVerID;
							fd.ID = nNodeID;
							fd.Version = nObjVerIDMostRecent;
							fd.Name = strPath;
							fd.Change =  nChange;
							fd.ModifiedDate = vdModDate;
							fd.TxDate = vdTxDate;
							fd.PinFromObjVerID = nPinFromObjVerID;
							fd.Mergeable = iMergeable;
							// Same default as BuildTree: an EOL of 0 or less becomes 1.
							if (iEOL > 0)
							{
								fd.EOL = iEOL;
							}
							else
							{
								fd.EOL = 1;
							}
							fd.FileLength = nFileLength;
							fd.FileCRC = nFileCRC;
							fd.Branched = (nBaseAction & 4) == 4;
							fd.Snapshot = (nBaseAction & 8) == 8;
							fd.Virtual = (nBaseAction & 16) == 16;
							// A RefCount of 2 marks any node present in htSharedItems, however
							// many owners it has; a null table gives 1 for every node.
							if ((htSharedItems == null) || (!htSharedItems.ContainsKey(fd.ID)))
							{
								fd.RefCount = 1;
							}
							else
							{
								fd.RefCount = 2;
							}
							brParentFolderEntry.Files.Add(fd);
						}
						else // folder
						{
							vfd = new VaultFolderDelta();
							vfd.ObjVerID = nObjVerID;
							vfd.ID = nNodeID;
							vfd.Version = nObjVerIDMostRecent;
							vfd.Name = strPath;
							vfd.Change =  nChange;
							vfd.ModifiedDate = vdModDate;
							vfd.TxDate = vdTxDate;
							vfd.PinFromObjVerID = nPinFromObjVerID;
							vfd.Branched = (nBaseAction & 4) == 4;
							vfd.Snapshot = (nBaseAction & 8) == 8;
							vfd.Virtual = (nBaseAction & 16) == 16;
							if ((htSharedItems == null) || (!htSharedItems.ContainsKey(vfd.ID)))
							{
								vfd.RefCount = 1;
							}
							else
							{
								vfd.RefCount = 2;
							}
							brParentFolderEntry.Folders.Add(vfd);
							
							strPathHash = Misc.GetStringMD5HashCodeHexString(bytePathHash, false);
							strDictKey = String.Format("{0}-{1}", strPathHash, nNodeID);
                            // Registered only after being added to its parent, so the new folder
                            // becomes a parent for later rows under its own hash and node ID.
                            htSFolders[strDictKey] = new BuildRepositoryDeltaFolderEntries(vfd, new VaultFolderDeltaColl(), new VaultFileDeltaColl());
						}
					}
					else	//	Root Folder ...
					{
						// The root delta gets no PinFromObjVerID, so it keeps the value the new
						// VaultFolderDelta starts with.
						vfd = vfdRoot = new VaultFolderDelta();
						vfd.ObjVerID = nObjVerID;
						vfd.ID = nNodeID;
						vfd.Version = nObjVerIDMostRecent;
						vfd.Name = strPath;
						vfd.Change =  nChange;
						vfd.ModifiedDate = vdModDate;
						vfd.TxDate = vdTxDate;
						vfd.Branched = (nBaseAction & 4) == 4;
						vfd.Snapshot = (nBaseAction & 8) == 8;
						vfd.Virtual = (nBaseAction & 16) == 16;

						strPathHash = Misc.GetStringMD5HashCodeHexString(bytePathHash, false);
						strDictKey = String.Format("{0}-{1}", strPathHash, nNodeID);
                        htSFolders[strDictKey] = new BuildRepositoryDeltaFolderEntries(vfd, new VaultFolderDeltaColl(), new VaultFileDeltaColl());
					}
				}

				// Runs once after all rows, so every folder's arrays include all children whatever
				// order the rows came in; empty lists leave the folder's arrays unset.
				foreach (BuildRepositoryDeltaFolderEntries vfdParent in htSFolders.Values)
				{
					vfd = vfdParent.Folder;
					if (vfdParent.Files.Count > 0)
					{
						vfd.Files = (VaultFileDelta[])vfdParent.Files.ToArray(typeof(VaultFileDelta));
					}
					if (vfdParent.Folders.Count > 0)
					{
						vfd.Folders = (VaultFolderDelta[])vfdParent.Folders.ToArray(typeof(VaultFolderDelta));
					}
				}
			}

			return vfdRoot;
		}

		/// <summary>
		/// Verify that the user has the proper rights to see this folder.
		/// </summary>
		/// <param name="vusr"></param>
		/// <param name="strFolderPath"></param>
		/// <param name="nRights">(out) return the permissions (if any) the user has</param>
		/// <returns></returns>
		protected static int CheckFolderPermissions(VaultUserSecurityRights vusr, string strFolderPath, out uint nRights)
		{
			int bResult = 1;
			nRights = 1;

			if (vusr != null)
			{
				bResult = 0;
				nRights = vusr.GetRights(strFolderPath);
				if ((vusr.VaultUserSecurityItems != null) && (vusr.VaultUserSecurityItems.Count > 0))
				{
					// The trailing slash keeps a sibling such as "abc" from matching the prefix of
					// "ab".
					string s = strFolderPath.ToLower() + "/";

					foreach (VaultUserSecurityRightItem vustri in vusr.VaultUserSecurityItems.Values)
					{
						if (vustri.FullPath.ToLower().StartsWith(s) && ((vustri.SecurityRight & 1) == 1))
						{
							bResult = 1;
							break;
						}
					}
				}
			}

			return bResult;
		}

		/// <summary>
		/// Copies a file's identity, dates, pin flags and content fields into a delta with the
		/// given change code. RefCount is 2 when the file's ID is in htSharedItems, otherwise 1,
		/// including when the table is null.
		/// </summary>
		public static VaultFileDelta CreateFileDelta(Hashtable htSharedItems, VaultFile vf, int nChange)
		{
			VaultFileDelta vfd = new VaultFileDelta();
			vfd.ObjVerID = vf.ObjVerID;
			vfd.ID = vf.ID;
			vfd.Version = vf.Version;
			vfd.Name = vf.Name;
			vfd.Name2 = vf.Name2;
			vfd.Change =  nChange;
			vfd.ModifiedDate = vf.ModifiedDate;
			vfd.TxDate = vf.TxDate;
			vfd.RefCount = (htSharedItems == null) || (!htSharedItems.ContainsKey(vf.ID)) ? 1 : 2;
			vfd.PinFromObjVerID = vf.PinFromObjVerID;
			vfd.Snapshot = vf.Snapshot;
			vfd.Branched = vf.Branched;
			vfd.Virtual = vf.Virtual;

			vfd.Mergeable = vf.Mergeable;
			vfd.EOL = vf.EOL;
			vfd.FileLength = vf.FileLength;
			vfd.FileCRC = vf.FileCRC;

			return vfd;
		}

		/// <summary>
		/// Copies a folder's fields into a delta; the count is raised only for files added here,
		/// not for the folder itself. With bAddFiles set, only the folder's direct file entries are
		/// added, each as a file delta with the same change code; subfolders are never added here.
		/// </summary>
		public static VaultFolderDelta CreateFolderDelta(Hashtable htSharedItems, VaultFolder vf, int nChange, bool bAddFiles, ref int numberOfDifferencesFound)
		{
			VaultFolderDelta vfd = new VaultFolderDelta();
			vfd.ObjVerID = vf.ObjVerID;
			vfd.ID = vf.ID;
			vfd.Version = vf.Version;
			vfd.Name = vf.Name;
			vfd.Name2 = vf.Name2;
			vfd.Change =  nChange;
			vfd.ModifiedDate = vf.ModifiedDate;
			vfd.TxDate = vf.TxDate;
			vfd.RefCount = (htSharedItems == null) || (!htSharedItems.ContainsKey(vf.ID)) ? 1 : 2;
			vfd.PinFromObjVerID = vf.PinFromObjVerID;
			vfd.Snapshot = vf.Snapshot;
			vfd.Branched = vf.Branched;
			vfd.Virtual = vf.Virtual;

			if (bAddFiles && vf.FolderEntries != null)
			{
				VaultFileDelta fd;
				VaultFileDeltaColl fdc = new VaultFileDeltaColl();

				foreach (VaultFSObject fobj in vf.FolderEntries.Values)
				{
					if (fobj.Type == (short)vSCC.ItemType.File)
					{
						numberOfDifferencesFound++;
						fd = CreateFileDelta(htSharedItems, fobj as VaultFile, nChange);
						fdc.Add(fd);
					}
				}

				if (fdc.Count == 0)
				{
					vfd.Files = null;
				}
				else
				{
					vfd.Files = (VaultFileDelta[])fdc.ToArray(typeof(VaultFileDelta));
				}
			}

			return vfd;
		}

		/// <summary>
		/// Fills vfd's Files and Folders with the differences between the direct entries of two
		/// versions of one folder, using a merge walk over two arrays that must be sorted by
		/// ascending ID. Matching IDs compare Version and PinFromObjVerID, an ID only in the base
		/// is reported as removed (code 2), and one only in the target as added (code 1). For base
		/// IDs [3,5,8] and target [3,6,8]: 3 is compared, 5 is removed, 6 is added, then 8 is
		/// compared.
		/// </summary>
		protected static void DiffFolderEntries(VaultUserSecurityRights vusr, Hashtable htSharedItems, string strFolderPath, VaultFolder vfBase, VaultFolder vfTarget, VaultFolderDelta vfd, bool bCreateFileDelta, ref int numberOfDifferencesFound)
		{
			VaultFSObject vfso2 = null, vfso = null;
			VaultFileDelta fd = null;
			VaultFolderDelta fdsd = null;
			int i = 0, j = 0, nLenBase = 0, nLenTarget = 0;
			VaultFSObjects arrBase = null, arrTarget = null;

			arrBase = vfBase.GetFolderEntryArray(true);
			nLenBase = arrBase.Count;
			arrTarget = vfTarget.GetFolderEntryArray(true);
			nLenTarget = arrTarget.Count;
			
			VaultFolderDeltaColl vfdc = new VaultFolderDeltaColl();
			VaultFileDeltaColl fdc = new VaultFileDeltaColl();

			// Continues until both arrays are used up; once one runs out, the last two branches
			// report the rest of the other.
			while ((i < nLenBase) || (j < nLenTarget))
			{
				vfso2 = null;
				vfso = null;
				fd = null;
				fdsd = null;	

				if (i < nLenBase)
				{
					vfso = (VaultFSObject)arrBase[i];
				}
				if (j < nLenTarget)
				{
					vfso2 = (VaultFSObject)arrTarget[j];
				}

				if ((vfso != null) && (vfso2 != null))
				{
					if (vfso.ID == vfso2.ID)
					{
						if ((vfso.Version != vfso2.Version) || 
							(vfso.PinFromObjVerID != vfso2.PinFromObjVerID))
						{
							// When bCreateFileDelta is false, file entries are left out.
							if ((vfso.Type == (short)vSCC.ItemType.File) &&
								(bCreateFileDelta != false))
							{
								numberOfDifferencesFound++;
								// Change code 5 marks a changed file whose name stayed the same
								// and 4 one whose name changed.
								fd = CreateFileDelta(htSharedItems, vfso2 as VaultFile, (vfso.Name == vfso2.Name) ? 5 : 4);
							}
							else if (vfso.Type != (short)vSCC.ItemType.File)
							{
								// Folder recursion may return null when nothing changed or the
								// user may not see the folder; a null result is simply not added.
								fdsd = DiffSubFolders(vusr, htSharedItems, strFolderPath, (VaultFolder)vfso, (VaultFolder)vfso2, ref numberOfDifferencesFound);
							}
						}

						i++;
						j++;
					}
					else 
					{
						// Because both arrays are sorted, a smaller base ID cannot appear later in
						// the target, so that entry was removed; otherwise the target entry is
						// new.
						if (vfso.ID < vfso2.ID)
						{
							if ((vfso.Type == (short)vSCC.ItemType.File) &&
								(bCreateFileDelta != false))
							{
								numberOfDifferencesFound++;
								fd = CreateFileDelta(htSharedItems, vfso as VaultFile, 2);
							}
							else if (vfso.Type != (short)vSCC.ItemType.File)
							{
								numberOfDifferencesFound++;
								fdsd = CreateFolderDelta(htSharedItems, (VaultFolder)vfso, 2, false, ref numberOfDifferencesFound);
							}
							i++;
						}
						else 
						{
							if ((vfso2.Type == (short)vSCC.ItemType.File) &&
								(bCreateFileDelta != false))
							{
								numberOfDifferencesFound++;
								fd = CreateFileDelta(htSharedItems, vfso2 as VaultFile, 1);
							}
							else if (vfso2.Type != (short)vSCC.ItemType.File)
							{
								// A new folder goes through DiffSubFolders with a null base so its
								// rights are checked and its whole subtree is included.
								fdsd = DiffSubFolders(vusr, htSharedItems, strFolderPath, null, (VaultFolder)vfso2, ref numberOfDifferencesFound);
							}
							j++;
						}

					}
				}
				else if (vfso != null)
				{
					if ((vfso.Type == (short)vSCC.ItemType.File) &&
						(bCreateFileDelta != false))
					{
						numberOfDifferencesFound++;
						fd = CreateFileDelta(htSharedItems, vfso as VaultFile, 2);
					}
					else if (vfso.Type != (short)vSCC.ItemType.File)
					{
						// A removed folder is reported without its contents, since
						// CreateFolderDelta is called with bAddFiles false.
						fdsd = CreateFolderDelta(htSharedItems, (VaultFolder)vfso, 2, false, ref numberOfDifferencesFound);
					}
					i++;
				}
				else if (vfso2 != null)
				{
					if ((vfso2.Type == (short)vSCC.ItemType.File) &&
						(bCreateFileDelta != false))
					{
						numberOfDifferencesFound++;
						fd = CreateFileDelta(htSharedItems, vfso2 as VaultFile, 1);
					}
					else if (vfso2.Type != (short)vSCC.ItemType.File)
					{
						fdsd = DiffSubFolders(vusr, htSharedItems, strFolderPath, null, (VaultFolder)vfso2, ref numberOfDifferencesFound);
					}
					j++;
				}

				// At most one of the two is set per step, so each step adds no more than one child
				// delta.
				if (fd != null)
				{
					fdc.Add(fd);
				}
				else if (fdsd != null)
				{
					vfdc.Add(fdsd);
				}
			}

			// An empty result is stored as null rather than as an empty array.
			if (fdc.Count == 0)
			{
				vfd.Files = null;
			}
			else
			{
				vfd.Files = (VaultFileDelta[])fdc.ToArray(typeof(VaultFileDelta));
			}

			if (vfdc.Count == 0)
			{
				vfd.Folders = null;
			}
			else
			{
				vfd.Folders = (VaultFolderDelta[])vfdc.ToArray(typeof(VaultFolderDelta));
			}
		}

		/// <summary>
		/// Compares two versions of one folder, or reports a whole subtree as added or removed when
		/// one side is null, and returns null when there is nothing the user may see.
		/// strPrefixSlashTerminated is joined directly with the folder name, so it must be empty or
		/// end with '/'; the top call passes "", giving the bare root name as the first path.
		/// </summary>
		public static VaultFolderDelta DiffSubFolders(VaultUserSecurityRights vusr, Hashtable htSharedItems, string strPrefixSlashTerminated, VaultFolder vfBase,
			VaultFolder vfTarget, ref int numberOfDifferencesFound)
		{
			VaultFolderDelta vfd = null, vfdsd = null;
			string strFullPath = null;
			int bFolderPermOk = 0;
			uint nUserRightsForFolder = 0;
			bool bAllowAddFiles = true;

			if ((vfBase != null) && (vfTarget != null))
			{
				strFullPath = String.Format("{0}{1}", strPrefixSlashTerminated, vfTarget.Name);
				bFolderPermOk = CheckFolderPermissions(vusr, strFullPath, out nUserRightsForFolder);
				bool bAddFiles = false;
				// Bit 1 of the folder's own rights decides whether file changes inside it are
				// reported; subfolders are checked again with their own paths.
				if ((nUserRightsForFolder & 1) == 1)
				{
					bAddFiles = true;
				}

				// Hidden only when the folder has no rights and no descendant grants bit 1.
				if ((nUserRightsForFolder == 0) && (bFolderPermOk == 0))
				{
					return vfd;
				}

				strFullPath = strFullPath + '/';

				// Both sides must be the same folder; different IDs throw instead of producing a
				// delta.
				if (vfBase.ID == vfTarget.ID)
				{
					// When Version and pin both match, null is returned and the children are not
					// walked.
					if ((vfBase.Version != vfTarget.Version) ||
						((vfBase.Version == vfTarget.Version) &&
						(vfBase.PinFromObjVerID != vfTarget.PinFromObjVerID)))
					{
						// Change code 5 if the name is unchanged, otherwise 4; the entries are
						// then diffed into this same delta.
						vfd = CreateFolderDelta(htSharedItems, vfTarget, (vfBase.Name == vfTarget.Name) ? 5 : 4, false, ref numberOfDifferencesFound);
						DiffFolderEntries(vusr, htSharedItems, strFullPath, vfBase, vfTarget, vfd, bAddFiles, ref numberOfDifferencesFound);
					}
				}
				else
				{
					throw new VaultTreeException(VaultServiceSQLSystem.GetResourceString("InvalidFolderID"));
				}
			}
			else if ((vfBase != null) && (vfTarget == null))
			{
				// subtree was deleted
				strFullPath = String.Format("{0}{1}", strPrefixSlashTerminated, vfBase.Name);
				bFolderPermOk = CheckFolderPermissions(vusr, strFullPath, out nUserRightsForFolder);
				// A removed subtree is reported only when the folder's own rights are non-zero; a
				// descendant grant through the first return value does not count here.
				if (nUserRightsForFolder > 0)
				{
					vfd = CreateFolderDelta(htSharedItems, vfBase, 2, false, ref numberOfDifferencesFound);
				}
			}
			else if ((vfBase == null) && (vfTarget != null))
			{
				// new subtree created
				strFullPath = String.Format("{0}{1}", strPrefixSlashTerminated, vfTarget.Name);
				bFolderPermOk = CheckFolderPermissions(vusr, strFullPath, out nUserRightsForFolder);
				// A new folder is shown when it or a descendant is visible, but its files are
				// added only when the folder itself grants bit 1.
				bAllowAddFiles = ((nUserRightsForFolder & 1) == 1);
				if ((bFolderPermOk > 0) || (nUserRightsForFolder > 0))
				{
					vfd = CreateFolderDelta(htSharedItems, vfTarget, 1, bAllowAddFiles, ref numberOfDifferencesFound);
					
					strFullPath += '/';
					if (vfTarget.FolderEntries != null)
					{
						VaultFolderDeltaColl vfdc = new VaultFolderDeltaColl();

						// Only subfolders are walked here, each with a null base, because files
						// were already added by CreateFolderDelta.
						foreach (VaultFSObject fobj in vfTarget.FolderEntries.Values)
						{
							if (fobj.Type == (short)vSCC.ItemType.Folder)
							{
								vfdsd = DiffSubFolders(vusr, htSharedItems, strFullPath, null, (VaultFolder)fobj, ref numberOfDifferencesFound);
								if (vfdsd != null)
								{
									vfdc.Add(vfdsd);
								}
							}
						}

						if (vfdc.Count == 0)
						{
							vfd.Folders = null;
						}
						else
						{
							vfd.Folders = (VaultFolderDelta[])vfdc.ToArray(typeof(VaultFolderDelta));
						}
					}
				}
			}

			return vfd;
		}

		/// <summary>
		/// Counts the folder itself, its direct files and every node below it; a folder with 2
		/// files and one subfolder holding 1 file gives 1 + 2 + (1 + 1) = 5.
		/// </summary>
		public static int CountNodesInFolderDelta(VaultFolderDelta fd)
		{
			int c = 1;

			if (fd.Files != null)
			{
				c += fd.Files.Length;
			}

			if (fd.Folders != null)
			{
				foreach (VaultFolderDelta vfd in fd.Folders)
				{
					c += CountNodesInFolderDelta(vfd);
				}
			}

			return c;
		}

		/// <summary>
		/// A null delta or a delta without a root counts as 0.
		/// </summary>
		public static int CountNodesInDelta(VaultRepositoryDelta rd)
		{
			int c = 0;
			if ((rd != null) && (rd.Root != null))
			{
				c = CountNodesInFolderDelta(rd.Root);
			}

			return c;
		}

		/// <summary>
		/// Builds a new delta only when both repositories are non-null. The root is diffed only
		/// when the revisions differ, so equal revisions give a delta with header fields set, no
		/// Root, and a count of 0.
		/// </summary>
		public static void DiffRepTrees(VaultUserSecurityRights vusr, Hashtable htSharedItems, VaultRepository rBase, VaultRepository rTarget, ref VaultRepositoryDelta rd, out int numberOfDifferencesFound)
		{			
			VaultFolder vfBase = null, vfTarget = null;
			VaultFolderDelta fdRoot = null;
			numberOfDifferencesFound = 0;

			if ((rBase != null) && (rTarget != null))
			{
				rd = new VaultRepositoryDelta();
				rd.BaseRevision = rBase.RevID;
				rd.BaseName = rBase.RepName;
				rd.TargetRevision = rTarget.RevID;
				rd.TargetName = rTarget.RepName;

				if (rBase.RevID != rTarget.RevID)
				{
					vfBase = (VaultFolder)rBase.Root;
					vfTarget = (VaultFolder)rTarget.Root;

					// If the getlatest did not have security on, we should not enable it on the client
					if ((vusr != null) && (!rTarget.SecurityEnabled))
					{
						vusr = null;
					}
					// An empty prefix makes the root's own name the first path segment.
					fdRoot = DiffSubFolders(vusr, htSharedItems, "", vfBase, vfTarget, ref numberOfDifferencesFound);
					rd.Root = fdRoot;
				}
			}
		}

		/// <summary>
		/// Loads one item at objverid, either a whole folder subtree or a single file. Returns null
		/// on any non-zero result from the database, or when objverid is not a version of that kind of item.
		/// </summary>
		public static VaultFSObject GetObject(long objverid, ushort nObjType, int repid, long nRevID, VaultSqlConn vsConn, int nUserID, bool bTxDirectModified, HybridDictionary htTxModifiedItems)
		{
			int nResult = 0;
			VaultFSObject vfso2 = null;

			if (nObjType == (short)vSCC.ItemType.Folder)
			{
				VaultFolder vf2 = null;
				// The folder is loaded with its whole subtree at nRevID; the direct-modified flag
				// and table are handed to the load instead of being applied afterwards as for a
				// file.
				nResult = VaultSqlSCC.GetRepositoryTreeFolderStructure(vsConn, repid, nRevID, objverid, 0, bTxDirectModified, false, htTxModifiedItems, ref vf2);
				if ((nResult == 0) && (vf2 != null))
				{
					vfso2 = (VaultFSObject)vf2;
				}
			}
			else
			{
				VaultFile vf2 = null;
				nResult = VaultSqlSCC.GetFileInfo(vsConn, nUserID, repid, objverid, ref vf2);
				if ((nResult == 0) && (vf2 != null))
				{
					((VaultFSObject)vf2).SetTxDirectModified(bTxDirectModified, htTxModifiedItems);
					vfso2 = (VaultFSObject)vf2;
				}
			}

			return vfso2;
		}

		/// <summary>
		/// Runs UpdateUndeletedItem for each entry of folder and returns the first non-zero result,
		/// leaving later entries untouched. Entries come from the GetFolderEntryArray(false) result
		/// and are read by index from last to first, while each call may delete and re-add the
		/// entry in folder.
		/// </summary>
		public static int UpdateUndeletedFolder(long nRevID, VaultFolder folder, ref Hashtable undeletedObjects, VaultRepository rep, VaultSqlConn vsConn, int nUserID, bool secondarilyPinned, HybridDictionary htNewRefParents, HybridDictionary htTxModifiedItems, VaultShareHints vsHints)
		{
			int nResult = 0;

			if ((folder.FolderEntries != null) && (folder.FolderEntries.Count > 0))
			{
				VaultFSObject vfso = null;
				VaultFSObjects atCopy = folder.GetFolderEntryArray(false);

				for (int i = atCopy.Count-1; i >= 0; i--)
				{
					vfso = (VaultFSObject)atCopy[i];

					nResult = UpdateUndeletedItem(nRevID, vfso, folder, ref undeletedObjects, rep, vsConn, nUserID, secondarilyPinned, htNewRefParents, htTxModifiedItems, vsHints);
					if (nResult != 0)
					{
						break;
					}
				}
			}

			return nResult;
		}
		
		/// <summary>
		/// Repairs one child after an undelete, changing only children listed in undeletedObjects
		/// by ID. Unlisted children return 0 with no change, and their subtrees are not visited. A
		/// listed child is swapped in folder for its shared instance or its most recent version,
		/// gains the right owners and pin values, and its subtree is walked unless it already was.
		/// The result is 0 or the undelete name-conflict error.
		/// </summary>
		public static int UpdateUndeletedItem(long nRevID, VaultFSObject childfso, VaultFolder folder, ref Hashtable undeletedObjects,
												VaultRepository rep, VaultSqlConn vsConn, int nUserID,										
												bool secondarilyPinned, HybridDictionary htNewRefParents, 
												HybridDictionary htTxModifiedItems, VaultShareHints vsHints)
		{
			int nResult = 1;

			if (childfso.IsFolder())
			{
				// A folder's parents are recorded before it may be replaced, keyed by the object's
				// hash code, so later entry changes can find every parent of this instance.
				int nKey = childfso.GetHashCode();
				if (!htNewRefParents.Contains(nKey))
				{
					htNewRefParents[nKey] = new VaultFolders(((VaultFolder)childfso).GetParentFolders(nRevID));
				}
			}

			VaultUndeletedObjectInfo uoi = (VaultUndeletedObjectInfo)undeletedObjects[childfso.ID];
			if (uoi != null)
			{
				if ((rep.SharedItems != null) && rep.SharedItems.Contains(childfso.ID))  // We have a shared object
				{
					VaultFSObject vfso = null;
					VaultShareFolderEntry sfe = (VaultShareFolderEntry)rep.SharedItems[childfso.ID];
					// Only an unpinned child of a folder that is not secondarily pinned may use or
					// become the shared instance.
					if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
					{
						vfso = sfe.FSObject;					
					}
					if (vfso == null)
					{
						// When the shared entry has no instance yet, the most recent version is
						// loaded for an unpinned child whose version is behind; otherwise the
						// child becomes the instance. GetObject may return null, in which case
						// vfso stays null.
						if ((uoi.MostRecentObjVerID != childfso.ObjVerID) && 
							(childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
						{
							vfso = GetObject(uoi.MostRecentObjVerID, childfso.Type, rep.RepID, rep.RevID, vsConn, nUserID, true, htTxModifiedItems) as VaultFSObject;
						}
						else
						{
							vfso = childfso;
						}
						if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
						{
							sfe.FSObject = vfso;
						}
					}
										
					// A secondarily pinned folder is kept apart as a pinned owner and is not
					// counted in the regular owners.
					if (!secondarilyPinned)
					{
						sfe.AddOwner(folder);
					}
					else
					{
						sfe.PinnedOwnerFolders.Add(folder);
					}
					
					// Under a secondary pin the instance's own pinned parent is cleared and the
					// folder's value is pushed down from it; a directly pinned child pushes its
					// own pin instead.
					if (secondarilyPinned)
					{
						vfso.PinnedParentObjVerID = 0;
						vfso.PropagatePinnedParentObjVerID(0, folder.PinnedParentObjVerID);
					}
					else if (childfso.PinFromObjVerID != 0)
					{
						vfso.PropagatePinnedParentObjVerID(0, childfso.PinFromObjVerID);
					}

					bool nameConflict = false;
					// The conflict check and the swap happen only for unpinned children; pinned
					// ones keep their own instance in folder.
					if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
					{
						nameConflict = CheckForNameConflictInUndeletedShares(childfso, vfso, sfe);
						if (!nameConflict)
						{
							if (vfso.IsFolder())
							{
								int nKey = vfso.GetHashCode();
								if (!htNewRefParents.Contains(nKey))
								{
									htNewRefParents[nKey] = new VaultFolders(((VaultFolder)vfso).GetParentFolders(nRevID));
								}
							}

							folder.DeleteFolderEntry(htNewRefParents, childfso);																			
							folder.AddFolderEntry(htNewRefParents, vfso);					
							// BubbleChange runs only when the entry's version really changed; an
							// identical instance swapped in leaves the parents unchanged.
							if (vfso.ObjVerID != childfso.ObjVerID)
							{					
								folder.BubbleChange(htNewRefParents);
							}
						}
					}
					
					// With this folder now added, an owner count of 2 or less is logged as an
					// error, but processing continues.
					if (sfe.OwnerCount <= 2)
					{
						vsConn.LogMessage(VaultLogEntryType.Error, "An incorrect state has been encountered while undeleting: " + childfso.Name);
					}

					if (!nameConflict)
					{
						nResult = 0;
					}
					else
					{
						// The shared branch returns here without walking a folder's children.
						nResult = 0x0000000000 + (int)VaultSpecificSccError.SPN_E_UNDELETE_NAME_CONFLICT;
					}
				}
				else	// Not a shared object
				{
					// A fresh entry is built here; it is stored in rep.SharedItems only if more
					// owners than one are found below.
					VaultShareFolderEntry sfe = new VaultShareFolderEntry();
					bool bFoundSharedHint = false;
					if (vsHints != null)
					{
						// A child counts as shared only when a hint names both this folder and
						// this child.
						foreach (VaultShareHint vsh in vsHints)
						{
							if ((vsh.FolderID == folder.ID) && (vsh.ID == childfso.ID))
							{
								bFoundSharedHint = true;
								break;
							}
						}
					}

					VaultFSObject vfso = null;

					if (vsHints != null)
					{
						if (bFoundSharedHint == true)
						{
							if (!secondarilyPinned)
							{
								sfe.AddOwner(folder);
							}
							else
							{
								sfe.PinnedOwnerFolders.Add(folder);
							}

							// find all other instances of this folder (shared)
							VaultFolder ox = new VaultFolder();
							IEnumerator myEnumerator = uoi.OwnerFolderObjIDs.GetEnumerator();
							while (myEnumerator.MoveNext())		
							{
								long nOwnerObjID = (long)myEnumerator.Current;
								ArrayList al = new ArrayList();

								ox.ID = nOwnerObjID;
								// Every occurrence of an owner folder in the tree is checked,
								// because a shared owner may itself appear at several paths.
								rep.Root.FindAllOccurancesByID(ox, ref al);
								if ((al != null) && (al.Count > 0))
								{
									foreach (VaultFolder ovf in al)
									{
										if (!sfe.ContainsOwner(ovf))
										{
											if ((ovf.FolderEntries != null) && (ovf.FolderEntries.Count > 0))
											{
												foreach (VaultFSObject ovfse in ovf.FolderEntries.Values)
												{
													if (ovfse.ID == childfso.ID)
													{
														sfe.AddOwner(ovf);
														// Any unpinned occurrence found under another owner
														// becomes the shared instance and the candidate to
														// replace the child.
														if ((ovfse.PinFromObjVerID == 0) && (ovfse.PinnedParentObjVerID == 0))
														{
															sfe.FSObject = ovfse;
															vfso = ovfse;
														}
													}
												}
											}
										}
									}
								}	
							}

							// After the search, an owner count other than 1 or 2 is logged as an
							// error without stopping.
							if ((sfe.OwnerCount != 1) && (sfe.OwnerCount != 2))
							{
								vsConn.LogMessage(VaultLogEntryType.Error, "An incorrect state has been encountered while undeleting: " + childfso.Name);
							}
						}
					}
										
                    // Add in owners to the SFE that are pinned or that are currently secondarily pinned (a 2-level pin situation)
                    if (vfso != null)
                    {
                        // The shared instance found through the hints replaces the child only when
                        // unpinned and with no name clash; when pinned with no clash, the child
                        // stays as it is.
                        bool nameConflict = CheckForNameConflictInUndeletedShares(childfso, vfso, sfe);

                        if (!nameConflict)
                        {
                            if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
                            {
                                if (vfso.IsFolder())
                                {
                                    int nKey = vfso.GetHashCode();
                                    if (!htNewRefParents.Contains(nKey))
                                    {
                                        htNewRefParents[nKey] = new VaultFolders(((VaultFolder)vfso).GetParentFolders(nRevID));
                                    }
                                }

                                folder.DeleteFolderEntry(htNewRefParents, childfso);
                                folder.AddFolderEntry(htNewRefParents, vfso);
                                if (vfso.ObjVerID != childfso.ObjVerID)
                                {
                                    folder.BubbleChange(htNewRefParents);
                                }
                                childfso = vfso;
                            }
                        }
                        else
                        {
                            // On a clash the child is not replaced in folder, but the shared
                            // instance is used from here on, so later steps skip it.
                            childfso = vfso;
                            nResult = 0x0000000000 + (int)VaultSpecificSccError.SPN_E_UNDELETE_NAME_CONFLICT;
                        }
                    }
                    else
                    {
                        // Not found through the share hints, so pick up the most recent version if needed
                        VaultFSObject vfsoLatest = null;
                        // No shared instance was found: an unpinned child that is behind is
                        // reloaded at its most recent version; if GetObject returns null, the
                        // child stays.
                        if ((uoi.MostRecentObjVerID != childfso.ObjVerID) &&
                            (childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
                        {
                            vfsoLatest = GetObject(uoi.MostRecentObjVerID, childfso.Type, rep.RepID, rep.RevID, vsConn, nUserID, true, htTxModifiedItems);
                        }
                        if (vfsoLatest != null)
                        {
                            if (vfsoLatest.IsFolder())
                            {
                                int nKey = vfsoLatest.GetHashCode();
                                if (!htNewRefParents.Contains(nKey))
                                {
                                    // A freshly loaded folder is not yet in the tree, so its
                                    // parents are not looked up and a new VaultFolders(1) is
                                    // stored under its key.
                                    htNewRefParents[nKey] = new VaultFolders(1);
                                }
                            }

                            // The reloaded object keeps the old entry's pin before it takes its
                            // place.
                            vfsoLatest.PinFromObjVerID = childfso.PinFromObjVerID;
                            folder.DeleteFolderEntry(htNewRefParents, childfso);
                            folder.AddFolderEntry(htNewRefParents, vfsoLatest);
                            if (vfsoLatest.ObjVerID != childfso.ObjVerID)
                            {
                                folder.BubbleChange(htNewRefParents);
                            }
                            childfso = vfsoLatest;
                        }
                    }
                    // Everything below is skipped on a name conflict, so a conflicting item is
                    // neither registered as shared nor walked.
                    if (nResult != 0x0000000000 + (int)VaultSpecificSccError.SPN_E_UNDELETE_NAME_CONFLICT)
                    {
                        if (secondarilyPinned)
                        {
                            childfso.PinnedParentObjVerID = 0;
                            childfso.PropagatePinnedParentObjVerID(0, folder.PinnedParentObjVerID);
                        }
                        else if (childfso.PinFromObjVerID != 0)
                        {
                            childfso.PropagatePinnedParentObjVerID(0, childfso.PinFromObjVerID);
                        }

						sfe.ID = childfso.ID;
						// Registered as shared only with more than one owner; the unpinned
						// instance becomes its object.
						if (sfe.OwnerCount > 1)
						{
							rep.SharedItems[childfso.ID] = sfe;
							if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
							{
								sfe.FSObject = childfso;
							}
						}

						// A folder that already was the shared instance is in the tree and is not
						// walked again. Its children are treated as secondarily pinned when this
						// folder is pinned or already under a pin.
						if ((childfso.Type == (short)vSCC.ItemType.Folder) && (!object.ReferenceEquals(childfso, vfso)))
						{
							nResult = UpdateUndeletedFolder(nRevID, (VaultFolder)childfso, ref undeletedObjects, rep, vsConn, nUserID, (secondarilyPinned || (childfso.PinFromObjVerID != 0)), htNewRefParents, htTxModifiedItems, vsHints);
                        }
						else
						{
							nResult = 0;
						}								
					}
				}

			}
			else
			{
				// Children not listed as undeleted succeed with no change.
				nResult = 0;
			}

			return nResult;
		}

	    /// <summary>
	    /// Iterates through the folder entries to check to see if any of the names conflict.  We won't
	    /// allow a situation where the local changes the name of an object, and another object in the
	    /// repository has exactly that name.  You can't have both, as they are the same file that has
	    /// different physical files.
	    /// </summary>
	    /// <param name="oldObject">Original object in the tree structure</param>
	    /// <param name="newObject">New object that is either different or the same from the original tree structure object</param>
	    /// <param name="sfe">Shared folder entry</param>
	    private static bool CheckForNameConflictInUndeletedShares(VaultFSObject oldObject, VaultFSObject newObject,
	            VaultShareFolderEntry sfe)
	    {
	        // 1. Check to see if the name changed
	        if (String.Compare(oldObject.Name, newObject.Name, true) != 0)
	            // 2. If the name changed, makes sure it doesn't conflict with any other 
	            // objects in the repository
	        {
	            VaultFSObject vfsoObject;
	            foreach (VaultFolder vf in sfe.OwnerFolders)
	            {
	                // A clash means another ID already holds the new name in one of the owners.
	                // For example, a rename from "a.txt" to "b.txt" clashes when some owner holds
	                // a different ID named "b.txt".
	                vfsoObject = vf.GetFolderEntry(newObject.Name);
	                if ((vfsoObject != null) && (vfsoObject.ID != newObject.ID))
	                {
	                    // The new object name conflicts with an existing object in the repository
	                    return true;
	                }
	            }
	        }

	        return false;
	    }

	    /// <summary>
	    /// Runs UpdateUnpinnedItem for each entry of folder and stops at the first non-zero result.
	    /// Entries come from the GetFolderEntryArray(false) result and are read by index from last
	    /// to first. vfParentFolders holds the ancestors from the top call down to folder and is
	    /// passed unchanged to every child.
	    /// </summary>
	    public static int UpdateUnpinnedFolder(long nRevID, VaultFolder folder, VaultRepository rep, VaultSqlConn vsConn, int nUserID, bool secondarilyPinned, HybridDictionary htNewRefParents, HybridDictionary htTxModifiedItems, VaultFolders vfParentFolders)
		{
			int nResult = 0;

			if ((folder.FolderEntries != null) && (folder.FolderEntries.Count > 0))
			{
				VaultFSObject vfso = null;
				VaultFSObjects atCopy = folder.GetFolderEntryArray(false);

				for (int i = atCopy.Count-1; i >= 0; i--)
				{
					vfso = (VaultFSObject)atCopy[i];

					nResult = UpdateUnpinnedItem(nRevID, ref vfso, folder, rep, vsConn, nUserID, secondarilyPinned, htNewRefParents, htTxModifiedItems, vfParentFolders);
					if (nResult != 0)
					{
						break;
					}
				}
			}

			return nResult;
		}

		/// <summary>
		/// Brings one child up to date after a pin is removed and returns 0 or a database status
		/// code. An unpinned child of an unpinned folder becomes its shared instance or is reloaded
		/// when behind, and pinned children keep their version. The child's owners, pin values and
		/// subtree are then updated. The replacement is written back through the ref childfso, so
		/// the caller sees the new instance.
		/// </summary>
		public static int UpdateUnpinnedItem(long nRevID, ref VaultFSObject childfso, VaultFolder folder,
			VaultRepository rep, VaultSqlConn vsConn, int nUserID, bool secondarilyPinned, 
			HybridDictionary htNewRefParents, HybridDictionary htTxModifiedItems, VaultFolders vfParentFolders)
		{
			int nResult = 0;
			VaultFSObject vfso = null;

			// If this object is a folder then make sure it's
			// parentObjVers are accounted for
			if (childfso.IsFolder())
			{
				int nKey = childfso.GetHashCode();
				VaultFolders vfs = null;
				if (!htNewRefParents.Contains(nKey))
				{
					vfs = ((VaultFolder)childfso).GetParentFolders(nRevID);
					if (vfs != null)
					{
						htNewRefParents[nKey] = new VaultFolders(vfs);
					}
					else
					{
						// When no parents are known, the current folder is recorded as the only
						// parent.
						htNewRefParents[nKey] = new VaultFolders(1);
						((VaultFolders)htNewRefParents[nKey]).Add(folder);
					}
				}
			}

			// Take care of shared items first.  Save a trip to the db if 
			// we already have the item co'd out
			// We need to verify that the folder pointing to the item
			// is not secondarily pinned.  If it is, we can't check for
			// a shared object, because the shared object should be
			// retrieved from the currently pinned folder, and this
			// item will be properly linked to the shared object when
			// the currently pinned folder is updated.
			if (rep.SharedItems != null)
			{
				if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
				{
					if (rep.SharedItems.ContainsKey((object)childfso.ID))
					{
						VaultShareFolderEntry sfe = (VaultShareFolderEntry)rep.SharedItems[childfso.ID];
						// sfe.FSObject may be null, in which case the database is asked below as
						// for an item that is not shared.
						vfso = sfe.FSObject;
					}
				}
			}

			if (vfso == null)
			{
				// Work with item that isn't shared
				long nMostRecentObj = 0;

				try
				{
					// The current version is asked for even for a pinned child, so a database
					// failure stops here, before the tree is touched.
					nResult = VaultSqlSCC.GetCurrentObjVerID(vsConn, nUserID, rep.RepID, childfso.ID, ref nMostRecentObj);
				}
				catch (VaultDbException e)
				{
					nResult = e.StatusCode;
					return nResult;
				}

				if (nMostRecentObj != childfso.ObjVerID)
				{
					if ((childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
					{
						// Pinned children keep their version; GetObject may return null, leaving
						// vfso null and the child unchanged.
						vfso = GetObject(nMostRecentObj, childfso.Type, rep.RepID, rep.RevID, vsConn, nUserID, childfso.TxDirectModified, htTxModifiedItems) as VaultFSObject;
					}
				}
			}
			if (vfso != null)
			{
				// Make sure that all parent folders are recognized
				// if the version of the object has changed
				if ((vfso.ObjVerID != childfso.ObjVerID) && (vfParentFolders != null))
				{
					foreach (VaultFolder vFolder in vfParentFolders)
					{
						vFolder.BubbleChange(htNewRefParents);
					}
				}

				// The new instance keeps the old entry's pin before it is swapped into folder.
				vfso.PinFromObjVerID = childfso.PinFromObjVerID;
				folder.DeleteFolderEntry(htNewRefParents, childfso);

                // 1. Item is a folder.
			    //    A. old version exists in hashtable: Do nothing.
			    //    B. old version does not exist in hashtable: Add the new version.
                // 2. Item is not a folder.

                if (vfso.IsFolder() && htNewRefParents != null && !htNewRefParents.Contains(vfso.GetHashCode()))
                {
                    VaultFolders vfs = ((VaultFolder)vfso).GetParentFolders(nRevID);
                    if (vfs != null)
                    {
                        htNewRefParents[vfso.GetHashCode()] = new VaultFolders(vfs);
                    }
                }
                // The parents of a new folder are recorded before it is added, so that
                // AddFolderEntry can find them in htNewRefParents.
                folder.AddFolderEntry(htNewRefParents, vfso);

                childfso = vfso;
			}

			// Same pin propagation as the undelete path: a secondary pin clears the child's own
			// pinned parent and pushes down the folder's value.
			if (secondarilyPinned)
			{
				childfso.PinnedParentObjVerID = 0;
				childfso.PropagatePinnedParentObjVerID(0, folder.PinnedParentObjVerID);
			}
			else if (childfso.PinFromObjVerID != 0)
			{
				childfso.PropagatePinnedParentObjVerID(0, childfso.PinFromObjVerID);
			}
							
			// Take care of shared items at this point
			if (rep.SharedItems != null)
			{
				if (rep.SharedItems.ContainsKey((object)childfso.ID))
				{
					VaultShareFolderEntry sfe = (VaultShareFolderEntry)rep.SharedItems[childfso.ID];
					// The first unpinned instance seen fills an empty shared entry; a pinned
					// occurrence is recorded only as an owner.
					if ((sfe.FSObject == null) && (childfso.PinFromObjVerID == 0) && (!secondarilyPinned))
					{
						sfe.FSObject = childfso;
					}
					if (!secondarilyPinned)
					{
						sfe.AddOwner(folder);
					}
					else
					{
						sfe.PinnedOwnerFolders.Add(folder);
					}
				}
			}

			// There will be cases where we are pinning an object as shared
			// that is not a share.  We need to iterate through and find sub
			// folders that are shared.
			if (childfso.IsFolder())
			{
				VaultFolder childfolder = (VaultFolder)childfso;
				VaultFolders vfs = childfolder.GetParentFolders(nRevID);
				int nKey = ((VaultFSObject)childfolder).GetHashCode();
				if ((htNewRefParents != null) && (!htNewRefParents.Contains(nKey)) && (vfs != null))
				{
					htNewRefParents[nKey] = new VaultFolders(vfs);
				}
				// Add the new folder to the parent folder hash
				VaultFolders vfTemp = null;
				// The child's ancestor chain is the caller's chain plus this folder, so deeper
				// calls can bubble changes up to the top.
				if (vfParentFolders != null)
				{
					vfTemp = new VaultFolders(vfParentFolders);
				}
				else
				{
					vfTemp = new VaultFolders();
				}
				vfTemp.Add(childfolder);

				// Children are treated as secondarily pinned when this folder is pinned or already
				// under a pin. vfTemp is emptied once the call returns.
				nResult = UpdateUnpinnedFolder(nRevID, childfolder, rep, vsConn, nUserID, (secondarilyPinned || (childfso.PinFromObjVerID != 0)), htNewRefParents, htTxModifiedItems, vfTemp);
				vfTemp.Clear();
			}
			else
			{
				nResult = 0;
			}

			return nResult;
		}

		/// <summary>
		/// Walks the whole subtree below vf and adds each folder as an owner of every direct entry
		/// it holds whose ID is in htSharedItems; entries not in the table are left alone.
		/// </summary>
		public static void UpdateSharingPinnedSubFolder(VaultFolder vf, Hashtable htSharedItems)
		{
			if ((htSharedItems != null) && (vf.FolderEntries != null))
			{
				VaultShareFolderEntry sfe;

				foreach (VaultFSObject vfso in vf.FolderEntries.Values)
				{
					sfe = (VaultShareFolderEntry)htSharedItems[vfso.ID];
					if (sfe != null)
					{
						sfe.AddOwner(vf);
					}

					if (vfso.IsFolder())
					{
						UpdateSharingPinnedSubFolder((VaultFolder)vfso, htSharedItems);
					}
				}
			}
		}

		/// <summary>
		/// Always returns 0; failures inside the walk are not passed on. The walk starts at the
		/// root with an empty prefix.
		/// </summary>
		public static int GetAllPathsToObject(VaultRepository rep, long objid, ref VaultStringColl pathsArray)
		{
			int nResult = 0;
			GetAllPathsToObject(objid, (rep.Root as VaultFolder), "", ref pathsArray);

			return nResult;
		}


		/// <summary>
		/// Adds every path at which nObjID appears below vfStartFolder, one per occurrence, so a
		/// shared object gives several paths. A null start folder returns the invalid-argument
		/// code. For root "r" with child "x", a match at x gives "r/x", and a match at y inside x
		/// gives "r/x/y".
		/// </summary>
		public static int GetAllPathsToObject(long nObjID, VaultFolder vfStartFolder, string strPathSoFar, ref VaultStringColl vscPathsArray)
		{
			int nResult = (int)VaultServiceSQLError.SVSQL_INVALID_ARGUMENT;

			if (vfStartFolder == null)
			{
				return nResult;
			}

			nResult = 0;

			if (vfStartFolder.ID != nObjID)
			{
				if ((vfStartFolder.FolderEntries != null) && (vfStartFolder.FolderEntries.Count > 0))
				{
					foreach (VaultFSObject vfso in vfStartFolder.FolderEntries.Values)
					{
						if (vfso.ID == nObjID)
						{
							vscPathsArray.Add(strPathSoFar + vfStartFolder.Name + '/' + vfso.Name);
						}
						else
						{
							// Descends only into folders that are not the target; the result kept
							// is that of the last folder descended into.
							if (vfso.Type == (int)vSCC.ItemType.Folder)
								nResult = GetAllPathsToObject(nObjID, (VaultFolder)vfso, strPathSoFar + vfStartFolder.Name + '/', ref vscPathsArray);
						}
					}
				}
			}
			else
			{
				// Reached only when the start folder itself is the object, which in the shown
				// calls is the root, so the path is its bare name.
				vscPathsArray.Add(strPathSoFar + ((strPathSoFar.Length == 0) ? "" : '/'.ToString()) + vfStartFolder.Name);
			}

			return nResult;
		}

		public static VaultRepositoryDelta ApplySecurityRightsToDelta(VaultRepositoryDelta rep, VaultUserSecurityRights vrUsr)
		{
			VaultRepositoryDelta ret = new VaultRepositoryDelta();
			// ret then refers to rep, so the caller's delta is pruned in place and is the one
			// returned.
			ret = rep;
			VaultFolderDelta fd = null;
			// The root's name starts every path; the root itself is never checked or removed.
			string strPath = ((VaultFSObjectDelta)rep.Root).Name;
			fd = rep.Root;
			VaultRepUtil.BuildSecurityEnabledDelta(ref fd, strPath, vrUsr);
			ret.Root = fd;			
			return ret;
		}

		/// <summary>
		/// Removes from vfd, at every depth, each subfolder the user may not see, and clears the
		/// files of folders visible only because a descendant grants access. Paths are built as
		/// strPath + '/' + name, so strPath must not end with '/'.
		/// </summary>
		public static void BuildSecurityEnabledDelta(ref VaultFolderDelta vfd, string strPath, VaultUserSecurityRights vUsr)
		{
			
			uint rights = 0;
			int result = 0;
			bool bFolderRemoved = false;

			string fullPath = "";

			if((vfd.Folders != null) )
			{
				for(int i = 0; i < vfd.Folders.Length; i++)
				{
					fullPath = strPath + '/' + vfd.Folders[i].Name;
					result = VaultRepUtil.CheckFolderPermissions(vUsr, fullPath, out rights);

					// Visible only through a descendant grant, without bit 1 on the folder itself:
					// the folder stays but shows none of its files.
					if((result > 0) && ((rights & 1) == 0))
					{
						vfd.Folders[i].Files = null;
					}
					// A folder with any rights or a visible descendant is kept and checked further
					// down.
					if((rights >= 1) || (result > 0))
					{
						VaultRepUtil.BuildSecurityEnabledDelta(ref vfd.Folders[i], fullPath, vUsr);
					}
					else
					{
						// if no rights > 1 to see a folder, don't show it
						System.Array.Clear(vfd.Folders, i, 1);
						// The hidden slot is nulled during the loop so the indexes stay valid; the
						// gaps are closed afterwards.
						bFolderRemoved = true;
					}
				}
			}
			if(bFolderRemoved)
			{
				// remove any null elements
                ArrayList list = new ArrayList();
				int i = 0;
				// Keeps the kept folders in order; for example [A, null, C] becomes a two-element
				// array [A, C].
				for(int j=0; j < vfd.Folders.Length; j++)
				{
					if(vfd.Folders[j] != null)
					{
						list.Add(vfd.Folders[j]);
					}
				}
				vfd.Folders = null;
				vfd.Folders = new VaultFolderDelta[list.Count];
				foreach(VaultFolderDelta v in list)
				{
					vfd.Folders[i] = v;
					i++;
				}
			}
		}

		/// <summary>
		/// Removes vf and its subfolders from htParentObjects by hash code. A folder missing from
		/// the table stops the descent, so subfolders below it are not visited.
		/// </summary>
		public static void RemoveFolderParentsFromParentObjects(VaultFolder vf, Hashtable htParentObjects)
		{
			int nKey = vf.GetHashCode();
			if (htParentObjects.ContainsKey(nKey))
			{
				htParentObjects.Remove(nKey);
				if ((vf.FolderEntries != null) && (vf.FolderEntries.Count > 0))
				{
					foreach (VaultFSObject vfso in vf.FolderEntries.Values)
					{
						if (vfso.Type == (short)vSCC.ItemType.Folder)
						{
							RemoveFolderParentsFromParentObjects((VaultFolder)vfso, htParentObjects);
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes vfOwner from a shared entry and from the owner IDs read from the database, and
		/// removes the entry from rep.SharedItems when it is no longer shared and
		/// bRemoveIfNoLongerShared is set. The result is the database status; it is the
		/// not-performed code when no owner list is returned.
		/// </summary>
		public static int RemoveShareEntryOwnerFolder(VaultSqlConn conn, VaultRepository rep, VaultShareFolderEntry sfe, VaultFolder vfOwner, bool bRemoveIfNoLongerShared)
		{
			// Stays the ODBC error code only if the database call neither returns nor throws a
			// VaultDbException.
			int nResult = (int)VaultServiceSQLError.SVSQL_ODBC_ERROR;
			VaultLongColl owners = null;

			try
			{
				nResult = VaultSqlSCC.GetObjectShareOwnerIDs(conn, rep.RepID, sfe.ID, out owners);
			}
			catch (VaultDbException e)
			{
				nResult = e.StatusCode;
			}

			if (nResult == (int)VaultServiceSQLError.SVSQL_SUCCESS)
			{
				if (owners != null)
				{
					// A folder ID may still be present through another instance after this
					// instance is removed; only its last instance removes the ID from the owner
					// list.
					sfe.RemoveOwner(vfOwner);

					// We will only really remove the owner if the folder owner
					// does not have another instance already sitting in the
					// shared folder entry

					bool bRemoveOwner = true;

					if (sfe.OwnerFolders.Count > 0)
					{
						foreach (VaultFolder f in sfe.OwnerFolders)
						{
							if (f.ID == vfOwner.ID)
							{
								bRemoveOwner = false;
								break;
							}
						}
					}

					// only continue if there isn't an instance in the OwnerFoders
					if (bRemoveOwner)
					{
						if (sfe.PinnedOwnerFolders.Count > 0)
						{
							foreach (VaultFolder f in sfe.PinnedOwnerFolders)
							{
								if (f.ID == vfOwner.ID)
								{
									bRemoveOwner = false;
									break;
								}
							}
						}
					}

					// only continue if there isn't an instance in the PinnedOwnerFolders
					if (bRemoveOwner)
					{
						owners.Remove(vfOwner.ID);
					}

					// With no unpinned owner left there is no valid shared instance to keep.
					if (!sfe.HasUnpinnedInstance())
					{
						sfe.FSObject = null;
					}

					// if there are > 1 owners and the sfe is still shared, then remove
					// it from the hashtable of shared folder entries so that it
					// doesn't get added in next time
					// If the file is no longer shared, then we let it die
					if (((owners.Count <= 1) || (sfe.OwnerCount <= 1)) &&
						(rep.SharedItems != null) && (rep.SharedItems.ContainsKey(sfe.ID)))
					{
						if (bRemoveIfNoLongerShared != false)
						{
							rep.SharedItems.Remove(sfe.ID);
						}
					}
				}
				else
				{
					nResult = (int)VaultServiceSQLError.SVSQL_OPERATION_NOT_PERFORMED;
				}
			}

			if (owners != null)
			{
				owners.Clear();
			}

			return nResult;
		}

        /// <summary>
        /// Writes the delta in its own binary form to fileName, replacing any existing file,
        /// through a 32 KB buffer.
        /// </summary>
        public static void WriteFolderDeltaToDisk(VaultFolderDelta fd, string fileName)
        {
            FileStream fs = new System.IO.FileStream(fileName, System.IO.FileMode.Create);
            BufferedStream sc = new BufferedStream(fs, 32768);
            BinaryWriter bw = new BinaryWriter(sc);
            try
            {
                fd.Write(bw);
            }
            finally
            {
                // The buffered stream is closed before the file stream so that its buffered bytes
                // reach the file first.
                if (sc != null) sc.Close();
                if (fs != null) fs.Close();
            }
        }
    }
}
