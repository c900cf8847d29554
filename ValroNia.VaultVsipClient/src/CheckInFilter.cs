/*
 * Narrows the solution's pending change set to the items that match the current Solution Explorer
 * selection, for a check-in. Callers get the filter through FilterDelegate. When the solution node
 * is selected, the whole internal change set passes through. Otherwise the filter collects items
 * under the explicitly selected folders, then the selected project files and the recursively
 * selected files, then any pending folder creations that contain an added file. Cancel sets a flag
 * that every loop checks, so a cancelled run returns early with a partly filled list.
 */
using System;
using System.Collections.Generic;
using VaultLib;
using VaultClientOperationsLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using System.Diagnostics;

namespace ValroNia.VaultVsipClient
{
	internal class CheckInFilter : ICheckInFilter
	{
		#region Constructors

		public CheckInFilter(List<string> pathsOfExplicitlySelectedFolderNodes)
		{
			_pathsOfExplicitlySelectedFolderNodes = pathsOfExplicitlySelectedFolderNodes;
		}

		#endregion

		#region Properties

		public SelectionFilterDelegate FilterDelegate
		{
			get { return GetRelevantChangeSetItemsFromSelection; }
		}

		#endregion

		#region Public Methods

		public void Cancel()
		{
			_canceled = true;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// The out list is assigned before any early return, so after a cancel the caller still
		/// receives the items gathered so far.
		/// </summary>
		private void GetRelevantChangeSetItemsFromSelection(SolutionNodeSelection selection, out ChangeSetItemColl changeSetItemList)
		{
			changeSetItemList = null;
			ChangeSetItemColl internalChangeSet = Vault.Instance.GetSolutionSpecificInternalChangeSet();
			
			if (selection.SolutionIsSelected)
			{
				changeSetItemList = new ChangeSetItemColl(internalChangeSet.Count);

				foreach (ChangeSetItem changeSetItem in internalChangeSet)
				{
					changeSetItemList.Add(changeSetItem);
				}
			}
			else
			{
				changeSetItemList = new ChangeSetItemColl();

				if (_pathsOfExplicitlySelectedFolderNodes != null)
				{
					foreach (string diskFolderPath in _pathsOfExplicitlySelectedFolderNodes)
					{
						if (_canceled) return;
						
						GetChangeSetItemsForCheckinFolder(diskFolderPath, internalChangeSet, changeSetItemList);
					}

					// When every explicitly selected node was a folder, nothing more can match, so
					// the project, file and parent-folder steps are skipped.
					if (_pathsOfExplicitlySelectedFolderNodes.Count == selection.ExplicitNodeSelection.Count)
					{
						// Everything that the user selected, and which shows on the changelist, corresponds to (is within) some folder.
						return;
					}
				}

				foreach (VSITEMSELECTION item in selection.ExplicitNodeSelection)
				{
					// A project's root node stands for the project file itself, so that file path
					// is matched like any selected file.
					if (item.itemid == VSConstants.VSITEMID_ROOT)
					{
						Project proj = new Project(item.pHier);
						string projectFilePath = proj.FilePath;
						if (string.IsNullOrEmpty(projectFilePath))
						{
							Logger.Log.WriteLine_Urgent("Unable to retrieve project name.\n{0}", new StackTrace());
						}
						else
						{
							GetChangeSetItemsForCheckinFile(projectFilePath, internalChangeSet, changeSetItemList);
						}
					}
				}
				foreach (string diskFilePath in selection.RecursiveControllableFileSelection)
				{
					if (_canceled) return;

					GetChangeSetItemsForCheckinFile(diskFilePath, internalChangeSet, changeSetItemList);
				}

				// Pending folder creations are gathered once, so each added file below can be
				// checked against them.
				ChangeSetItemColl folders = new ChangeSetItemColl();
				foreach (ChangeSetItem changeItem in internalChangeSet)
				{
					if (_canceled) return;

					if ((changeItem is ChangeSetItem_CreateFolder))
					{
						folders.Add(changeItem);
					}
				}

				// The loop bound is re-read on each pass, but folder items appended here are not
				// AddFile items, so they are never scanned again.
				for (int i = 0; i < changeSetItemList.Count; i++)
				{
					if (changeSetItemList[i] is ChangeSetItem_AddFile)
					{
						foreach (ChangeSetItem folderItem in folders)
						{
							if (_canceled) return;

							// For example, if $/a/new is a pending folder creation and
							// $/a/new/x.cs is being added, the folder item is appended so the
							// file's parent is created in the same check-in.
							if (RepositoryPath.IsAncestorOf(
								((ChangeSetItem_CreateFolder)folderItem).RepositoryPath,
								((ChangeSetItem_AddFile)changeSetItemList[i]).RepositoryPath)
								&& !changeSetItemList.Contains(folderItem))
							{
								changeSetItemList.Add(folderItem);
							}
						}
					}
				}
			}
		}

		private void GetChangeSetItemsForCheckinFile(string diskFilePath, ChangeSetItemColl internalChangeSet, ChangeSetItemColl filteredList)
		{
			foreach (ChangeSetItem internalChangeSetItem in internalChangeSet)
			{
				if (_canceled) return;

				// For a namespace change, the working folder of the destination repository path is
				// compared with the disk path, rather than the item's own file name.
				if (internalChangeSetItem is ChangeSetItemNamespaceChange)
				{
					string bestWorkingFolder = Vault.Instance.CI.TreeCache.GetBestWorkingFolder(((ChangeSetItemNamespaceChange)internalChangeSetItem).DestReposPath);
					if (FilePathUtil.AreEqual(bestWorkingFolder, diskFilePath)
						&& !filteredList.Contains(internalChangeSetItem))
					{
						filteredList.Add(internalChangeSetItem);
					}
				}
				else
				{
					string correspondingDiskPath = Vault.GetFileName(internalChangeSetItem);
					if (FilePathUtil.AreEqual(correspondingDiskPath, diskFilePath)
						&& !filteredList.Contains(internalChangeSetItem))
					{
						filteredList.Add(internalChangeSetItem);
					}
				}

				// When the disk path is a known controlled project, every item whose repository
				// folder lies under the project's repository folder is also taken.
				ControlledProject knownProj = ControlledProject.Manager.Get(diskFilePath);
				if (knownProj != null)
				{
					string knownProjRepoFolder = knownProj.GetRepositoryFolderPath(knownProj.DiskFolderPath);
					string internalRepoFolder;
					if (internalChangeSetItem is ChangeSetItemNamespaceChange)
					{
						internalRepoFolder = ((ChangeSetItemNamespaceChange)internalChangeSetItem).DestReposPath;
					}
					else
					{
						internalRepoFolder = Vault.GetRepositoryFolderPath(internalChangeSetItem);
					}

					// Each add is guarded by Contains, so an item matched by several paths appears
					// only once.
					if (knownProjRepoFolder != null && internalRepoFolder != null
						&& RepositoryPath.IsAncestorOf(knownProjRepoFolder, internalRepoFolder)
						&& !filteredList.Contains(internalChangeSetItem))
					{
						filteredList.Add(internalChangeSetItem);
					}
				}
			}
		}

		private void GetChangeSetItemsForCheckinFolder(string diskFolderPath, ChangeSetItemColl internalChangeSet, ChangeSetItemColl filteredList)
		{
			// The disk folder is mapped to its repository path once; each item's repository
			// folder, or for a namespace change its destination path, is then tested for lying
			// beneath it.
			string bestRepositoryPath = Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath(diskFolderPath);

			foreach (ChangeSetItem internalChangeSetItem in internalChangeSet)
			{
				if (_canceled) return;

				if (internalChangeSetItem is ChangeSetItemNamespaceChange)
				{
					string itemRepoPath = ((ChangeSetItemNamespaceChange)internalChangeSetItem).DestReposPath;
					if (RepositoryPath.IsAncestorOf(bestRepositoryPath, itemRepoPath) && !filteredList.Contains(internalChangeSetItem))
						filteredList.Add(internalChangeSetItem);
				}
				else
				{
					string itemRepoPath = Vault.GetRepositoryFolderPath(internalChangeSetItem);
					if (RepositoryPath.IsAncestorOf(bestRepositoryPath, itemRepoPath) && !filteredList.Contains(internalChangeSetItem))
						filteredList.Add(internalChangeSetItem);
				}
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// This may be null, and then only the node and file selections are used.
		/// </summary>
		readonly List<string> _pathsOfExplicitlySelectedFolderNodes;

		/// <summary>
		/// Once set, this flag is never cleared, so this filter instance cannot run again after
		/// Cancel.
		/// </summary>
		bool _canceled;

		#endregion
	}
	
}
