using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;

[assembly: InternalsVisibleTo("VaultFolderExportImport.Tests")]

namespace VaultFolderExportImport
{
	/// <summary>
	/// Starts the folder export or the folder import window:
	///   VaultFolderExportImport.exe export [folder file [url user password repository]]
	///   VaultFolderExportImport.exe import [file [url user password repository]]
	/// With the connection arguments the client logs in and opens the repository first.
	/// </summary>
	internal class Program
	{
		private const string USAGE = "VaultFolderExportImport.exe export [folder file [url user password repository]]\n" +
			"VaultFolderExportImport.exe import [file [url user password repository]]";

		[STAThread]
		private static int Main(string[] args)
		{
			Application.EnableVisualStyles();
			string strMode = (args.Length > 0) ? args[0].ToLowerInvariant() : string.Empty;
			int nConnArg = (strMode == "export") ? 3 : 2;
			if ((strMode != "export" && strMode != "import") || (args.Length > nConnArg && args.Length != nConnArg + 4))
			{
				MessageBox.Show(USAGE, "Folder Export/Import");
				return 1;
			}

			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.All);
			if (args.Length == nConnArg + 4)
			{
				string strError = Connect(gci.ClientInstance, args[nConnArg], args[nConnArg + 1], args[nConnArg + 2], args[nConnArg + 3]);
				if (strError != null)
				{
					MessageBox.Show(strError, "Folder Export/Import", MessageBoxButtons.OK, MessageBoxIcon.Stop);
					return 2;
				}
			}

			if (strMode == "import")
			{
				Application.Run(new frmImport(gci, (args.Length > 1) ? args[1] : string.Empty));
				return 0;
			}

			// The export works on the tree of the open repository.
			TreeCache tc = gci.ClientInstance.TreeCache;
			VaultClientFolder vcfRoot = (tc != null && tc.Repository != null) ? tc.Repository.Root : null;
			string strFolder = (args.Length > 1) ? args[1] : "$";
			if (vcfRoot == null || vcfRoot.FindFolderRecursive(strFolder) == null)
			{
				MessageBox.Show((vcfRoot == null) ? "The export needs an open repository: give the connection arguments.\n\n" + USAGE
					: "The folder " + strFolder + " is not in the repository.", "Folder Export", MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return 2;
			}
			string strFile = (args.Length > 2) ? args[2] : RepositoryPath.GetLeafName(strFolder).Replace("$", "Repository") + ".vfe";
			Application.Run(new frmExport(gci, strFolder, strFile, true, string.Empty));
			return 0;
		}

		/// <summary>
		/// Logs ci in at strURL and opens the repository named strRepository; the reason when that
		/// fails, else null.
		/// </summary>
		private static string Connect(ClientInstance ci, string strURL, string strUser, string strPassword, string strRepository)
		{
			try
			{
				int nStatus = ci.Login(strURL, strUser, strPassword);
				if (nStatus != 0)
				{
					return "The login to " + strURL + " failed (status " + nStatus.ToString() + ").";
				}
				VaultRepositoryInfo[] reps = null;
				ci.ListRepositories(ref reps);
				foreach (VaultRepositoryInfo rep in reps ?? new VaultRepositoryInfo[0])
				{
					if (string.Compare(rep.RepName, strRepository, true) == 0)
					{
						ci.SetActiveRepositoryID(rep.RepID, strUser, rep.UniqueRepID, rep.RepName, true, false);
						return null;
					}
				}
				return "The repository " + strRepository + " was not found.";
			}
			catch (Exception e)
			{
				return "The connection to " + strURL + " failed: " + e.Message;
			}
		}
	}
}
