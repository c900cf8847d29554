namespace VaultService.VaultWeb {
	using System;
	using System.Collections;
	using System.IO;
	using System.Web;

	using VaultLib;
	using VaultServiceAPILib;
	using VaultServiceBase;

	/// <summary>
	/// Sends repository items to the browser as one zip file.
	/// </summary>
	public sealed class NetUtils {
		private NetUtils() {
		}

		/// <summary>
		/// Zips the latest version of the file at strItemPath and sends it as strZipName, ending the response.
		/// With bCached false the repository's current tree is read again instead of rep.
		/// </summary>
		public static void ZipAndWriteItemToClient(VaultRepository rep, string strItemPath, string strUser, string strEmail, string strClientIP, bool bCached, string strZipName) {
			Hashtable htFiles = new Hashtable();
			htFiles[RepositoryPath.GetName(strItemPath)] = strItemPath;
			WriteZipToClient(CurrentTree(rep, bCached), htFiles, strUser, strEmail, strClientIP, strZipName);
		}

		/// <summary>
		/// Zips the latest versions of all files below the folder with the ID nFolderID, inside a folder
		/// strFolderName, and sends them as strZipName, ending the response. Nothing is sent when there is
		/// no such folder. With bCached false the repository's current tree is read again instead of rep.
		/// </summary>
		public static void ZipAndWriteFolderToClient(VaultRepository rep, int nFolderID, string strFolderName, string strUser, string strEmail, string strClientIP, bool bCached, string strZipName) {
			VaultRepository repTree = CurrentTree(rep, bCached);
			string strFolder = VaultServerUtils.GetPathByID(repTree, nFolderID);
			ArrayList alFiles = new ArrayList();
			if (strFolder == null || new VaultServerUtils().GetFolderByID(repTree, nFolderID, false, alFiles) != VaultServerResult.Success) {
				return;
			}
			Hashtable htFiles = new Hashtable();
			foreach (string strFile in alFiles) {
				htFiles[strFolderName + strFile.Substring(RepositoryPath.NormalizeFolder(strFolder).Length)] = strFile;
			}
			WriteZipToClient(repTree, htFiles, strUser, strEmail, strClientIP, strZipName);
		}

		private static VaultRepository CurrentTree(VaultRepository rep, bool bCached) {
			if (bCached) {
				return rep;
			}
			VaultTreeManager treeManager = (VaultTreeManager)ApplicationState.Instance["TreeManager"];
			VaultRepository repCurrent;
			treeManager.GetCurrentTree(rep.RepID, out repCurrent);
			return repCurrent;
		}

		/// <summary>
		/// Fetches each file of htFiles (entry name to repository path) that the user may read, zips them
		/// into a temporary file (the length must be known before anything is sent), and sends it.
		/// </summary>
		private static void WriteZipToClient(VaultRepository rep, Hashtable htFiles, string strUser, string strEmail, string strClientIP, string strZipName) {
			int nUserID = VaultServiceAPISystem.GetSessionUserID();
			Hashtable htDisk = new Hashtable();
			string strZipFile = Path.GetTempFileName();
			try {
				foreach (DictionaryEntry de in htFiles) {
					// null: the user may not read the file, or it is gone; it is left out
					string strDisk = VaultServiceAPI.GetFileForWeb(nUserID, rep.RepID, (string)de.Value, -1, null);
					if (strDisk != null) {
						htDisk[de.Key] = strDisk;
					}
				}
				using (FileStream fs = File.Create(strZipFile)) {
					ZipUtils.WriteZip(fs, htDisk);
				}

				VaultLogManager log = VaultLogManager.Instance;
				if (log != null) {
					log.LogMessage(VaultLogEntryType.Information, String.Format("VaultWeb: {0} <{1}> at {2} downloaded {3} ({4} files)", strUser, strEmail, strClientIP, strZipName, htDisk.Count));
				}

				HttpResponse response = HttpContext.Current.Response;
				response.Clear();
				response.ContentType = "application/zip";
				response.AddHeader("Content-Disposition", "attachment;filename=\"" + strZipName + "\"");
				response.BinaryWrite(File.ReadAllBytes(strZipFile));
				response.End();
			} finally {
				foreach (string strDisk in htDisk.Values) {
					File.Delete(strDisk);
				}
				File.Delete(strZipFile);
			}
		}
	}
}
