/*
 * Groups a repository ID, a transaction ID ceiling, an object ID and a deleted-items flag into one
 * parameter object.
 */
using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	internal class GetFolderTxInfoParam
	{
		public int RepID;
		public long TxIDCeiling;	
		public long ObjID;
		public bool GetDeletedItems;
		public GetFolderTxInfoParam (int repid, long txid, long n, bool d)
		{
			RepID = repid;
			TxIDCeiling = txid;
			ObjID = n;
			GetDeletedItems = d;
		}
	}
}
