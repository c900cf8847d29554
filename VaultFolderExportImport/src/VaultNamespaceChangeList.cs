using System;
using System.Collections.Specialized;
using System.Text;

using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// Maps each old repository path to the path it now has. Keys compare without regard to case
	/// because the HybridDictionary is built case-insensitive.
	/// </summary>
	public class VaultNamespaceChangeList
	{
		private HybridDictionary _changes = new HybridDictionary(true);

		public VaultNamespaceChangeList()
		{
		}

		public HybridDictionary Dictionary
		{
			get
			{
				return _changes;
			}
		}

		public int Count
		{
			get
			{
				return _changes.Count;
			}
		}

		public bool AddChange (string oldPath, string newPath)
		{	
			// The new path is first pushed through the changes already recorded, so a chain of
			// renames collapses into one entry that points at the latest path.
			newPath = GetNewPath(newPath);
			
			//Conflicting path changes are possible.  For example, rename A to B and Create new folder A - or more complex - if A gets moved to B and the B that was
			//already there gets renamed to A.
			//To handle these situations, if the old path already has a change, we need to figure out which part of the path must have changed.
			//If folder between old and new changed, then finish the path, by keeping folder that is different between+file, and then append previous change for old
			//	folder between old and new.
			//If file changed, then keep most of the previous change for old, which is everything before the old/new folder, then finish it with file from new path.
			if (_changes.Contains(oldPath))
			{
				string previousChange = (string)_changes[oldPath];
				// If the same change is recorded again, the map stays as it is and false is
				// returned.
				if (RepositoryPath.AreEqual(newPath, previousChange))
					return false;
				
				// The old and new paths share a parent, so only the leaf changed. The earlier
				// change's folder is kept and the new leaf is put on it. Example: $/A/x was
				// earlier mapped to $/B/x, and $/A/x is now renamed to $/A/y; the result is $/B/y.
				if (RepositoryPath.AreEqual (RepositoryPath.GetFolder(oldPath), RepositoryPath.GetFolder(newPath)))
					newPath = RepositoryPath.Combine (RepositoryPath.GetFolder(previousChange), RepositoryPath.GetLeafName(newPath));
				else
					newPath = RepositoryPath.Combine (RepositoryPath.GetFolder(newPath), RepositoryPath.GetLeafName(previousChange));

				// This overwrite keeps the key as given and does not normalize it, unlike the Add
				// below.
				_changes[oldPath] = newPath;

				return true;
			}
			
			// Both paths are normalized before they are stored, so later lookups find them by the
			// normalized form.
			_changes.Add (RepositoryPath.NormalizeFolder(oldPath), RepositoryPath.NormalizeFolder(newPath));

			return true;
		}

		/// <summary>
		/// Given an old path for an item, using the path deltas we have a recursively re-mapped
		/// array of changes made, get the new path of the specified item, or the original path if
		/// the item didn't change.
		/// </summary>
		/// <param name="oldPath">the original path of the item, e.g.: $/rendeveloping</param>
		/// <returns>the new re-mapped path of the item, e.g.: $/renderengine (if the item was renamed during a translation).</returns>
		public string GetNewPath(string oldPath)
		{
			// A path that starts with '/' gives an empty first element, which is why the loop
			// stops before index 0. Repository paths such as $/A/B split into "$", "A", "B".
			string[] pathElements = oldPath.Split('/');

			//Find the old path in any of the mapped changes.  We cannot lose the leaf name
			//in case we implement "crossing back" of branches through backfilling.  If we had
			//un-shared from $/ProjectA/BranchB to $/ProjectA (where in the vault only ProjectA
			//existed), we'd have no way of knowing that we back-filled into ProjectA from B if we
			//get only ProjectA.

			string testPath = oldPath;
			
			// 'n' here goes from [pathElements.Length-1 -> .1]
			// ...but index pathElements[0] is empty string (split char = '/' & string begins with '/')
			for (int n = pathElements.Length-1; n > 0; n--)
			{
				// The search starts with the longest prefix, so the deepest recorded change wins
				// over a change to one of its parent folders.
				if (_changes.Contains(testPath))
				{
					StringBuilder strMappedPath = new StringBuilder (oldPath.Length);
					strMappedPath.Append((string)_changes[testPath]);
	
					// The elements after the matched prefix are added back in order. Example: if
					// $/A maps to $/Z, then $/A/b/c becomes $/Z/b/c.
					for (int i = n+1; i < pathElements.Length; i++)
					{
						strMappedPath.Append('/');
						strMappedPath.Append(pathElements[i]);
					}
					return strMappedPath.ToString();
				}
				// One element and its '/' are cut off. For $/A/b the test path becomes $/A.
				testPath = testPath.Substring (0, testPath.Length-pathElements[n].Length-1);
			}
			
			// Unable to find item as was latest version, return as is
			return oldPath;
		}
	}
}
