/*
 * Extends the prepare parameter with the export file stream, a dictionary named
 * ObjectOriginalTxIDs and a result code. The caller reads the result code back after the write.
 */
using System.Collections.Specialized;

namespace VaultFolderExportImport
{
	internal class WriteChangeSetToExportFileParam : PrepareChangeSetForExportFileParam
	{
		public FileStreamBinaryReaderWriter ExportFileBinaryReaderWriter;
		/// <summary>
		/// Starts as Failure and stays that way unless something assigns another code.
		/// </summary>
		public WriteChangeSetToExportFileStatusCode RetCode = WriteChangeSetToExportFileStatusCode.Failure;
		public HybridDictionary ObjectOriginalTxIDs;

		/// <summary>
		/// Copies the transaction, requests and token from p, so p must not be null.
		/// </summary>
		public WriteChangeSetToExportFileParam (FileStreamBinaryReaderWriter fsbrw, HybridDictionary ootx, PrepareChangeSetForExportFileParam p) : 
			base (p.Tx, p.GetFileRequests, p.DownloadToken)
		{
			ExportFileBinaryReaderWriter = fsbrw;
			ObjectOriginalTxIDs = ootx;
		}
	}
}
