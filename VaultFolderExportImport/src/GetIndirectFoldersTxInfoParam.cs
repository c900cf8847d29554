/*
 * Holds a repository and a dictionary of folder object IDs. The transaction ID ceiling is copied
 * from the repository's RevID when the object is built, so later RevID changes do not reach it.
 */
using VaultClientOperationsLib;

namespace VaultFolderExportImport
{
	internal class GetIndirectFoldersTxInfoParam
	{
		public VaultClientRepository RealRepository;
		public long TxIDCeiling;
		public System.Collections.Specialized.HybridDictionary FolderObjIDs;

		public GetIndirectFoldersTxInfoParam (VaultClientRepository rep, System.Collections.Specialized.HybridDictionary hd)
		{
			RealRepository = rep;
			TxIDCeiling = rep.RevID;
			FolderObjIDs = hd;
		}
	}
}
