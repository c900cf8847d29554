/*
 * Fetches the latest repository versions of the files under the current Visual Studio selection.
 * IsAvailable decides whether the command is enabled. DoPerform saves pending changes and calls
 * GetLatestVersion, which collects the controlled files, builds VaultGetOptions from the stored
 * user options and may show the get-latest dialog. The fetch then runs in two phases: solution and
 * project files first, while their change notifications are ignored, reloading any that changed,
 * and then all remaining files. Each phase schedules an AsyncGet request and blocks on
 * _getCompleteEvent until the GetFilesComplete callback sets it, while
 * SolutionOrProjectFileChanged marks entries of _projectsToGet whose files were rewritten.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.InteropServices;
using System.ComponentModel.Design;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE.Interop;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The command decides availability only when the base class answers OLECMDF_NINCHED. Its
	/// fields hold per-run state, which GetLatestVersion resets or recreates at the start of each
	/// run.
	/// </summary>
	internal class VaultCommandGetLatest : VaultCommandControlledAndOnline
	{
        /// <summary>
        /// Keeps track of the state in which a solution/project file is left after
        /// it's been retrieved.
        /// </summary>
        private class GetProjectOrSolutionFileState
        {
            /// <summary>
            /// The repository file fetched in the first phase for this solution or project. It can
            /// be whatever FindFileRecursive returned for the solution path.
            /// </summary>
            private readonly VaultClientFile _vaultFile;
            private readonly ControlledSolutionOrProject _csop;
            /// <summary>
            /// Set by SolutionOrProjectFileChanged when the get writes this file to disk. It is
            /// read after the wait returns to decide whether the solution or project must be
            /// reloaded.
            /// </summary>
            private bool _fileChanged;

            public VaultClientFile VaultFile
            {
                get { return _vaultFile; }
            }

            public ControlledSolutionOrProject CSOP
            {
                get { return _csop; }
            }

            public bool FileChanged
            {
                get { return _fileChanged; }
                set { _fileChanged = value; }
            }

            /// <summary>
            /// The state starts with FileChanged false. It is stored in _projectsToGet under the
            /// file's disk path.
            /// </summary>
            public GetProjectOrSolutionFileState(ControlledSolutionOrProject csop, VaultClientFile vaultFile)
            {
                _csop = csop;
                _vaultFile = vaultFile;
            }

            /// <summary>
            /// Registers the solution or project with FileChangeManager while its file is fetched.
            /// GetLatestVersion always pairs this with StopIgnoringChanges in a finally block. The
            /// lock serialises Add and Remove calls made through the same state object.
            /// </summary>
            public void IgnoreChanges()
            {
                lock (this)
                {
                    FileChangeManager.Instance.Add(_csop.SolutionOrProject);
                }
            }

            /// <summary>
            /// Undoes IgnoreChanges for the same solution or project. It is called for every entry
            /// of _projectsToGet once the first phase ends or throws.
            /// </summary>
            public void StopIgnoringChanges()
            {
                lock (this)
                {
                    FileChangeManager.Instance.Remove(_csop.SolutionOrProject);
                }
            }
        }
        /// <summary>
        /// Recreated before each scheduled request and set by GetFilesComplete. Creating it after
        /// Schedule could let the callback set a stale or null event, so the waiting thread would
        /// block or fail.
        /// </summary>
        private AutoResetEvent _getCompleteEvent;
        /// <summary>
        /// Cleared at the start of each run and set by GetFilesComplete when a request reports an
        /// exception. It is shared by both fetch phases and decides whether the error dialog is
        /// shown.
        /// </summary>
        private bool _getErrorOccurred;
        /// <summary>
        /// Maps the disk path of each solution or project file to its state, ignoring case.
        /// SolutionOrProjectFileChanged finds entries by WorkingFileUpdatedEvent.DiskFileName, so
        /// keys must match that path form.
        /// </summary>
        private Dictionary<string, GetProjectOrSolutionFileState> _projectsToGet;

        public VaultCommandGetLatest()
		{
		}

        public VaultCommandGetLatest(SolutionNodeSelection selection)
            : base(selection)
        {
        }

        #region Command Overridables
        /// <summary>
        /// Any answer from the base class other than NINCHED is returned unchanged. Otherwise a
        /// command that is not enabled is still reported as SUPPORTED, so it stays visible but
        /// disabled.
        /// </summary>
        protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF flags = base.IsAvailable;
				if (flags != OLECMDF.OLECMDF_NINCHED)
					return flags;                

                // For a solution selection, the command is enabled only when the provider reports
                // controlled items, the solution is not pending add, and at least one controlled
                // project is not pending add. For example, a live solution whose two projects are
                // both pending add yields SUPPORTED.
                if (_selection.SolutionIsSelected)
                {
                    int itemsUnderSourceControl;
                    if (ErrorHandler.Succeeded(SccProviderService.Instance.AnyItemsUnderSourceControl(out itemsUnderSourceControl))
                        && itemsUnderSourceControl != 0)
                    {
                        if (ControlledSolution.Exists && ControlledSolution.Instance.IsPendingAdd)
                        {
                            return OLECMDF.OLECMDF_SUPPORTED;
                        }
                        foreach (ControlledProject cp in ControlledProject.Manager.ControlledProjects)
                        {
                            if (!cp.IsPendingAdd)
                                return OLECMDF.OLECMDF_ENABLED;
                        }
                    }
                    return OLECMDF.OLECMDF_SUPPORTED;
                }

                // The first explicit node that belongs to a controlled, non-pending-add project
                // decides the answer. Nodes in uncontrolled or pending-add projects are skipped.
                foreach (VSITEMSELECTION vsis in _selection.ExplicitNodeSelection)
                {
                    ControlledProject project = ControlledProject.Manager.Get(vsis.pHier);
                    if (project != null && !project.IsPendingAdd)
                    {
                        // For a non-root node, a folder pending create or a file pending add
                        // disables the command. The folder check runs first, so a file node inside
                        // a pending folder is rejected by that check.
                        if (vsis.itemid != VSConstants.VSITEMID_ROOT)
                        {
                            string node = project.Project.GetNodeFolder(vsis.itemid);
                            if (!string.IsNullOrEmpty(node)
                                && Vault.Instance.IsFolderPendingCreate(node))
                            {
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                            string file = project.Project.GetNodeFile(vsis.itemid);
                            if (!string.IsNullOrEmpty(file)
                                && Vault.Instance.IsFilePendingAdd(file))
                            {
                                return OLECMDF.OLECMDF_SUPPORTED;
                            }
                        }
                        return OLECMDF.OLECMDF_ENABLED;
                    }
                }
                
				// No selected node belonged to a usable controlled project.
				return OLECMDF.OLECMDF_SUPPORTED;
			}
		}

		/// <summary>
		/// A failed silent save aborts before any fetch starts. Holding Shift forces the dialog.
		/// Exceptions are shown through the GUI client rather than propagated to the shell.
		/// </summary>
		protected override void DoPerform()
		{
            GetSelection();

            if (!Solution.SilentSaveChanges())
                return;

            try
            {
                GetLatestVersion(ShiftKeyIsDown());
            }
            catch (Exception e)
            {
                ((GUIClientInstance)Vault.Instance.GCI).ShowCommandException(e);
            }
		}
        #endregion Command Overridables

        /// <summary>
        /// A file qualifies only if it is controlled and online and not excluded from the solution.
        /// vaultFile is whatever IsFileControlledAndOnline produced, even when the exclusion check
        /// returns false.
        /// </summary>
        private static bool ValidForFile(string file,
                                         out VaultClientFile vaultFile)
        {
            if (Vault.Instance.IsFileControlledAndOnline(file, out vaultFile))
            {
                if (Solution.Instance.IsFileExcluded(file))
                    return false;

                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when nothing controllable is selected, the client refresh fails, or the
        /// dialog is cancelled. It returns true otherwise, including when the user declines the
        /// editor warning and when a solution reload ends the run early. Every return after
        /// GuiSetBusy is paired with GuiSetUnBusy.
        /// </summary>
        public bool GetLatestVersion(bool forceDialogShow)
        {
            _getErrorOccurred = false;

            // If nothing selected OR if started with only a project selection we get nothing.
            if (null == _selection.RecursiveControllableFileSelection
                || 0 == _selection.RecursiveControllableFileSelection.Count)
            {
                return false;
            }

            // Set the wait cursor for the duration of this operation.
            VaultVsipClient.Instance.GuiSetBusy();

            // Refresh the client instance to prevent the repository from changing
            // while we're part-way through the getLatest/project rebuilds
            if (!Vault.Instance.CI.Refresh())
            {
                // Unbusy must be done here because the try/finally that normally does it has not
                // been entered yet.
                VaultVsipClient.Instance.GuiSetUnBusy();
                return false;
            }

            // Add all selected files to our list
            Dictionary<string, VaultClientFile> allFilesToGet = new Dictionary<string, VaultClientFile>(
                StringComparer.Create(CultureInfo.CurrentCulture, true));
            // allFilesToGet maps disk paths, compared case-insensitively in the current culture,
            // to repository files. Selected files that fail ValidForFile or repeat an earlier path
            // are dropped.
            VaultClientFile vaultFile;
            foreach (string file in _selection.RecursiveControllableFileSelection)
            {
                if (ValidForFile(file, out vaultFile)
                    && !allFilesToGet.ContainsKey(file))
                {
                    allFilesToGet.Add(file, vaultFile);
                }
            }
            
            #region Handle Prompt
            ControlledProject cp;

            // The options start from the stored user settings. An overwrite prompt callback is
            // attached only when PromptForOverwrite is set, and the dialog can replace these
            // values later.
            VaultGetOptions opts = new VaultGetOptions(
                (MakeWritableType)Vault.Instance.CI.UserOptions.GetInt("MakeWritable"),
                (SetFileTimeType)Vault.Instance.CI.UserOptions.GetInt("FileTime"),
                (MergeType)Vault.Instance.CI.UserOptions.GetInt("Merge"),
                (PerformDeletionsType)Vault.Instance.CI.UserOptions.GetInt("DeleteLocally"),
                Vault.Instance.CI.UserOptions.GetBool("PromptForOverwrite") ? new GuiPromptForOverwriteCallback(Vault.Instance.GCI.PromptForOverwrite) : null);

            // Becomes true once any explicit node maps to a repository folder: a project root adds
            // the project's folder, a project folder node adds that folder's repository path, and
            // the solution node adds the solution folder. The same prefixes drive the pre-delete
            // step below, and a node whose lookup throws is logged and contributes nothing.
            bool repositoryDeletionsLegal=false;
            foreach (VSITEMSELECTION vsis in _selection.ExplicitNodeSelection)
            {
                   if (!Solution.IsSolutionHierarchy(vsis.pHier))
                    {
                        try
                        {
                            cp = ControlledProject.Manager.Get(vsis.pHier);
                            if (null != cp)
                            {
                                if (vsis.itemid == VSConstants.VSITEMID_ROOT)
                                {
                                    opts.AddRepositoryDeletionPathPrefix(cp.RepositoryFolderPath);
                                    repositoryDeletionsLegal=true;
                                }
                                else
                                {
                                    string folder = cp.Project.GetNodeFolder(vsis.itemid);
                                    if (!String.IsNullOrEmpty(folder))
                                    {
                                        opts.AddRepositoryDeletionPathPrefix(cp.GetRepositoryFolderPath(folder));
                                        repositoryDeletionsLegal=true;
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log.WriteLine_Urgent(e, "Trying to determine if we should enable the repository deletion option.");
                        }
                    }
                    else if (ControlledSolution.Exists)
                    {
                        opts.AddRepositoryDeletionPathPrefix(ControlledSolution.Instance.RepositoryFolderPath);
                        repositoryDeletionsLegal=true;
                    }
            }

            bool showInDialog = Vault.Instance.CI.UserOptions.GetBool("ShowGetLatestFile");
            bool recurseSetting = Vault.Instance.CI.UserOptions.GetBool("Recursive");
            bool showDialog = showInDialog || forceDialogShow;
            // This condition is equivalent to showDialog, which already includes forceDialogShow.
            if (forceDialogShow || showDialog)
            {
                // A solution selection uses the solution folder. Otherwise the root starts as the
                // first file's directory and is replaced by GetCommonRoot's result only when that
                // is shorter. For example, with files under C:\s\a and C:\s\b, the root starts as
                // C:\s\a, and a blank common root falls back to the solution folder and stops the
                // loop.
                string commonRoot;
                if (_selection.SolutionIsSelected)
                {
                    commonRoot = Solution.Instance.DiskFolderPath;
                }
                else
                {
                    commonRoot = null;
                    foreach (KeyValuePair<string, VaultClientFile> pair in allFilesToGet)
                    {
                        if (commonRoot == null)
                        {
                            commonRoot = System.IO.Path.GetDirectoryName(pair.Key);
                            continue;
                        }
                        string tmpRoot = FilePathUtil.GetCommonRoot(commonRoot, pair.Key);
                        if (Misc.stringIsBlank(tmpRoot))
                        {
                            commonRoot = Solution.Instance.DiskFolderPath;
                            break;
                        }
                        if (tmpRoot.Length < commonRoot.Length)
                        {
                            commonRoot = tmpRoot;
                        }
                    }
                }
                
                // The dialog's folder root and initial folder selection are both commonRoot, and
                // single-folder selection is hidden.
                Hashtable dictParams = new Hashtable();
                dictParams.Add(FormGetLatestVersion.Properties.DisplayGetLatestFilesDialog, true);
                dictParams.Add(FormGetLatestVersion.Properties.FolderSelectRoot, commonRoot);
                dictParams.Add(FormGetLatestVersion.Properties.FolderSelect, commonRoot);

                // Without any deletion prefix, the deletion choice is fixed to
                // ON_VaultClientSettings_Silently and hidden from the user.
                if(!repositoryDeletionsLegal)
                {
                    dictParams.Add(FormGetLatestVersion.Properties.RepositoryDeletionOption, PerformDeletionsType.ON_VaultClientSettings_Silently);
                    dictParams.Add(FormGetLatestVersion.Properties.ShowRepositoryDeletionOption, false);
                }
                else
                {
                    dictParams.Add(FormGetLatestVersion.Properties.RepositoryDeletionOption, opts.PeformDeletions);
                    dictParams.Add(FormGetLatestVersion.Properties.ShowRepositoryDeletionOption, true);
                }
                dictParams.Add(FormGetLatestVersion.Properties.FolderSelectRecurse, recurseSetting);
                dictParams.Add(FormGetLatestVersion.Properties.ShowSingleFolderSelection, false);
                // The dialog stores the inverse of ShowGetLatestFile, so the value is negated
                // going in and coming back.
                dictParams.Add(FormGetLatestVersion.Properties.InverseShowFile, !showInDialog);
                dictParams.Add(FormGetLatestVersion.Properties.FileTimeOption, opts.FileTimeOption);
                dictParams.Add(FormGetLatestVersion.Properties.MergeStrategy, opts.MergeOption);
                dictParams.Add(FormGetLatestVersion.Properties.MakeWritableOnGet, opts.WriteOption);
                dictParams.Add(FormGetLatestVersion.Properties.ShowOverwriteDialog, opts.PromptOption);

                Hashtable dictReturn;
                // A cancelled dialog aborts the run with no files fetched.
                if (DialogResult.OK != ((GUIClientInstance)Vault.Instance.GCI).InvokeDialog(typeof(FormGetLatestVersion), dictParams, out dictReturn))
                {
                    VaultVsipClient.Instance.GuiSetUnBusy();
                    return false;
                }

                // The casts expect the dialog to return every key it was given with the same
                // types. The returned values overwrite the options built from the user settings.
                bool newShowInDialog = !((bool)dictReturn[FormGetLatestVersion.Properties.InverseShowFile]);
                opts.WriteOption = (MakeWritableType)dictReturn[FormGetLatestVersion.Properties.MakeWritableOnGet];
                opts.FileTimeOption = (SetFileTimeType)dictReturn[FormGetLatestVersion.Properties.FileTimeOption];
                opts.MergeOption = (MergeType)dictReturn[FormGetLatestVersion.Properties.MergeStrategy];
                opts.PeformDeletions = (PerformDeletionsType)dictReturn[FormGetLatestVersion.Properties.RepositoryDeletionOption];
                opts.SetPromptData((bool)dictReturn[FormGetLatestVersion.Properties.ShowOverwriteDialog] ? new GuiPromptForOverwriteCallback(Vault.Instance.GCI.PromptForOverwrite) : null);

                // The server-side setting is saved only when the user toggled the show-file
                // choice.
                if (newShowInDialog != showInDialog)
                {
                    Vault.Instance.CI.UserOptions.SetBool("ShowGetLatestFile", newShowInDialog);
                    Vault.Instance.CI.UserOptions.SaveToServer();
                }
            }

            #endregion

            #region Project/Solution File Handling

            try
            {
                // Error messages are queued from here and released in the finally block, so
                // failures during the fetch are shown together.
                VaultVsipClient.Instance.ProjectGetErrorOccurred = false;
                ((GUIClientInstance)Vault.Instance.GCI).BeginQueueingErrorMessages();
                
                // Emit message - START Multiple Files
                Vault.Instance.CI.EmitMessage(new ProgressMessageGetLatestVersionBeginMultipleFiles());

                // Rebuilt on every run, so entries from an earlier get never trigger reloads.
                _projectsToGet = new Dictionary<string, GetProjectOrSolutionFileState>(StringComparer.InvariantCultureIgnoreCase);

                // Prepare solution (if it is selected and not pending add)
                if (ControlledSolution.Exists && ControlledSolution.Instance.IsLive
                    && allFilesToGet.ContainsKey(Solution.Instance.FilePath))
                {
                    // The solution file joins the first phase only when the controlled solution
                    // exists, is live, and its .sln path is among the selected files. It is then
                    // removed from allFilesToGet so it is not fetched twice.
                    VaultClientFile file = Vault.Instance.CI.Repository.Root.FindFileRecursive(
                        ControlledSolution.Instance.RepositoryFilePath);
                    GetProjectOrSolutionFileState newState = new GetProjectOrSolutionFileState(ControlledSolution.Instance, file);
                    _projectsToGet.Add(Solution.Instance.FilePath, newState);

                    // Remove the solution file from the list of things to get - it is retrieved separately from the rest of the files.
                    allFilesToGet.Remove(Solution.Instance.FilePath);
                }
      
                // Holds the live controlled projects that are refreshed after both phases. Any
                // project that is reopened is removed from it first.
                List<ControlledProject> originalProjects = new List<ControlledProject>();

                // Prepare projects (if they are selected and not pending add)
                foreach(IVsHierarchy hierarchy in _selection.RecursiveControllableProjectSelection)
                {
                    ControlledProject controlledProject = ControlledProject.Manager.Get(hierarchy);
                    if (null != controlledProject
                        && controlledProject.IsLive && !controlledProject.IsPendingAdd)
                    {
                        // Keep track of original project instances - persists through .vssscc file
                        // changes. We need this so that we can properly reload projects that change.
                        originalProjects.Add(controlledProject);

                        // A project file found in the repository tree joins the first phase. The
                        // file is removed from allFilesToGet even when it was not found, so it is
                        // never fetched with the remainder.
                        if (controlledProject.Project.HasProjectFile)
                        {
                            // Normal projects have a project file
                            VaultClientFile projectFile = Vault.Instance.CI.Repository.Root.FindFileRecursive(controlledProject.RepositoryFilePath);
                            if (projectFile != null)
                            {
                                GetProjectOrSolutionFileState newState = new GetProjectOrSolutionFileState(controlledProject, projectFile);
                                _projectsToGet.Add(controlledProject.Project.FilePath, newState);
                            }

                            allFilesToGet.Remove(controlledProject.Project.FilePath);
                        }
                        else
                        {
                            // Web sites do not have project files - go ahead and add them to the list.
                            VaultClientFolder folder = controlledProject.RepositoryFolder;
                            // A web site has no project file, so every file under its repository
                            // folder is added to the remainder. Each file is keyed by its working
                            // filename, and blank names or paths already listed are skipped.
                            VsipUtility.Assert(null != folder, "Couldn't find web site's VaultClientFolder: " + controlledProject.RepositoryFolderPath);

                            VaultClientFileColl allfolderfiles = new VaultClientFileColl();
                            folder.GetFilesRecursive(Vault.Instance.CI.TreeCache, ref allfolderfiles);
                            foreach (VaultClientFile file in allfolderfiles)
                            {
                                string repositoryPath = Vault.Instance.CI.GetWorkingFilename(file);
                                if (!String.IsNullOrEmpty(repositoryPath)
                                    && !allFilesToGet.ContainsKey(repositoryPath))
                                    allFilesToGet.Add(repositoryPath, file);
                            }
                        }
                    }
                }

                bool changesAreOk = true;

                if (allFilesToGet.Count > 0)
                {
                    // Check to see if any files on the list are already
                    // loaded within a common code editor not designed to
                    // allow updates from disk.
                    IVsRunningDocumentTable rdt = null;
                    // A failure to obtain the running document table is kept only for the log
                    // message below. It does not stop the get.
                    Exception exc = null;
                    try
                    {
                        rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
                    }
                    catch (Exception e)
                    {
                        exc = e;
                    }
                    if (null != rdt)
                    {
                        List<string> olist = new List<string>();
                        string sLower;
                        bool bRunning;
                        bool bChangeControlled;
                        foreach (KeyValuePair<string, VaultClientFile> pair in allFilesToGet)
                        {
                            // Only .rc files are checked, compared in lower case. A file is listed
                            // when it is open in an editor and not under file change control.
                            sLower = pair.Key.ToLowerInvariant();
                            if (sLower.EndsWith(".rc"))
                            {
                                // It's a file we know to be a problem if it's open in the IDE.
                                SccProviderService.GetRunningDocAndFileChgCtrlStateInfo(
                                    rdt, pair.Key, out bRunning, out bChangeControlled);
                                if (bRunning && !bChangeControlled)
                                 {
                                    olist.Add(pair.Key);
                                 }
                            }
                        }

                        // Show the list of resource editors and say that the user
                        // should close them first.
                        if (olist.Count > 0)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.AppendFormat("The following files are open in an editor which does not support dynamic reloading:{0}", Environment.NewLine);
                            foreach (string s in olist)
                            {
                                sb.AppendFormat("{0},{1}", s, Environment.NewLine);
                            }
                            // Trims the comma and newline after the last entry. For example, a.rc
                            // and b.rc give the header line, then "a.rc," and "b.rc" on separate
                            // lines.
                            sb.Length -= string.Format(",{0}", Environment.NewLine).Length;
                            string s2 = sb.ToString();

                            VaultVsipClient.Instance.WriteToOutputPane(true, s2);
                            Logger.Log.WriteLine("VSIP IDE", s2);

                            int promptresult = VsShellUtilities.ShowMessageBox(VaultVsipClient.Instance,
                                string.Format("This GET operation will change files on disk which are currently open in an an editor which does not support dynamic reloading from disk.  To avoid losing any changes, it is recommended to close all editors before proceeding with the GET.{0}{0}Do you still wish to proceed with this GET?", Environment.NewLine),
                                "Warning : Some files are open in editors which do not support dynamic reloading.",
                                OLEMSGICON.OLEMSGICON_WARNING,
                                OLEMSGBUTTON.OLEMSGBUTTON_YESNO,
                                OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
                            // Any result other than 6 leaves changesAreOk false. Deletions and
                            // both fetch phases are then skipped, but the end message is still
                            // emitted and the method returns true.
                            changesAreOk = (6 == promptresult);
                        }
                    }
                    else
                    {
                        // With no running document table the editor check is skipped, only a log
                        // line is written, and the get proceeds.
                        Logger.Log.WriteLine(null, string.Format("The Running Documents Table service was not found.  Skipping File Change Editor Check.{0}",
                            (null != exc) ? string.Format("Exception: {0}", exc.Message) : ""));
                    }
                }

                if (changesAreOk)
                {
                    #region Pre-Delete
                    try
                    {
                        // For each deletion prefix, pending server namespace changes are applied
                        // and then local deletions use the chosen deletion mode. A single try
                        // wraps the loop, so one failure is logged and skips the remaining
                        // prefixes without stopping the fetch.
                        foreach (string repoPath in opts.RepositoryDeletionPathPrefixes)
                        {
                            Vault.Instance.CI.PerformPendingServerNamespaceChanges(repoPath);
                            Vault.Instance.CI.PerformPendingLocalDeletions(repoPath, opts.PeformDeletions);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Log.WriteLine_Urgent(e, "Performing server namespace changes or deletes.");
                    }
                    #endregion Pre-Delete

                    #region Get Projects first

                    // The first phase fetches the solution and project files before any other
                    // file, so a changed project can be reopened before its contents are fetched.
                    if (_projectsToGet.Count > 0)
                    {
                        // Count
                        VaultClientFile[] filesToGetForProjects = new VaultClientFile[_projectsToGet.Count];

                        // Gather files and signal that we know we may be writing to these files
                        int i = 0;
                        // IgnoreChanges is called for each entry before the request is scheduled.
                        // The finally block restores every entry even if scheduling or waiting
                        // throws.
                        try
                        {
                            foreach (KeyValuePair<string, GetProjectOrSolutionFileState> pair in _projectsToGet)
                            {
                                pair.Value.IgnoreChanges();
                                filesToGetForProjects[i++] = pair.Value.VaultFile;
                            }

                            // Get files
                            AsyncGetRequest request = new AsyncGetRequest(filesToGetForProjects, new AsyncGetRequest.WorkingFileUpdatedDelegate(SolutionOrProjectFileChanged),
                                new AsyncGetRequest.GetFilesCompleteDelegate(GetFilesComplete), opts, null);
                            request.ShowCountInStatusBar = false;
                            // The event is created before Schedule because GetFilesComplete sets
                            // it. WaitOne then blocks this thread until that callback runs.
                            _getCompleteEvent = new AutoResetEvent(false);
                            AsyncGet.Schedule(request);

                            // Wait for the getLatest to finish.
                            _getCompleteEvent.WaitOne();
                        }
                        finally
                        {
                            // Restore the file change signal
                            foreach (KeyValuePair<string, GetProjectOrSolutionFileState> pair in _projectsToGet)
                            {
                                pair.Value.StopIgnoringChanges();
                            }
                        }

                        // Reload any projects which have changed on disk
                        foreach (KeyValuePair<string, GetProjectOrSolutionFileState> pair in _projectsToGet)
                        {
                            // A changed solution starts a solution get with the same options and
                            // reloads the solution, then returns at once. The finally block still
                            // runs, but the remaining files, the end message, the error dialog and
                            // the final client refresh are skipped.
                            if (pair.Value.FileChanged)
                            {
                                if (pair.Value.CSOP is ControlledSolution)
                                {
                                    VaultVsipClient.Instance.BeginSolutionGetLatest(opts);
                                    Solution.Instance.Reload();
                                    return true; // We're done
                                }
                                else
                                {
                                    // A changed project leaves originalProjects and has its
                                    // current files removed from the remainder before it is
                                    // reopened by its disk path. The reopened project's own get is
                                    // left to BeginProjectGetLatest.
                                    ControlledProject cp2 = (ControlledProject)pair.Value.CSOP;

                                    // Remove this project's files from the list of remaining files to retrieve, because
                                    // we're about to close this project and re-open it.
                                    originalProjects.Remove(cp2);
                                    IList<string> fn = cp2.Project.GetFiles(false); // get the project's current disk files
                                    foreach (string s in fn)
                                    {
                                        allFilesToGet.Remove(s);
                                    }
                                    VaultVsipClient.Instance.BeginProjectGetLatest(opts);
                                    Project.ReOpen(pair.Key);
                                }
                            }
                        }
                    }

                    #endregion

                    // The second phase fetches every file still listed, without a file-updated
                    // callback.
                    if (allFilesToGet.Count > 0)
                    {
                        #region Remainder
                        // Count
                        VaultClientFile[] remainder = new VaultClientFile[allFilesToGet.Count];
                        // The remainder array has exactly allFilesToGet.Count slots, so CopyTo
                        // fills it completely.
                        allFilesToGet.Values.CopyTo(remainder, 0);

                        // Get remainder
                        _getCompleteEvent = new AutoResetEvent(false);
                        // All running documents are registered with FileChangeManager for the
                        // duration of this fetch. Clear in the finally block undoes that even when
                        // the wait throws.
                        FileChangeManager.Instance.AddAllRunningDocuments();

                        try
                        {
                            AsyncGetRequest request = new AsyncGetRequest(remainder,
                                null, new AsyncGetRequest.GetFilesCompleteDelegate(GetFilesComplete), opts, null);
                            request.ShowCountInStatusBar = false;
                            AsyncGet.Schedule(request);

                            // Wait for the getLatest to finish.
                            _getCompleteEvent.WaitOne();
                        }
                        finally
                        {
                            FileChangeManager.Instance.Clear();
                        }

                        // For any changed files, make sure the glyphs are updated
                        Dictionary<IVsHierarchy, ControlledProject> projectsToUpdate = new Dictionary<IVsHierarchy, ControlledProject>();
                        // Builds a set of projects, keyed by UI-thread hierarchy, that contain any
                        // requested file, whether or not it changed. This way each project's
                        // glyphs are refreshed once.
                        foreach (KeyValuePair<string, VaultClientFile> pair in allFilesToGet)
                        {
                            List<ControlledSolutionOrProject> csPs = ControlledProject.Manager.GetControlledProjectsContainingFile(pair.Key);
                            foreach (ControlledSolutionOrProject csp in csPs)
                            {
                                if (csp is ControlledProject)
                                {
                                    ControlledProject cp1 = (ControlledProject)csp;
                                    if (!projectsToUpdate.ContainsKey(cp1.Project.UIThreadHierarchy))
                                    {
                                        projectsToUpdate.Add(cp1.Project.UIThreadHierarchy, cp1);
                                    }
                                }
                            }
                        }

                        // Refresh all glyphs as needed
                        foreach (KeyValuePair<IVsHierarchy, ControlledProject> pair in projectsToUpdate)
                        {
                            pair.Value.RefreshAllGlypsh();
                        }
                        #endregion
                    }

                    // Update Projects in memory
                    foreach (ControlledProject cp1 in originalProjects)
                    {
                        // Refreshes the in-memory state of projects that were fetched but not
                        // reopened.
                        cp1.Project.Refresh();
                    }
                }
                // Emit message - END Multiple files
                Vault.Instance.CI.EmitMessage(new ProgressMessageGetLatestVersionEndMultipleFiles());
            }
            finally
            {
                // Queued messages are released only when no solution get is in progress. The busy
                // cursor is always cleared, including on the early return after a solution reload.
                if (!VaultVsipClient.Instance.GettingLatestSolution)
                {
                    // Show all messages that we may have queued up.
                    ((GUIClientInstance)Vault.Instance.GCI).EndQueueingErrorMessages();
                }

                VaultVsipClient.Instance.GuiSetUnBusy();
            }

            // The dialog appears if either this command's requests or a project get reported an
            // error.
            if (_getErrorOccurred || VaultVsipClient.Instance.ProjectGetErrorOccurred)
            {
                // Tell the user about any exceptions in a dialog
                VaultVsipClient.Instance.ShowGetErrorDialog();
            }

            // Refresh the client side cache.
            Vault.Instance.CI.Refresh();
            
            #endregion

            // true means the get ran or was declined at the editor warning, not that every file
            // was fetched.
            return true;
        }

        /// <summary>
        /// Runs for each solution or project file the first-phase get writes. A disk path missing
        /// from _projectsToGet is logged and otherwise ignored, so that file is never reloaded.
        /// </summary>
        private void SolutionOrProjectFileChanged(WorkingFileUpdatedEvent e)
        {
            GetProjectOrSolutionFileState fstate;
            _projectsToGet.TryGetValue(e.DiskFileName, out fstate);
            if (null == fstate)
            {
                Logger.Log.WriteLine_Urgent(
                    "Failed to find {0} in list of pending solution/project file retrievals.", e.DiskFileName);
            }
            else
            {
                fstate.FileChanged = true;
            }
        }

        /// <summary>
        /// Completion callback for both phases. Any exception is logged and recorded, and the event
        /// is set in finally, so the waiting thread is released even when logging throws.
        /// </summary>
        private void GetFilesComplete(object state, Exception ex)
		{
            try
            {
                if (null != ex)
                {
                    Logger.Log.WriteLine_Urgent(ex, "In VaultCommandGetLatest.GetFilesComplete()");
                    _getErrorOccurred = true;
                }
            }
            finally
            {
                _getCompleteEvent.Set();
            }
        }
    }
}
