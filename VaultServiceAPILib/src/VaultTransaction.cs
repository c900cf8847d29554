using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Security;
using System.Text;

using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// The check-and-apply engine of a transaction. BeginTx calls each PreCheck method with bCommit
	/// false: the request is checked against the transaction's reference copy of the tree and the
	/// change is made on that copy only, so later requests of the same transaction see it. EndTx
	/// calls them with bCommit true (and ProcessCheckIn/ProcessAddFile): the same checks run, the
	/// change is written through VaultSqlSCC and made on the copy that SaveRepository then saves.
	/// Every method receives the status of the requests before it; a non-zero status is returned
	/// unchanged and the request is not looked at, because the transaction already failed.
	/// </summary>
	public sealed class VaultTransaction
	{
		#region constants
		/// <summary>
		/// Action that commits a transaction in EndTx.
		/// </summary>
		public const int COMMIT = (int)VaultTxAction.Commit;

		// status codes, as the neighbouring files return them
		private const int ERR_OBJECT_NOT_FOUND = 1206;		// the path names nothing in the tree
		private const int ERR_ACCESS_DENIED = 1009;			// the user's rights on the path are too low
		private const int ERR_ALREADY_EXISTS = 1261;		// the folder already holds an item of that name
		private const int ERR_INVALID_ARGUMENT = 1209;		// bad name, path or request values
		private const int ERR_PATH_NOT_FOLDER = 1222;		// a folder was needed
		private const int ERR_PATH_NOT_FILE = 1223;			// a file was needed
		private const int ERR_FILE_NOT_UPLOADED = 1502;		// the request's upload is missing
		private const int ERR_BRANCH_CONFLICT = 1213;		// obliterate would break a branch

		// rights compared the way VaultServiceAPI.CheckPermissions compares them
		private const uint RIGHTS_CHECKIN = 3;				// read + check out/in
		private const uint RIGHTS_MODIFY = 7;				// read + check out/in + add/remove

		// folder history item types (VaultFolderHistoryItem.HistItemType)
		private const byte HIST_ADDED = 10;
		private const byte HIST_DELETED = (byte)VaultChangeType.DELETE;
		private const byte HIST_MOVED_TO = 120;
		private const byte HIST_MOVED_FROM = 130;
		private const byte HIST_OBLITERATED = 140;
		private const byte HIST_PINNED = 150;
		private const byte HIST_RENAMED_ITEM = 170;
		private const byte HIST_SHARED = 190;
		private const byte HIST_UNDELETED = 210;
		private const byte HIST_UNPINNED = 220;
		private const byte HIST_BRANCHED = (byte)VaultChangeType.BRANCH;
		private const byte HIST_BRANCHED_FROM_SHARE = 40;
		private const byte HIST_SNAPSHOT_TO = 201;

		// TxAction flags a reference copy carries until the object is changed
		private const int REF_COPY_FLAGS = VaultObjMoveFlags.MakeCopy | VaultObjMoveFlags.ReplaceFolderEntries | VaultObjMoveFlags.CompressRevParents;
		#endregion

		private VaultTransaction()
		{
		}

		#region check in / add file
		/// <summary>
		/// Checks a check-in: the path names a file, the user may check in there, no pin lies on
		/// the path and the client's base version is the current one. The request is registered
		/// under a file token (resp.FileToken) for its upload.
		/// </summary>
		public static int PreCheckCheckIn(int s, VaultRequestCheckIn req, string strToken, VaultResponseCheckIn resp, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckCheckIn(req, container, out fsoPath);
			if (nStatus == 0)
			{
				if (strToken == null)
					strToken = Guid.NewGuid().ToString();
				if (resp != null)
					resp.FileToken = strToken;
				RegisterUpload(container, strToken, req);
			}
			return nStatus;
		}

		/// <summary>
		/// Checks an add: the folder exists, holds nothing of that name and the user may add
		/// there. The file is placed in the tree copy so later requests see it, and the request
		/// is registered under its file token for the upload.
		/// </summary>
		public static int PreCheckAddFile(int s, VaultRequestAddFile req, string strToken, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfParent = null;
			string strName = null;
			int nStatus = CheckNewItem(req.ItemPath, container, out vfParent, out strName);
			if (nStatus == 0)
			{
				VaultFile vfNew = new VaultFile(-1, -1, 0);
				vfNew.Name = strName;
				vfNew.FileLength = req.FileLength;
				vfNew.FileCRC = req.FileCRC;
				AddToFolder(container, vfParent, vfNew, VaultRequestType.AddFile);

				if (strToken != null)
					RegisterUpload(container, strToken, req);
			}
			return nStatus;
		}

		/// <summary>
		/// Commits a check-in: a new version of the file with the uploaded forward delta and the
		/// full delta written through VaultSqlSCC, the tree copy updated and the user's check-out
		/// of the file queued for release.
		/// </summary>
		public static int ProcessCheckIn(int s, VaultRequestCheckIn req, VaultResponseCheckIn resp, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckCheckIn(req, container, out fsoPath);
			if (nStatus == 0 && !UploadPresent(req.FileUploaded, req.UploadedFilename))
				nStatus = ERR_FILE_NOT_UPLOADED;

			if (nStatus == 0)
			{
				// take the copies of the file and of every folder above it
				nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
				if (nStatus != 0)
					return nStatus;

				VaultFile vf = (VaultFile)fsoPath[fsoPath.Count - 1];
				VaultDateTime dtMod = ModDate(req.TimeStamp, container);
				long nForwardLen = new FileInfo(req.UploadedFilename).Length;
				bool bFull = (req.NewFullDeltaFileName != null && File.Exists(req.NewFullDeltaFileName));
				long nFullLen = bFull ? new FileInfo(req.NewFullDeltaFileName).Length : 0;
				long nObjVerID = 0, nObjVersion = 0;
				int nMergeable = vf.Mergeable, nEOL = vf.EOL;
				byte[] bufForward = null, bufFull = null;

				nStatus = VaultSqlSCC.CheckInFileInfo(container.SQLConn, container.Rep.RepID, vf.ID, req.FileLength, nForwardLen, nFullLen,
					req.FileCRC, dtMod, container.TxID, container.TxItem, req.ItemPath, Comment(req.Comment, container),
					vf.TxDirectModified, ref nObjVerID, ref nObjVersion, ref nMergeable, ref nEOL, ref bufForward, ref bufFull);

				if (nStatus == 0)
					nStatus = StoreFile(container, req.UploadedFilename, nForwardLen, bufForward);
				if (nStatus == 0 && bFull && bufFull != null)
					nStatus = StoreFile(container, req.NewFullDeltaFileName, nFullLen, bufFull);

				if (nStatus == 0)
				{
					vf.ObjVerID = nObjVerID;
					vf.Version = nObjVersion;
					vf.FileLength = req.FileLength;
					vf.FileDeltaLength = nForwardLen;
					vf.FileCRC = req.FileCRC;
					vf.Mergeable = nMergeable;
					vf.EOL = nEOL;
					vf.ModifiedDate = dtMod;
					vf.TxDate = container.dtBeginTx;
					vf.TxAction = VaultRequestType.CheckIn;
					vf.SetTxDirectModified(true, container.TxModifiedItems);

					BubbleOwners(container, vf, (VaultFolder)fsoPath[fsoPath.Count - 2]);
					QueueUndoCheckOut(container, vf.ID, req.ItemPath);
				}
			}
			return nStatus;
		}

		/// <summary>
		/// Commits an add: the new file object and its first version written through
		/// VaultSqlSCC.AddFileInfo with the uploaded content, and the file placed in the tree copy.
		/// </summary>
		public static int ProcessAddFile(int s, VaultRequestAddFile req, VaultResponseAddFile resp, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfParent = null;
			string strName = null;
			int nStatus = CheckNewItem(req.ItemPath, container, out vfParent, out strName);
			if (nStatus == 0 && !UploadPresent(req.FileUploaded, req.UploadedFilename))
				nStatus = ERR_FILE_NOT_UPLOADED;

			if (nStatus == 0)
			{
				VaultDateTime dtMod = ModDate(req.TimeStamp, container);
				long nDeltaLen = new FileInfo(req.UploadedFilename).Length;
				long nObjID = 0, nObjVerID = 0, nObjVersion = 0;
				int nMergeable = 0, nEOL = 0;
				byte[] bufFile = null;

				nStatus = VaultSqlSCC.AddFileInfo(container.SQLConn, container.Rep.RepID, strName, req.FileLength, nDeltaLen, req.FileCRC,
					dtMod, container.TxID, container.TxItem, req.ItemPath, Comment(req.Comment, container),
					ref nObjID, ref nObjVerID, ref nObjVersion, ref nMergeable, ref nEOL, ref bufFile);

				if (nStatus == 0)
					nStatus = StoreFile(container, req.UploadedFilename, nDeltaLen, bufFile);

				if (nStatus == 0)
				{
					VaultFile vfNew = new VaultFile(nObjVerID, nObjID, nObjVersion);
					vfNew.Name = strName;
					vfNew.FileLength = req.FileLength;
					vfNew.FileDeltaLength = nDeltaLen;
					vfNew.FileCRC = req.FileCRC;
					vfNew.Mergeable = nMergeable;
					vfNew.EOL = nEOL;
					vfNew.ModifiedDate = dtMod;
					AddToFolder(container, vfParent, vfNew, VaultRequestType.AddFile);
				}
			}
			return nStatus;
		}
		#endregion

		#region namespace changes
		/// <summary>
		/// Adds a folder. With bCommit the folder object is created through VaultSqlSCC.AddFolder.
		/// </summary>
		public static int PreCheckProcessAddFolder(int s, VaultRequestAddFolder req, bool bCommit, VaultResponseAddFolder resp, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfParent = null;
			string strName = null;
			int nStatus = CheckNewItem(req.ItemPath, container, out vfParent, out strName);
			if (nStatus != 0)
				return nStatus;

			long nObjID = -1, nObjVerID = -1, nObjVersion = 0;
			if (bCommit)
			{
				nStatus = VaultSqlSCC.AddFolder(container.SQLConn, container.Rep.RepID, strName, container.dtBeginTx, container.TxID, container.TxItem,
					req.ItemPath, Comment(null, container), ref nObjID, ref nObjVerID, ref nObjVersion);
			}

			if (nStatus == 0)
			{
				VaultFolder vfNew = new VaultFolder();
				vfNew.ID = nObjID;
				vfNew.ObjVerID = nObjVerID;
				vfNew.Version = nObjVersion;
				vfNew.Name = strName;
				vfNew.ModifiedDate = container.dtBeginTx;
				AddToFolder(container, vfParent, vfNew, VaultRequestType.AddFolder);
			}
			return nStatus;
		}

		/// <summary>
		/// Deletes a file or folder from its folder. With bCommit the deletion is recorded through
		/// VaultSqlSCC.DeleteFromDB and its id returned in resp.DeletionID (undelete and obliterate
		/// refer to it).
		/// </summary>
		public static int PreCheckProcessDelete(int s, VaultRequestDelete req, VaultResponseDelete resp, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfOwner = null;
			VaultFSObject fso = null;
			int nStatus = GetItemForChange(req.ItemPath, container, out vfOwner, out fso);
			if (nStatus != 0)
				return nStatus;

			if (bCommit)
			{
				long nDeletionID = 0;
				nStatus = VaultSqlSCC.DeleteFromDB(container.UserID, container.Hostname, container.SQLConn, container.Rep.RepID, fso.ID, fso.ObjVerID,
					vfOwner.ID, container.TxID, container.TxItem, req.ItemPath, Comment(null, container), container.dtBeginTx, null,
					0 /*a user's delete, listed in the history*/, out nDeletionID);
				if (nStatus == 0 && resp != null)
					resp.DeletionID = nDeletionID;
			}

			if (nStatus == 0)
			{
				vfOwner.DeleteFolderEntry(container.NewParentPaths, fso);
				if (fso.IsFolder())
				{
					// folders below the deleted one that have no other parent leave the shares
					VaultFolders vfGone = new VaultFolders();
					((VaultFolder)fso).GetRecursiveFolderAndSubFoldersForDelete(container.Rep.RevID, ref vfGone);
					container.Rep.RemoveFoldersFromShareOwners(container.Rep.RevID, vfGone, container.NewParentPaths);
					container.ClosedOutRootFolders.Add((VaultFolder)fso);
				}
				else
				{
					QueueUndoCheckOut(container, fso.ID, req.ItemPath);
				}

				container.InvalidateFoundFolderPath(req.SearchItemPath);
				vfOwner.AddBubbleHistoryItem(HIST_DELETED, container.TxID, container.TxItem, fso.Name, req.ItemPath);
				Bubble(container, vfOwner);
			}
			return nStatus;
		}

		/// <summary>
		/// Renames a file or folder (req.NewName) in its folder. With bCommit the new version is
		/// made through VaultSqlSCC.RenameObject. Later requests find the item under its new path.
		/// </summary>
		public static int PreCheckProcessRename(int s, VaultRequestRename req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			string strParent = RepositoryPath.GetFolder(req.ItemPath);
			string strNewPath = RepositoryPath.Combine(strParent, req.NewName);
			if (req.NewName == null || req.NewName.IndexOf('/') >= 0 || !RepositoryPath.IsValid(strNewPath))
				return ERR_INVALID_ARGUMENT;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_MODIFY, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (fsoPath.Count < 2)
				return ERR_INVALID_ARGUMENT;	// the root keeps its name

			VaultFolder vfOwner = (VaultFolder)fsoPath[fsoPath.Count - 2];
			VaultFSObject fsoOther = vfOwner.GetFolderEntry(req.NewName);
			if (fsoOther != null && fsoOther != fsoPath[fsoPath.Count - 1])
				return ERR_ALREADY_EXISTS;

			// the item itself changes, so it is copied in every folder holding it
			nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fso = fsoPath[fsoPath.Count - 1];
			vfOwner = (VaultFolder)fsoPath[fsoPath.Count - 2];
			string strOldName = fso.Name;

			if (bCommit)
			{
				long nObjVerID = 0, nObjVersion = 0;
				nStatus = VaultSqlSCC.RenameObject(container.SQLConn, container.Rep.RepID, fso.ID, fso.Name, req.NewName, container.dtBeginTx,
					container.TxID, container.TxItem, req.ItemPath, Comment(null, container), container.UserID, fso.TxDirectModified,
					ref nObjVerID, ref nObjVersion);
				if (nStatus == 0)
				{
					fso.ObjVerID = nObjVerID;
					fso.Version = nObjVersion;
				}
			}

			if (nStatus == 0)
			{
				string strOldSearchName = fso.SearchName;
				fso.Name = req.NewName;
				foreach (VaultFolder vf in OwnersOf(container, fso, vfOwner))
					vf.UpdateFolderEntryHashName(container.NewParentPaths, strOldSearchName, fso);

				fso.TxAction = VaultRequestType.Rename;
				fso.SetTxDirectModified(true, container.TxModifiedItems);
				container.NamespaceChangeList.AddChange(req.ItemPath, strNewPath);
				container.InvalidateFoundFolderPath(req.SearchItemPath);
				// the folder's history item: the new name, then the old one (the rename's readers take them from it)
				vfOwner.AddBubbleHistoryItem(HIST_RENAMED_ITEM, container.TxID, container.TxItem, req.NewName, strOldName);
				BubbleOwners(container, fso, vfOwner);
			}
			return nStatus;
		}

		/// <summary>
		/// Moves a file or folder into req.DestFolderPath. The move is a change of the two
		/// folders' entries, which SaveRepository writes; both folders get a history item. With
		/// bCommit the transaction item (MOVE: the old folder, the destination folder) is recorded.
		/// </summary>
		public static int PreCheckProcessMove(int s, VaultRequestMove req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfDest = null;
			string strName = RepositoryPath.GetLeafName(req.ItemPath);
			int nStatus = GetDestFolder(req.ItemPath, req.DestFolderPath, strName, container, out vfDest);
			if (nStatus != 0)
				return nStatus;

			VaultFSObjects fsoPath = null;
			nStatus = CheckExisting(req.ItemPath, RIGHTS_MODIFY, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (fsoPath.Count < 2)
				return ERR_INVALID_ARGUMENT;	// the root stays where it is

			// the item changes (its folder and action), so it is copied like the folders above it
			nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fso = fsoPath[fsoPath.Count - 1];
			VaultFolder vfOwner = (VaultFolder)fsoPath[fsoPath.Count - 2];

			// the destination may have been copied again since it was checked
			nStatus = GetFolderCopy(req.DestFolderPath, container, out vfDest);
			if (nStatus != 0)
				return nStatus;

			string strNewPath = RepositoryPath.Combine(req.DestFolderPath, fso.Name);
			if (bCommit)
			{
				nStatus = RecordTxItem(container, req.ItemPath, TX_ACTIONS.MOVE, vfOwner.ObjVerID, vfDest.ObjVerID);
				if (nStatus != 0)
					return nStatus;
			}
			vfOwner.DeleteFolderEntry(container.NewParentPaths, fso);
			vfDest.AddFolderEntry(container.NewParentPaths, fso);

			fso.TxAction = VaultRequestType.Move;
			fso.SetTxDirectModified(true, container.TxModifiedItems);
			container.NamespaceChangeList.AddChange(req.ItemPath, strNewPath);
			container.InvalidateFoundFolderPath(req.SearchItemPath);
			vfOwner.AddBubbleHistoryItem(HIST_MOVED_FROM, container.TxID, container.TxItem, fso.Name, strNewPath);
			vfDest.AddBubbleHistoryItem(HIST_MOVED_TO, container.TxID, container.TxItem, fso.Name, req.ItemPath);
			Bubble(container, vfOwner);
			Bubble(container, vfDest);
			return nStatus;
		}

		/// <summary>
		/// Shares a file or folder into req.DestFolderPath: the same object gets a second owner
		/// folder, recorded in the repository's shared items. With bCommit the share is written
		/// through VaultSqlSCC.AddFSObjectShares.
		/// </summary>
		public static int PreCheckProcessShare(int s, VaultRequestShare req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfDest = null;
			string strName = RepositoryPath.GetLeafName(req.ItemPath);
			int nStatus = GetDestFolder(req.ItemPath, req.DestFolderPath, strName, container, out vfDest);
			if (nStatus != 0)
				return nStatus;

			VaultFolder vfOwner = null;
			VaultFSObject fso = null;
			nStatus = GetItemForChange(req.ItemPath, container, out vfOwner, out fso);
			if (nStatus != 0)
				return nStatus;
			if (vfOwner == vfDest)
				return ERR_ALREADY_EXISTS;

			nStatus = GetFolderCopy(req.DestFolderPath, container, out vfDest);
			if (nStatus != 0)
				return nStatus;

			if (bCommit)
			{
				string strXml = String.Format("<shares><s id=\"{0}\" f=\"{1}\" p=\"{2}\"/></shares>", fso.ID, vfDest.ID,
					SecurityElement.Escape(RepositoryPath.Combine(req.DestFolderPath, fso.Name)));
				nStatus = VaultSqlSCC.AddFSObjectShares(container.SQLConn, container.Rep.RepID, strXml, fso.ObjVerID, vfDest.ObjVerID,
					container.TxID, container.TxItem, req.ItemPath, Comment(null, container), container.dtBeginTx);
			}

			if (nStatus == 0)
			{
				vfDest.AddFolderEntry(container.NewParentPaths, fso);
				// the entry is kept where the tree keeps its shares (a tree built without share
				// tables has none)
				VaultShareFolderEntry vsfe = SharedEntry(container, fso.ID);
				if (vsfe == null && container.Rep.SharedItems != null)
				{
					vsfe = new VaultShareFolderEntry(fso.ID, vfOwner, fso);
					container.Rep.SharedItems[fso.ID] = vsfe;
				}
				if (vsfe != null)
					vsfe.AddOwner(vfDest);
				if (fso.IsFolder())
					container.RefreshSecurityAssignments = true;
				// the source path, then the share's path (the folder export reads them so)
				vfDest.AddBubbleHistoryItem(HIST_SHARED, container.TxID, container.TxItem, req.ItemPath, RepositoryPath.Combine(req.DestFolderPath, fso.Name));
				Bubble(container, vfDest);
			}
			return nStatus;
		}

		/// <summary>
		/// Brings back a deleted item under its old name (the leaf of req.ItemPath), found among
		/// the folder's deleted objects. With bCommit it is restored through
		/// VaultSqlSCC.UndeleteFSObject and loaded into the tree copy.
		/// </summary>
		public static int PreCheckProcessUndelete(int s, VaultRequestUndelete req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfParent = null;
			string strName = null;
			int nStatus = CheckNewItem(req.ItemPath, container, out vfParent, out strName);
			if (nStatus != 0)
				return nStatus;

			VaultDeletedObjectColl deleted = new VaultDeletedObjectColl();
			string strParentPath = RepositoryPath.GetFolder(req.ItemPath);
			nStatus = VaultSqlSCC.ListDeletedObjects(container.SQLConn, container.Rep.RepID, vfParent.ID, strParentPath, ref deleted);
			if (nStatus != 0)
				return nStatus;

			// the latest deletion of that name is the one brought back
			VaultDeletedObject vdoFound = null;
			foreach (VaultDeletedObject vdo in deleted)
			{
				if (String.Compare(vdo.Name, strName, true) == 0 && (vdoFound == null || vdo.DeletionID > vdoFound.DeletionID))
					vdoFound = vdo;
			}
			if (vdoFound == null)
				return ERR_OBJECT_NOT_FOUND;

			VaultFSObject fsoBack = null;
			if (bCommit)
			{
				long nObjID = 0, nObjVerID = 0, nPinnedFrom = 0;
				ushort nObjProps = 0;
				Hashtable htUndeleted = new Hashtable();
				nStatus = VaultSqlSCC.UndeleteFSObject(container.SQLConn, vdoFound.Name, container.Rep.RepID, vfParent.ID, vdoFound.DeletionID,
					container.TxID, container.TxItem, req.ItemPath, Comment(null, container),
					ref nObjID, ref nObjVerID, ref nPinnedFrom, ref nObjProps, ref htUndeleted);
				if (nStatus == 0)
				{
					ushort nType = (vdoFound.Type == VaultFSObjectType.Folder) ? VaultFSObjectType.Folder : VaultFSObjectType.File;
					fsoBack = VaultRepUtil.GetObject(nObjVerID, nType, container.Rep.RepID, container.Rep.RevID, container.SQLConn,
						container.UserID, true, container.TxModifiedItems);
					if (fsoBack == null)
						nStatus = ERR_OBJECT_NOT_FOUND;
					else
						fsoBack.PinFromObjVerID = nPinnedFrom;
				}
			}
			else
			{
				// a stand-in, so later requests of the transaction find the path
				fsoBack = (vdoFound.Type == VaultFSObjectType.Folder) ? (VaultFSObject)new VaultFolder() : new VaultFile();
				fsoBack.Name = vdoFound.Name;
			}

			if (nStatus == 0)
				AddToFolder(container, vfParent, fsoBack, VaultRequestType.Undelete, HIST_UNDELETED, null, null);
			return nStatus;
		}

		/// <summary>
		/// Removes a deleted item (req.DeletionID, req.ObjID) from the database for good. Without
		/// bCommit VaultSqlSCC.ObliterateFSObject only lists what would go and which branches
		/// stand in the way; a conflict fails the request. With bCommit the transaction item
		/// (OBLITERATE: no version of the item is left, the folder that held it) is recorded.
		/// </summary>
		public static int PreCheckProcessObliterate(int s, VaultRequestObliterate req, ref VaultStringColl obliteratedObjects, ref VaultStringColl branchConflicts, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;
			if (req.DeletionID <= 0 || req.ObjID <= 0)
				return ERR_INVALID_ARGUMENT;

			VaultFSObjects fsoPath = null;
			string strFolder = RepositoryPath.GetFolder(req.ItemPath);
			int nStatus = CheckExisting(strFolder, RIGHTS_MODIFY, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (!fsoPath[fsoPath.Count - 1].IsFolder())
				return ERR_PATH_NOT_FOLDER;

			ArrayList alConflicts = new ArrayList();
			nStatus = VaultSqlSCC.ObliterateFSObject(container.SQLConn, req.DeletionID, fsoPath[fsoPath.Count - 1].ID, req.ObjID, bCommit, '/',
				ref obliteratedObjects, ref alConflicts);
			foreach (object o in alConflicts)
				branchConflicts.Add(o.ToString());

			if (nStatus == 0 && branchConflicts.Count > 0)
				nStatus = ERR_BRANCH_CONFLICT;

			if (nStatus == 0 && bCommit)
			{
				// the commit needs a new version of the folder that held the item
				VaultFolder vfFolder = null;
				nStatus = GetFolderCopy(strFolder, container, out vfFolder);
				if (nStatus == 0)
					nStatus = RecordTxItem(container, req.ItemPath, TX_ACTIONS.OBLITERATE, 0, vfFolder.ObjVerID);
				if (nStatus == 0)
				{
					vfFolder.AddBubbleHistoryItem(HIST_OBLITERATED, container.TxID, container.TxItem, RepositoryPath.GetLeafName(req.ItemPath), req.ItemPath);
					Bubble(container, vfFolder);
				}
			}
			return nStatus;
		}
		#endregion

		#region pins, branches, properties
		/// <summary>
		/// Pins an item at req.PinToObjVerID (its current version when 0): the item in the tree
		/// copy is replaced by that version, loaded through VaultRepUtil.GetObject, with
		/// PinFromObjVerID recording the version it was pinned from. With bCommit the transaction
		/// item (PIN: the pinned version, the version it was pinned from) is recorded.
		/// </summary>
		public static int PreCheckProcessPin(int s, VaultRequestPin req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfOwner = null;
			VaultFSObject fso = null;
			int nStatus = GetItemForChange(req.ItemPath, container, out vfOwner, out fso);
			if (nStatus != 0)
				return nStatus;
			if (fso.PinFromObjVerID != 0)
				return ERR_INVALID_ARGUMENT;	// already pinned

			long nPinTo = (req.PinToObjVerID > 0) ? req.PinToObjVerID : fso.ObjVerID;
			VaultFSObject fsoPinned = VaultRepUtil.GetObject(nPinTo, fso.Type, container.Rep.RepID, container.Rep.RevID, container.SQLConn,
				container.UserID, true, container.TxModifiedItems);
			if (fsoPinned == null || fsoPinned.ID != fso.ID)
				return ERR_INVALID_ARGUMENT;	// not a version of this item

			if (bCommit)
			{
				nStatus = RecordTxItem(container, req.ItemPath, TX_ACTIONS.PIN, nPinTo, fso.ObjVerID);
				if (nStatus != 0)
					return nStatus;
			}
			fsoPinned.Name = fso.Name;
			fsoPinned.PinFromObjVerID = fso.ObjVerID;
			fsoPinned.PropagatePinnedParentObjVerID(0, fsoPinned.PinFromObjVerID);
			ReplaceInFolder(container, vfOwner, fso, fsoPinned, VaultRequestType.Pin);
			vfOwner.AddBubbleHistoryItem(HIST_PINNED, container.TxID, container.TxItem, fso.Name, fsoPinned.Version.ToString());
			return nStatus;
		}

		/// <summary>
		/// Unpins an item: its latest version (the shared object when the item is shared, else
		/// loaded through VaultRepUtil.GetObject) takes the pinned one's place in the tree copy.
		/// The pinned object belongs to the current tree and is not changed. With bCommit the
		/// transaction item (UNPIN: the pinned version, the latest one) is recorded.
		/// </summary>
		public static int PreCheckProcessUnpin(int s, VaultRequestUnpin req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFolder vfOwner = null;
			VaultFSObject fso = null;
			int nStatus = GetItemForChange(req.ItemPath, true, container, out vfOwner, out fso);
			if (nStatus != 0)
				return nStatus;
			if (fso.PinFromObjVerID == 0)
				return ERR_INVALID_ARGUMENT;	// not pinned

			VaultShareFolderEntry vsfe = SharedEntry(container, fso.ID);
			VaultFSObject fsoLatest = (vsfe != null) ? vsfe.FSObject : null;
			if (fsoLatest == null)
			{
				long nLatest = 0;
				nStatus = VaultSqlSCC.GetCurrentObjVerID(container.SQLConn, container.UserID, container.Rep.RepID, fso.ID, ref nLatest);
				if (nStatus != 0)
					return nStatus;
				fsoLatest = VaultRepUtil.GetObject(nLatest, fso.Type, container.Rep.RepID, container.Rep.RevID, container.SQLConn,
					container.UserID, true, container.TxModifiedItems);
				if (fsoLatest == null || fsoLatest.ID != fso.ID)
					return ERR_OBJECT_NOT_FOUND;
				fsoLatest.PinFromObjVerID = 0;
			}
			if (bCommit)
			{
				nStatus = RecordTxItem(container, req.ItemPath, TX_ACTIONS.UNPIN, fso.ObjVerID, fsoLatest.ObjVerID);
				if (nStatus != 0)
					return nStatus;
			}
			ReplaceInFolder(container, vfOwner, fso, fsoLatest, FSOTransactionType.UnPin);
			if (vsfe != null)
				vsfe.AddOwner(vfOwner);
			vfOwner.AddBubbleHistoryItem(HIST_UNPINNED, container.TxID, container.TxItem, fso.Name, fso.Version.ToString());
			return nStatus;
		}

		/// <summary>
		/// Branches a shared item where req.ItemPath reaches it (share branch): VaultSqlSCC.BranchFolder/
		/// BranchFile make the new objects, which replace the shared one in the folder of the path.
		/// A copy branch (VaultRequestCopyBranch) or snapshot (VaultRequestSnapshot) instead makes
		/// the copy of req.ItemPath at the request's new path (PreCheckProcessCopy).
		/// </summary>
		public static int PreCheckProcessBranchOrSnapshot(int s, string strSessionID, VaultRequestBranch req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;
			if (req is VaultRequestCopyBranch)
				return PreCheckProcessCopy(strSessionID, req, ((VaultRequestCopyBranch)req).DestBranchPath, bCommit, container);
			if (req is VaultRequestSnapshot)
				return PreCheckProcessCopy(strSessionID, req, ((VaultRequestSnapshot)req).SnapshotPath, bCommit, container);

			VaultFolder vfOwner = null;
			VaultFSObject fso = null;
			int nStatus = GetItemForChange(req.ItemPath, container, out vfOwner, out fso);
			if (nStatus != 0)
				return nStatus;

			VaultShareFolderEntry vsfe = SharedEntry(container, fso.ID);
			if (vsfe == null || !vsfe.ContainsOwner(vfOwner))
				return ERR_INVALID_ARGUMENT;	// only a shared item can be branched

			if (!bCommit)
				return nStatus;

			VaultFSObject fsoBranch = null;
			if (fso.IsFolder())
			{
				int nCopiedRights = 0;
				VaultFolder vfOut = null;
				nStatus = VaultSqlSCC.BranchFolder(container.SQLConn, strSessionID, container.Rep.RepID, container.Rep.SharedItems, container.TxModifiedItems,
					container.TxID, container.TxItem, (byte)req.Type, container.dtBeginTx, req.ItemPath, fso.Name, String.Empty,
					req.ModTime, (VaultFolder)fso, Comment(null, container), out nCopiedRights, out vfOut);
				if (nCopiedRights > 0)
					container.RefreshSecurityAssignments = true;
				fsoBranch = vfOut;
			}
			else
			{
				VaultFile vfOut = null;
				nStatus = VaultSqlSCC.BranchFile(container.SQLConn, strSessionID, container.Rep.RepID, container.Rep.SharedItems, container.TxModifiedItems,
					container.TxID, container.TxItem, (byte)req.Type, container.dtBeginTx, req.ItemPath, fso.Name, String.Empty,
					req.ModTime, (VaultFile)fso, Comment(null, container), out vfOut);
				fsoBranch = vfOut;
			}

			if (nStatus == 0 && fsoBranch == null)
				nStatus = ERR_OBJECT_NOT_FOUND;
			if (nStatus == 0)
			{
				vsfe.RemoveOwner(vfOwner);
				ReplaceInFolder(container, vfOwner, fso, fsoBranch, req.Type);
				// the branch's path, which the folder export finds the new object by
				vfOwner.AddBubbleHistoryItem(HIST_BRANCHED_FROM_SHARE, container.TxID, container.TxItem, req.ItemPath, null);
			}
			return nStatus;
		}

		/// <summary>
		/// Copies the item at req.ItemPath to strNewPath, which must be free: a copy branch through
		/// VaultSqlSCC.BranchFolder/BranchFile (new objects whose history continues from the source
		/// as a branch), a snapshot of a folder through VaultSqlSCC.CreateSnapshot. The copy is
		/// added to its new folder, which gets a branch history item naming the source.
		/// </summary>
		private static int PreCheckProcessCopy(string strSessionID, VaultRequestBranch req, string strNewPath, bool bCommit, VaultTransactionContainer container)
		{
			if (strNewPath == null || !RepositoryPath.IsValid(strNewPath))
				return ERR_INVALID_ARGUMENT;
			strNewPath = VaultServiceSQLSystem.MakeCheckedPath(strNewPath);
			if (RepositoryPath.AreEqual(req.ItemPath, strNewPath) || RepositoryPath.IsAncestorOf(req.ItemPath, strNewPath))
				return ERR_INVALID_ARGUMENT;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_CHECKIN, true, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fso = fsoPath[fsoPath.Count - 1];
			if (fsoPath.Count < 2)
				return ERR_INVALID_ARGUMENT;	// the whole repository is not copied
			bool bSnapshot = (req is VaultRequestSnapshot);
			if (bSnapshot && !fso.IsFolder())
				return ERR_PATH_NOT_FOLDER;

			VaultFolder vfParent = null;
			string strName = null;
			nStatus = CheckNewItem(strNewPath, container, out vfParent, out strName);
			if (nStatus != 0)
				return nStatus;

			VaultFSObject fsoCopy = null;
			if (!bCommit)
			{
				// a stand-in, so later requests of the transaction find the path
				fsoCopy = fso.IsFolder() ? (VaultFSObject)new VaultFolder() : new VaultFile();
				fsoCopy.Name = strName;
			}
			else if (bSnapshot)
			{
				VaultFolder vfOut = null;
				Hashtable htShares = null, htShareHints = null;
				nStatus = VaultSqlSCC.CreateSnapshot(container.SQLConn, container.Rep.RepID, fso.ID, (((VaultRequestSnapshot)req).ObjVerID != 0) ? ((VaultRequestSnapshot)req).ObjVerID : fso.ObjVerID, container.dtBeginTx, strName,
					container.TxID, container.TxItem, strNewPath, Comment(null, container), req.ItemPath, container.TxModifiedItems,
					out vfOut, out htShares, out htShareHints);
				if (nStatus == 0 && container.Rep.SharedItems != null)
				{
					foreach (DictionaryEntry de in htShares)
					{
						if (!container.Rep.SharedItems.ContainsKey(de.Key))
							container.Rep.SharedItems[de.Key] = de.Value;
					}
				}
				fsoCopy = vfOut;
			}
			else
			{
				// the source is named by its version, so the new path is what the transaction item records
				string strXml = String.Format("<branch><s ov=\"{0}\"/></branch>", (((VaultRequestCopyBranch)req).ObjVerID != 0) ? ((VaultRequestCopyBranch)req).ObjVerID : fso.ObjVerID);
				if (fso.IsFolder())
				{
					int nCopiedRights = 0;
					VaultFolder vfOut = null;
					nStatus = VaultSqlSCC.BranchFolder(container.SQLConn, strSessionID, container.Rep.RepID, container.Rep.SharedItems, container.TxModifiedItems,
						container.TxID, container.TxItem, (byte)Constants.VAULT_TX_ADDED_BRANCH_FOLDER, container.dtBeginTx, strNewPath, strName, strXml,
						req.ModTime, (VaultFolder)fso, Comment(null, container), out nCopiedRights, out vfOut);
					if (nCopiedRights > 0)
						container.RefreshSecurityAssignments = true;
					fsoCopy = vfOut;
				}
				else
				{
					VaultFile vfOut = null;
					nStatus = VaultSqlSCC.BranchFile(container.SQLConn, strSessionID, container.Rep.RepID, container.Rep.SharedItems, container.TxModifiedItems,
						container.TxID, container.TxItem, (byte)Constants.VAULT_TX_ADDED_BRANCH_FOLDER, container.dtBeginTx, strNewPath, strName, strXml,
						req.ModTime, (VaultFile)fso, Comment(null, container), out vfOut);
					fsoCopy = vfOut;
				}
			}

			if (nStatus == 0 && fsoCopy == null)
				nStatus = ERR_OBJECT_NOT_FOUND;
			if (nStatus == 0)
			{
				fsoCopy.Name = strName;
				// the source's path, then the copy's (the folder export and the history pages read them so)
				AddToFolder(container, vfParent, fsoCopy, req.Type, bSnapshot ? HIST_SNAPSHOT_TO : HIST_BRANCHED, req.ItemPath, strNewPath);
			}
			return nStatus;
		}

		/// <summary>
		/// Rolls a file back to the version the request names (else the one before its current one): its content is rebuilt from
		/// the stored deltas, written as a new version through VaultSqlSCC.RollbackFile.
		/// </summary>
		public static int PreCheckProcessRollback(int s, VaultRequestRollback req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_CHECKIN, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fso = fsoPath[fsoPath.Count - 1];
			if (!fso.IsFile())
				return ERR_PATH_NOT_FILE;
			if (fso.Version <= 1)
				return ERR_INVALID_ARGUMENT;	// nothing to go back to

			long nOldObjVerID = 0, nOldVersion = fso.Version - 1;
			if (req.RollbackToObjVerID > 0)
			{
				VaultFSObject fsoOld = VaultRepUtil.GetObject(req.RollbackToObjVerID, fso.Type, container.Rep.RepID, container.Rep.RevID, container.SQLConn,
					container.UserID, true, container.TxModifiedItems);
				if (fsoOld == null || fsoOld.ID != fso.ID)
					return ERR_INVALID_ARGUMENT;	// not a version of this item
				nOldVersion = fsoOld.Version;
			}
			nStatus = VaultSqlSCC.GetObjVerID(container.SQLConn, fso.ID, nOldVersion, ref nOldObjVerID);
			if (nStatus != 0 || !bCommit)
				return nStatus;

			nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
			if (nStatus != 0)
				return nStatus;
			VaultFile vf = (VaultFile)fsoPath[fsoPath.Count - 1];

			string strCurrent = null, strOld = null, strForward = null, strFull = null;
			try
			{
				strCurrent = RebuildFile(container, vf.ObjVerID);
				strOld = RebuildFile(container, nOldObjVerID);
				if (strCurrent == null || strOld == null)
					return ERR_OBJECT_NOT_FOUND;

				strForward = MakeDelta(strCurrent, strOld);
				strFull = MakeDelta(null, strOld);
				long nForwardLen = new FileInfo(strForward).Length, nFullLen = new FileInfo(strFull).Length;
				long nObjVerID = 0, nObjVersion = 0;
				int nMergeable = vf.Mergeable, nEOL = vf.EOL;
				byte[] bufForward = null, bufFull = null;

				nStatus = VaultSqlSCC.RollbackFile(container.SQLConn, container.Rep.RepID, vf.ID, nOldObjVerID, nOldVersion, nForwardLen, nFullLen,
					container.dtBeginTx, container.TxID, container.TxItem, req.ItemPath, Comment(null, container),
					ref nObjVerID, ref nObjVersion, ref nMergeable, ref nEOL, ref bufForward, ref bufFull);
				if (nStatus == 0 && bufForward != null)
					nStatus = StoreFile(container, strForward, nForwardLen, bufForward);
				if (nStatus == 0 && bufFull != null)
					nStatus = StoreFile(container, strFull, nFullLen, bufFull);

				if (nStatus == 0)
				{
					vf.ObjVerID = nObjVerID;
					vf.Version = nObjVersion;
					vf.FileLength = new FileInfo(strOld).Length;
					vf.FileDeltaLength = nForwardLen;
					vf.Mergeable = nMergeable;
					vf.EOL = nEOL;
					vf.ModifiedDate = container.dtBeginTx;
					vf.TxAction = VaultRequestType.Rollback;
					vf.SetTxDirectModified(true, container.TxModifiedItems);
					BubbleOwners(container, vf, (VaultFolder)fsoPath[fsoPath.Count - 2]);
				}
			}
			finally
			{
				foreach (string strTemp in new string[] { strCurrent, strOld, strForward, strFull })
				{
					if (strTemp != null && File.Exists(strTemp))
						File.Delete(strTemp);
				}
			}
			return nStatus;
		}

		/// <summary>
		/// Writes a file's properties again as a new version (VaultSqlSCC.ChangeProperty, with
		/// the end-of-line and merge settings the file has in the tree).
		/// </summary>
		public static int PreCheckProcessChangeProperty(int s, VaultRequestChangeProperty req, VaultResponseChangeProperty resp, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_CHECKIN, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (!fsoPath[fsoPath.Count - 1].IsFile())
				return ERR_PATH_NOT_FILE;
			if (!bCommit)
				return nStatus;

			nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
			if (nStatus != 0)
				return nStatus;
			VaultFile vf = (VaultFile)fsoPath[fsoPath.Count - 1];

			long nObjVerID = 0, nObjVersion = 0;
			nStatus = VaultSqlSCC.ChangeProperty(container.SQLConn, container.Rep.RepID, vf.ID, vf.EOL, vf.Mergeable, container.dtBeginTx,
				container.TxID, container.TxItem, req.ItemPath, Comment(null, container), ref nObjVerID, ref nObjVersion);
			if (nStatus == 0)
			{
				vf.ObjVerID = nObjVerID;
				vf.Version = nObjVersion;
				vf.TxAction = VaultRequestType.ChangeProperty;
				vf.SetTxDirectModified(true, container.TxModifiedItems);
				BubbleOwners(container, vf, (VaultFolder)fsoPath[fsoPath.Count - 2]);
			}
			return nStatus;
		}

		/// <summary>
		/// Sets extended properties (req.NameValuePairs: the names, then their values; a name
		/// without a value removes the property) on a new version of the item through
		/// VaultSqlSCC.SetExtObjectProperties.
		/// </summary>
		public static int PreCheckProcessSetExtProperties(int s, VaultRequestChangeExtProperty req, bool bCommit, VaultTransactionContainer container)
		{
			if (s != 0)
				return s;
			if (req.NameValuePairs == null || req.NameValuePairs.Length == 0 || req.NameValuePairs[0] == null || req.NameValuePairs[0].Length == 0)
				return ERR_INVALID_ARGUMENT;

			string[] names = req.NameValuePairs[0];
			string[] values = (req.NameValuePairs.Length > 1 && req.NameValuePairs[1] != null) ? req.NameValuePairs[1] : new string[0];
			StringBuilder sbXml = new StringBuilder("<props>");
			for (int i = 0; i < names.Length; i++)
			{
				if (String.IsNullOrEmpty(names[i]))
					return ERR_INVALID_ARGUMENT;
				sbXml.AppendFormat("<p n=\"{0}\"", SecurityElement.Escape(names[i]));
				if (i < values.Length && values[i] != null)
					sbXml.AppendFormat(" v=\"{0}\"", SecurityElement.Escape(values[i]));
				sbXml.Append("/>");
			}
			sbXml.Append("</props>");

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_CHECKIN, container, out fsoPath);
			if (nStatus != 0 || !bCommit)
				return nStatus;

			nStatus = container.GetReferenceCopiesByPath(req.ItemPath, out fsoPath, out int nPinCount);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fso = fsoPath[fsoPath.Count - 1];

			long nObjVerID = 0, nObjVersion = 0;
			nStatus = VaultSqlSCC.SetExtObjectProperties(container.SQLConn, container.Rep.RepID, fso.ID, sbXml.ToString(), req, container.dtBeginTx,
				container.TxID, container.TxItem, req.ItemPath, fso.ObjVerID, ref nObjVerID, ref nObjVersion);
			if (nStatus == 0)
			{
				fso.ObjVerID = nObjVerID;
				fso.Version = nObjVersion;
				fso.TxAction = VaultRequestType.ChangeExtProperty;
				fso.SetTxDirectModified(true, container.TxModifiedItems);
				if (fsoPath.Count > 1)
					BubbleOwners(container, fso, (VaultFolder)fsoPath[fsoPath.Count - 2]);
			}
			return nStatus;
		}
		#endregion

		#region checks
		/// <summary>
		/// The checks of a check-in, on the tree as the transaction has changed it so far.
		/// </summary>
		private static int CheckCheckIn(VaultRequestCheckIn req, VaultTransactionContainer container, out VaultFSObjects fsoPath)
		{
			int nStatus = CheckExisting(req.ItemPath, RIGHTS_CHECKIN, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;

			VaultFSObject fso = fsoPath[fsoPath.Count - 1];
			if (!fso.IsFile())
				return ERR_PATH_NOT_FILE;
			if (req.ID != 0 && req.ID != fso.ID)
				return ERR_INVALID_ARGUMENT;
			// the delta was made against req.ObjVerID; a newer version from someone else means
			// the client has to merge first
			if (req.ObjVerID != 0 && req.ObjVerID != fso.ObjVerID && !fso.TxDirectModified)
				return (int)VaultStatusCode.CheckInError;
			return 0;
		}

		/// <summary>
		/// The path names an item the user holds strRights on, with no pin on the way. fsoPath
		/// holds the objects from the root down to it (not copied).
		/// </summary>
		private static int CheckExisting(string strPath, uint nRights, VaultTransactionContainer container, out VaultFSObjects fsoPath)
		{
			return CheckExisting(strPath, nRights, false, container, out fsoPath);
		}

		/// <summary>
		/// As above; with bOwnPin a pin on the item itself is allowed (unpin, a copy of a pinned item).
		/// </summary>
		private static int CheckExisting(string strPath, uint nRights, bool bOwnPin, VaultTransactionContainer container, out VaultFSObjects fsoPath)
		{
			fsoPath = null;
			if (container.Rep == null)
				return ERR_PATH_NOT_FOLDER;
			if (!RepositoryPath.IsValid(strPath))
				return ERR_INVALID_ARGUMENT;

			string strCurrent = container.NamespaceChangeList.GetNewPath(strPath);
			int nPinCount = 0;
			int nStatus = container.Rep.GetObjectsByPath(strCurrent, out fsoPath, out nPinCount);
			if (nStatus != 0)
				return ERR_OBJECT_NOT_FOUND;
			if (nPinCount > 0 && !(bOwnPin && nPinCount == 1 && fsoPath[fsoPath.Count - 1].PinFromObjVerID != 0))
				return 1212;	// pinned items are not changed (VaultRepository.GetReferenceCopiesByPath)
			if (!HasRights(container, strCurrent, nRights))
				return ERR_ACCESS_DENIED;
			return 0;
		}

		/// <summary>
		/// The folder of strItemPath exists (copied for the change), holds nothing named like
		/// the leaf, the leaf is a valid name and the user may add there.
		/// </summary>
		private static int CheckNewItem(string strItemPath, VaultTransactionContainer container, out VaultFolder vfParent, out string strName)
		{
			vfParent = null;
			strName = null;
			if (!RepositoryPath.IsValid(strItemPath) || RepositoryPath.AreEqual(strItemPath, "$"))
				return ERR_INVALID_ARGUMENT;

			strName = RepositoryPath.GetLeafName(strItemPath);
			string strParent = RepositoryPath.GetFolder(strItemPath);
			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(strParent, RIGHTS_MODIFY, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (!fsoPath[fsoPath.Count - 1].IsFolder())
				return ERR_PATH_NOT_FOLDER;
			if (((VaultFolder)fsoPath[fsoPath.Count - 1]).GetFolderEntry(strName) != null)
				return ERR_ALREADY_EXISTS;

			return GetFolderCopy(strParent, container, out vfParent);
		}

		/// <summary>
		/// The item at strPath (not the root) with its folder copied for a change of the
		/// folder's entries; the item itself is not copied.
		/// </summary>
		private static int GetItemForChange(string strPath, VaultTransactionContainer container, out VaultFolder vfOwner, out VaultFSObject fso)
		{
			return GetItemForChange(strPath, false, container, out vfOwner, out fso);
		}

		/// <summary>
		/// As above; with bOwnPin the item itself may be pinned (unpin).
		/// </summary>
		private static int GetItemForChange(string strPath, bool bOwnPin, VaultTransactionContainer container, out VaultFolder vfOwner, out VaultFSObject fso)
		{
			vfOwner = null;
			fso = null;
			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(strPath, RIGHTS_MODIFY, bOwnPin, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			if (fsoPath.Count < 2)
				return ERR_INVALID_ARGUMENT;	// the root stays where it is

			VaultFSObjects fsoFolders = null;
			int nPinCount = 0;
			nStatus = container.GetReferenceCopiesToPathFolderOnly(strPath, out fsoFolders, out fso, out nPinCount);
			if (nStatus == 0)
				vfOwner = (VaultFolder)fsoFolders[fsoFolders.Count - 1];
			return nStatus;
		}

		/// <summary>
		/// The destination folder of a move or share: it exists, is a folder, holds nothing
		/// named strName, is not the item or below it, and the user may add there.
		/// </summary>
		private static int GetDestFolder(string strItemPath, string strDestPath, string strName, VaultTransactionContainer container, out VaultFolder vfDest)
		{
			vfDest = null;
			if (strDestPath == null)
				return ERR_INVALID_ARGUMENT;
			if (RepositoryPath.AreEqual(strItemPath, strDestPath) || RepositoryPath.IsAncestorOf(strItemPath, strDestPath))
				return ERR_INVALID_ARGUMENT;

			VaultFSObjects fsoPath = null;
			int nStatus = CheckExisting(strDestPath, RIGHTS_MODIFY, container, out fsoPath);
			if (nStatus != 0)
				return nStatus;
			VaultFSObject fsoDest = fsoPath[fsoPath.Count - 1];
			if (!fsoDest.IsFolder())
				return ERR_PATH_NOT_FOLDER;
			if (((VaultFolder)fsoDest).GetFolderEntry(strName) != null)
				return ERR_ALREADY_EXISTS;
			return GetFolderCopy(strDestPath, container, out vfDest);
		}

		/// <summary>
		/// The transaction's own copy of the folder at strPath (with copies of the folders above).
		/// </summary>
		private static int GetFolderCopy(string strPath, VaultTransactionContainer container, out VaultFolder vf)
		{
			vf = null;
			VaultFSObjects fsoPath = null;
			int nPinCount = 0;
			int nStatus = container.GetReferenceCopiesByPath(strPath, out fsoPath, out nPinCount);
			if (nStatus == 0)
			{
				vf = fsoPath[fsoPath.Count - 1] as VaultFolder;
				if (vf == null)
					nStatus = ERR_PATH_NOT_FOLDER;
			}
			return nStatus;
		}

		private static bool HasRights(VaultTransactionContainer container, string strPath, uint nRights)
		{
			// EndTx carries no rights: they were checked by BeginTx
			if (container.UserRights == null)
				return true;
			return VaultServiceAPI.CheckPermissions(container.Rep, strPath, nRights, container.UserRights);
		}

		private static bool UploadPresent(bool bUploaded, string strFile)
		{
			return bUploaded && strFile != null && File.Exists(strFile);
		}
		#endregion

		#region tree changes
		/// <summary>
		/// Puts a new item into a folder of the copy and marks the folders above as changed.
		/// </summary>
		private static void AddToFolder(VaultTransactionContainer container, VaultFolder vfParent, VaultFSObject fsoNew, int nTxAction)
		{
			AddToFolder(container, vfParent, fsoNew, nTxAction, HIST_ADDED, null, null);
		}

		/// <summary>
		/// As above, with the folder's history item of the given type (its texts: strMisc1, the
		/// new item's name when null, and strMisc2).
		/// </summary>
		private static void AddToFolder(VaultTransactionContainer container, VaultFolder vfParent, VaultFSObject fsoNew, int nTxAction, byte nHistItemType, string strMisc1, string strMisc2)
		{
			fsoNew.TxDate = container.dtBeginTx;
			fsoNew.TxAction = nTxAction;
			fsoNew.SetTxDirectModified(true, container.TxModifiedItems);
			vfParent.AddFolderEntry(container.NewParentPaths, fsoNew);
			vfParent.AddBubbleHistoryItem(nHistItemType, container.TxID, container.TxItem, strMisc1 ?? fsoNew.Name, strMisc2);
			Bubble(container, vfParent);
		}

		/// <summary>
		/// Puts fsoNew in place of fsoOld in a folder of the copy.
		/// </summary>
		private static void ReplaceInFolder(VaultTransactionContainer container, VaultFolder vfOwner, VaultFSObject fsoOld, VaultFSObject fsoNew, int nTxAction)
		{
			vfOwner.DeleteFolderEntry(container.NewParentPaths, fsoOld);
			fsoNew.TxDate = container.dtBeginTx;
			fsoNew.TxAction = nTxAction;
			fsoNew.SetTxDirectModified(true, container.TxModifiedItems);
			vfOwner.AddFolderEntry(container.NewParentPaths, fsoNew);
			Bubble(container, vfOwner);
		}

		/// <summary>
		/// The folders holding fso in the copy: vfOwner and, for a shared item, its other owners.
		/// </summary>
		private static VaultFolders OwnersOf(VaultTransactionContainer container, VaultFSObject fso, VaultFolder vfOwner)
		{
			VaultFolders vfOwners = new VaultFolders();
			vfOwners.Add(vfOwner);
			VaultShareFolderEntry vsfe = SharedEntry(container, fso.ID);
			if (vsfe != null && vsfe.OwnerFolders != null)
			{
				foreach (VaultFolder vf in vsfe.OwnerFolders)
				{
					if (!vfOwners.Contains(vf) && vf.GetFolderEntry(fso.SearchName) == fso)
						vfOwners.Add(vf);
				}
			}
			return vfOwners;
		}

		private static VaultShareFolderEntry SharedEntry(VaultTransactionContainer container, long nObjID)
		{
			Hashtable htShared = container.Rep.SharedItems;
			return (htShared != null) ? (VaultShareFolderEntry)htShared[nObjID] : null;
		}

		private static void BubbleOwners(VaultTransactionContainer container, VaultFSObject fso, VaultFolder vfOwner)
		{
			foreach (VaultFolder vf in OwnersOf(container, fso, vfOwner))
				Bubble(container, vf);
		}

		/// <summary>
		/// Marks vf and every folder above it as changed, so SaveRepository gives each a new
		/// version. The copies still carry their reference-copy flags, which BubbleChange would
		/// keep; they are cleared first.
		/// </summary>
		private static void Bubble(VaultTransactionContainer container, VaultFolder vf)
		{
			ClearCopyFlags(vf, container.NewParentPaths);
			vf.BubbleChange(container.NewParentPaths);
		}

		private static void ClearCopyFlags(VaultFolder vf, HybridDictionary htParents)
		{
			if ((vf.TxAction & REF_COPY_FLAGS) != 0)
				vf.TxAction = VaultStatusTxActionType.None;

			VaultFolders vfParents = (VaultFolders)htParents[vf.GetHashCode()];
			if (vfParents != null)
			{
				foreach (VaultFolder vfParent in vfParents)
					ClearCopyFlags(vfParent, htParents);
			}
		}

		private static void QueueUndoCheckOut(VaultTransactionContainer container, long nObjID, string strPath)
		{
			VaultRequestUndoCheckOut vUndo = new VaultRequestUndoCheckOut();
			vUndo.ID = nObjID;
			vUndo.ItemPath = strPath;
			vUndo.Hostname = container.Hostname;
			container.UndoCheckouts.Add(vUndo);
		}
		#endregion

		#region files and database
		private static void RegisterUpload(VaultTransactionContainer container, string strToken, VaultRequestItem req)
		{
			if (container.IntermediateTx != null && container.IntermediateTx.AddedFiles != null)
				container.IntermediateTx.AddedFiles[strToken] = req;
		}

		private static int StoreFile(VaultTransactionContainer container, string strFile, long nLength, byte[] filePtr)
		{
			if (filePtr == null)
				return ERR_FILE_NOT_UPLOADED;
			return VaultSqlSCC.StoreFileContentsInDB(container.SQLConn, strFile, nLength, filePtr, VaultServiceAPISystem.GetDBBufferSize(), false);
		}

		/// <summary>
		/// The content of a stored version, written to a new temp file (null when it cannot be
		/// rebuilt).
		/// </summary>
		private static string RebuildFile(VaultTransactionContainer container, long nObjVerID)
		{
			string strFile = VaultServiceAPISystem.GetTempFileName(null);
			bool bFound = false;
			int nStatus;
			using (FileStream fs = new FileStream(strFile, FileMode.Open, FileAccess.ReadWrite))
				nStatus = VaultDelta.CreateFullFile(container.SQLConn, container.Rep.RepID, nObjVerID, null, ref bFound, fs);
			if (nStatus == 0)
				return strFile;
			File.Delete(strFile);
			return null;
		}

		/// <summary>
		/// A VCDiff delta from strSource (nothing when null) to strTarget, in a new temp file.
		/// </summary>
		private static string MakeDelta(string strSource, string strTarget)
		{
			string strDelta = VaultServiceAPISystem.GetTempFileName(null);
			VCDiff.VCDiff differ = new VCDiff.VCDiff();
			differ.WorkingFolderPath = VaultServiceAPISystem.GetWorkingFolder();
			FileStream fsSource = (strSource != null) ? new FileStream(strSource, FileMode.Open, FileAccess.Read) : null;
			try
			{
				if (fsSource != null)
					differ.SetSource(fsSource);
				else
					differ.SetSource();
				using (FileStream fsTarget = new FileStream(strTarget, FileMode.Open, FileAccess.Read))
				using (FileStream fsDelta = new FileStream(strDelta, FileMode.Open, FileAccess.ReadWrite))
				{
					differ.SetTarget(fsTarget);
					differ.SetDelta(fsDelta);
					differ.Create();
				}
			}
			finally
			{
				if (fsSource != null)
					fsSource.Close();
			}
			return strDelta;
		}

		/// <summary>
		/// Records the transaction item of a change that no other procedure records (move, pin,
		/// unpin, obliterate) through VaultSqlSCC.CreateTransactionDetail; its details come from the
		/// folder history item SaveRepository writes for it.
		/// </summary>
		private static int RecordTxItem(VaultTransactionContainer container, string strItemPath, TX_ACTIONS txAction, long nItemObjVerID, long nOtherObjVerID)
		{
			return VaultSqlSCC.CreateTransactionDetail(container.SQLConn, container.TxID, container.TxItem, strItemPath, (byte)txAction,
				nItemObjVerID, nOtherObjVerID, Comment(null, container));
		}

		private static string Comment(string strItemComment, VaultTransactionContainer container)
		{
			if (!String.IsNullOrEmpty(strItemComment))
				return strItemComment;
			return (container.IntermediateTx != null) ? container.IntermediateTx.Comment : null;
		}

		private static VaultDateTime ModDate(VaultDateTime dt, VaultTransactionContainer container)
		{
			return (dt == null || VaultDate.IsEmptyDate(dt)) ? container.dtBeginTx : dt;
		}
		#endregion
	}
}
