/*
 * Unshelve makes three passes over the items that AnalyzeItemsForUnshelve returns. The first pass
 * works out where each item lands on disk, asks the user for a folder when none can be found, and
 * sets the checkout, baseline and complication flags. Between the passes, the flagged files are
 * checked out as one batch. The last pass writes file content and checks every other change
 * against the refreshed tree and against a snapshot of the changes already pending. New pending
 * changes are gathered and appended in one step. The shelveset's comment and bug links then go to
 * the commit dialog, the shelveset may be deleted, and every outcome is shown in
 * FormUnshelveResults.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Runtime.InteropServices;
using System.Web.Services;
using Microsoft.Win32;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultClientPresentationLib.Properties;

namespace VaultClientPresentationLib
{
    public partial class GUIClientInstance : IDisposable
    {
        /// <summary>
        /// Restores a shelveset into the local copy and re-queues its changes as pending changes.
        /// It returns false only when the user cancels a dialog or declines to continue after a
        /// failed checkout; otherwise it returns true, even if some items failed. Per-item problems
        /// are reported as UnshelveResult rows rather than thrown. The local bContinue tracks
        /// whether every item went through cleanly, and only then may the shelveset be
        /// auto-deleted.
        /// </summary>
        public bool Unshelve(ShelvesetDetails ssDetails, ChangeSetItemColl csic, ShelvesetItem[] items, bool bAutoDelete, SetFileTimeType sfttUnshelveTimestamp)
        {
            // SetBusy is paired with SetUnBusy in the finally block, so every early return false
            // still restores the UI state.
            SetBusy();
            // The status text is set before the slow tree refresh, so the user sees that work has
            // started. On every exit path the finally block replaces it with Ready, including
            // early returns and exceptions.
            SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
            try
            {
                // The tree cache is refreshed first because every later check compares against it:
                // existing objects, working folders and baselines.
                _clientInstance.Refresh();

                // bContinue starts false if the shelveset is partially blocked or the caller
                // passed fewer items than the shelveset holds. A partial unshelve therefore never
                // auto-deletes the shelveset.
                bool bContinue = ((!ssDetails.ContentsPartiallyBlocked) && (items.Length == ssDetails.Items.Length));
                // This timestamp applies to baseline gets. Unshelved content instead uses the
                // caller's sfttUnshelveTimestamp.
                SetFileTimeType sfttTimestamp = (SetFileTimeType)_clientInstance.UserOptions.GetInt("FileTime");
                // RequireCheckOut is read once and used in three places: it is passed to
                // AnalyzeItemsForUnshelve below, it drives DoCheckOut in the first pass, and it
                // gates the checkout batch after that pass. If the option changes while the method
                // runs, the change has no effect on this run.
                bool bRequireCheckout = _clientInstance.UserOptions.GetBool("RequireCheckOut");
                // Every later loop walks uia in this same order, so this array decides the order
                // of folder prompts, backups, checkouts, disk writes and result rows. The first
                // pass writes its decisions into each UnshelveItem (HasWorkingFolder,
                // NonWorkingFolderPath, DoCheckOut, RollbackBaseline, IsDiskFileModified,
                // ComplicationFound), and the later passes act on them. The passes must therefore
                // keep their order.
                UnshelveItem[] uia = _clientInstance.AnalyzeItemsForUnshelve(csic, items, bRequireCheckout);

                // Each call gets a fresh GUID-named temp root, so concurrent or repeated unshelves
                // never share scratch space. Adds with no local folder are parked under this root.
                string sAddOpsTempPath = Path.Combine(Path.GetTempPath(), "UnshelveAddOps" + Guid.NewGuid().ToString());
                if (!Directory.Exists(sAddOpsTempPath))
                {
                    // Nothing in this method deletes this root. Files parked in its per-item
                    // subfolders stay on disk after the results dialog closes, and the pending
                    // adds built from them point there.
                    Directory.CreateDirectory(sAddOpsTempPath);
                }

                // The results are collected in processing order and shown in the final dialog.
                // Backup notices from the first pass come before the per-item results.
                ArrayList arrayListResults = new ArrayList();

                // First pass: resolve a local folder for every item and set its checkout, baseline
                // and complication flags. Nothing on disk is changed here except backup renames
                // for adds and the creation of folders.
                foreach (UnshelveItem ui in uia)
                {
                    #region check for complications
                    // Any complication already reported by AnalyzeItemsForUnshelve blocks
                    // auto-delete.
                    if (ui.ComplicationFound == true)
                    {
                        // Only complications that are already set when the item enters this loop
                        // clear bContinue at this point. Complications that this pass sets further
                        // down for the same item do not change bContinue here.
                        bContinue = false;
                    }
                    #endregion

                    #region find wf
                    // An item needs a folder lookup here only if it has no repository object or no
                    // known working folder.
                    if (ui.VaultObject == null || !ui.HasWorkingFolder)
                    {
                        // Adds are placed in the next region. Undelete, obliterate and rollback
                        // only pend a change and never need local files.
                        if ((ui.TransType != UnshelveItem.TransactionType.Add)
                            && (ui.TransType != UnshelveItem.TransactionType.Undelete)
                            && (ui.TransType != UnshelveItem.TransactionType.Obliterate)
                            && !(ui.CSItem is ChangeSetItem_Rollback))
                        {
                            // An item with no repository object skips the lookup and goes straight
                            // to the folder prompt below, keyed on its shelved repository path.
                            if (ui.VaultObject != null)
                            {
                                #region from manager wfoot:  get WF to default WF
                                // For a file, a working folder may be inherited from a parent even
                                // when the item was not flagged as having one.
                                if (ui.VaultObject is VaultClientFile)
                                {
                                    // A non-null result overrides the HasWorkingFolder flag from
                                    // analysis. A null result sends the item to the prompt below,
                                    // unless its transaction type is exempt from the complication.
                                    WorkingFolder wf = ClientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                    if (wf != null)
                                    {
                                        ui.HasWorkingFolder = true;
                                        // Despite its name, NonWorkingFolderPath holds the local
                                        // target folder whether or not that folder is a working
                                        // folder. The content pass writes into it, and the add
                                        // step builds the local path of the new pending add from
                                        // it.
                                        ui.NonWorkingFolderPath = wf.GetLocalFolderPath();

                                        #region Determine if checkout is necessary, and if complications exist.
                                        // The status is read before any get, so it reflects the
                                        // user's current disk state.
                                        WorkingFolderFileStatus wffs = wf.GetStatus(((VaultClientFile)ui.VaultObject));

                                        // Only a modify can ask for a checkout. The other
                                        // transaction types that reach this block never set
                                        // DoCheckOut here, though they can still get the baseline
                                        // and complication flags below.
                                        if (ui.TransType == UnshelveItem.TransactionType.Modify)
                                        {
                                            if (bRequireCheckout == true)
                                            {
                                                // These statuses mean the file is not already
                                                // checked out by this user. With RequireCheckOut on,
                                                // a modify must check it out before its content is
                                                // unshelved.
                                                if (wffs == WorkingFolderFileStatus.Current
                                                    || wffs == WorkingFolderFileStatus.NotInWorkingFolder
                                                    || wffs == WorkingFolderFileStatus.NotManaged
                                                    || wffs == WorkingFolderFileStatus.ObsoleteAndCheckedOutOther
                                                    || wffs == WorkingFolderFileStatus.LatestNotInWorkingFolder)
                                                {
                                                    // DoCheckOut is only a request at this point. The
                                                    // checkout itself happens in the batch after this
                                                    // pass, and only if the user confirms that dialog.
                                                    ui.DoCheckOut = true;
                                                }
                                            }
                                        }
                                        // When the file is missing on disk, the shelved baseline
                                        // version is fetched before the shelved content is
                                        // applied.
                                        if (!wf.Exists((VaultClientFile)ui.VaultObject))
                                        {
                                            // A missing disk file has no local edits to lose, so
                                            // this alone is not a complication. It only makes the
                                            // content pass fetch the shelved base version before
                                            // writing the shelved content.
                                            ui.RollbackBaseline = true;
                                        }
                                        // The disk file is unmodified but sits on a different
                                        // version than the one the shelved change was based on.
                                        // The baseline must be rolled back first, and this counts
                                        // as a complication.
                                        if (!wf.IsModified((VaultClientFile)ui.VaultObject) && wf.GetBaselineVersion((VaultClientFile)ui.VaultObject) != ui.SItem.ObjVerId)
                                        {
                                            // Example: the shelved change was made against
                                            // ObjVerId 5, but the untouched local file has
                                            // baseline 7. The content pass fetches version 5 first
                                            // and then applies the shelved content on top of it.
                                            // The mismatch also counts as a complication.
                                            ui.RollbackBaseline = true;
                                            ui.ComplicationFound = true;
                                        }
                                        // The user has local edits that the unshelve would
                                        // overwrite. This item later triggers the overwrite
                                        // prompt.
                                        if (wf.IsModified((VaultClientFile)ui.VaultObject)
                                            && wf.Exists((VaultClientFile)ui.VaultObject))
                                        {
                                            // Both conditions are needed. A modified status for a
                                            // file that is no longer on disk has no edits to
                                            // protect, and that case is covered by the
                                            // missing-file rollback above.
                                            ui.IsDiskFileModified = true;
                                            ui.ComplicationFound = true;
                                        }
                                        #endregion
                                    }
                                    else  // No working folder
                                    {
                                        // No working folder means the file content has nowhere
                                        // natural to land, so it is a complication, except for
                                        // obliterate and undelete.
                                        ui.HasWorkingFolder = false;
                                        if (ui.TransType != UnshelveItem.TransactionType.Obliterate
                                            && ui.TransType != UnshelveItem.TransactionType.Undelete)
                                        {
                                            ui.ComplicationFound = true;
                                        }
                                    }
                                }
                                else // Vault folder
                                {
                                    // Folders get no checkout, baseline or complication flags.
                                    // Only the local folder location is recorded, and a folder
                                    // with no working folder goes on to the prompt below.
                                    WorkingFolder wf = ClientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                    if (wf != null)
                                    {
                                        ui.HasWorkingFolder = true;
                                        ui.NonWorkingFolderPath = wf.GetLocalFolderPath();
                                    }
                                    else  // No working folder
                                    {
                                        ui.HasWorkingFolder = false;
                                    }
                                }
                                #endregion
                            }  // if (ui.VaultObject != null)
                            // Still no working folder, so the user is asked to pick one.
                            if (!ui.HasWorkingFolder)
                            {
                                #region choose WF
                                #region Get RepositoryPath
                                // For a file, the dialog is keyed on its parent folder, because
                                // working folders are set on folders. The shelved path is used
                                // when the object no longer exists.
                                string sRepositoryPath = "";
                                if (ui.VaultObject != null)
                                {
                                    if (ui.VaultObject is VaultClientFile)
                                    {
                                        // Example: for $/proj/src/a.cs the dialog is offered
                                        // $/proj/src, so binding a working folder there covers
                                        // every file in that folder, not just this one.
                                        sRepositoryPath = ((VaultClientFile)ui.VaultObject).Parent.FullPath;
                                    }
                                    else
                                    {
                                        sRepositoryPath = ui.VaultObject.FullPath;
                                    }
                                }
                                else
                                {
                                    // With no tree object there is no parent to ask, so the
                                    // shelved RepositoryPath is passed to the dialog unchanged.
                                    sRepositoryPath = ui.SItem.RepositoryPath;
                                }
                                #endregion

                                // The stray second semicolons are empty statements.
                                Hashtable htIn = new Hashtable(); ;
                                Hashtable htOut = new Hashtable(); ;

                                // ForceNonWF is true when the object is missing from the tree. No
                                // working folder can be bound to a path that does not exist.
                                htIn.Add(FormSetWorkingFolderUnshelve.Properties.ForceNonWF, ui.VaultObject == null);
                                // The same repository path string is bound below if the user
                                // chooses to set a working folder, so the dialog and the binding
                                // always refer to the same folder.
                                htIn.Add(FormSetWorkingFolderUnshelve.Properties.RepositoryPath, sRepositoryPath);

                                // These are declared outside the do-while so that the values from
                                // the last, accepted round are still in scope for the binding step
                                // after the loop.
                                bool bSetWorkingFolder;
                                string sFolderPath;
                                bool bValid;
                                // The dialog repeats until the chosen path has no component
                                // matching a reserved client folder name. Cancel aborts the whole
                                // unshelve and returns false.
                                do
                                {
                                    // htIn is reused unchanged on every retry, so after a rejected
                                    // path the dialog reopens with the same repository path and
                                    // the same ForceNonWF setting.
                                    DialogResult DialogRes = InvokeDialog(typeof(FormSetWorkingFolderUnshelve), htIn, out htOut);
                                    if (DialogRes == DialogResult.Cancel)
                                    {
                                        // Returning inside the try still runs the finally block,
                                        // which clears the busy state. Work already done for
                                        // earlier items stays in place: backup renames, created
                                        // folders and working-folder bindings. Nothing from this
                                        // run is pended.
                                        return false;
                                    }
                                    // After OK, both output keys must be present. A missing
                                    // SetWorkingFolder entry would make this unboxing cast throw,
                                    // and a missing FolderPath would make the Split below throw.
                                    bSetWorkingFolder = (bool)htOut[FormSetWorkingFolderUnshelve.Properties.SetWorkingFolder];
                                    sFolderPath = (string)htOut[FormSetWorkingFolderUnshelve.Properties.FolderPath];

                                    #region Validate the folder path
                                    string[] saInvalidPaths = new string[] {WorkingFolder.HiddenFolderName,
                                                                            WorkingFolder.BackupFolderName};
                                    // Each path component is compared case-insensitively. For
                                    // example, C:\x\<BackupFolderName>\y is rejected, but a
                                    // component that only contains the name as a substring is
                                    // accepted.
                                    string[] sa = sFolderPath.Split(System.IO.Path.DirectorySeparatorChar);
                                    // bValid is reset at the start of each round, so a rejection
                                    // from an earlier round does not carry over to a corrected
                                    // path.
                                    bValid = true;
                                    foreach (string sTmp in sa)
                                    {
                                        foreach (string sInvalid in saInvalidPaths)
                                        {
                                            // Both sides are lowercased with the current culture
                                            // before the comparison, and only whole components are
                                            // compared.
                                            if (sTmp.ToLower() == sInvalid.ToLower())
                                            {
                                                // This builds a space-separated list of both
                                                // reserved names for the message.
                                                string sInvalidFolders = string.Empty;
                                                foreach (string sInval in saInvalidPaths)
                                                {
                                                    // Example: with two reserved names A and B, the list
                                                    // becomes "A B " with a trailing space, and it is
                                                    // inserted unchanged into the message format.
                                                    sInvalidFolders += sInval + " ";
                                                }
                                                ShowMessageBox(string.Format(Resources.DialogStrings.GetString("SetWorkingFolder_InvalidFolder"), sInvalidFolders), VaultLib.Brander.CompanyWithProductName);
                                                // The user keeps being re-prompted until the path is
                                                // valid. The message may show once for every
                                                // offending component.
                                                bValid = false;
                                            }
                                        }
                                    }
                                    #endregion
                                }
                                while (!bValid);

                                // If the user chose to bind a working folder, it is set in the
                                // tree cache and the flags are re-evaluated against it. Otherwise
                                // the path is used only as a one-off target.
                                if (bSetWorkingFolder)
                                {
                                    // For a file, the bound path is its parent folder, so later
                                    // items in the same folder find this binding through their own
                                    // GetWorkingFolder lookups in this pass and skip the prompt.
                                    _clientInstance.TreeCache.SetWorkingFolder(sRepositoryPath, sFolderPath);

                                    #region from manager wfoot:  get WF to new WF
                                    // This repeats the checkout and complication evaluation from
                                    // above for the newly bound folder.
                                    WorkingFolder wf = null;
                                    // The working folder is fetched again after the binding, so
                                    // the checks below run against the folder the user has just
                                    // chosen rather than against the earlier empty result.
                                    if ((ui.VaultObject is VaultClientFolder))
                                    {
                                        wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                    }
                                    else
                                    {
                                        // This branch assumes VaultObject is a file.
                                        // GetWorkingFolder is expected to be non-null here because
                                        // the folder was just set.
                                        wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);

                                        #region Determine if checkout is necessary, and if complications exist.
                                        WorkingFolderFileStatus wffs = wf.GetStatus(((VaultClientFile)ui.VaultObject));

                                        if (ui.TransType == UnshelveItem.TransactionType.Modify)
                                        {
                                            if (bRequireCheckout == true)
                                            {
                                                if (wffs == WorkingFolderFileStatus.Current
                                                    || wffs == WorkingFolderFileStatus.NotInWorkingFolder
                                                    || wffs == WorkingFolderFileStatus.NotManaged
                                                    || wffs == WorkingFolderFileStatus.ObsoleteAndCheckedOutOther
                                                    || wffs == WorkingFolderFileStatus.LatestNotInWorkingFolder)
                                                {
                                                    ui.DoCheckOut = true;
                                                }
                                            }
                                        }
                                        // In a newly chosen folder the file may not exist yet. In
                                        // that case this flag makes the content pass fetch the
                                        // shelved base version before writing the shelved content.
                                        if (!wf.Exists((VaultClientFile)ui.VaultObject))
                                        {
                                            ui.RollbackBaseline = true;
                                        }
                                        // This is the same baseline test as in the first lookup.
                                        // It compares the new folder's recorded baseline with the
                                        // version the shelved change was based on, and a mismatch
                                        // is a complication.
                                        if (!wf.IsModified((VaultClientFile)ui.VaultObject) && wf.GetBaselineVersion((VaultClientFile)ui.VaultObject) != ui.SItem.ObjVerId)
                                        {
                                            ui.RollbackBaseline = true;
                                            ui.ComplicationFound = true;
                                        }
                                        if (wf.IsModified((VaultClientFile)ui.VaultObject)
                                            && wf.Exists((VaultClientFile)ui.VaultObject))
                                        {
                                            // Local edits already present in the newly chosen
                                            // folder lead to the overwrite prompt in the content
                                            // pass, just as they do for an existing working
                                            // folder.
                                            ui.IsDiskFileModified = true;
                                            ui.ComplicationFound = true;
                                        }
                                        #endregion
                                    }
                                    // Folders also reach this point, so the reset applies to
                                    // whichever lookup succeeded. A null result skips the reset.
                                    if (wf != null)
                                    {
                                        // Resetting the ghost-folder timestamp forces the next
                                        // ghost-folder refresh to rescan the new folder.
                                        wf.LastGhostFolderUpdate = VaultLib.VaultDateTime.MinValue.GetDateTime();
                                    }
                                    #endregion

                                    // The refresh is requested for the item's own repository path.
                                    // For a file, that is the file path, while the binding was
                                    // made on its parent folder.
                                    NotifyGhostFolderRefreshNeeded(ui.VaultObject.FullPath);
                                    // From here on the item counts as being in a working folder.
                                    // The checkout batch may include it, and its gets take the
                                    // working-folder route instead of the non-working-folder
                                    // route.
                                    ui.HasWorkingFolder = true;
                                    ui.NonWorkingFolderPath = sFolderPath;
                                }
                                else
                                {
                                    // Without a binding, HasWorkingFolder stays false. The
                                    // checkout batch therefore skips the item, and the content
                                    // pass fetches into this folder through GetToNonWorkingFolder.
                                    ui.NonWorkingFolderPath = sFolderPath;
                                }
                                #endregion
                            }
                        }
                    }
                    #endregion
                    #region find folder for create items (add file/folder)
                    // Second step for adds: choose where the new file or folder will live locally
                    // and back up anything that would be overwritten. Create-folder items need no
                    // local content.
                    if (ui.TransType == UnshelveItem.TransactionType.Add && !(ui.CSItem is ChangeSetItem_CreateFolder))
                    {
                        #region get folder and leafname to pend under for add items
                        // sReposLocation is the parent repository folder, sReposFile is the full
                        // repository path, and sNewLocalFilename is the leaf name placed on disk.
                        string sReposLocation = "";
                        string sReposFile = "";
                        string sNewLocalFilename = "";
                        // bFolder decides below whether an existing local folder or an existing
                        // local file is moved aside to make room.
                        bool bFolder = false;

                        if (ui.CSItem is ChangeSetItem_AddFile)
                        {
                            // Example: for $/proj/new/a.cs, sReposLocation is $/proj/new,
                            // sReposFile is the full path, and sNewLocalFilename is a.cs.
                            sReposLocation = VaultLib.RepositoryPath.GetFolder(((ChangeSetItem_AddFile)ui.CSItem).RepositoryPath);
                            sReposFile = ((ChangeSetItem_AddFile)ui.CSItem).RepositoryPath;
                            sNewLocalFilename = VaultLib.RepositoryPath.GetLeafName(sReposFile);
                            bFolder = false;
                        }
                        else
                        {
                            // An add that is neither an AddFolder nor an AddPartialFolder reaches
                            // this point as well. It leaves both repository paths empty.
                            bFolder = true;
                            if (ui.CSItem is ChangeSetItem_AddFolder)
                            {
                                sReposLocation = VaultLib.RepositoryPath.GetFolder(((ChangeSetItem_AddFolder)ui.CSItem).RepositoryPath);
                                sReposFile = ((ChangeSetItem_AddFolder)ui.CSItem).RepositoryPath;
                            }
                            else if (ui.CSItem is ChangeSetItem_AddPartialFolder)
                            {
                                sReposLocation = VaultLib.RepositoryPath.GetFolder(((ChangeSetItem_AddPartialFolder)ui.CSItem).RepositoryPath);
                                sReposFile = ((ChangeSetItem_AddPartialFolder)ui.CSItem).RepositoryPath;
                            }
                            // For a folder add, the leaf of its path is the folder's own name.
                            // That name is what may collide with an existing local folder below.
                            sNewLocalFilename = VaultLib.RepositoryPath.GetLeafName(sReposFile);
                        }
                        #endregion

                        #region find working folder by checking before and after repospath
                        string sLocalFolderPath = null;

                        #region get WF for repos parent folder
                        {
                            // The first choice is the working folder of the parent, if that parent
                            // already exists in the repository.
                            string sRepos = VaultLib.RepositoryPath.GetFolder(sReposFile);

                            // sRepos equals sReposLocation here. The lookup succeeds only if the
                            // parent is already in the tree cache, which was refreshed at the
                            // start of the method.
                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sRepos);
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                                else
                                {
                                    // A parent without a working folder is treated the same as a
                                    // missing parent, so the ancestor walk below still runs.
                                    sLocalFolderPath = null;
                                }
                            }
                        }
                        #endregion

                        // If the parent does not exist yet, the code walks up the path looking for
                        // an ancestor that another item in this same shelveset adds or creates.
                        // The new item lands under the local folder of that ancestor's parent.
                        if (sLocalFolderPath == null)
                        {
                            #region check before
                            // bContinue2 only records that the walk found a local folder. It is
                            // separate from the outer bContinue and does not affect auto-delete.
                            bool bContinue2 = false;
                            // The walk starts at the item's own parent. An AddFolder or
                            // CreateFolder for that parent within this shelveset is therefore the
                            // first match tried.
                            string sReposTest = sReposLocation;
                            string sLocalFolderPathTest = null;
                            // The walk stops at a match or after "$" (the root) has been tested.
                            while (bContinue2 == false && sReposTest != null)
                            {
                                // Every item in the shelveset is scanned at each level, so the
                                // cost is the number of levels times the number of items. Only
                                // AddFolder and CreateFolder items can match.
                                foreach (UnshelveItem tuia in uia)
                                {
                                    if (((tuia.CSItem is ChangeSetItem_AddFolder
                                                            && VaultLib.RepositoryPath.AreEqual(((ChangeSetItem_AddFolder)tuia.CSItem).RepositoryPath, sReposTest))
                                            || (tuia.CSItem is ChangeSetItem_CreateFolder
                                                            && VaultLib.RepositoryPath.AreEqual(((ChangeSetItem_CreateFolder)tuia.CSItem).RepositoryPath, sReposTest))))
                                    {
                                        // The match is an ancestor that this unshelve will create.
                                        // Its own parent must already be in the tree and have a
                                        // working folder for a local path to be derived from it.
                                        string sFindFolderPath = VaultLib.RepositoryPath.GetFolder(sReposTest);
                                        VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sFindFolderPath);
                                        if (vcf != null)
                                        {
                                            WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                            if (wf == null)
                                            {
                                                // Here the ancestor's parent has no working folder.
                                                // The scan of this level stops, and the walk moves
                                                // one level higher.
                                                break;
                                            }
                                            // The remaining relative path is appended to the
                                            // ancestor's local folder. For example, with
                                            // sFindFolderPath "$/a", sReposLocation "$/a/b/c" and
                                            // a local folder C:\w, the result is C:\w\b\c.
                                            sLocalFolderPathTest = Path.Combine(wf.GetLocalFolderPath(), sReposLocation.Substring(sFindFolderPath.Length + 1).Replace('/', Path.DirectorySeparatorChar));
                                            bContinue2 = true;
                                            // This break leaves only the foreach. The while
                                            // condition then ends the walk, because bContinue2 is
                                            // now true.
                                            break;
                                        }
                                    }
                                }
                                if (!bContinue2)
                                {
                                    // Example: starting from $/a/b, the levels tried are $/a/b,
                                    // $/a and $. After $ fails, sReposTest becomes null and the
                                    // walk gives up.
                                    if (sReposTest == "$")
                                    {
                                        sReposTest = null;
                                        // After the last level, sLocalFolderPath stays null, so
                                        // the item is sent to its own folder under the temp root
                                        // below.
                                        break;
                                    }
                                    else
                                    {
                                        sReposTest = VaultLib.RepositoryPath.GetFolder(sReposTest);
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                sLocalFolderPath = sLocalFolderPathTest;
                            }
                            #endregion
                        }
                        #endregion

                        #region set NonWF folder
                        // When no local folder can be derived, the item gets its own GUID-named
                        // folder under the temp root, so adds from the shelveset never collide
                        // with each other.
                        if (sLocalFolderPath == null)
                        {
                            // Example: an add whose parent cannot be resolved lands in a folder
                            // such as the system temp path, then UnshelveAddOps plus a GUID, then
                            // UnshelveItem plus a GUID. Two adds with the same file name therefore
                            // get separate folders.
                            string sSafeSpot = Path.Combine(sAddOpsTempPath, "UnshelveItem" + Guid.NewGuid().ToString());
                            if (!Directory.Exists(sSafeSpot))
                            {
                                Directory.CreateDirectory(sSafeSpot);
                            }
                            // HasWorkingFolder is left as it was on this path. The content pass
                            // then writes the new file into this folder, and the add step builds
                            // the pending add's local path from it.
                            ui.NonWorkingFolderPath = sSafeSpot;
                        }
                        else
                        {
                            // This marks the item as being in a working folder. The add step later
                            // builds the new pending add's local file path from
                            // NonWorkingFolderPath, so that value must be the real target folder.
                            ui.HasWorkingFolder = true;
                            ui.NonWorkingFolderPath = sLocalFolderPath;

                            // The derived folder may not exist yet when it comes from an ancestor
                            // that is added in this unshelve.
                            if (!Directory.Exists(sLocalFolderPath))
                            {
                                // CreateDirectory creates every missing level, so a path such as
                                // C:\w\b\c, derived from the ancestor walk, appears in one call.
                                Directory.CreateDirectory(sLocalFolderPath);
                            }
                            // The unshelved file or folder will be written to this path, so
                            // anything already there is renamed before the content pass runs.
                            string sLocalFilepath = Path.Combine(sLocalFolderPath, sNewLocalFilename);

                            // The suffix counter starts at 0 and increments until the name is
                            // free. For example, foo.cs becomes foo.cs_unshelve_bak0, or
                            // foo.cs_unshelve_bak1 if bak0 is taken.
                            int iCount = 0;
                            string sBackupFilename = sNewLocalFilename + "_unshelve_bak" + iCount;

                            if (bFolder)
                            {
                                // Only an entry of the same kind is checked: a folder add looks
                                // for an existing folder, and a file add looks for an existing
                                // file.
                                if (Directory.Exists(sLocalFilepath))
                                {
                                    while (Directory.Exists(Path.Combine(sLocalFolderPath, sBackupFilename)))
                                    {
                                        ++iCount;
                                        sBackupFilename = sNewLocalFilename + "_unshelve_bak" + iCount;
                                    }
                                    // The existing local folder is moved aside rather than merged,
                                    // so the unshelved content never mixes with it.
                                    Directory.Move(sLocalFilepath, Path.Combine(sLocalFolderPath, sBackupFilename));
                                    // This row is marked as not an error. It does not turn red in
                                    // the results dialog and does not clear bContinue, so a backup
                                    // alone never blocks auto-delete.
                                    arrayListResults.Add(new UnshelveResult(sNewLocalFilename, "Existing folder " + sNewLocalFilename + " renamed to " + sBackupFilename + " to avoid being overwritten by unshelved folder of the same name."
                                                                    , sLocalFolderPath, false));
                                }
                            }
                            else
                            {
                                if (File.Exists(sLocalFilepath))
                                {
                                    while (File.Exists(Path.Combine(sLocalFolderPath, sBackupFilename)))
                                    {
                                        ++iCount;
                                        sBackupFilename = sNewLocalFilename + "_unshelve_bak" + iCount;
                                    }
                                    // File.Move keeps the user's bytes under the backup name in
                                    // the same folder. The content pass later writes the unshelved
                                    // file under the original name.
                                    File.Move(sLocalFilepath, Path.Combine(sLocalFolderPath, sBackupFilename));
                                    arrayListResults.Add(new UnshelveResult(sNewLocalFilename, "Existing file " + sNewLocalFilename + " renamed to " + sBackupFilename + " to avoid being overwritten by unshelved file of the same name."
                                                                    , sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                    }
                    #endregion
                }

                // ExclusiveLocks chooses between checkout mode 2 (exclusive) and mode 1.
                bool bLocksEnabled = _clientInstance.UserOptions.GetBool("ExclusiveLocks");

                #region checkout check non multi operations
                // Checkouts are batched behind a single dialog and happen before any content is
                // written. If the dialog is cancelled, no checkouts happen, but the unshelve still
                // continues.
                if (bRequireCheckout)
                {
                    // In this method, DoCheckOut is only set for file objects. The loops below
                    // rely on that when they cast VaultObject to VaultClientFile.
                    ArrayList a = new ArrayList();
                    foreach (UnshelveItem ui in uia)
                    {
                        // Only items with a working folder can be checked out. Items in
                        // non-working folders are skipped.
                        if (ui.DoCheckOut && ui.HasWorkingFolder)
                        {
                            a.Add(ui);
                        }
                    }
                    if (a.Count > 0)
                    {
                        Hashtable htIn = new Hashtable();
                        Hashtable htOut = new Hashtable();

                        // The dialog gets a typed UnshelveItem array built from the ArrayList,
                        // listing every file that is about to be checked out.
                        htIn.Add(FormCheckOutUnshelve.Properties.UnshelveItems, (UnshelveItem[])a.ToArray(typeof(UnshelveItem)));
                        DialogResult d = InvokeDialog(typeof(FormCheckOutUnshelve), htIn, out htOut);
                        if (d == DialogResult.OK)
                        {
                            // The one comment typed in the dialog is shared by every checkout in
                            // the batch.
                            string sCheckoutComment = (string)htOut[FormCheckOutUnshelve.Properties.CheckoutComment];

                            foreach (UnshelveItem ui in a)
                            {
                                // A per-file copy is needed so that forcing exclusive mode for one
                                // non-mergeable file does not carry over to the next file in the
                                // loop.
                                bool bLocksEnabledB = bLocksEnabled;
                                // Files that cannot be merged are always checked out exclusively,
                                // whatever the user option says.
                                if (!_clientInstance.TreeCache.IsMergeable((VaultClientFile)ui.VaultObject))
                                {
                                    bLocksEnabledB = true;
                                }

                                // Each file is checked out with its own call, in uia order. If a
                                // file fails partway through, the files before it stay checked
                                // out.
                                VaultLib.VaultResponseItem[] vgra = _clientInstance.CheckOut((VaultClientFile)ui.VaultObject,
                                    (bLocksEnabledB) ? ((byte)2) : ((byte)1), sCheckoutComment);

                                // Only the first response is inspected, because one file was
                                // requested. A failure blocks auto-delete, and answering No aborts
                                // the unshelve.
                                if (vgra[0].Status != 0)
                                {
                                    bContinue = false;
                                    DialogResult Result = ShowOnOwnerThread(_dialogOwner, delegate { return MessageBox.Show("Check out failed for " + ui.VaultObject.FullPath + ".  Continue unshelve operation?", "Checkout failed", MessageBoxButtons.YesNo); });
                                    if (Result == DialogResult.No)
                                    {
                                        // Answering No returns false. Earlier checkouts, backups
                                        // and created folders stay in place, but no shelved
                                        // content has been written yet and nothing has been
                                        // pended.
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                #endregion

                // csiControl collects the new pending changes and appends them once at the end.
                // arrayListCSI is a snapshot of the pending changes taken before this unshelve,
                // used for duplicate checks.
                ChangeSetItemColl csiControl = new ChangeSetItemColl();
                // The snapshot is taken once, and new changes go into csiControl, not into this
                // list. As a result, two identical changes within the same shelveset are never
                // compared with each other. Only changes that were already pending before this
                // call count as duplicates.
                ArrayList arrayListCSI = new ArrayList(ClientInstance.InternalChangeSet_GetItems(false));

                // Third pass. Items that carry file content (adds and edits) are fetched and
                // written to disk; the else branch pends content-free operations (renames, moves,
                // deletes, undeletes, obliterates, branches ...).
                foreach (UnshelveItem ui in uia)
                {
                    // Rollback and create-folder items are excluded even when their transaction
                    // type is Add or Modify. They fall through to the else branch, where they are
                    // only pended and no content is fetched.
                    if ((ui.TransType == UnshelveItem.TransactionType.Add || ui.TransType == UnshelveItem.TransactionType.Modify)
                         && !(ui.CSItem is ChangeSetItem_CreateFolder)
                         && !(ui.CSItem is ChangeSetItem_Rollback))
                    {
                        // result holds the single content row for this item. For adds, the rows
                        // about pending are added separately after it.
                        UnshelveResult result = null;

                        string sFilenameForResults = "";
                        if (ui.TransType == UnshelveItem.TransactionType.Add
                            && ui.CSItem is ChangeSetItem_AddFolder)
                        {
                            // Add-folder paths are named by their folder name; everything else is
                            // named by its leaf.
                            sFilenameForResults = VaultLib.RepositoryPath.GetFolderName(ui.SItem.RepositoryPath);
                        }
                        else
                        {
                            // Example: for $/proj/src/a.cs, the row is named a.cs.
                            sFilenameForResults = VaultLib.RepositoryPath.GetLeafName(ui.SItem.RepositoryPath);
                        }

                        string sResultsString = "";

                        // This holds a single null slot so the pend-edit check below can tell
                        // whether any get response was produced.
                        VaultGetResponse[] vgra = new VaultGetResponse[1] { null };

                        // An unmodified shelved item is checked out only, with no comment. It
                        // still goes through the unshelve below.
                        if (ui.CSItem is ChangeSetItem_Unmodified)
                        {
                            // This uses the same lock choice as the checkout batch: a file that
                            // cannot be merged is always checked out with the exclusive mode
                            // value.
                            bool bLocksEnabledB = bLocksEnabled;
                            if (!_clientInstance.TreeCache.IsMergeable((VaultClientFile)ui.VaultObject))
                            {
                                bLocksEnabledB = true;
                            }
                            // The responses from this checkout are not inspected. A failure here
                            // adds no row and does not clear bContinue.
                            _clientInstance.CheckOut((VaultClientFile)ui.VaultObject, (bLocksEnabledB) ? ((byte)2) : ((byte)1), string.Empty);
                        }

                        // The shelved baseline version is fetched first, so the shelved content
                        // applies on top of the version it was made against.
                        if (ui.RollbackBaseline)
                        {
                            try
                            {
                                // A copy is made with ObjVerID set to the shelved base version, so
                                // the cached tree object is not changed.
                                VaultClientFile vcf = new VaultClientFile((VaultClientFile)ui.VaultObject);
                                vcf.ObjVerID = ui.SItem.ObjVerId;
                                if (ui.HasWorkingFolder)
                                {
                                    // The baseline get uses the user's FileTime option, makes the
                                    // file read-write and does no merge. The shelved content then
                                    // gets the caller's timestamp option in the Unshelve call.
                                    _clientInstance.Get(vcf, false, MakeWritableType.FileGetReadWrite, sfttTimestamp, MergeType.None, null);
                                }
                                else
                                {
                                    // The non-working-folder get needs both the repository parent
                                    // path and the local target, which is the folder chosen or
                                    // derived in the first pass.
                                    _clientInstance.GetToNonWorkingFolder(vcf, false, true, MakeWritableType.FileGetReadWrite, sfttTimestamp, vcf.Parent.FullPath, ui.NonWorkingFolderPath, null);
                                }
                                if (ui.HasWorkingFolder)
                                {
                                    // The target is re-read after the get, because the get may
                                    // have settled the working-folder path.
                                    ui.NonWorkingFolderPath = _clientInstance.GetWorkingFolder(vcf).GetLocalFolderPath();
                                }
                                // Unshelve writes the shelved content on top of the baseline just
                                // fetched. Its response array is kept in vgra and used later by
                                // the step that pends the edit.
                                vgra = _clientInstance.Unshelve(ui, false, MakeWritableType.FileGetReadWrite, sfttUnshelveTimestamp, MergeType.None);
                                sResultsString = ui.SItem.RepositoryPath + " unshelved to " + ui.NonWorkingFolderPath + ".";
                                result = new UnshelveResult(sFilenameForResults, sResultsString, ui.NonWorkingFolderPath, false);
                            }
                            catch (GetLatestVersionFailedException ex)
                            {
                                // Only GetLatestVersionFailedException becomes an error row. Any
                                // other exception leaves the method through the finally block: no
                                // results dialog is shown, and none of the collected pending
                                // changes are appended.
                                sResultsString = ui.SItem.RepositoryPath + " not unshelved.  Exception thrown during get:  " + ex.Message;
                                result = new UnshelveResult(sFilenameForResults, sResultsString, ui.NonWorkingFolderPath, true);
                                bContinue = false;
                            }
                        }

                        #region file modified dialog
                        // The user has local edits. They are prompted to overwrite them or keep
                        // them, and Cancel aborts the whole unshelve.
                        if (ui.IsDiskFileModified)
                        {
                            Hashtable htFormGetPromptIn = new Hashtable();
                            Hashtable htFormGetPromptOut = new Hashtable();
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.GCI, this);
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.IsUnshelve, true);
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.Merge, MergeType.None);
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.WF, ClientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject));
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.File, (VaultClientFile)ui.VaultObject);
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.NewFilename, "");
                            // OrigFilename is the user's local file: the working folder path plus
                            // the object's name. In this method, IsDiskFileModified is only set
                            // after a working folder was found, so these unguarded
                            // GetWorkingFolder calls have a folder to return.
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.OrigFilename, Path.Combine(_clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject).GetLocalFolderPath(), ui.VaultObject.Name));
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.ShelvesetDetails, ssDetails);
                            htFormGetPromptIn.Add(FormGetPrompt.Properties.ShelvesetItem, ui.SItem);

                            DialogResult d = InvokeDialog(typeof(FormGetPrompt), htFormGetPromptIn, out htFormGetPromptOut);
                            if (d == DialogResult.OK)
                            {
                                MergeType mt = (MergeType)htFormGetPromptOut[FormGetPrompt.Properties.Merge];
                                // MergeType.None means the user chose to overwrite. This follows
                                // the same baseline-then-unshelve sequence as above.
                                if (mt == MergeType.None)
                                {
                                    try
                                    {
                                        // Choosing to overwrite runs the same baseline get even
                                        // when RollbackBaseline was false. The local edits are
                                        // replaced by the shelved base, and the shelved content is
                                        // then written on top of it.
                                        VaultClientFile vcf = new VaultClientFile((VaultClientFile)ui.VaultObject);
                                        vcf.ObjVerID = ui.SItem.ObjVerId;
                                        if (ui.HasWorkingFolder)
                                        {
                                            _clientInstance.Get(vcf, false, MakeWritableType.FileGetReadWrite, sfttTimestamp, MergeType.None, null);
                                        }
                                        else
                                        {
                                            _clientInstance.GetToNonWorkingFolder(vcf, false, true, MakeWritableType.FileGetReadWrite, sfttTimestamp, vcf.Parent.FullPath, ui.NonWorkingFolderPath, null);
                                        }
                                        // This uses the working folder even when the get went to a
                                        // non-working folder. A null working folder would throw
                                        // here.
                                        ui.NonWorkingFolderPath = _clientInstance.GetWorkingFolder(vcf).GetLocalFolderPath();
                                        vgra = _clientInstance.Unshelve(ui, false, MakeWritableType.FileGetReadWrite, sfttUnshelveTimestamp, MergeType.None);
                                        sResultsString = ui.SItem.RepositoryPath + " unshelved to " + ui.NonWorkingFolderPath + ".";
                                        result = new UnshelveResult(sFilenameForResults, sResultsString, ui.NonWorkingFolderPath, false);
                                    }
                                    catch (GetLatestVersionFailedException ex)
                                    {
                                        sResultsString = ui.SItem.RepositoryPath + " not unshelved.  Exception thrown during get:  " + ex.Message;
                                        result = new UnshelveResult(sFilenameForResults, sResultsString, ui.NonWorkingFolderPath, true);
                                        bContinue = false;
                                    }
                                }
                                else
                                {
                                    // Any other merge choice leaves the local file untouched and
                                    // counts as not unshelved.
                                    sResultsString = ui.SItem.RepositoryPath + " not unshelved.  User chose to not overwrite the working copy.";
                                    // The row is an error because the shelved content was not
                                    // applied. bContinue is cleared, so the shelveset is kept when
                                    // auto-delete was requested.
                                    result = new UnshelveResult(sFilenameForResults, sResultsString, ClientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject).GetLocalFolderPath(),
                                        true);
                                    bContinue = false;
                                }
                            }
                            else
                            {
                                // Cancel returns false at this point. Earlier items may already
                                // have been written and checked out, but csiControl is never
                                // appended, so none of the pending changes gathered in this run
                                // are added.
                                return false;
                            }
                        }
                        #endregion

                        // The plain path applies when neither the baseline step nor the overwrite
                        // prompt already ran the unshelve.
                        if (!ui.RollbackBaseline && !ui.IsDiskFileModified)
                        {
                            #region unshelve this file
                            // NonWorkingFolderPath can still be null for an item that analysis
                            // marked as having a working folder. The first pass only looks up the
                            // folder when that flag is false or the object is missing.
                            if (ui.HasWorkingFolder && ui.NonWorkingFolderPath == null)
                            {
                                ui.NonWorkingFolderPath = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject).GetLocalFolderPath();
                            }
                            // An item with no baseline mismatch and no local edits gets its
                            // shelved content written directly, using the caller's timestamp
                            // option and no merge.
                            vgra = _clientInstance.Unshelve(ui, false, MakeWritableType.FileGetReadWrite, sfttUnshelveTimestamp, MergeType.None);
                            sResultsString = ui.SItem.RepositoryPath + " unshelved to " + ui.NonWorkingFolderPath + ".";
                            result = new UnshelveResult(sFilenameForResults, sResultsString, ui.NonWorkingFolderPath, false);
                            #endregion
                        }
                        // result may still be null here when the overwrite prompt was shown for a
                        // file that also needed a rollback.
                        arrayListResults.Add(result);

                        if (ui.CSItem is ChangeSetItem_AddFile
                            || ui.CSItem is ChangeSetItem_Modified)
                        {
                            // This notifies IDE listeners so that open editors reload the changed
                            // file.
                            _clientInstance.EventEngine.fireEvent(new WorkingFileUpdatedEvent(ui.SItem.Name, ui.SItem.IDEClientRowNum));
                        }

                        #region check and pend
                        // A shelved add is recreated from the local file path that was just
                        // written, and it is pended only if neither the repository nor the
                        // existing pending changes already hold that path.
                        if (ui.CSItem is ChangeSetItem_AddFile)
                        {
                            ChangeSetItem_AddFile csiafOrig = (ChangeSetItem_AddFile)ui.CSItem;
                            string sRepos = VaultLib.RepositoryPath.GetFolder(csiafOrig.RepositoryPath);
                            // sFilename names the rows about pending. sRepos appears only in the
                            // message for an existing object.
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(csiafOrig.RepositoryPath);

                            bool bContinue2 = true;

                            // The local source is the resolved folder plus the shelved item's file
                            // name.
                            ChangeSetItem_AddFile csi = new ChangeSetItem_AddFile(csiafOrig.Time, csiafOrig.Comment, csiafOrig.Properties,
                                Path.Combine(ui.NonWorkingFolderPath, Path.GetFileName(ui.SItem.Name)), csiafOrig.RepositoryPath);

                            // If an object already exists at the add's path, the add would
                            // collide. The file stays on disk but is not pended, and auto-delete
                            // is blocked.
                            VaultClientTreeObject vcf = _clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(csiafOrig.RepositoryPath);
                            if (vcf != null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "An add file operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because the repository path, " + sRepos + " already has an object with that name.", ui.NonWorkingFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else
                            {
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    // The duplicate check uses a case-sensitive path comparison.
                                    if ((currentcsi is ChangeSetItem_AddFile && ((ChangeSetItem_AddFile)currentcsi).RepositoryPath.Equals(csi.RepositoryPath)))
                                    {
                                        arrayListResults.Add(new UnshelveResult(sFilename, "An add file operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because a pending add already exists for the given name and repository path.", ui.NonWorkingFolderPath, true));
                                        bContinue2 = false;
                                        bContinue = false;
                                        break;
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                // The new add is queued in csiControl and only reaches the pending
                                // change set in the single append after this loop.
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(sFilename, "An add file operation was pended for " + csiafOrig.DisplayRepositoryPath + ".", ui.NonWorkingFolderPath, false));
                            }
                        }
                        else if (ui.CSItem is ChangeSetItem_AddFolder)
                        {
                            ChangeSetItem_AddFolder csiafOrig = (ChangeSetItem_AddFolder)ui.CSItem;

                            string sRepos = VaultLib.RepositoryPath.GetFolder(csiafOrig.RepositoryPath);
                            string sFolderName = VaultLib.RepositoryPath.GetFolderName(csiafOrig.RepositoryPath);

                            bool bContinue2 = true;

                            // An add folder is pended only if its parent already exists in the
                            // repository.
                            if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(sRepos) != null)
                            {
                                // DirectoryInfo.Name gives the last segment of the shelved name,
                                // which becomes the local folder name.
                                DirectoryInfo di = new DirectoryInfo(ui.SItem.Name);

                                ChangeSetItem_AddFolder csi = new ChangeSetItem_AddFolder(csiafOrig.Time, csiafOrig.Comment, csiafOrig.Properties,
                                    Path.Combine(ui.NonWorkingFolderPath, di.Name), csiafOrig.RepositoryPath);

                                // The parent is known to exist, so this second lookup only asks
                                // whether the folder itself is already in the repository.
                                VaultClientTreeObject vcf = ClientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(csiafOrig.RepositoryPath);

                                if (vcf != null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because the repository path, " + sRepos + " already has an object with that name.", ui.NonWorkingFolderPath, true));
                                    bContinue2 = false;
                                    bContinue = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_AddFolder)
                                        {
                                            ChangeSetItem_AddFolder currentcsiaf = (ChangeSetItem_AddFolder)currentcsi;
                                            // AddFolder and AddPartialFolder duplicates are
                                            // matched here only on a case-sensitive repository
                                            // path.
                                            if (!currentcsiaf.RepositoryPath.Equals(csi.RepositoryPath))
                                                continue;
                                            arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because a pending add already exists for the given name and repository path.", ui.NonWorkingFolderPath, true));
                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                        else if (currentcsi is ChangeSetItem_AddPartialFolder)
                                        {
                                            ChangeSetItem_AddPartialFolder currentcsiapf = (ChangeSetItem_AddPartialFolder)currentcsi;
                                            if (!currentcsiapf.RepositoryPath.Equals(csi.RepositoryPath))
                                                continue;
                                            arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because a pending add already exists for the given name and repository path.", ui.NonWorkingFolderPath, true));
                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    csiControl.Add(csi);
                                    arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was pended for " + csiafOrig.DisplayRepositoryPath + ".", ui.NonWorkingFolderPath, false));
                                }
                            }
                            else
                            {
                                // A missing parent needs no bContinue2, because nothing was built
                                // to pend. bContinue is still cleared.
                                arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because the repository path, " + sRepos + " could not be found.", ui.NonWorkingFolderPath, true));
                                bContinue = false;
                            }
                        }
                        else if (ui.CSItem is ChangeSetItem_AddPartialFolder)
                        {
                            // A partial-folder add is re-pended as a full add-folder item.
                            ChangeSetItem_AddPartialFolder csiafOrig = (ChangeSetItem_AddPartialFolder)ui.CSItem;

                            string sRepos = VaultLib.RepositoryPath.GetFolder(csiafOrig.RepositoryPath);
                            string sFolderName = VaultLib.RepositoryPath.GetFolderName(csiafOrig.RepositoryPath);
                            bool bContinue2 = true;

                            if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(sRepos) != null)
                            {
                                DirectoryInfo di = new DirectoryInfo(ui.SItem.Name);

                                ChangeSetItem_AddFolder csi = new ChangeSetItem_AddFolder(csiafOrig.Time, csiafOrig.Comment, csiafOrig.Properties,
                                    Path.Combine(ui.NonWorkingFolderPath, di.Name), csiafOrig.RepositoryPath);

                                VaultClientTreeObject vcf = ClientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(csiafOrig.RepositoryPath);

                                if (vcf != null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because the repository path, " + sRepos + " already has an object with that name.", ui.NonWorkingFolderPath, true));
                                    bContinue2 = false;
                                    bContinue = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_AddFolder)
                                        {
                                            ChangeSetItem_AddFolder currentcsiaf = (ChangeSetItem_AddFolder)currentcsi;
                                            // In this branch a duplicate also needs a
                                            // case-insensitive match on the display name.
                                            if (!currentcsiaf.DisplayName.ToLower().Equals(csi.DisplayName.ToLower())
                                                || !currentcsiaf.RepositoryPath.Equals(csi.RepositoryPath))
                                                continue;
                                            arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because a pending add already exists for the given name and repository path.", ui.NonWorkingFolderPath, true));
                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                        else if (currentcsi is ChangeSetItem_AddPartialFolder)
                                        {
                                            ChangeSetItem_AddPartialFolder currentcsiapf = (ChangeSetItem_AddPartialFolder)currentcsi;
                                            // Both checks must pass for a match: the display names
                                            // must be equal ignoring case, and then the repository
                                            // paths must be equal including case.
                                            if (!currentcsiapf.DisplayName.ToLower().Equals(csi.DisplayName.ToLower()))
                                                continue;
                                            if (!currentcsiapf.RepositoryPath.Equals(csi.RepositoryPath))
                                                continue;
                                            arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because a pending add already exists for the given name and repository path.", ui.NonWorkingFolderPath, true));
                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    csiControl.Add(csi);
                                    arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was pended for " + csiafOrig.DisplayRepositoryPath + ".", ui.NonWorkingFolderPath, false));
                                }
                            }
                            else
                            {
                                arrayListResults.Add(new UnshelveResult(sFolderName, "An add folder operation was not pended for " + csiafOrig.DisplayRepositoryPath + ", because the repository path, " + sRepos + " could not be found.", ui.NonWorkingFolderPath, true));
                                bContinue = false;
                            }
                        }
                        else // not an item that requires a pended edit
                        {
                            #region pend the edit
                            // For modified files, the change is pended by rescanning the written
                            // file. The parent plus the path from the get response identify it.
                            if (ui.HasWorkingFolder && ui.VaultObject is VaultClientFile && vgra[0] != null)
                            {
                                // The file path is taken from the File in the get response, not
                                // from ui.VaultObject. The parent folder from the tree scopes the
                                // rescan that records the edit.
                                _clientInstance.UpdateKnownChanges_File(ui.VaultObject.Parent, ((VaultClientFile)(vgra[0].File)).FullPath, true);
                            }
                            #endregion
                        }
                        #endregion
                    }
                    else // nothing to unshelve.  pending changes
                    {
                        #region check rename
                        // A rename is pended only if the object exists, the new name is free, and
                        // no identical pending rename exists.
                        if (ui.CSItem is ChangeSetItem_Rename)
                        {
                            // This is the destination path: the source folder (the shelved item's
                            // repository path, where the object is) plus the new name.
                            string sRepos = VaultLib.RepositoryPath.Combine(VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath), ((ChangeSetItem_Rename)ui.CSItem).NewName);
                            // The row is named with the leaf of the shelved item's name, not with
                            // the stored NewName.
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(ui.SItem.Name);

                            bool bContinue2 = true;

                            // The local folder is looked up only to fill the results row. It plays
                            // no part in whether the rename is pended.
                            string sLocalFolderPath = null;
                            if (ui.VaultObject != null)
                            {
                                WorkingFolder wf = null;
                                if ((ui.VaultObject is VaultClientFolder))
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                }
                                else
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                }
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            // A missing object is reported with no local path and blocks
                            // auto-delete. No destination check is made for it.
                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Rename operation not pended for " + ui.CSItem.DisplayName + ".  No repository object found at that path.",
                                    null, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(sRepos) != null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "A rename operation was not pended for " + ui.CSItem.DisplayName + ", because an item with the new name already exists at the given destination.",
                                    sLocalFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else
                            {
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_Rename)
                                    {
                                        ChangeSetItem_Rename currentcsif = (ChangeSetItem_Rename)currentcsi;
                                        ChangeSetItem_Rename csins = (ChangeSetItem_Rename)ui.CSItem;

                                        // An existing rename counts as a duplicate only if both
                                        // its source and destination match, compared
                                        // case-sensitively.
                                        if (currentcsif.DestReposPath.Equals(csins.DestReposPath)
                                            && currentcsif.SourceReposPath.Equals(csins.SourceReposPath))
                                        {
                                            arrayListResults.Add(new UnshelveResult(sFilename, "A rename operation was not pended for " + ui.CSItem.DisplayName + ", because a pending rename already exists for the given name and repository path.", sLocalFolderPath, true));

                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                // The rename is rebuilt from the shelved item's repository path
                                // together with the stored ObjectID and NewName. It keeps the
                                // stored time, comment and properties.
                                ChangeSetItem_Rename csi = new ChangeSetItem_Rename(ui.CSItem.Time, ui.CSItem.Comment, ui.CSItem.Properties,
                                    ((ChangeSetItem_Rename)((ChangeSetItem_Rename)ui.CSItem)).ObjectID, ui.SItem.RepositoryPath, ((ChangeSetItem_Rename)((ChangeSetItem_Rename)ui.CSItem)).NewName);
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(sFilename, "A rename operation was pended for " + ui.CSItem.DisplayName, sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        #region check move
                        else if (ui.CSItem is ChangeSetItem_Move)
                        {
                            // This is the destination path: the new owner folder plus the current
                            // leaf name.
                            string sRepos = VaultLib.RepositoryPath.Combine(((ChangeSetItem_Move)ui.CSItem).NewOwnerPath, VaultLib.RepositoryPath.GetLeafName(ui.SItem.Name));
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(ui.SItem.Name);

                            bool bContinue2 = true;

                            string sLocalFolderPath = null;
                            if (ui.VaultObject != null)
                            {
                                WorkingFolder wf = null;
                                if ((ui.VaultObject is VaultClientFolder))
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                }
                                else
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                }
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Move operation not pended for " + ui.CSItem.DisplayName + ".  No repository object found at that path.",
                                    null, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(sRepos) != null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "A move operation was not pended for " + ui.CSItem.DisplayName + ", because an item with the new name already exists at the given destination.",
                                    sLocalFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else if (_clientInstance.TreeCache.Repository.Root.FindFolderRecursive(((ChangeSetItem_Move)ui.CSItem).NewOwnerPath) == null)
                            {
                                // The checks run in order: the object must exist, the name must be
                                // free at the destination, the destination folder must exist, and
                                // no identical move may be pending. The first check that fails
                                // decides the message.
                                arrayListResults.Add(new UnshelveResult(sFilename, "A move operation was not pended for " + ui.CSItem.DisplayName + ", because the destination path does not exist in this repository.",
                                    sLocalFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else
                            {
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_Move)
                                    {
                                        ChangeSetItem_Move currentcsif = (ChangeSetItem_Move)currentcsi;
                                        ChangeSetItem_Move csins = (ChangeSetItem_Move)ui.CSItem;
                                        // As with renames, an existing move is a duplicate only if
                                        // both its source and destination paths match, compared
                                        // case-sensitively.
                                        if (currentcsif.DestReposPath.Equals(csins.DestReposPath)
                                            && currentcsif.SourceReposPath.Equals(csins.SourceReposPath))
                                        {
                                            arrayListResults.Add(new UnshelveResult(sFilename, "A move operation was not pended for " + ui.CSItem.DisplayName + ", because a pending move already exists for the given name and repository path.", sLocalFolderPath, true));

                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                ChangeSetItem_Move csi = new ChangeSetItem_Move(ui.CSItem.Time, ui.CSItem.Comment, ui.CSItem.Properties,
                                    ((ChangeSetItem_Move)((ChangeSetItem_Move)ui.CSItem)).ObjectID, ui.SItem.RepositoryPath, ((ChangeSetItem_Move)((ChangeSetItem_Move)ui.CSItem)).NewOwnerPath);
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(sFilename, "A move operation was pended for " + ui.CSItem.DisplayName, sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        #region share branch
                        else if (ui.CSItem is ChangeSetItem_ShareBranch)
                        {
                            // For a share branch, the destination's parent folder must exist, and
                            // the operation is pended from the shelved source path.
                            ChangeSetItem_ShareBranch csi = (ChangeSetItem_ShareBranch)ui.CSItem;
                            // Branch, copy-branch and snapshot rows are named with GetFolderName
                            // of the shelved name, whereas rename and move rows use GetLeafName.
                            string sFilename = VaultLib.RepositoryPath.GetFolderName(ui.SItem.Name);

                            string sLocalFolderPath = null;
                            if (ui.VaultObject != null)
                            {
                                WorkingFolder wf = null;
                                if ((ui.VaultObject is VaultClientFolder))
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                }
                                else
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                }
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            // This branch sets no bContinue2 because the pend step sits inside the
                            // else part.
                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + csi.RepositoryPath + ".  No repository object found at that path.",
                                    null, true));

                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;

                                // For a branch, only the parent of the branch path must exist. The
                                // branch folder itself is created by the operation.
                                if (_clientInstance.TreeCache.Repository.Root.FindFolderRecursive(VaultLib.RepositoryPath.GetFolder(csi.BranchPath)) == null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + csi.RepositoryPath + ".  The destination repository path could not be found:  " + VaultLib.RepositoryPath.GetFolder(csi.BranchPath),
                                        sLocalFolderPath, true));
                                    bContinue2 = false;
                                    bContinue = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_ShareBranch)
                                        {
                                            ChangeSetItem_ShareBranch currentcsib = (ChangeSetItem_ShareBranch)currentcsi;
                                            // Here the duplicate test ignores case. It uses the
                                            // shelved item's Name as the source path, which is the
                                            // same value the rebuilt branch receives below.
                                            if (currentcsib.RepositoryPath.ToLower().Equals(ui.SItem.Name.ToLower())
                                                && currentcsib.BranchPath.ToLower().Equals(csi.BranchPath.ToLower()))
                                            {
                                                arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + currentcsib.DisplayName + ", because a branch operation already exists for that item and destination.", sLocalFolderPath, true));

                                                bContinue2 = false;
                                                bContinue = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    // The branch is rebuilt so that its source path comes from the
                                    // shelveset item rather than the stored change.
                                    ChangeSetItem_ShareBranch newcsi = new ChangeSetItem_ShareBranch(csi.Time, csi.Comment, csi.Properties,
                                         ui.SItem.Name, csi.BranchPath, csi.objVerID, csi.BranchWithOrigModTime);
                                    csiControl.Add(newcsi);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation pended for " + csi.RepositoryPath, sLocalFolderPath, false));
                                }
                            }
                        }
                        else if (ui.CSItem is ChangeSetItem_CopyBranch)
                        {
                            // Copy branches follow the share-branch rules exactly: the object must
                            // exist, the parent of the branch path must exist, and no identical
                            // copy branch may be pending.
                            ChangeSetItem_CopyBranch csi = (ChangeSetItem_CopyBranch)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetFolderName(ui.SItem.Name);

                            string sLocalFolderPath = null;
                            if (ui.VaultObject != null)
                            {
                                WorkingFolder wf = null;
                                if ((ui.VaultObject is VaultClientFolder))
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                }
                                else
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                }
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + csi.RepositoryPath + ".  No repository object found at that path.",
                                    null, true));

                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;

                                if (_clientInstance.TreeCache.Repository.Root.FindFolderRecursive(VaultLib.RepositoryPath.GetFolder(csi.BranchPath)) == null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + csi.RepositoryPath + ".  The destination repository path could not be found:  " + VaultLib.RepositoryPath.GetFolder(csi.BranchPath),
                                        sLocalFolderPath, true));
                                    bContinue2 = false;
                                    bContinue = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_CopyBranch)
                                        {
                                            ChangeSetItem_CopyBranch currentcsib = (ChangeSetItem_CopyBranch)currentcsi;
                                            if (currentcsib.RepositoryPath.ToLower().Equals(ui.SItem.Name.ToLower())
                                                && currentcsib.BranchPath.ToLower().Equals(csi.BranchPath.ToLower()))
                                            {
                                                arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation not pended for " + currentcsib.DisplayName + ", because a branch operation already exists for that item and destination.", sLocalFolderPath, true));

                                                bContinue2 = false;
                                                bContinue = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    ChangeSetItem_CopyBranch newcsi = new ChangeSetItem_CopyBranch(csi.Time, csi.Comment, csi.Properties,
                                                                             ui.SItem.Name, csi.BranchPath, csi.objVerID, csi.BranchWithOrigModTime);
                                    csiControl.Add(newcsi);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Branch operation pended for " + csi.RepositoryPath, sLocalFolderPath, false));
                                }
                            }
                        }
                        else if (ui.CSItem is ChangeSetItem_Snapshot)
                        {
                            // Snapshots follow the branch rules, keyed on SnapshotPath instead of
                            // BranchPath, and are rebuilt with the shelved Name as their source.
                            ChangeSetItem_Snapshot csi = (ChangeSetItem_Snapshot)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetFolderName(ui.SItem.Name);

                            string sLocalFolderPath = null;
                            if (ui.VaultObject != null)
                            {
                                WorkingFolder wf = null;
                                if ((ui.VaultObject is VaultClientFolder))
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFolder)ui.VaultObject);
                                }
                                else
                                {
                                    wf = _clientInstance.GetWorkingFolder((VaultClientFile)ui.VaultObject);
                                }
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Snapshot operation not pended for " + csi.RepositoryPath + ".  No repository object found at that path.",
                                                           null, true));

                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;

                                // A snapshot is validated the same way as a branch: its
                                // destination's parent must exist.
                                if (_clientInstance.TreeCache.Repository.Root.FindFolderRecursive(VaultLib.RepositoryPath.GetFolder(csi.SnapshotPath)) == null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Snapshot operation not pended for " + csi.RepositoryPath + ".  The destination repository path could not be found:  " + VaultLib.RepositoryPath.GetFolder(csi.SnapshotPath),
                                        sLocalFolderPath, true));
                                    bContinue2 = false;
                                    bContinue = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_Snapshot)
                                        {
                                            ChangeSetItem_Snapshot currentcsib = (ChangeSetItem_Snapshot)currentcsi;
                                            if (currentcsib.RepositoryPath.ToLower().Equals(ui.SItem.Name.ToLower())
                                                && currentcsib.SnapshotPath.ToLower().Equals(csi.SnapshotPath.ToLower()))
                                            {
                                                arrayListResults.Add(new UnshelveResult(sFilename, "Snapshot operation not pended for " + currentcsib.DisplayName + ", because a snapshot operation already exists for that item and destination.", sLocalFolderPath, true));

                                                bContinue2 = false;
                                                bContinue = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    ChangeSetItem_Snapshot newcsi = new ChangeSetItem_Snapshot(csi.Time, csi.Comment, csi.Properties,
                                                                             ui.SItem.Name, csi.SnapshotPath, csi.ObjVerID, csi.BranchWithOrigModTime);
                                    csiControl.Add(newcsi);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Snapshot operation pended for " + csi.RepositoryPath, sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                        #region check create folder
                        else if (ui.CSItem is ChangeSetItem_CreateFolder)
                        {
                            // Create-folder rows use GetLeafName of the repository path. The local
                            // path shown is the parent's working folder, if there is one.
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(ui.SItem.RepositoryPath);

                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }


                            // Create folder is refused if anything already exists at the target
                            // path.
                            if (_clientInstance.TreeCache.Repository.Root.FindTreeObjectRecursive(((ChangeSetItem_CreateFolder)ui.CSItem).RepositoryPath) != null)
                            {
                                // Unlike most branches, a missing tree object is expected here; it
                                // is an existing object that is refused. This failure only clears
                                // bContinue, because bContinue2 does not exist yet at this point.
                                arrayListResults.Add(new UnshelveResult(sFilename, "Create folder operation not pended for " + ui.CSItem.DisplayName + ".  An object with that name already exists in the repository.", sLocalFolderPath, true));
                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_CreateFolder)
                                    {
                                        ChangeSetItem_CreateFolder currentcsiaf = (ChangeSetItem_CreateFolder)currentcsi;
                                        // The duplicate test compares the two create-folder paths
                                        // ignoring case.
                                        if (currentcsiaf.RepositoryPath.ToLower().Equals(((ChangeSetItem_CreateFolder)ui.CSItem).RepositoryPath.ToLower()))
                                        {
                                            arrayListResults.Add(new UnshelveResult(sFilename, "Create folder operation not pended for " + ui.CSItem.DisplayName + ".  A create folder operation already exists for that item.", sLocalFolderPath, true));

                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    // The shelved item itself is pended, not a rebuilt copy, so
                                    // its stored paths and properties go in unchanged.
                                    csiControl.Add(ui.CSItem);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Create folder operation pended for " + ui.CSItem.DisplayName, sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                        #region check delete file
                        else if (ui.CSItem is ChangeSetItem_DeleteFile)
                        {
                            ChangeSetItem_DeleteFile csi = (ChangeSetItem_DeleteFile)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(ui.SItem.Name);
                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            // A delete needs the object to exist. The row's local path is the
                            // parent's working folder, which may be null.
                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, csi.DisplayName + " could not be located.  No delete file operation pended.", sLocalFolderPath, true));
                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_DeleteFile)
                                    {
                                        ChangeSetItem_DeleteFile currentcsief = (ChangeSetItem_DeleteFile)currentcsi;
                                        // An existing delete is a duplicate when its repository
                                        // path matches ignoring case.
                                        if (currentcsief.RepositoryPath.ToLower().Equals(csi.RepositoryPath.ToLower()))
                                        {
                                            bContinue2 = false;
                                            bContinue = false;
                                            arrayListResults.Add(new UnshelveResult(sFilename, "Delete file operation not pended for " + csi.DisplayName + ".  A delete file operation already exists for that item.", sLocalFolderPath, true));
                                            break;
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    // The stored delete item is pended as it is, with no rebuilt
                                    // copy.
                                    csiControl.Add(ui.CSItem);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Delete file operation pended for " + ui.CSItem.DisplayName, sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                        #region check delete folder
                        else if (ui.CSItem is ChangeSetItem_DeleteFolder)
                        {
                            // Folder deletes follow the same rules as file deletes, using the
                            // folder item types.
                            ChangeSetItem_DeleteFolder csi = (ChangeSetItem_DeleteFolder)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetFolderName(ui.SItem.Name);
                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }


                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, csi.DisplayName + " could not be located.  No delete folder operation pended.", sLocalFolderPath, true));
                                bContinue = false;
                            }
                            else
                            {
                                bool bContinue2 = true;
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_DeleteFolder)
                                    {
                                        ChangeSetItem_DeleteFolder currentcsief = (ChangeSetItem_DeleteFolder)currentcsi;
                                        if (currentcsief.RepositoryPath.ToLower().Equals(csi.RepositoryPath.ToLower()))
                                        {
                                            bContinue2 = false;
                                            bContinue = false;
                                            arrayListResults.Add(new UnshelveResult(sFilename, "Delete folder operation not pended for " + csi.DisplayName + ".  A delete folder operation already exists for that item.", sLocalFolderPath, true));
                                            break;
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    csiControl.Add(ui.CSItem);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Delete folder operation pended for " + ui.CSItem.DisplayName, sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                        #region check undelete (no checking)
                        else if (ui.CSItem is ChangeSetItem_Undelete)
                        {
                            // Undelete is pended without any validation.
                            ChangeSetItem_Undelete csi = (ChangeSetItem_Undelete)ui.CSItem;

                            // The local folder is looked up only for the results row. An undelete
                            // has no check of its own.
                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            {
                                // bContinue is not changed here, so a pended undelete does not
                                // block auto-delete.
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath),
                                     "Undelete operation pended for " + csi.DisplayName + ".", sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        #region check obliterate (no checking)
                        else if (ui.CSItem is ChangeSetItem_Obliterate)
                        {
                            // Obliterate is pended without any validation.
                            ChangeSetItem_Obliterate csi = (ChangeSetItem_Obliterate)ui.CSItem;

                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            {
                                // Like undelete, a pended obliterate does not block auto-delete.
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath),
                                     "Obliterate operation pended for " + csi.DisplayName + ".", sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        #region check rollback (no checking)
                        else if (ui.CSItem is ChangeSetItem_Rollback)
                        {
                            // Rollback is pended without any validation and has no local folder.
                            ChangeSetItem_Rollback csi = (ChangeSetItem_Rollback)ui.CSItem;

                            {
                                // Rollback items skipped the folder lookup and the content pass,
                                // so no local path is available for the row.
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath),
                                     "Rollback operation pended.", null, false));
                            }
                        }
                        #endregion
                        #region check share
                        else if (ui.CSItem is ChangeSetItem_Share)
                        {
                            ChangeSetItem_Share csi = (ChangeSetItem_Share)ui.CSItem;
                            // The row is named from the share item's own RepositoryPath, while the
                            // local folder comes from the shelved item's parent.
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath);

                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);
                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            bool bContinue2 = true;

                            // A share with no object clears bContinue. bContinue2 stays true but
                            // is only read inside the else branch, so nothing is pended.
                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Share operation not pended for " + csi.DisplayName + ".  No repository object found at that path.",
                                    sLocalFolderPath, true));
                                bContinue = false;
                            }
                            else
                            {
                                // For a share, the destination folder itself must exist.
                                if (_clientInstance.TreeCache.Repository.Root.FindFolderRecursive(csi.NewSharePath) == null)
                                {
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Share operation not pended for " + csi.DisplayName + ".  The destination repository path could not be found: " + csi.NewSharePath,
                                        sLocalFolderPath, true));
                                    bContinue = false;
                                    bContinue2 = false;
                                }
                                else
                                {
                                    foreach (ChangeSetItem currentcsi in arrayListCSI)
                                    {
                                        if (currentcsi is ChangeSetItem_Share)
                                        {
                                            ChangeSetItem_Share currentcsis = (ChangeSetItem_Share)currentcsi;
                                            // The duplicate test lowercases both the source, which
                                            // is the shelved Name, and NewSharePath.
                                            if (currentcsis.RepositoryPath.ToLower().Equals(ui.SItem.Name.ToLower())
                                                && currentcsis.NewSharePath.ToLower().Equals(csi.NewSharePath.ToLower()))
                                            {
                                                arrayListResults.Add(new UnshelveResult(sFilename, "Share operation not pended for " + csi.DisplayName + ", because a share operation already exists for that item and destination.", sLocalFolderPath, true));

                                                bContinue2 = false;
                                                bContinue = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                                if (bContinue2)
                                {
                                    // The share is rebuilt with the stored ObjectID and
                                    // destination, but with the shelved item's Name as the source
                                    // path.
                                    ChangeSetItem_Share newcsi = new ChangeSetItem_Share(csi.Time, csi.Comment, csi.Properties,
                                        csi.ObjectID, ui.SItem.Name, csi.NewSharePath);
                                    csiControl.Add(newcsi);
                                    arrayListResults.Add(new UnshelveResult(sFilename, "Share operation pended for " + ((ChangeSetItem)csi).DisplayName + ".", sLocalFolderPath, false));
                                }
                            }
                        }
                        #endregion
                        #region check pin
                        else if (ui.CSItem is ChangeSetItem_Pin)
                        {
                            bool bContinue2 = true;

                            ChangeSetItem_Pin csi = (ChangeSetItem_Pin)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath);

                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);
                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            // Pin needs the object to exist. The pend step sits outside this
                            // if-else, so bContinue2 carries the failure to it.
                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Pin operation not pended for " + csi.DisplayName + ".  No repository object found at that path.",
                                    sLocalFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else
                            {
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_Pin)
                                    {
                                        ChangeSetItem_Pin currentcsip = (ChangeSetItem_Pin)currentcsi;
                                        // A pin counts as a duplicate only when both the path and
                                        // the pinned version match.
                                        if (currentcsip.RepositoryPath.ToLower().Equals(csi.RepositoryPath.ToLower())
                                            && currentcsip.ObjVerID == csi.ObjVerID)
                                        {
                                            arrayListResults.Add(new UnshelveResult(sFilename, "Pin operation not pended for " + ui.CSItem.DisplayName + ".  A pin operation already exists for that item.", sLocalFolderPath, true));

                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(sFilename, "Pin operation pended for " + csi.DisplayName + ".", sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        #region check unpin
                        else if (ui.CSItem is ChangeSetItem_Unpin)
                        {
                            bool bContinue2 = true;

                            ChangeSetItem_Unpin csi = (ChangeSetItem_Unpin)ui.CSItem;
                            string sFilename = VaultLib.RepositoryPath.GetLeafName(csi.RepositoryPath);

                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);
                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            if (ui.VaultObject == null)
                            {
                                arrayListResults.Add(new UnshelveResult(sFilename, "Unpin operation not pended for " + csi.DisplayName + ".  No repository object found at that path.",
                                    sLocalFolderPath, true));
                                bContinue2 = false;
                                bContinue = false;
                            }
                            else
                            {
                                foreach (ChangeSetItem currentcsi in arrayListCSI)
                                {
                                    if (currentcsi is ChangeSetItem_Unpin)
                                    {
                                        ChangeSetItem_Unpin currentcsiup = (ChangeSetItem_Unpin)currentcsi;
                                        // Example: an existing unpin of $/p/a.cs at ObjVerID 5
                                        // blocks a shelved unpin of $/P/A.cs at 5, but not one at
                                        // 6.
                                        if (currentcsiup.RepositoryPath.ToLower().Equals(csi.RepositoryPath.ToLower())
                                            && currentcsiup.ObjVerID == csi.ObjVerID)
                                        {
                                            arrayListResults.Add(new UnshelveResult(sFilename, "Unpin operation not pended for " + ui.CSItem.DisplayName + ".  An unpin operation already exists for that item.", sLocalFolderPath, true));
                                            bContinue2 = false;
                                            bContinue = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (bContinue2)
                            {
                                csiControl.Add(csi);
                                arrayListResults.Add(new UnshelveResult(sFilename, "Unpin operation pended for " + csi.DisplayName + ".", sLocalFolderPath, false));
                            }
                        }
                        #endregion
                        else
                        {
                            // Change types not handled above are pended as they are. They still
                            // block auto-delete, because their outcome was not checked.
                            csiControl.Add(ui.CSItem);

                            // The local folder only feeds the row, and the row is not an error,
                            // even though bContinue is cleared for this change type.
                            string sReposLocation = VaultLib.RepositoryPath.GetFolder(ui.SItem.RepositoryPath);

                            VaultClientFolder vcf = _clientInstance.TreeCache.Repository.Root.FindFolderRecursive(sReposLocation);
                            string sLocalFolderPath = null;
                            if (vcf != null)
                            {
                                WorkingFolder wf = _clientInstance.GetWorkingFolder(vcf);
                                if (wf != null)
                                {
                                    sLocalFolderPath = wf.GetLocalFolderPath();
                                }
                            }

                            arrayListResults.Add(new UnshelveResult(VaultLib.RepositoryPath.GetLeafName(ui.CSItem.DisplayRepositoryPath), "Change pended for " + ui.CSItem.DisplayRepositoryPath, sLocalFolderPath, false));
                            bContinue = false;
                        }
                    }
                }

                // All pending changes are added in one call, after every per-item check has run.
                _clientInstance.InternalChangeSet_Append(csiControl);

                #region set comments

                // bMadeChange records whether a shelveset comment was applied. Below, it decides
                // whether a shelveset that has only bug IDs resets the comment, and whether the
                // bug info is reset.
                bool bMadeChange = false;
                // An empty comment counts as no comment, and the comment step is skipped.
                if (ssDetails.Comment != null
                    && ssDetails.Comment.Length > 0)
                {
                    string sComment = "";

                    // If another user created the shelveset, their login is prefixed to the
                    // comment. For example, "jdoe:  fix build".
                    if (!_clientInstance.Connection.UserLogin.ToLower().Equals(ssDetails.CreatorLogin.ToLower()))
                    {
                        // The prefix uses CreatorLogin as stored, while the comparison above
                        // ignores case.
                        sComment = ssDetails.CreatorLogin + ":  ";
                    }
                    sComment = sComment + ssDetails.Comment;
                    // The stored comment uses bare LF line breaks, which are converted to the
                    // platform newline for the commit dialog.
                    sComment = sComment.Replace("\n", System.Environment.NewLine);

                    _clientInstance.InternalChangeSet_SetComment(sComment);
                    bMadeChange = true;
                }
                if (ssDetails.BugIds != null
                    && ssDetails.BugIds.Length > 0)
                {
                    string sBugString = "";
                    // The bug IDs are joined with commas. For example, {12, 40} becomes "12,40".
                    foreach (int iBug in ssDetails.BugIds)
                    {
                        sBugString += iBug + ",";
                    }
                    // TrimEnd removes only the final comma, so with one bug ID the string is just
                    // that number.
                    sBugString = sBugString.TrimEnd(new char[] { ',' });
                    _clientInstance.TreeCache.SetCommitDialogBugInfo(sBugString, true, true);

                    // With bug links but no comment, the commit comment is reset.
                    if (!bMadeChange)
                    {
                        _clientInstance.InternalChangeSet_ResetComment();
                    }
                }
                else if (bMadeChange)
                {
                    // The mark-completed flag defaults to true when the option is absent. It is
                    // false only when the option is stored as 0.
                    bool bSet = (_clientInstance == null || _clientInstance.UserOptions == null || !_clientInstance.UserOptions.HasOption("VaultProWorkItemMarkItemCompleted"))
                                || (_clientInstance.UserOptions.GetInt("VaultProWorkItemMarkItemCompleted") != 0);

                    // With a comment but no bug IDs, the bug info is reset. With neither, both the
                    // comment and the bug info are left as they were.
                    _clientInstance.TreeCache.ResetCommitDialogBugInfo(bSet);
                }

                #endregion

                // Auto-delete runs only if every item went through cleanly. Otherwise the results
                // say the shelveset was kept.
                if (bContinue && bAutoDelete == true)
                {
                    // The shelveset is addressed by creator, repository and name. An exception
                    // from this call leaves the method after the pending changes were appended,
                    // and no results dialog is shown.
                    _clientInstance.Connection.DeleteShelveset(ssDetails.CreatorId, ssDetails.RepositoryId, ssDetails.Name);
                    arrayListResults.Add(new UnshelveResult("Shelveset", "Shelveset successfully auto-deleted.", null, false));
                }
                else if (bAutoDelete)
                {
                    // The row for a kept shelveset is an error row, so the results dialog sorts it
                    // among the red rows at the top.
                    arrayListResults.Add(new UnshelveResult("Shelveset", "Shelveset not auto-deleted.", null, true));
                }

                Hashtable htFormUnshelveResultsIn = new Hashtable();
                // The results are passed in collection order, and the dialog sorts them itself
                // with errors first.
                htFormUnshelveResultsIn.Add(FormUnshelveResults.Properties.Results, (UnshelveResult[])arrayListResults.ToArray(typeof(UnshelveResult)));
                htFormUnshelveResultsIn.Add(FormUnshelveResults.Properties.ShelvesetName, ssDetails.Name);
                Hashtable htFakeOut = new Hashtable();
                // The results dialog is informational only, and its output is ignored.
                InvokeDialog(typeof(FormUnshelveResults), htFormUnshelveResultsIn, out htFakeOut);

                // Reaching this point means no dialog was cancelled and no checkout failure was
                // declined, even if many items failed. Callers learn about those failures only
                // from the results dialog.
                return true;
            }
            finally
            {
                SetUnBusy();
                SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
            }
        }

    }
}
