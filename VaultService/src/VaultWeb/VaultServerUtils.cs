namespace VaultService.VaultWeb {
	using System;
	using System.Collections;

	using VaultLib;
	using VaultServiceAPILib;
	using VaultServiceBase;

	/// <summary>
	/// The folder page's repository changes (copy, move, delete) and item look-ups, each change one
	/// transaction of the transaction engine under the logged-in user. Results are VaultServerResult
	/// values; LastStatus keeps the engine's own code of the last failure.
	/// </summary>
	public class VaultServerUtils {
		private int _nLastStatus = VaultErrorCodes.Success;

		/// <summary>The engine's status code of the last operation (0 = success).</summary>
		public int LastStatus {
			get { return _nLastStatus; }
		}

		/// <summary>
		/// Copies the item at strPath into the folder strTargetFolder ("" = the root) under the same name:
		/// the copy is a branch of the item, so it goes its own way.
		/// </summary>
		public int CopyItem(VaultRepository rep, string strPath, string strTargetFolder, string strUser, string strEmail, string strClientIP) {
			string strFolder = TargetFolder(strTargetFolder);
			int nResult = CheckPaths(strPath, strFolder);
			if (nResult != VaultServerResult.Success) {
				return nResult;
			}

			VaultRequestCopyBranch copy = new VaultRequestCopyBranch();
			copy.ItemPath = strPath;
			copy.DestBranchPath = RepositoryPath.Combine(strFolder, RepositoryPath.GetName(strPath));

			TransactionInfoLight txInfo;
			nResult = RunTransaction(rep, new VaultRequestItem[] { copy }, out txInfo);
			Log(nResult, strUser, strEmail, strClientIP, "copied " + strPath + " to " + strFolder);
			return nResult;
		}

		/// <summary>
		/// Moves the item at strPath into the folder strTargetFolder ("" = the root).
		/// </summary>
		public int MoveItem(VaultRepository rep, string strPath, string strTargetFolder, string strUser, string strEmail, string strClientIP) {
			string strFolder = TargetFolder(strTargetFolder);
			int nResult = CheckPaths(strPath, strFolder);
			if (nResult != VaultServerResult.Success) {
				return nResult;
			}

			VaultRequestMove move = new VaultRequestMove();
			move.ItemPath = strPath;
			move.DestFolderPath = strFolder;

			TransactionInfoLight txInfo;
			nResult = RunTransaction(rep, new VaultRequestItem[] { move }, out txInfo);
			Log(nResult, strUser, strEmail, strClientIP, "moved " + strPath + " to " + strFolder);
			return nResult;
		}

		/// <summary>
		/// Deletes the item at strPath (it can be undeleted from the trash); the root cannot be deleted.
		/// txInfo is the transaction's revision and date on success, else null.
		/// </summary>
		public int MoveToTrash(VaultRepository rep, string strPath, string strUser, string strEmail, string strClientIP, out TransactionInfoLight txInfo) {
			txInfo = null;
			if (!RepositoryPath.IsValid(strPath) || RepositoryPath.IsRootPath(strPath)) {
				return VaultServerResult.Error;
			}

			VaultRequestDelete delete = new VaultRequestDelete();
			delete.ItemPath = strPath;

			int nResult = RunTransaction(rep, new VaultRequestItem[] { delete }, out txInfo);
			Log(nResult, strUser, strEmail, strClientIP, "deleted " + strPath);
			return nResult;
		}

		/// <summary>
		/// Checks that the repository holds a file with the ID nItemID and that the user may use the repository.
		/// </summary>
		public int GetItemByID(VaultRepository rep, int nItemID, bool bThrowException) {
			string strPath;
			VaultFSObject fso = FindByID(rep, nItemID, out strPath);
			if (fso == null || !fso.IsFile()) {
				return VaultServerResult.Error;
			}
			return CheckAccess(rep, bThrowException);
		}

		/// <summary>
		/// Checks that the repository holds a folder with the ID nItemID and that the user may use the
		/// repository. alFiles, when given, receives the paths of all files below the folder.
		/// </summary>
		public int GetFolderByID(VaultRepository rep, int nItemID, bool bThrowException, ArrayList alFiles) {
			string strPath;
			VaultFolder vf = FindByID(rep, nItemID, out strPath) as VaultFolder;
			if (vf == null) {
				return VaultServerResult.Error;
			}
			int nResult = CheckAccess(rep, bThrowException);
			if (nResult == VaultServerResult.Success && alFiles != null) {
				AddFiles(vf, strPath, alFiles);
			}
			return nResult;
		}

		/// <summary>
		/// The checks before a copy or move: both paths valid, the item not the root, and the target
		/// folder neither the item itself nor below it.
		/// </summary>
		public static int CheckPaths(string strPath, string strTargetFolder) {
			if (!RepositoryPath.IsValid(strPath) || !RepositoryPath.IsValid(strTargetFolder)) {
				return VaultServerResult.Error;
			}
			if (RepositoryPath.IsRootPath(strPath)) {
				return VaultServerResult.Error;
			}
			if (RepositoryPath.AreEqual(strPath, strTargetFolder) || RepositoryPath.IsAncestorOf(strPath, strTargetFolder, true)) {
				return VaultServerResult.Error;
			}
			return VaultServerResult.Success;
		}

		/// <summary>
		/// The target folder as a repository path: the folder page gives "" for the root.
		/// </summary>
		public static string TargetFolder(string strTarget) {
			return (strTarget == null || strTarget.Length == 0) ? Global.RepositoryPathRoot : RepositoryPath.NormalizeFolder(strTarget);
		}

		/// <summary>
		/// Runs the requests in one transaction of the logged-in user and commits it.
		/// </summary>
		private int RunTransaction(VaultRepository rep, VaultRequestItem[] arRequests, out TransactionInfoLight txInfo) {
			txInfo = null;
			string strTxID;
			VaultIntTx vit;
			_nLastStatus = VaultServiceAPI.BeginTx(rep.RepID, VaultDateTime.Now, String.Empty, ref arRequests, out strTxID, out vit);
			if (_nLastStatus == VaultErrorCodes.Success) {
				VaultDateTime dtTx;
				long nRevision;
				VaultResponseItem[] arResponses;
				VaultRepository repNew;
				_nLastStatus = VaultServiceAPI.EndTx(strTxID, VaultTransaction.COMMIT, vit, out dtTx, out nRevision, out arResponses, out repNew);
				if (_nLastStatus == VaultErrorCodes.Success) {
					txInfo = new TransactionInfoLight(nRevision, dtTx);
				}
			}
			// a request's own status tells more than the transaction's
			foreach (VaultRequestItem req in arRequests) {
				if (_nLastStatus != VaultErrorCodes.Success && req.Response != null && req.Response.Status != VaultErrorCodes.Success) {
					_nLastStatus = req.Response.Status;
					break;
				}
			}
			return VaultServerResult.FromStatus(_nLastStatus);
		}

		private int CheckAccess(VaultRepository rep, bool bThrowException) {
			_nLastStatus = VaultServiceAPI.CheckUserRepositoryAccess(rep.RepID, VaultServiceAPISystem.GetSessionUserID(), bThrowException);
			return VaultServerResult.FromStatus(_nLastStatus);
		}

		/// <summary>
		/// The object with the ID nID in the repository's tree, and its path; null when there is none.
		/// </summary>
		/// <summary>
		/// The path of the object with the ID nID in the repository's tree; null when there is none.
		/// </summary>
		public static string GetPathByID(VaultRepository rep, long nID) {
			string strPath;
			return (FindByID(rep, nID, out strPath) == null) ? null : strPath;
		}

		private static VaultFSObject FindByID(VaultRepository rep, long nID, out string strPath) {
			strPath = Global.RepositoryPathRoot;
			if (rep == null || rep.Root == null) {
				return null;
			}
			return FindByID(rep.Root, nID, ref strPath);
		}

		private static VaultFSObject FindByID(VaultFSObject fso, long nID, ref string strPath) {
			if (fso.ID == nID) {
				return fso;
			}
			VaultFolder vf = fso as VaultFolder;
			if (vf == null) {
				return null;
			}
			foreach (VaultFSObject fsoChild in vf.GetFolderEntryArray(false)) {
				string strChild = RepositoryPath.Combine(strPath, fsoChild.Name);
				VaultFSObject fsoFound = FindByID(fsoChild, nID, ref strChild);
				if (fsoFound != null) {
					strPath = strChild;
					return fsoFound;
				}
			}
			return null;
		}

		private static void AddFiles(VaultFolder vf, string strPath, ArrayList alFiles) {
			foreach (VaultFSObject fso in vf.GetFolderEntryArray(true)) {
				string strChild = RepositoryPath.Combine(strPath, fso.Name);
				if (fso is VaultFolder) {
					AddFiles((VaultFolder)fso, strChild, alFiles);
				} else {
					alFiles.Add(strChild);
				}
			}
		}

		private void Log(int nResult, string strUser, string strEmail, string strClientIP, string strWhat) {
			VaultLogManager log = VaultLogManager.Instance;
			if (log != null) {
				log.LogMessage((nResult == VaultServerResult.Success) ? VaultLogEntryType.Information : VaultLogEntryType.Error,
					String.Format("VaultWeb: {0} <{1}> at {2} {3}: status {4}", strUser, strEmail, strClientIP, strWhat, _nLastStatus));
			}
		}
	}
}
