/*
 * Runs a diff for one item chosen from history or given as a local path. It resolves the item to a
 * file or folder in the cached repository tree, asks for diff options, and then takes one of two
 * routes. Folders go to the built-in folder diff when the FolderDiff user option is on. Otherwise
 * the needed versions are downloaded into two temporary folders and an external diff program is
 * launched with both sides. Items given as ItemAtLocalPath use their own local file and Vault path
 * in place of history fields. The busy state and status text set at the start are reset in the
 * finally block on every return.
 */
using System;
using System.IO;
using System.Diagnostics;
using VaultClientOperationsLib;
using VaultLib;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public partial class GUIClientInstance : System.IDisposable
    {
        #region DiffHistorical_SingleItem(bool forceDialogShow, VaultHistoryDiffCommand vhdc)
        /// <summary>
        /// Returns true once a built-in diff is shown or the external diff process has started.
        /// Returns false when an item or version cannot be found, or when a helper such as
        /// GetDiffApp, GetDiffOptions or SetWorkingFolder does not succeed. Any message for the
        /// user is shown before returning. forceDialogShow is passed on to GetDiffOptions.
        /// </summary>
        public bool DiffHistorical_SingleItem(bool forceDialogShow, VaultHistoryDiffCommand vhdc)
        {

            // SetBusy is paired with SetUnBusy in the finally block, so every early return below
            // still clears the busy state.
            SetBusy();
            SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
            try
            {
                string appName;
                string appArgs;

                appName = null;
                appArgs = null;

                // FolderDiff is read once. It decides whether a folder target needs an external
                // diff program, and whether each folder case ends in the built-in viewer or falls
                // through to the download and external launch.
                bool v_withDiffFile = ClientInstance.UserOptions.GetBool("FolderDiff");


                // Only the first item from the command is used. The same object is tested later
                // for ItemAtLocalPath, which is reached by casting through object.
                var tgt = (VaultHistoryItemBase)vhdc.GetItems()[0];
                // The external program is looked up for every case except a folder target with
                // FolderDiff on, which never launches it. For a folder with FolderDiff off, fName
                // stays null when GetDiffApp is called.
                if ((tgt.Type != 1) || !v_withDiffFile)
                {
                    string fName = null;
                    if (tgt.Type == 2)
                    {
                        // The name given to GetDiffApp is the Vault path for a local-path item and
                        // the history item's Name otherwise.
                        if (vhdc.GetItems()[0] is ItemAtLocalPath)
                        {
                            fName = ((ItemAtLocalPath)(object)tgt).VaultPath;
                        }
                        else
                        {
                            fName = tgt.Name;
                        }
                    }

                    // If GetDiffApp returns false, nothing else happens and false is returned;
                    // appName and appArgs are only used at the end.
                    if (!GetDiffApp(fName, out appName, out appArgs, vhdc.Owner))
                    {
                        return false;
                    }
                }

                VaultClientFile v_RefFileTobe = null;
                VaultClientFile vcfg = null;
                VaultClientFolder vcfdr = null;

                string localPath = null;
                string localPathFolder = null;

                VaultClientFolder v_vclntFolderRef = null;
                bool v_bExistPrevious = false;

                // For a file target, the file is found in the cached tree first by path or name
                // and then by ID. If both lookups return null, an object-not-found message is
                // shown.
                if (tgt.Type == 2)
                {
                    VaultClientFile v_RefFileAtHand = null;
                    if (vhdc.GetItems()[0] is ItemAtLocalPath)
                    {
                        // A local-path item is looked up by its VaultPath first and by its VaultID
                        // only when the path lookup returns null.
                        v_RefFileAtHand = ClientInstance.TreeCache.Repository.Root.FindFileRecursive(((ItemAtLocalPath)(object)tgt).VaultPath);
                        if (v_RefFileAtHand == null)
                        {
                            v_RefFileAtHand = ClientInstance.TreeCache.Repository.Root.FindFileRecursive(((ItemAtLocalPath)(object)tgt).VaultID);
                        }

                        if (v_RefFileAtHand == null)
                        {
                            ShowMessageBox(vhdc.Owner, string.Format(Resources.DialogStrings.GetString("Message_ObjectNotFound"), tgt.Version, tgt.Name), VaultLib.Brander.CompanyWithProductName);
                            return false;
                        }

                    }
                    else
                    {
                        // A history item is looked up by Name first and by ID only when the name
                        // lookup returns null.
                        v_RefFileAtHand = ClientInstance.TreeCache.Repository.Root.FindFileRecursive(tgt.Name);
                        if (v_RefFileAtHand == null)
                        {
                            v_RefFileAtHand = ClientInstance.TreeCache.Repository.Root.FindFileRecursive(tgt.ID);
                        }

                        if (v_RefFileAtHand == null)
                        {
                            ShowMessageBox(vhdc.Owner, string.Format(Resources.DialogStrings.GetString("Message_ObjectNotFound"), tgt.Version, tgt.Name), VaultLib.Brander.CompanyWithProductName);
                            return false;
                        }

                    }

                    // A new VaultClientFile is built from the cached file. For history items its
                    // ID, Version, ObjVerID and TxDate are then overwritten, so the download
                    // fetches the historical version rather than the cached one. Local-path items
                    // keep the cached values.
                    v_RefFileTobe = new VaultClientFile(v_RefFileAtHand);
                    if (!(vhdc.GetItems()[0] is ItemAtLocalPath))
                    {
                        v_RefFileTobe.ID = tgt.ID;
                        v_RefFileTobe.Version = tgt.Version;
                        v_RefFileTobe.ObjVerID = tgt.ObjVerID;
                        v_RefFileTobe.TxDate = tgt.TxDate;
                    }
                    // The parent folder's full path is kept as the repository folder for
                    // downloading the target file later.
                    localPath = ((VaultClientFolder)v_RefFileAtHand.Parent).FullPath;
                }
                else if (tgt.Type == 1)
                {
                    // For a folder target, the lookup is by Name first and then by ID, with the
                    // same not-found message if both fail.
                    var vclRefFolderAtHand = ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(tgt.Name);

                    if (vclRefFolderAtHand == null)
                    {
                        vclRefFolderAtHand = ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(tgt.ID);

                        if (vclRefFolderAtHand == null)
                        {
                            ShowMessageBox(vhdc.Owner, string.Format(Resources.DialogStrings.GetString("Message_ObjectNotFound"), tgt.Version, tgt.Name), VaultLib.Brander.CompanyWithProductName);
                            return false;
                        }
                    }

                    VaultFolderDelta dtaAtThatTime = null;
                    // Asks the server for the folder's structure at tgt.Version; a null delta is
                    // treated as not found.
                    _clientInstance.Connection.GetBranchStructure(_clientInstance.ActiveRepositoryID, tgt.Name, tgt.ID, tgt.Version, ref dtaAtThatTime, true);
                    if (dtaAtThatTime == null)
                    {
                        ShowMessageBox(vhdc.Owner, string.Format(Resources.DialogStrings.GetString("Message_ObjectNotFound"), tgt.Version, tgt.Name), VaultLib.Brander.CompanyWithProductName);
                        return false;
                    }

                    // The historical folder is built from the server delta but hung under the
                    // current cached folder's parent. It is the folder the rest of the method
                    // diffs from.
                    vcfdr = new VaultClientFolder(dtaAtThatTime, vclRefFolderAtHand.Parent);
                }

                // These are defaults only. They go to GetDiffOptions by ref, so the options dialog
                // may replace the comparison type, the take-latest flag, the external path or
                // label name, and the label object.
                DiffAgainstType diffAgainstType = DiffAgainstType.PreviousVersion;
                bool takeLatest = true;
                string externalItem = null;
                // The dialog style starts as a repository file, becomes the local-path style for
                // ItemAtLocalPath, and is overridden by the folder style last, so a folder target
                // always gets the folder style.
                FormDiffDlg.DiffDlgStyle diffDlgStyle = FormDiffDlg.DiffDlgStyle.DiffRepFile;
                if (vhdc.GetItems()[0] is ItemAtLocalPath) diffDlgStyle = FormDiffDlg.DiffDlgStyle.DiffVSSFile;
                if (tgt.Type == 1) diffDlgStyle = FormDiffDlg.DiffDlgStyle.DiffRepFolder;

                object ResultedLabel = null;
                // v_RefFileTobe is still null for a folder target, and vcfdr is still null for a
                // file target.
                bool dOk = GetDiffOptions(forceDialogShow, diffDlgStyle, ref diffAgainstType, ref takeLatest, ref externalItem, vhdc.Owner, v_RefFileTobe, vcfdr, ref ResultedLabel);
                if (!dOk)
                {
                    return false;
                }

                // A history entry whose HistItemType is 30 or 50 cannot be diffed against its
                // previous version; a message is shown and false returned. This check runs after
                // the options dialog because it depends on the chosen type.
                if (((object)tgt is VaultHistoryItem) && (diffAgainstType == DiffAgainstType.PreviousVersion))
                {
                    if (((VaultHistoryItem)(object)tgt).HistItemType == 30 || (((VaultHistoryItem)(object)tgt).HistItemType == 50))
                    {
                        ShowMessageBox(vhdc.Owner, Resources.DialogStrings.GetString("Message_DiffPreviousBranch"), VaultLib.Brander.CompanyWithProductName);
                        return false;
                    }
                }
                SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("DeterminingFilesToDownload"));

                // A folder compared with its working folder needs a working folder. If none is
                // found, SetWorkingFolder is called and the lookup repeated; if there is still
                // none, the method returns false. File targets check their working folder later,
                // when the names are built.
                if ((diffAgainstType == DiffAgainstType.WorkingFolder) && (vcfdr != null))
                {
                    string v_bstWrkFldr = _clientInstance.TreeCache.GetBestWorkingFolder(vcfdr);
                    if (v_bstWrkFldr == null)
                    {
                        SetWorkingFolder(vcfdr, vhdc.Owner);
                        v_bstWrkFldr = _clientInstance.TreeCache.GetBestWorkingFolder(vcfdr);
                        if (v_bstWrkFldr == null)
                        {
                            return false;
                        }
                    }
                }

                // This first switch prepares the comparison side: vcfg for files, v_vclntFolderRef
                // for folders. It also rejects missing inputs, and for folders with FolderDiff on
                // it finishes in the built-in viewer.
                switch (tgt.Type)
                {
                    case 2:
                        if (diffAgainstType == DiffAgainstType.PreviousVersion)
                        {
                            // The previous version is a copy of the target with its version
                            // lowered by one, so version 5 compares against 4. A target at version
                            // 1 has nothing before it, so a message is shown. v_bExistPrevious
                            // true makes the download use the display-version call.
                            vcfg = new VaultClientFile(v_RefFileTobe);
                            if (vcfg.Version > 1)
                            {
                                vcfg.Version = vcfg.Version - 1;
                            }
                            else
                            {
                                ShowMessageBox(vhdc.Owner, Resources.DialogStrings.GetString("Message_NoPreviousVersion"), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            localPathFolder = ((VaultClientFolder)vcfg.Parent).FullPath;
                            v_bExistPrevious = true;
                        }
                        else if (diffAgainstType == DiffAgainstType.WorkingFolder)
                        {
                            // nothing to do
                        }
                        else if (diffAgainstType == DiffAgainstType.LatestVersion)
                        {
                            // For the latest version the copy gets Version 0 and ObjVerID -1, and
                            // v_bExistPrevious stays false. The download step therefore uses
                            // GetToNonWorkingFolder instead of the display-version call.
                            vcfg = new VaultClientFile(v_RefFileTobe);
                            vcfg.Version = 0;
                            vcfg.ObjVerID = -1;
                            localPathFolder = ((VaultClientFolder)vcfg.Parent).FullPath;
                            v_bExistPrevious = false;
                        }
                        else if (diffAgainstType == DiffAgainstType.Labeled)
                        {
                            // nothing to do here
                        }
                        else if (diffAgainstType == DiffAgainstType.FileInVault)
                        {
                            // externalItem is a repository path here. vcfg is the cached tree
                            // object itself, and v_bExistPrevious is false, so it is downloaded
                            // with GetToNonWorkingFolder.
                            vcfg = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(externalItem);
                            if (vcfg == null)
                            {
                                ShowMessageBox(vhdc.Owner, string.Format(Resources.Strings.GetString("FileNotFound"), externalItem), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            localPathFolder = ((VaultClientFolder)vcfg.Parent).FullPath;
                        }
                        else if (diffAgainstType == DiffAgainstType.ExternalFile)
                        {
                            // An external file is compared in place and never downloaded, so it
                            // must exist on disk.
                            if ((externalItem == null) || !File.Exists(externalItem))
                            {
                                ShowMessageBox(vhdc.Owner, string.Format(Resources.Strings.GetString("FileNotFound"), externalItem), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                        }
                        break;
                    case 1:
                        // The folder's structure one version earlier is requested. Any exception
                        // is swallowed and turned into null, so every failure shows the same
                        // no-previous-version message.
                        if (diffAgainstType == DiffAgainstType.PreviousVersion)
                        {
                            VaultFolderDelta dta = null;
                            try
                            {
                                _clientInstance.Connection.GetBranchStructure(_clientInstance.ActiveRepositoryID, tgt.Name, tgt.ID, tgt.Version - 1, ref dta, true);
                            }
                            catch
                            {
                                dta = null;
                            }
                            if (dta == null)
                            {
                                ShowMessageBox(vhdc.Owner, Resources.DialogStrings.GetString("Message_NoPreviousVersion"), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            else
                            {
                                // With FolderDiff on, the built-in viewer compares the historical
                                // folder with the earlier one and the method ends. With it off,
                                // v_bExistPrevious is still false, so the earlier folder is later
                                // downloaded with GetToNonWorkingFolder.
                                v_vclntFolderRef = new VaultClientFolder(dta, vcfdr.Parent);
                                if (v_withDiffFile)
                                {
                                    this.DisplayBuiltInFolderDiff(vcfdr, string.Empty, v_vclntFolderRef, string.Empty, DiffAgainstType.LatestVersion, true);
                                    return true;
                                }
                            }
                        }
                        else if (diffAgainstType == DiffAgainstType.WorkingFolder)
                        {
                            if (v_withDiffFile)
                            {
                                // The built-in working-folder diff takes only the historical
                                // folder; the working folder is found inside that call, not here.
                                this.DisplayBuiltInWorkingFolderDiff(vcfdr, null, takeLatest, diffAgainstType, string.Empty, string.Empty);
                                return true;
                            }
                        }
                        else if (diffAgainstType == DiffAgainstType.LatestVersion)
                        {
                            // The latest folder is the cached tree folder found by tgt.Name, with
                            // no ID fallback, and it may be null.
                            v_vclntFolderRef = ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(tgt.Name);
                            if (v_withDiffFile)
                            {
                                this.DisplayBuiltInFolderDiff(vcfdr, string.Empty, v_vclntFolderRef, string.Empty, DiffAgainstType.LatestVersion, true);
                                return true;
                            }
                        }
                        else if (diffAgainstType == DiffAgainstType.Labeled)
                        {
                            if (v_withDiffFile)
                            {
                                string v_lblFldrPath = null;
                                // ResultedLabel comes from GetDiffOptions. If it is not a
                                // VaultLabelItemX, the exception is swallowed and the label folder
                                // path stays null.
                                if (ResultedLabel != null)
                                {
                                    try
                                    {
                                        VaultLabelItemX v_lblItm = (VaultLabelItemX)ResultedLabel;
                                        v_lblFldrPath = v_lblItm.LabelPath;
                                    }
                                    catch { }
                                }
                                // GetVaultFolderFromLabelName fills v_vclntFolderRef by ref and
                                // returns false when no labeled folder is found, which ends the
                                // method with a message.
                                var tblchck = GetVaultFolderFromLabelName(externalItem, vcfdr, v_lblFldrPath, ref v_vclntFolderRef);
                                if (!tblchck)
                                {
                                    ShowMessageBox(vhdc.Owner, String.Format("Cannot find folder label {0}", externalItem), VaultLib.Brander.CompanyWithProductName);
                                    return false;
                                }

                                this.DisplayBuiltInFolderDiff(vcfdr, string.Empty, v_vclntFolderRef, externalItem, DiffAgainstType.Labeled, true);
                                return true;
                            }
                        }
                        else if (diffAgainstType == DiffAgainstType.FolderInVault)
                        {
                            // externalItem is a repository folder path here; a missing folder ends
                            // the method.
                            v_vclntFolderRef = this.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(externalItem);
                            if (v_vclntFolderRef == null)
                            {
                                ShowMessageBox(vhdc.Owner, string.Format(Resources.Strings.GetString("FolderNotFound"), externalItem), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            if (v_withDiffFile)
                            {
                                this.DisplayBuiltInFolderDiff(vcfdr, string.Empty, v_vclntFolderRef, string.Empty, DiffAgainstType.LatestVersion, true);
                                return true;
                            }
                        }
                        else if (diffAgainstType == DiffAgainstType.ExternalFolder)
                        {
                            // An external folder is compared in place, so it must exist on disk
                            // before either viewer is used.
                            if ((externalItem == null) || !Directory.Exists(externalItem))
                            {
                                ShowMessageBox(vhdc.Owner, string.Format(Resources.Strings.GetString("FolderNotFound"), externalItem), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            if (v_withDiffFile)
                            {
                                this.DisplayBuiltInWorkingFolderDiff(vcfdr, null, takeLatest, diffAgainstType, externalItem, string.Empty);
                                return true;
                            }
                        }
                        // With FolderDiff off, every folder case reaches this break and continues
                        // to the download and external-program steps.
                        break;
                }

                // tempPathFromHistory receives the target item and tempPathToDiff the comparison
                // side. Working-folder and external comparisons download nothing into
                // tempPathToDiff.
                SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("DownloadingFiles"));
                string tempPathFromHistory = MakeTempPath();
                string tempPathToDiff = MakeTempPath();
                // v_WithLabel receives the file name of a labeled download, because the labeled
                // get may write under a different name.
                string v_WithLabel = "";
                try
                {
                    switch (tgt.Type)
                    {
                        case 2:
                            // A local-path item is not downloaded; its LocalPath is used directly
                            // when the names are built.
                            if (!(vhdc.GetItems()[0] is ItemAtLocalPath))
                            {
                                _clientInstance.GetByDisplayVersionToNonWorkingFolder(v_RefFileTobe, MakeWritableType.Never, SetFileTimeType.Current, localPath, tempPathFromHistory, null);
                            }

                            // vcfg is set only for PreviousVersion, LatestVersion and FileInVault.
                            // Which download call runs depends on v_bExistPrevious, which is true
                            // only for PreviousVersion.
                            if (vcfg != null)
                            { // diff against version
                                if (v_bExistPrevious)
                                {
                                    _clientInstance.GetByDisplayVersionToNonWorkingFolder(vcfg, MakeWritableType.Never, SetFileTimeType.Current, localPathFolder, tempPathToDiff, null);
                                }
                                else
                                {
                                    _clientInstance.GetToNonWorkingFolder(vcfg, false, true, MakeWritableType.Never, SetFileTimeType.Current, localPathFolder, tempPathToDiff, null);
                                }
                            }
                            else if (diffAgainstType == DiffAgainstType.Labeled)
                            {
                                // A copy of the temp path is passed by ref. Only the file name of
                                // the returned path is kept, and it is joined with tempPathToDiff
                                // again when the names are built.
                                string v_retpathName = tempPathToDiff;
                                this._clientInstance.GetLabeledFileToNonWorkingFolder(v_RefFileTobe, externalItem, null, ref v_retpathName);

                                v_WithLabel = Path.GetFileName(v_retpathName);
                            }
                            break;
                        case 1:
                            // The folder target is always downloaded, whatever the comparison
                            // type, using the takeLatest flag from the options.
                            _clientInstance.GetByDisplayVersionToNonWorkingFolder(vcfdr, takeLatest, MakeWritableType.Never, SetFileTimeType.Current, tempPathFromHistory, null);

                            if (v_vclntFolderRef != null)
                            { // diff against folder version
                                if (v_bExistPrevious)
                                {
                                    _clientInstance.GetByDisplayVersionToNonWorkingFolder(v_vclntFolderRef, takeLatest, MakeWritableType.Never, SetFileTimeType.Current, tempPathToDiff, null);
                                }
                                else
                                {
                                    _clientInstance.GetToNonWorkingFolder(v_vclntFolderRef, takeLatest, false, true, MakeWritableType.Never, SetFileTimeType.Current, tempPathToDiff, null);
                                }
                            }
                            else if (diffAgainstType == DiffAgainstType.Labeled)
                            {
                                // Here tempPathToDiff itself is passed by ref, so any path the
                                // labeled get returns is what the folder diff later compares.
                                _clientInstance.GetLabeledFolderToNonWorkingFolder(vcfdr, externalItem, null, ref tempPathToDiff, takeLatest);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Any download failure is reported through ShowCommandException and ends the
                    // method with false.
                    ShowCommandException(ex, vhdc.Owner);
                    return false;
                }

                // The orig and work names and captions are the two sides handed to
                // ReplaceDiffArgs. Which item goes on which side depends on the comparison type
                // and the target kind.
                string origFileName = null;
                string workFileName = null;
                string origCaption = null;
                string workCaption = null;
                if (tgt.Type == 2)
                {
                    switch (diffAgainstType)
                    {
                        case DiffAgainstType.PreviousVersion:
                            // Previous version: the older download is the orig side, and the
                            // target is the work side.
                            origFileName = Path.Combine(tempPathToDiff, vcfg.Name);
                            origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), vcfg.Name, vcfg.Version.ToString());
                            workFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                            workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                            break;
                        case DiffAgainstType.WorkingFolder:
                            // vcfg is pointed at the target, and the working folder of its parent
                            // is used. A missing local copy throws FileNotFoundException into the
                            // catch, and so does any exception from the WorkingFolder calls. The
                            // catch logs it and shows the no-local-version message.
                            vcfg = v_RefFileTobe;
                            WorkingFolder wf = this._clientInstance.GetWorkingFolder(vcfg.Parent);
                            try
                            {
                                if (!wf.Exists(vcfg))
                                {
                                    throw new FileNotFoundException();
                                }
                                // The sides are ordered so the newer version is on the work side.
                                // With target 3 and local version 5, the target is orig and the
                                // working file is work. With target 7 and local version 5, the two
                                // swap.
                                if (v_RefFileTobe.Version <= wf.GetDisplayVersion(vcfg))
                                {
                                    if (vhdc.GetItems()[0] is ItemAtLocalPath)
                                    {
                                        origFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                                        origCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                                    }
                                    else
                                    {
                                        origFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                                        origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                                    }
                                    workFileName = wf.GetWorkingFilename(vcfg);
                                    workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionWorking"), workFileName);
                                }
                                else
                                {
                                    if (vhdc.GetItems()[0] is ItemAtLocalPath)
                                    {
                                        workFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                                        workCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                                    }
                                    else
                                    {
                                        workFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                                        workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                                    }
                                    origFileName = wf.GetWorkingFilename(vcfg);
                                    origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionWorking"), origFileName);
                                }
                            }
                            catch (Exception ex)
                            {
                                SimpleLogger.Log.WriteLine(null, ex);
                                ShowMessageBox(vhdc.Owner, String.Format(Resources.DialogStrings.GetString("Message_NoLocalVersion"), vcfg.Name), VaultLib.Brander.CompanyWithProductName);
                                return false;
                            }
                            break;
                        case DiffAgainstType.LatestVersion:
                            // Latest version: the target, either its local path or its download,
                            // is orig, and the latest download in tempPathToDiff is work.
                            if (vhdc.GetItems()[0] is ItemAtLocalPath)
                            {
                                origFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                                origCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                            }
                            else
                            {
                                origFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                                origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                            }
                            workFileName = Path.Combine(tempPathToDiff, vcfg.Name);
                            workCaption = Resources.DialogStrings.GetString("FormDiff_CaptionLatest");
                            break;
                        // Labeled file: the labeled download is orig, with a caption built from
                        // the label name, and the target is work.
                        case DiffAgainstType.Labeled:
                            if (vhdc.GetItems()[0] is ItemAtLocalPath)
                            {
                                workFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                                workCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                            }
                            else
                            {
                                workFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                                workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                            }
                            origFileName = Path.Combine(tempPathToDiff, v_WithLabel);
                            origCaption = "Label: " + externalItem;
                            break;
                        // FileInVault: the other repository file is orig and is captioned with its
                        // full repository path.
                        case DiffAgainstType.FileInVault:
                            if (vhdc.GetItems()[0] is ItemAtLocalPath)
                            {
                                workFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                                workCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                            }
                            else
                            {
                                workFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                                workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                            }
                            origFileName = Path.Combine(tempPathToDiff, vcfg.Name);
                            origCaption = vcfg.FullPath;
                            break;
                        case DiffAgainstType.ExternalFile:
                            // External file: the file on disk is orig and is also its own caption;
                            // the target is work.
                            origFileName = externalItem;
                            if (vhdc.GetItems()[0] is ItemAtLocalPath)
                            {
                                workFileName = ((ItemAtLocalPath)vhdc.GetItems()[0]).LocalPath;
                            }
                            else
                            {
                                workFileName = Path.Combine(tempPathFromHistory, v_RefFileTobe.Name);
                            }
                            origCaption = externalItem;
                            if (vhdc.GetItems()[0] is ItemAtLocalPath)
                            {
                                workCaption = ((ItemAtLocalPath)vhdc.GetItems()[0]).Caption;
                            }
                            else
                            {
                                workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersion"), v_RefFileTobe.Name, v_RefFileTobe.Version.ToString());
                            }
                            break;
                    }
                }
                else if (tgt.Type == 1)
                {
                    // Folder targets pass folder paths rather than file paths. Every case except
                    // WorkingFolder and ExternalFolder compares two temporary downloads.
                    switch (diffAgainstType)
                    {
                        case DiffAgainstType.PreviousVersion:
                            // Previous folder version: the earlier download is orig, and the
                            // historical target is work.
                            origFileName = tempPathToDiff;
                            workFileName = tempPathFromHistory;
                            origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), v_vclntFolderRef.Name, v_vclntFolderRef.Version.ToString());
                            workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            break;
                        case DiffAgainstType.WorkingFolder:
                            origFileName = tempPathFromHistory;
                            // The working folder path is looked up again here; for a folder target
                            // it was checked before the downloads.
                            workFileName = this._clientInstance.TreeCache.GetBestWorkingFolder(vcfdr);
                            origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionWorking"), workFileName);
                            break;
                        case DiffAgainstType.LatestVersion:
                            origFileName = tempPathFromHistory;
                            workFileName = tempPathToDiff;
                            origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            workCaption = Resources.DialogStrings.GetString("FormDiff_CaptionLatest");
                            break;
                        // Labeled folder: unlike the file case, the historical target is orig and
                        // the labeled download is work.
                        case DiffAgainstType.Labeled:
                            origFileName = tempPathFromHistory;
                            workFileName = tempPathToDiff;
                            origCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            workCaption = "Label: " + externalItem;
                            break;
                        case DiffAgainstType.FolderInVault:
                            origFileName = tempPathToDiff;
                            workFileName = tempPathFromHistory;
                            origCaption = v_vclntFolderRef.FullPath;
                            workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            break;
                        case DiffAgainstType.ExternalFolder:
                            origFileName = externalItem;
                            workFileName = tempPathFromHistory;
                            origCaption = externalItem;
                            workCaption = String.Format(Resources.DialogStrings.GetString("FormDiff_CaptionVersionFolder"), vcfdr.Name, vcfdr.Version.ToString());
                            break;
                    }
                }

                // The external diff is started and not waited for. True is returned as soon as
                // Start returns, without the program's result.
                Process diffProcess = new Process();

                // ReplaceDiffArgs fills the argument template from GetDiffApp with the two paths
                // and captions chosen above.
                appArgs = _clientInstance.ReplaceDiffArgs(appArgs, origFileName, origCaption, workFileName, workCaption);
                diffProcess.StartInfo.FileName = appName;
                diffProcess.StartInfo.Arguments = appArgs;
                diffProcess.Start();
                return true;
            }
            finally
            {
                // Runs on every return and on exceptions, so the busy state and the Ready status
                // are always restored.
                SetUnBusy();
                SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
            }
        }
        #endregion
    }
}
