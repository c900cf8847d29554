/*
 * Gathers the settings and state for an import into one object: export and import folder paths,
 * staging path, exported object ID, a client instance, the export file name and an open stream, a
 * timestamp, a transaction user dictionary, a stream position, deleted root objects and several
 * option flags. The constructor assigns every field from the argument with the matching name.
 */
using System;
using System.Collections.Specialized;

using VaultClientPresentationLib;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultFolderExportImport
{
	public class frmImportParam
	{
		public VaultClientPresentationLib.GUIClientInstance GCI;
		public string ExportedFolderPath = String.Empty;
		public string ExportedFolderObjPath = String.Empty;
		public bool TryImportDirectToFolder;
		public bool ExportedMainFolderHadNonRootOps;
		public bool ExportContainsIndirectFolders;
		public string StagingFolderPath = String.Empty;
		/// <summary>
		/// This true default never survives, because the only constructor always assigns
		/// ImportLabels from its argument. The same holds for the other initialized fields.
		/// </summary>
		public bool ImportLabels = true;
		public bool IgnoreLabelErrors;
		public long ExportedObjID = 0;
		public bool ExportContainsDeletedItems;
		public string ImportFolderPath = String.Empty;
		public bool ImportToSameVaultServer;
		public bool ImportToSameRepository;
		public bool ImportToSubfolder;
		public string ExportFileName = String.Empty;
		/// <summary>
		/// Only the stream reference is stored. This class neither opens nor closes it.
		/// </summary>
		public System.IO.FileStream ExportFile = null;
		public DateTime ExportedTimestamp = VaultDate.EmptyDateTime();
		public HybridDictionary TxUsers;
		public long StartofCountPosition;
		public VaultDeletedObject[] RootDeletedObjs;

		public frmImportParam (
			VaultClientPresentationLib.GUIClientInstance gci,
			string strExportedFolderPath,
			string strExportedFolderObjPath,
			bool bTryImportDirectToFolder,
			bool bExportedMainFolderHadNonRootOps,
			bool bExportContainsIndirectFolders,
			string strStagingFolderPath,
			bool bImportLabels,
			bool bIgnoreLabelErrors,
			long nExportedObjID,
			bool bExportContainsDeletedItems,
			string strImportFolderPath,
			bool bImportToSameVaultServer,
			bool bImportToSameRepository,
			bool bImportToSubfolder,
			string strExportFileName,
			System.IO.FileStream fsExportFile,
			DateTime dtExportedTimestamp,
			HybridDictionary hdTxUsers,
			long nStartofCountPosition,
			VaultDeletedObject[] vdoDelObjs)
		{
			// The assignments follow a different order from the parameters, but each parameter
			// goes to its like-named field. A new field needs both a parameter and an assignment
			// here.
			GCI = gci;
			ExportedFolderPath = strExportedFolderPath;
			ExportedFolderObjPath = strExportedFolderObjPath;
			TryImportDirectToFolder = bTryImportDirectToFolder;
			ExportedMainFolderHadNonRootOps = bExportedMainFolderHadNonRootOps;
			ExportContainsIndirectFolders = bExportContainsIndirectFolders;
			StagingFolderPath = strStagingFolderPath;
			ExportedObjID = nExportedObjID;
			ExportContainsDeletedItems = bExportContainsDeletedItems;
			ImportFolderPath = strImportFolderPath;
			ImportToSubfolder = bImportToSubfolder;
			ExportFileName = strExportFileName;
			ExportFile = fsExportFile;
			ExportedTimestamp = dtExportedTimestamp;
			TxUsers = hdTxUsers;
			StartofCountPosition = nStartofCountPosition;
			RootDeletedObjs = vdoDelObjs;
			ImportToSameVaultServer = bImportToSameVaultServer;
			ImportToSameRepository = bImportToSameRepository;
			ImportLabels = bImportLabels;
			IgnoreLabelErrors = bIgnoreLabelErrors;
		}
	}
}
