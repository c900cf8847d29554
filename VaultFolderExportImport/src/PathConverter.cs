using System;
using System.Collections;
using System.Text;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Keeps four maps. Item paths are mapped forward and backward, and object paths
	/// (slash-separated object IDs) are mapped forward and backward.
	/// </summary>
	public class PathConverter
	{
		private VaultNamespaceChangeList _ItemPathChanges = new VaultNamespaceChangeList();
		private VaultNamespaceChangeList _ObjectPathChanges = new VaultNamespaceChangeList();
		private VaultNamespaceChangeList _BackwardsItemPathChanges = new VaultNamespaceChangeList();
		private VaultNamespaceChangeList _BackwardsObjectPathChanges = new VaultNamespaceChangeList();

		public PathConverter()
		{
		}

		public bool HasNoChanges
		{
			get
			{
				// Only the forward item map is checked. The other three maps are filled solely
				// from it in PopulateObjectPathsAndReverseMappings.
				return (_ItemPathChanges.Count == 0);
			}
		}

		public void AddChange (string oldPath, string newPath)
		{
			_ItemPathChanges.AddChange (oldPath, newPath);
		}

		private void WriteTreeIntoErrorLog(VaultClientFolder folder)
		{
			StringBuilder sb = new StringBuilder();
			BuildTreeMessage(sb, folder, 0);

			SimpleLogger.Log.WriteLine (null, sb.ToString());
		}

		private void BuildTreeMessage(StringBuilder sb, VaultClientFolder folder, int indentCount)
		{
			StringBuilder indentBuilder = new StringBuilder();
			for (int i = 0; i < indentCount; i++)
			{
				indentBuilder.Append("  ");
			}
			string indent = indentBuilder.ToString();

			sb.AppendFormat("{0}{1}\r\n", indent, folder.Name);
			foreach (VaultClientFile file in folder.Files)
			{
				sb.AppendFormat("{0}{1}/{2}\r\n", indent, folder.Name, file.Name);
			}
			foreach (VaultClientFolder childFolder in folder.Folders)
			{
				BuildTreeMessage(sb, childFolder, indentCount+1);
			}
		}

		/// <summary>
		/// Take our newly mapped path changes and re-map them recursively once more.  This allows us to rename objects, then rename them
		/// again, and we're able to map all the way through the name changes correctly because we replay them through the changed namespace mappings,
		/// to achieve a re-correlation between the pre-transaction tx to a post-transaction (tx applied) path correlation.
		/// </summary>
		public void PopulateObjectPathsAndReverseMappings(VaultClientRepository postTxTree)
		{
			foreach (DictionaryEntry entry in _ItemPathChanges.Dictionary)
			{
				// The reverse map is built by swapping key and value. Later entries are removed
				// from it again when an item cannot be resolved in the tree.
				_BackwardsItemPathChanges.AddChange ((string)entry.Value, (string)entry.Key);
			}

			/*
			 *	In the below loop we are populating unique object paths.
			 *	During operation, we correlate and use three paths, pre-transaction item name,
			 *	pre-transaction object path, and post-transaction object path.
			 *  Pre-transaction item name to pre-transaction object path is usually the same and
			 *  works fine in honest values, but in the case of a deleted project such as:
			 *  /Project/File.cs - 1
			 *  /SomeOtherProject - 2
			 *  Where #2 has deleted project #1, we would lose the fact that the project was named
			 *  /Project, because we just have a generic delete for object ID 1, and pre-transaction
			 *  item name for #1 would be /SomeOtherProject/File.cs.  To avoid losing this valuable
			 *  name, the client stores the pre-transaction items on disk.  This causes us to need to
			 *  correlate the name backwards from the pre-transaction item name /SomeOtherProject/File.cs,
			 *  to get the object path for pre-transaction /Project/file.cs.  Thus,
			 *  _BackwardsItemPathChanges map was created to remap post-transaction items back into their
			 *  original pre-transaction object paths.
			 */

			foreach (DictionaryEntry entry in _ItemPathChanges.Dictionary)
			{
				string oldItemPath = (string) entry.Key;
				string postTxItemPath = (string) entry.Value;

				VaultClientTreeObject treeObj = postTxTree.Root.FindTreeObjectRecursive (postTxItemPath);
				if (treeObj == null)
				{
					SimpleLogger.Log.WriteLine (null, "Could not find " + postTxItemPath + " in the tree.  Continuing anyway, as this operation may not have been in the exported folder.");
					// The reverse entry was keyed by the new path, so it is removed by that key.
					_BackwardsItemPathChanges.Dictionary.Remove(entry.Value);
					continue;
				}

				string postTxObjPath = treeObj.ObjFullPath;	// This and the tree possibly are not correct, entire tree might have been deleted later, but this pathChange is for something that happened at the latest Tx before that delete change
				string preTxItemPath = GetPreTxObjectPath (oldItemPath, postTxTree);
				if (preTxItemPath == null)
				{
					_BackwardsItemPathChanges.Dictionary.Remove (entry.Value);
					continue;
				}

				// Object-path changes are stored only when the pre-transaction and
				// post-transaction object paths really differ.
				if (!RepositoryPath.AreEqual (preTxItemPath, postTxObjPath))
				{
					_ObjectPathChanges.AddChange (preTxItemPath, postTxObjPath);
					_BackwardsObjectPathChanges.AddChange (postTxObjPath, preTxItemPath);
				}
			}
		}

		public string PostTxItemPath (string preTxItemPath)
		{
			return _ItemPathChanges.GetNewPath (preTxItemPath);
		}

		public string PostTxObjectPath (string preTxObjectPath)
		{
			return _ObjectPathChanges.GetNewPath (preTxObjectPath);
		}

		public string PreTxItemPath (string postTxItemPath)
		{
			return _BackwardsItemPathChanges.GetNewPath(postTxItemPath);
		}

		public string PreTxObjectPath (string postTxObjectPath)
		{
			return _BackwardsObjectPathChanges.GetNewPath(postTxObjectPath);
		}

		/// <summary>
		/// Builds an object path such as "12/34/56" by walking from the item up to $. At each level
		/// the current post-transaction path is looked up and its object ID is put in front.
		/// Returns null if any level is missing from the tree.
		/// </summary>
		private string GetPreTxObjectPath (string preTxItemPath, VaultClientRepository postTxTree)
		{
			StringBuilder sb = new StringBuilder();

			while (preTxItemPath != null)
			{
				string postTxItemPath = _ItemPathChanges.GetNewPath(preTxItemPath);
				VaultClientTreeObject treeObj = postTxTree.Root.FindTreeObjectRecursive (postTxItemPath);
				if (treeObj == null)
				{
					SimpleLogger.Log.WriteLine (null, "Could not find " + postTxItemPath + " in the tree.  Continuing anyway, as this operation may not have been in the exported folder.");
					return null;
				}

				sb.Insert (0, treeObj.ID);
				sb.Insert (0, '/');

				// $ is the repository root, which has no parent, so the walk ends after it.
				if (!RepositoryPath.AreEqual (preTxItemPath, "$"))
				{
					preTxItemPath = RepositoryPath.GetFolder (preTxItemPath);
				}
				else
				{
					preTxItemPath = null;
				}
			}

			// Every ID was inserted with a leading '/', so only the first one has to be trimmed.
			return sb.ToString().TrimStart('/');
		}
	}
}
