using System;

using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// One change of the origin folder that the merge branches wizard can repeat in the target
	/// folder: what was done (a VaultRequestType), to which origin item, and where it lands.
	/// </summary>
	public class MergeBranchChange
	{
		/// <summary>Which wizard page offers a change.</summary>
		public enum PageKind
		{
			/// <summary>Moves and shares.</summary>
			Moves,
			/// <summary>Renames.</summary>
			Renames,
			/// <summary>Adds, deletes and edits.</summary>
			Other,
			/// <summary>Nothing to repeat in the target (labels, pins, property changes, ...).</summary>
			None
		}

		/// <summary>The transaction's VaultRequestType.</summary>
		public int RequestType;
		/// <summary>The origin item's repository path.</summary>
		public string OriginPath;
		/// <summary>The origin item's object ID.</summary>
		public long OriginID;
		/// <summary>Where the item is in the target folder.</summary>
		public string TargetPath;
		/// <summary>A rename's new name, or a move's / share's new parent folder in the target.</summary>
		public string NewValue;
		/// <summary>The version of the origin folder the change made.</summary>
		public long Version;
		/// <summary>The user who made the change.</summary>
		public string User;
		/// <summary>When the change was made.</summary>
		public DateTime Date;
		/// <summary>The comment of the change's item, or empty.</summary>
		public string ItemComment;
		/// <summary>The comment of the change's transaction, or empty.</summary>
		public string ChangeSetComment;
		/// <summary>The user chose to repeat the change.</summary>
		public bool Proceed = true;
		/// <summary>Why the change may not apply cleanly, or empty.</summary>
		public string Warning = string.Empty;

		/// <summary>The page that offers a change of request type nRequestType.</summary>
		public static PageKind PageOf(int nRequestType)
		{
			switch (nRequestType)
			{
				case VaultRequestType.Move:
				case VaultRequestType.Share:
					return PageKind.Moves;
				case VaultRequestType.Rename:
					return PageKind.Renames;
				case VaultRequestType.AddFile:
				case VaultRequestType.AddFolder:
				case VaultRequestType.CheckIn:
				case VaultRequestType.Delete:
				case VaultRequestType.PurgeDelete:
				case VaultRequestType.Undelete:
				case VaultRequestType.Rollback:
					return PageKind.Other;
				default:
					return PageKind.None;
			}
		}

		/// <summary>
		/// The path in the target folder strTargetRoot of the origin item strPath below the origin
		/// folder strOriginRoot; null when strPath is not below (or at) the origin folder.
		/// </summary>
		public static string MapToTarget(string strOriginRoot, string strTargetRoot, string strPath)
		{
			string strOrigin = RepositoryPath.NormalizeFolder(strOriginRoot);
			string strTarget = RepositoryPath.NormalizeFolder(strTargetRoot);
			string strItem = RepositoryPath.NormalizeFolder(strPath);
			if (string.Compare(strItem, strOrigin, StringComparison.OrdinalIgnoreCase) == 0)
			{
				return strTarget;
			}
			if (!strItem.StartsWith(strOrigin + "/", StringComparison.OrdinalIgnoreCase))
			{
				return null;
			}
			return strTarget + strItem.Substring(strOrigin.Length);
		}

		/// <summary>The change's action, as the item template's [ITEM_ACTION] names it.</summary>
		public string ActionName
		{
			get { return VaultRequestType.GetRequestTypeName(RequestType); }
		}

		/// <summary>The item's comment, or the change set's when the item has none ([ITEM_OR_CS_COMMENT]).</summary>
		public string ItemOrChangeSetComment
		{
			get { return string.IsNullOrEmpty(ItemComment) ? (ChangeSetComment ?? string.Empty) : ItemComment; }
		}
	}
}
