/*
 * Records a transaction's pending renames and moves as old-path-to-new-path entries, matched
 * without regard to case, and maps other paths through them. AddChange passes each new path
 * through GetNewPath before it stores or merges it. The check-out request type only adds an object
 * ID and a folder ID.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using VaultLib;

namespace VaultServiceBase
{
	public class VaultNamespaceChangeCheckOut : VaultRequestCheckOut
	{
		long _nObjID;
		long _nFolderObjID;

		public long ObjID
		{	
			get{return _nObjID;}
			set{_nObjID = value;}
		}

		public long FolderObjID
		{
			get{return _nFolderObjID;}
			set{_nFolderObjID = value;}
		}
	}
	public class VaultNamespaceChangeList
	{
		HybridDictionary _changes =  new HybridDictionary(true);

		public int Count
		{
			get {return _changes.Count;}
		}

		public bool AddChange(string oldPath, string newPath)
		{

            if (oldPath.Length > 2 && RepositoryPath.IsValid(oldPath) && newPath.Length > 2 && RepositoryPath.IsValid(newPath))
			{
				newPath = GetNewPath(newPath);

				if (_changes.Contains(oldPath))
				{
					string folder = (string)_changes[oldPath];

					if (RepositoryPath.AreEqual(newPath,folder))
					{
						return false;
					}

					// The same parent folder on both sides means a rename, so the stored folder is
					// kept with the new leaf; otherwise the stored leaf is kept under the new
					// folder.
					if (RepositoryPath.AreEqual(RepositoryPath.GetFolder(oldPath), RepositoryPath.GetFolder(newPath)))
					{
						// rename 
						newPath = RepositoryPath.Combine(RepositoryPath.GetFolder(folder), RepositoryPath.GetLeafName(newPath));
					}
					else
					{
						// move
						newPath = RepositoryPath.Combine(RepositoryPath.GetFolder(newPath), RepositoryPath.GetLeafName(folder));
					}
					
					_changes[oldPath] = newPath;
					VaultLogManager.Instance.LogMessage(VaultLogEntryType.Debug, string.Format("Modifying tx namespace change: {0} to {1}", oldPath, newPath));
					return true;
				}
					
				_changes.Add(RepositoryPath.NormalizeFolder(oldPath), RepositoryPath.NormalizeFolder(newPath));
				VaultLogManager.Instance.LogMessage(VaultLogEntryType.Debug, string.Format("Adding tx namespace change: {0} to {1}", oldPath, newPath));
				return true;
			}

			return false;
		}

		public string GetNewPath(string oldPath)
		{
			string original = oldPath;
			string[] segments = original.Split(new char[] {'/'});
			string trim = oldPath;

			// Tries the whole path first, then drops one trailing segment per pass, so the longest
			// recorded prefix wins and the bare root is never tried; with $/a mapped to $/b, $/a/c
			// becomes $/b/c.
			for (int i = segments.Length - 1; i > 0; i--)
			{
				if (_changes.Contains(trim))
				{
					StringBuilder builder = new StringBuilder(oldPath.Length);

					builder.Append((string)_changes[trim]);
					for (int j = i + 1; j < segments.Length; j++)
					{
						builder.Append('/');
						builder.Append(segments[j]);
					}

					return builder.ToString();
				}

				trim = trim.Substring(0, trim.Length - segments[i].Length - 1);
			}

			return oldPath;
		}
	}
}
