using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// One shelveset item on its way back into the pending change set: the shelved change
	/// (CSItem, from SItem's contents), the repository object it is about (null when there is
	/// none now), where its content goes, and what ClientInstance.AnalyzeItemsForUnshelve
	/// and the caller found out about it.
	/// </summary>
	public class UnshelveItem
	{
		/// <summary>What a shelved change does, as far as unshelving it is concerned.</summary>
		public enum TransactionType
		{
			/// <summary>Adds a file or folder (content or a folder comes back).</summary>
			Add,
			/// <summary>Edits a file (its shelved content comes back over the working copy).</summary>
			Modify,
			/// <summary>Deletes a file or folder.</summary>
			Delete,
			/// <summary>Undeletes an item (only the change is pended).</summary>
			Undelete,
			/// <summary>Obliterates an item (only the change is pended).</summary>
			Obliterate,
			/// <summary>Any other change of the repository tree (rename, move, share, branch, pin ...).</summary>
			Other
		}

		/// <summary>The shelved change.</summary>
		public ChangeSetItem CSItem;
		/// <summary>The shelveset item it came from.</summary>
		public ShelvesetItem SItem;
		/// <summary>The repository object at the item's path; null when there is none.</summary>
		public VaultClientTreeObject VaultObject;
		/// <summary>What the change does.</summary>
		public TransactionType TransType;
		/// <summary>True when the object has a working folder.</summary>
		public bool HasWorkingFolder;
		/// <summary>The local folder the content goes to (the working folder's, or one chosen).</summary>
		public string NonWorkingFolderPath;
		/// <summary>True when the file must be checked out before its content comes back.</summary>
		public bool DoCheckOut;
		/// <summary>True when the shelved baseline version must be fetched first.</summary>
		public bool RollbackBaseline;
		/// <summary>True when the item cannot come back cleanly (the shelveset is then not deleted).</summary>
		public bool ComplicationFound;
		/// <summary>True when the working copy has edits that unshelving would overwrite.</summary>
		public bool IsDiskFileModified;
		/// <summary>Why the item is complicated (empty when it is not).</summary>
		public string Complication = string.Empty;

		public UnshelveItem( ChangeSetItem csItem, ShelvesetItem sItem )
		{
			CSItem = csItem;
			SItem = sItem;
			TransType = TypeOf( csItem );
		}

		/// <summary>The transaction type of a shelved change.</summary>
		public static TransactionType TypeOf( ChangeSetItem item )
		{
			switch ( ( item != null ) ? item.Type : ChangeSetItemType.Rename )
			{
				case ChangeSetItemType.AddFile:
				case ChangeSetItemType.AddFolder:
				case ChangeSetItemType.AddPartialFolder:
				case ChangeSetItemType.CreateFolder:
					return TransactionType.Add;
				case ChangeSetItemType.Modified:
				case ChangeSetItemType.Unmodified:
				case ChangeSetItemType.CheckedOutMissing:
					return TransactionType.Modify;
				case ChangeSetItemType.DeleteFile:
				case ChangeSetItemType.DeleteFolder:
				case ChangeSetItemType.SystemDeleteFolder:
					return TransactionType.Delete;
				case ChangeSetItemType.Undelete:
					return TransactionType.Undelete;
				case ChangeSetItemType.Obliterate:
					return TransactionType.Obliterate;
				default:
					return TransactionType.Other;
			}
		}
	}
}
