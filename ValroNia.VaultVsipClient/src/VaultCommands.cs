using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Command for checking in/committing files and showing the commit dialog.
	/// </summary>
	class VaultCommandCheckin : VaultCommandControlledAndOnline
	{
		public VaultCommandCheckin()
		{
		}

		public VaultCommandCheckin(SolutionNodeSelection selection) : base(selection)
		{
		}

		/// <summary>
		/// Applies the same rule to both this command and Commit All.
		/// </summary>
		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF baseAnswer = base.IsAvailable;

				// Ordinarily, we don't want to show a "not available" menu option, just
				// hide it, but there's a bug in VS (though it's fixed in VS 2005).
				// So, if there's no more specific reason, we'll report it as enabled.

				if (baseAnswer != OLECMDF.OLECMDF_NINCHED)
					return baseAnswer;

				// No more specific reason, enable it.
				return OLECMDF.OLECMDF_ENABLED;
			}
		}

		protected override void DoPerform()
		{
			// Unsaved changes must be saved first so the commit sees the files as they are on
			// disk; if saving fails or is cancelled, nothing is committed.
			if (!Solution.SilentSaveChanges())
				return;

			GetSelection();

			// Glyphs are refreshed only when the dialog reports that it did something, using the
			// recursive node list that was built for the dialog.
			if (Vault.Instance.ShowCheckinCommitDialog(_selection))
			{
				SolutionNodeManager.RefreshNodesGlyphs(
					_selection.RecursiveControllableNodeSelection);
			}
		}

		protected virtual string CommandName { get { return "Checkin"; } }
	}

	/// <summary>
	/// Command for committing files and showing the commit dialog
	/// with all changed files in it, not just the ones from selected projects.
	/// </summary>
	class VaultCommandCommitAll : VaultCommandCheckin
	{
		public VaultCommandCommitAll()
		{
		}

		public VaultCommandCommitAll(SolutionNodeSelection selection) : base(selection)
		{
		}

		/// <summary>
		/// Unlike Checkin, this ignores the selection and offers every pending change in the
		/// solution.
		/// </summary>
		protected override void DoPerform()
		{
			if (!Solution.SilentSaveChanges())
				return;

			// Reset the internal change set.
			Vault.Instance.CI.LocalRefresh();

			// Then display only files in this solution.

			VaultClientOperationsLib.ChangeSetItemColl internalChangeSet =
				Vault.Instance.GetSolutionSpecificInternalChangeSet();

			// If the change set is null or empty, no dialog is shown; an information box is shown
			// instead.
			if (internalChangeSet != null && internalChangeSet.Count > 0)
			{
				VaultClientOperationsLib.ChangeSetItemColl allChanges =
					new VaultClientOperationsLib.ChangeSetItemColl(
						internalChangeSet.Count);

				// The VaultClientOperationsLib.ChangeSetItemColl constructor won't accept a copy of
				// an IList containing the internal change set items, so we add them one by one.
				foreach (VaultClientOperationsLib.ChangeSetItem item in internalChangeSet)
					allChanges.Add(item);

				if (Vault.Instance.ShowCheckinCommitDialog(allChanges))
				{
					// Every node is refreshed because the commit may have touched any project in
					// the solution.
					SolutionNodeManager.RefreshAllNodes();
				}
			}
			else
			{
				MessageBox.Show(
					VaultVsipClient.GetCurrentParentWindow(),
					"There were no changes found to commit.",
					"Commit All: No Eligible Changes",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk,
					MessageBoxDefaultButton.Button1);
			}
		}
	}

	/// <summary>
	/// Abstract class for any command which operates on uncontrolled files.
	/// </summary>
	abstract class VaultCommandUncontrolled : VaultCommand
	{
		protected VaultCommandUncontrolled()
		{
		}

		protected VaultCommandUncontrolled(SolutionNodeSelection selection) : base(selection)
		{
		}

		protected override OLECMDF IsAvailable
		{
			get
			{
				int c;
				// Only the count is used; the return value of the call is ignored.
				SccProviderService.Instance.AnyItemsUnderSourceControl(out c);

				// These commands are shown only when nothing is under source control, and hidden
				// once anything is.
				if (c == 0)
					return OLECMDF.OLECMDF_NINCHED;
				else
					return OLECMDF.OLECMDF_INVISIBLE;
			}
		}
	}

    class SolutionNodeSelection
    {
		public SolutionNodeSelection()
		{
			// Reads the current shell selection and works out from it whether the solution is
			// selected.
			_explicitNodeSelection = GetExplicitNodeSelection(out _solutionIsSelected);

            // Log the selection now so that if we throw inside the log
            // routine, we already have the selection member built
            // and won't repeatedly throw.
            try
            {
                if (Logger.Log.Enabled)
                    LogSelection();
            }
            catch (Exception e)
            {
                // A logging failure is recorded and swallowed so that building a selection never
                // fails just because of logging.
                Logger.Log.WriteLine_Urgent(e);
            }
		}

        private void LogSelection()
        {
            Logger.Log.WriteLine("VSIP IDE", "Solution is selected: {0}", SolutionIsSelected);
            Logger.Log.WriteLine("VSIP IDE", "Selected nodes:");
            Logger.Log.Indent();
            try
            {
                foreach (VSITEMSELECTION node in _explicitNodeSelection)
                {
                    if (Solution.IsSolutionHierarchy(node.pHier))
                    {
                        if (node.itemid == VSConstants.VSITEMID_ROOT)
                            Logger.Log.WriteLine("VSIP IDE", "Root solution node");
                        else
                            Logger.Log.WriteLine("VSIP IDE", "Node with solution hierarchy but not the root.");
                    }
                    else
                    {
                        // For logging, a node that is neither the solution nor a project root is
                        // named by its file path, then its folder path, then only by its project.
                        Project p = new Project(node.pHier);

                        if (node.itemid == VSConstants.VSITEMID_ROOT)
                        {
                            Logger.Log.WriteLine("VSIP IDE", "Root node of {0}", p);
                        }
                        else
                        {
                            string path = p.GetNodeFile(node.itemid);
                            if (String.IsNullOrEmpty(path))
                                path = p.GetNodeFolder(node.itemid);
                            if (String.IsNullOrEmpty(path))
                                Logger.Log.WriteLine("VSIP IDE", "Unidentified node in {0}", p);
                            else
                                Logger.Log.WriteLine("VSIP IDE", "{0} in {1}", path, p);
                        }
                    }
                }
            }
            finally
            {
                Logger.Log.Unindent();
            }
        }

		/// <summary>
		/// Make a selection with only the solution at the root of the selection.
		/// </summary>
		public SolutionNodeSelection(IVsHierarchy hier)
		{
			_explicitNodeSelection = new List<VSITEMSELECTION>();
			VSITEMSELECTION vsitemselection;
			vsitemselection.pHier = hier;
			vsitemselection.itemid = VSConstants.VSITEMID_ROOT;
			_explicitNodeSelection.Add(vsitemselection);

			// The flag is set only for the solution hierarchy; passing a project hierarchy gives a
			// project-root selection.
			if (Solution.IsSolutionHierarchy(hier))
				_solutionIsSelected = true;
		}

        /// <summary>
        /// Make a selection with the given file nodes at the root of the selection.
        /// This is for testing and what is used by VaultCommandCheckin and the such
        /// if the editor is active.  If the editor is active, we do not want to
        /// recursively include other files in the (for example) project, we want
        /// only the file that is active at the root of the selection.
        /// </summary>
        public SolutionNodeSelection(IVsHierarchy hier, IList<string> fileDiskPaths, bool forAdd)
        {
            VsipUtility.Assert(hier != null);

            _explicitNodeSelection = new List<VSITEMSELECTION>();

            Project p = new Project(hier);
            IList<uint> uints = p.GetHierarchyItems();
            string solutionFilePath = Solution.Instance.FilePath;

            foreach (uint uiItem in uints)
            {
                IList<string> paths = p.GetFiles(uiItem, forAdd);
                foreach(string name in paths)
                {
                    // The solution file match ignores case and only sets the flag; the solution
                    // itself is added to the selection only if its path is also in fileDiskPaths.
                    if (String.Compare(name, solutionFilePath, true) == 0)
                    {
                        _solutionIsSelected = true;
                    }
                    // Contains here uses the list's own comparison, which is case sensitive for a
                    // plain string list, unlike the solution check above.
                    if (fileDiskPaths.Contains(name))
                    {
                        VSITEMSELECTION vsitemselection;
                        vsitemselection.pHier = hier;
                        vsitemselection.itemid = uiItem;
                        // The same item can list several paths, so this check keeps an item from
                        // being added more than once.
                        if (!_explicitNodeSelection.Contains(vsitemselection))
                            _explicitNodeSelection.Add(vsitemselection);
                    }
                }                    
            }
        }


		/// <summary>
		/// Make a selection with the given itemid at the root of the selection.
		/// </summary>
		public SolutionNodeSelection(IVsHierarchy hier, uint itemID)
		{
			// This constructor never sets _solutionIsSelected, so it stays false even for the
			// solution's root until InvalidateCache is called.
			VsipUtility.Assert(hier != null);

			_explicitNodeSelection = new List<VSITEMSELECTION>();
			VSITEMSELECTION vsitemselection;
			vsitemselection.pHier = hier;
			vsitemselection.itemid = itemID;
			_explicitNodeSelection.Add(vsitemselection);
		}

		/// <summary>
		/// The nodes that were selected, with no recursive processing.
		/// The given itemid, if it had one, might not be the root of the hierarchy.
		/// </summary>
		public List<VSITEMSELECTION> ExplicitNodeSelection
		{
			get{return _explicitNodeSelection;}
		}

		/// <summary>
		/// Returns only the controllable explicit selection.
		/// This is a list of files on disk.
		/// </summary>
		public List<string> ExplicitControllableFileSelectionForAdd
		{
			get
			{
				// When nothing is cached the list is built and stored, so later reads return the
				// same instance until InvalidateCache.
				if (_explicitControllableFileSelectionForAdd == null)
				{
					return GetExplicitFileSelectionForAdd();
				}
				return _explicitControllableFileSelectionForAdd;
			}
		}

		/// <summary>
		/// Returns the list of files that are selected, primarily for the purpose
		/// of doing the add.  Recursively descends from the selection, returning
		/// arrays of files on disk.
		/// </summary>
		public List<string> RecursiveControllableFileSelection
		{
			get	
			{
				if (_recursiveControllableFileSelection == null)
				{
					GetRecursiveControllableSelection();
				}
				return _recursiveControllableFileSelection;
			}
		}

		/// <summary>
		/// Returns the list of files that are selected, primarily for the purpose
		/// of doing the add.  Recursively descends from the selection, returning
		/// arrays of files on disk.
		/// </summary>
		public List<string> RecursiveControllableFileSelectionForAdd
		{
			get	
			{
				if (_recursiveControllableFileSelectionForAdd == null)
				{
					GetRecursiveControllableSelection();
				}
				return _recursiveControllableFileSelectionForAdd;
			}
		}
		
		/// <summary>
		/// Returns the list of controllable nodes that are selected,
		/// recursively scanning to find which ones apply.
		/// This list contains scc-controllable nodes only, and they are in increasing
		/// number order, IE Solution, Assemblies, project node, project folders, project files.

		/// If the project/solution is not controllable, we do recursive scanning of the
		/// selection, excluding anything that is not controllable.
		/// If the project/solution is controllable, we do recursive scanning, including things that
		/// are controllable and projects that are not controllable
		/// (since when the project node is initally added to source
		/// control, the addsolutiontosc/addprojecttosc will pick up the settings for the solution. 
		/// So, when doing the add on a solution we'd include projects that are not controllabble.
		/// </summary>
		public List<VSITEMSELECTION> RecursiveControllableNodeSelection
		{
			get	
			{
				if (_recursiveControllableNodeSelection == null)
				{
					GetRecursiveControllableSelection();
				}
				return _recursiveControllableNodeSelection; 
			}
		}

		/// <summary>
		/// Returns the list of projects that are selected, recursively
		/// scanning to find which ones apply.
		/// If the project/solution is not controllable, we do recursive scanning of the
		/// selection, excluding anything that is not controllable.
		/// If the project/solution is controllable, we do recursive scanning, passing
		/// everything through.
		/// </summary>
		public List<IVsHierarchy> RecursiveControllableProjectSelection
		{
			get	
			{
				if (_recursiveControllableProjectSelection == null)
				{
					GetRecursiveControllableProjectSelection();
				}
				return _recursiveControllableProjectSelection; 
			}
		}

		/// <summary>
		/// Returns if the solution is selected,
		/// regardless of whether or not the selection is recursive.
		/// </summary>
		public bool SolutionIsSelected
		{
			get{return _solutionIsSelected;}
		}

		/// <summary>
		/// Force the selections to be reprocessed into recursive selections.
		/// </summary>
		public void InvalidateCache()
		{
			_solutionIsSelected = false;
			if (_explicitNodeSelection != null)
			{
				foreach (VSITEMSELECTION vsItemSel in _explicitNodeSelection)
				{
					if (vsItemSel.itemid == VSConstants.VSITEMID_ROOT && Solution.IsSolutionHierarchy(vsItemSel.pHier))
						_solutionIsSelected = true;
				}
			}

			// All five lazily built selections are cleared, so each is rebuilt on its next read.
			_recursiveControllableProjectSelection = null;
			_recursiveControllableFileSelectionForAdd = null;
			_recursiveControllableFileSelection = null;
			_recursiveControllableNodeSelection = null;
			_explicitControllableFileSelectionForAdd = null;
		}

		#region private

		private List<string> GetExplicitFileSelectionForAdd()
		{
			bool solutionIsSelected;
			// We need to verify that the explicit selection is current and initialized.
			if (_explicitNodeSelection == null)
				GetExplicitNodeSelection(out solutionIsSelected);

			_explicitControllableFileSelectionForAdd = new List<string>();

			foreach (VSITEMSELECTION vsItemSel in _explicitNodeSelection)
			{
				if (Solution.IsSolutionHierarchy(vsItemSel.pHier))
				{
					_explicitControllableFileSelectionForAdd.Add(Solution.Instance.FilePath);
				}
				else
				{
					Project project = new Project(vsItemSel.pHier);
					if (project.IsControllable())
					{
						IList<string> paths = project.GetFiles(vsItemSel.itemid, true);
						foreach(string filePath in paths)
						{
							_explicitControllableFileSelectionForAdd.Add(filePath);
						}
					}
				}
			}
			return _explicitControllableFileSelectionForAdd;
		}

		/// <summary>
		/// Returns a list of the nodes selected by the user, plus a boolean but partially
		/// redundant list of the solution has been selected.  
		/// This is nonrecursive and includes uncontrollable nodes like web project references.
		/// </summary>
        private List<VSITEMSELECTION> GetExplicitNodeSelection(out bool solutionIsSelected)
        {
            IVsMonitorSelection monitor = Package.GetGlobalService(typeof(IVsMonitorSelection))
                as IVsMonitorSelection;

			VsipUtility.Assert(monitor != null, "Could not get the IVsMonitorSelection object from the services exposed by this project");
            if (monitor == null)
                throw new InvalidOperationException();

			solutionIsSelected = false;

			List<VSITEMSELECTION> nodelist = new List<VSITEMSELECTION>();
			IntPtr hCurrentBuffer = IntPtr.Zero;
			IntPtr hFrame = IntPtr.Zero;
			try
			{
				uint itemid;
				IVsMultiItemSelect multiItemSelect;
				ErrorHandler.ThrowOnFailure(monitor.GetCurrentSelection(out hCurrentBuffer, out itemid, out multiItemSelect, out hFrame));

				// VSITEMID_SELECTION means several items are selected and must be read from
				// multiItemSelect; otherwise itemid names a single item or nothing.
				if (itemid == VSConstants.VSITEMID_SELECTION)
				{
					if (multiItemSelect != null)
					{
						uint pcItems;
						int pfSingleHierarchy;
						ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectionInfo(out pcItems, out pfSingleHierarchy));

						VsipUtility.Assert(pcItems != 0, "Bad number of selected items");
						// When the count is zero nothing is added, so the result is an empty list.
						if (pcItems > 0)
						{
							VSITEMSELECTION[] vsItemSel = new VSITEMSELECTION[pcItems];
							ErrorHandler.ThrowOnFailure(multiItemSelect.GetSelectedItems(0, pcItems, vsItemSel));
							foreach(VSITEMSELECTION vsItemSelElem in vsItemSel)
							{
								nodelist.Add(vsItemSelElem);

								if (Solution.IsSolutionHierarchy(vsItemSelElem.pHier))
								{
									solutionIsSelected = true;
								}
							}
						}
					}
				}
				else if (itemid != VSConstants.VSITEMID_NIL)
				{
					// A single item with no hierarchy pointer is recorded with a null pHier and is
					// treated as the solution being selected.
					if (hCurrentBuffer == IntPtr.Zero)
					{
						// If there is no hierarchy, then we create a pseudo hierarchy
						// with a null project reference.
						VSITEMSELECTION vsItemSel = new VSITEMSELECTION();
						vsItemSel.pHier = null;
						vsItemSel.itemid = itemid;
						nodelist.Add(vsItemSel);
						solutionIsSelected = true;
					}
					else
					{
						// The COM pointer is wrapped here and released in the finally block; the
						// wrapper keeps its own reference.
						IVsHierarchy hier = (IVsHierarchy)Marshal.GetObjectForIUnknown(hCurrentBuffer);
						VSITEMSELECTION vsItemSel = new VSITEMSELECTION();
						vsItemSel.pHier = hier;
						vsItemSel.itemid = itemid;
						nodelist.Add(vsItemSel);
					}
				}

				// KLUDGE: VS 2005 exposes no method to get the selection in the solution
				// node in the solution explorer if the selection is really in the editor.
				// So if a single node is selected and an active document exists,
				// the selection is cleared unless it is the active document's node.
				if (nodelist.Count == 1)
				{
                    EnvDTE.DTE dte = Package.GetGlobalService(typeof(SDTE)) as EnvDTE.DTE;
					if (dte != null)
					{
						if (dte.ActiveWindow.Document != null &&
							dte.ActiveDocument.FullName != null)
						{
							// Determine path to active document and find the node for that file.
							VSITEMSELECTION activeFile =
								SolutionOrProject.GetFileNode(dte.ActiveDocument.FullName);

							// Comparison is by itemid alone, so a node in another hierarchy that
							// happens to share the active file's itemid is kept.
							if (activeFile.itemid != nodelist[0].itemid)
								nodelist = new List<VSITEMSELECTION>(0);
						}
					}
					else
					{
						Logger.Log.WriteLine_Urgent("Failed to obtain DTE service reference.");
					}
				}

			}
			finally
			{
				// Both pointers come from GetCurrentSelection and must be released even when a
				// later call throws.
				if (hCurrentBuffer != IntPtr.Zero)
				{
					Marshal.Release(hCurrentBuffer);
				}
				if (hFrame != IntPtr.Zero)
				{
					Marshal.Release(hFrame);
				}
			}
			return nodelist;
        }

		/// <summary>
		/// Returns a list of projects that are selected, recursively scanning down
		/// to connect projects to any subproject nodes selected.
		/// If we're under source control, unsupported project types will be excluded.
		/// If we're not under source control, unsupported project types will be included.
		/// We must exclude them when under source control to avoid showing the icons
		/// for them, and to avoid selecting them during the checkout.
		/// We include them when not under source control so that we can see that they
		/// would have been excluded.
		/// </summary>
		private void GetRecursiveControllableProjectSelection()
		{
			// Starts from the stored flag; a hidden solution can only raise it to true, never
			// clear it.
			bool adjustedSolutionSelected = _solutionIsSelected;

			// For silly reasons, we can't get odd project types into the solution anyway
			// if we're not under source control, so it doesn't matter if we include them.
			if (Solution.Instance.IsHidden)
			{
				// When the solution is hidden, any root node in the selection, even a project's,
				// is treated as selecting the whole solution.
				foreach (VSITEMSELECTION vsItemSel in _explicitNodeSelection)
				{
					if (vsItemSel.itemid == VSConstants.VSITEMID_ROOT)
					{
						adjustedSolutionSelected = true;
						break;
					}
				}
			}

			_recursiveControllableProjectSelection = new List<IVsHierarchy>();
			if (adjustedSolutionSelected)
			{
				// Replaces the empty list created just above rather than adding to it.
				_recursiveControllableProjectSelection = SolutionOrProject.GetLoadedControllableProjectList();
			}
			else
			{
				foreach (VSITEMSELECTION vsItemSel in _explicitNodeSelection)
				{
					// Only whole-project selections count here; files or folders picked inside a
					// project do not add that project.
					if (vsItemSel.itemid == VSConstants.VSITEMID_ROOT)
					{
						Project project = new Project(vsItemSel.pHier);
						if (project.IsControllable())
						{
							_recursiveControllableProjectSelection.Add(vsItemSel.pHier);
						}
					}
				}
			}
		}

        /// <summary>
        /// For a file disk path, check to see if it is in our selections
        /// </summary>
        public bool RecursiveControllableSelectionContainsFilePath(string filePath)
        {
            foreach (string p in this.RecursiveControllableFileSelection)
            {
                if (string.Compare(filePath, p, true) == 0)
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Throws:
		/// This will throw if an error occurrs like a command cannot be obtained.
		/// </summary>
		private void GetRecursiveControllableSelection()
		{
			// Starts false and is set only by the hidden-solution scan below, unlike the project
			// version, which starts from _solutionIsSelected.
			bool adjustedSolutionIsSelected = false;

			// Reference projects (used by web applications, not windows applications)
			// are listed directly under the solution instead of in the project hierarchy.
			// Normally, this is stupid, but if we are not under source control, then
			// we're not going to be able to fetch any odd projects into this solution
			// no matter how stupid they are, so we can identify them correctly this way.
			// If we're under source control, we want to treat the project specially
			// anyway, so it doesn't actually matter.
			if (Solution.Instance.IsHidden)
			{
				// Any root node selected while the solution is hidden widens the selection to
				// every loaded controllable project.
				foreach (VSITEMSELECTION vsItemSel in _explicitNodeSelection)
				{
					if (vsItemSel.itemid == VSConstants.VSITEMID_ROOT)
					{
						adjustedSolutionIsSelected = true;
						break;
					}
				}
			}

			_recursiveControllableFileSelection = new List<string>();
			// Both file lists are rebuilt on every call, so each lazy getter that calls this
			// method also refreshes the other two recursive lists.
			_recursiveControllableFileSelectionForAdd = new List<string>();

			// If the solution is not selected, use the explicit selection.
			// If the solution is selected, use the loaded controllable projects
			// and the solution.
			if (!_solutionIsSelected && !adjustedSolutionIsSelected)
			{
				// Only the nodes the user picked are copied, with no descent into children;
				// descent happens later through GetFiles on each node's itemid.
				_recursiveControllableNodeSelection = new List<VSITEMSELECTION>(_explicitNodeSelection);
			}
			else
			{
				_recursiveControllableNodeSelection = new List<VSITEMSELECTION>();
				// With the solution selected, each loaded controllable project is represented by
				// its own node, followed by the solution node when a solution exists, in that
				// order.
				List<IVsHierarchy> projectHiers = SolutionOrProject.GetLoadedControllableProjectList();
				foreach (IVsHierarchy hier in projectHiers)
				{
					Project project = new Project(hier);
					_recursiveControllableNodeSelection.Add(project.Node);
				}
				if (Solution.Instance.Exists)
				{
					_recursiveControllableNodeSelection.Add(Solution.Instance.Node);
				}
			}

			// Do the actual recursive selection.
			foreach (VSITEMSELECTION vsItemSel in _recursiveControllableNodeSelection)
			{
				if (Solution.IsSolutionHierarchy(vsItemSel.pHier))
				{
					_recursiveControllableFileSelection.Add(Solution.Instance.FilePath);
					_recursiveControllableFileSelectionForAdd.Add(Solution.Instance.FilePath);
				}
				else
				{
					Project project = new Project(vsItemSel.pHier);
					if (project.IsControllable())
					{
						// The same node is expanded twice: once with forAdd false for the plain
						// file list and once with forAdd true for the add list, and the two can
						// differ.
						IList<string> list = project.GetFiles(vsItemSel.itemid, false);
						foreach(string path in list)
						{
							// A trailing backslash marks a folder; it is logged but still added,
							// so callers may receive folder paths here.
							if (path.EndsWith("\\"))
                                Logger.Log.WriteLine_Urgent("Project.GetFiles returned a folder: {0}", path);
							_recursiveControllableFileSelection.Add(path);
						}
						list = project.GetFiles(vsItemSel.itemid, true);
						foreach(string path in list)
						{
							if (path.EndsWith("\\"))
                                Logger.Log.WriteLine_Urgent("Project.GetFiles returned a folder: {0}", path);
							_recursiveControllableFileSelectionForAdd.Add(path);
						}
					}
				}
			}
		}

		private List<VSITEMSELECTION> _explicitNodeSelection;
		private List<string> _explicitControllableFileSelectionForAdd;
		private List<string> _recursiveControllableFileSelectionForAdd;
		// This one excludes folders.
		private List<string> _recursiveControllableFileSelection;
		// This one often contains folders.
		private List<VSITEMSELECTION> _recursiveControllableNodeSelection;
		private List<IVsHierarchy> _recursiveControllableProjectSelection;
		private bool _solutionIsSelected;
		#endregion
    }
}
