/*
 * Pairs a transaction with its get-file requests and a download token.
 * WriteChangeSetToExportFileParam copies all three values from an instance of this class.
 */
using VaultLib;

namespace VaultFolderExportImport
{
	internal class PrepareChangeSetForExportFileParam
	{
		public ChangeSet_Transaction Tx;
		public VaultRequestGetFile [] GetFileRequests;
		public string DownloadToken;

		public PrepareChangeSetForExportFileParam (ChangeSet_Transaction tx, VaultRequestGetFile [] req, string token)
		{
			Tx = tx;
			GetFileRequests = req;
			DownloadToken = token;
		}
	}
}
