using System;
using VaultLib;
using VaultServiceBase;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	public sealed class VaultTransaction
	{
		public const int COMMIT = (int)VaultTxAction.Commit;
		public static int PreCheckCheckIn(int s, VaultRequestCheckIn req, string strToken, VaultResponseCheckIn resp, VaultTransactionContainer c) { return s; }
		public static int PreCheckAddFile(int s, VaultRequestAddFile req, string strToken, VaultTransactionContainer c) { return s; }
		public static int ProcessCheckIn(int s, VaultRequestCheckIn req, VaultResponseCheckIn resp, VaultTransactionContainer c) { return s; }
		public static int ProcessAddFile(int s, VaultRequestAddFile req, VaultResponseAddFile resp, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessAddFolder(int s, VaultRequestAddFolder req, bool bCommit, VaultResponseAddFolder resp, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessChangeProperty(int s, VaultRequestChangeProperty req, VaultResponseChangeProperty resp, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessDelete(int s, VaultRequestDelete req, VaultResponseDelete resp, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessObliterate(int s, VaultRequestObliterate req, ref VaultStringColl obl, ref VaultStringColl conf, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessBranchOrSnapshot(int s, string strSessionID, VaultRequestBranch req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessSetExtProperties(int s, VaultRequestChangeExtProperty req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessPin(int s, VaultRequestPin req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessUnpin(int s, VaultRequestUnpin req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessShare(int s, VaultRequestShare req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessRollback(int s, VaultRequestRollback req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessMove(int s, VaultRequestMove req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessRename(int s, VaultRequestRename req, bool bCommit, VaultTransactionContainer c) { return s; }
		public static int PreCheckProcessUndelete(int s, VaultRequestUndelete req, bool bCommit, VaultTransactionContainer c) { return s; }
	}
}
