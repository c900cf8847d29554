/*
 * Carries an export timestamp, a staging folder path and a flag for whether that folder should be
 * created, together as one argument.
 */
using System;

namespace VaultFolderExportImport
{
	internal class InitializeImportParam
	{
		public DateTime ExportedTimestamp;
		public string StagingFolderPath;
		public bool CreateStagingFolder;

		public InitializeImportParam (DateTime dtExportedTimestamp, string strStagingFolderPath, bool bCreateStagingFolder)
		{
			ExportedTimestamp = dtExportedTimestamp;
			StagingFolderPath = strStagingFolderPath;
			CreateStagingFolder = bCreateStagingFolder;
		}
	}
}
