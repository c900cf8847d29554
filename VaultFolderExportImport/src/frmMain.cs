using System;
using System.Text;

using VaultClientOperationsLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Text helpers the export and import share for log lines and error messages (the tool's main
	/// window is not in the tree; these are the parts of it the other classes call).
	/// </summary>
	internal class frmMain
	{
		/// <summary>
		/// The message of e followed by the messages of its inner exceptions, each on its own
		/// line; empty for null.
		/// </summary>
		public static string GetExceptionMessage(Exception e)
		{
			StringBuilder sb = new StringBuilder();
			for (Exception ex = e; ex != null; ex = ex.InnerException)
			{
				if (sb.Length > 0)
				{
					sb.Append(Environment.NewLine).Append("Inner exception: ");
				}
				sb.Append(ex.GetType().Name).Append(": ").Append(ex.Message);
			}
			return sb.ToString();
		}

		/// <summary>
		/// One line for the transaction (ID, begin and end time, user ID and comment) when cs is a
		/// ChangeSet_Transaction, then one line per item: its type and repository path.
		/// </summary>
		public static string GetTransactionAsString(ChangeSetItemColl cs)
		{
			if (cs == null)
			{
				return "(no transaction)";
			}
			StringBuilder sb = new StringBuilder();
			ChangeSet_Transaction tx = cs as ChangeSet_Transaction;
			if (tx != null)
			{
				sb.Append(GetTransactionHeaderAsString(tx, tx.TxUserID.ToString()));
			}
			else
			{
				sb.AppendFormat("Change set of {0} item(s)", cs.Count);
			}
			foreach (ChangeSetItem csi in cs)
			{
				sb.Append(Environment.NewLine).Append("    ").Append(csi.Type.ToString()).Append(' ').Append(csi.DisplayRepositoryPath);
			}
			return sb.ToString();
		}

		/// <summary>
		/// "Tx ID n (begin - end) by user: comment" for tx; strUser names the user.
		/// </summary>
		public static string GetTransactionHeaderAsString(ChangeSet_Transaction tx, string strUser)
		{
			if (tx == null)
			{
				return "(no transaction)";
			}
			return string.Format("Tx ID {0} ({1} - {2}) by {3}: {4}", tx.TxID, tx.BeginTx, tx.EndTx,
				(strUser != null) ? strUser : tx.TxUserID.ToString(), (tx.Comment != null) ? tx.Comment : string.Empty);
		}
	}
}
