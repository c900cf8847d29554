/*
 * Implements the two history-view actions of the GUI client: fetching an older version of a file
 * or folder, and checking out an item chosen from its history. Both methods follow the same path.
 * They resolve the history entry to a tree-cache file, or to a server-fetched folder structure at
 * that version. They make sure a working folder exists, optionally show an options dialog, and run
 * the operation through _clientInstance. Finally they repaint the repository explorer. SetBusy and
 * a "Working" status are set first, and a finally block always restores the idle state and the
 * "Ready" status, whichever return is taken.
 */
namespace VaultClientPresentationLib {
    using System;
    using System.Collections;
    using System.Data;
    using System.Windows.Forms;
    using System.IO;
    using System.Text;

    using Vault = VaultLib;
    using Client = VaultClientOperationsLib;
    using Net = VaultClientNetLib;
    using UI = VaultClientUILib;

    public partial class GUIClientInstance : IDisposable {

        #region Methods.

        /// <summary>
        /// Returns true only when the get finished and the explorer was repopulated. Every early
        /// exit returns false, whether the history item is null, the item can't be found, no
        /// working folder is set, the dialog is cancelled or the get fails. The file or folder
        /// object built here carries the historical Version, ObjVerID and TxDate, so the get
        /// downloads that version rather than the latest.
        /// </summary>
        public bool GetHistoricalVersion( bool forceDialogShow, VaultHistoryGetCheckoutCommand vhgcc ) {
            SetBusy();
            SetStatus( Client.Resources.StatusBarMessages.GetString( "Working" ) );
            try {
                Vault.VaultHistoryItemBase h = vhgcc.vhib;
                if ( h == null ) return ( false );
                Client.VaultClientFile file = null;
                Client.VaultClientFolder folder = null;
                Client.VaultClientFolder parent = null;
                bool recursive = false;
                if ( h.Type == (ushort) Vault.VaultItemType.File ) {
                    // The file is first looked up by its current name in the cached tree. If that
                    // lookup fails and the entry is a full VaultHistoryItem, the lookup is retried
                    // with the name the file had at that version.
                    Client.VaultClientFile treeObject = ClientInstance.TreeCache.Repository.Root.FindFileRecursive( h.Name );
                    if ( treeObject == null ) {
                        if ( h is Vault.VaultHistoryItem ) {
                            treeObject = ClientInstance.TreeCache.Repository.Root.FindFileRecursive( ( (Vault.VaultHistoryItem)(object) h ).HistoricName );
                            if ( treeObject == null ) {
                                ShowMessageBox( vhgcc.Owner, String.Format( Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                                    Vault.Brander.CompanyWithProductName );
                                return ( false );
                            }
                        }
                        else {
                            ShowMessageBox( vhgcc.Owner, String.Format( Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                                Vault.Brander.CompanyWithProductName );
                            return ( false );
                        }
                    }

                    // Builds a new VaultClientFile from the cached one and then overwrites the
                    // version fields on it. The object is stamped with the historical identity
                    // while the tree-cache entry keeps its own values.
                    file = new Client.VaultClientFile( treeObject );
                    parent = file.Parent;
                    file.Version = h.Version;
                    file.ObjVerID = h.ObjVerID;
                    file.TxDate = h.TxDate;
                    if ( h is Vault.VaultHistoryItem ) {
                        // Keeps only the last path segment of the historic name. For
                        // "$/a/b/old.txt" LastIndexOf returns 5 and Substring(6) gives "old.txt".
                        // A name with no '/' gives -1 + 1 = 0, so the whole name is kept.
                        string name = ( (Vault.VaultHistoryItem)(object) h ).HistoricName;
                        int index = name.LastIndexOf( '/' ) + 1;
                        file.Name = name.Substring( index );
                    }
                }
                else if ( h.Type == (ushort) Vault.VaultItemType.Folder ) {
                    // For a folder, `parent` holds the folder itself as it exists in the current
                    // tree, not its container. It is used below as the target for the working
                    // folder lookup.
                    parent = ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( h.Name );
                    if ( parent == null ) {
                        ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                            Vault.Brander.CompanyWithProductName );
                        return ( false );
                    }

                    Vault.VaultFolderDelta remoteFolder = null;
                    // Asks the server for the folder's structure as it was at h.Version. If
                    // remoteFolder comes back null, the version cannot be retrieved and the user
                    // is told the object was not found.
                    ClientInstance.Connection.GetBranchStructure( ClientInstance.ActiveRepositoryID, h.Name, h.ID, h.Version, ref remoteFolder, true );
                    if ( remoteFolder == null ) {
                        ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                            Vault.Brander.CompanyWithProductName );
                        return ( false );
                    }
                    folder = new Client.VaultClientFolder( remoteFolder, null );
                    // The rebuilt folder is created without a parent and then attached to the
                    // current folder's parent, so it occupies the same position in the tree as the
                    // live folder.
                    folder.Parent = parent.Parent;
                    recursive = true;
                    folder.Version = h.Version;
                    folder.ObjVerID = h.ObjVerID;
                    folder.TxDate = h.TxDate;
                }

                Client.VaultClientFolder deducedParent;
                // Files use the folder that contains them and folders use themselves. The working
                // folder is then resolved from that object.
                if ( h.Type == (ushort) Vault.VaultItemType.File ) deducedParent = file.Parent; else deducedParent = parent;
                if ( deducedParent == null ) return ( false );
                // Returns null when no working folder applies. In that case the user is asked to
                // set one, and the lookup runs once more. If it is still null, the method returns
                // false without getting anything.
                string bestWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder( deducedParent );
                if ( bestWorkingFolder == null ) {
                    try {
                        SetWorkingFolder( deducedParent, vhgcc.Owner );
                        bestWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder( deducedParent );
                    }
                    catch ( Exception e ) {
                        ShowCommandException( e, vhgcc.Owner );
                        return ( false );
                    }
                    if ( bestWorkingFolder == null ) return ( false );
                }

                if ( h.Type == (ushort) Vault.VaultItemType.Folder )
                    recursive = true;

                bool dialogNeeded;
                // Types other than File and Folder end the method here with false. Each of the two
                // types has its own "show dialog" option.
                switch ( h.Type ) {
                    case (ushort) Vault.VaultItemType.Folder:
                        dialogNeeded = _clientInstance.UserOptions.GetBool( "ShowGetLatestFolder" );
                        break;
                    case (ushort) Vault.VaultItemType.File:
                        dialogNeeded = _clientInstance.UserOptions.GetBool( "ShowGetLatestFile" );
                        break;
                    default:
                        return ( false );
                }
                bool r = _clientInstance.UserOptions.GetBool( "Recursive" );
                Client.SetFileTimeType t = (Client.SetFileTimeType) _clientInstance.UserOptions.GetInt( "FileTime" );
                // A historical get always starts with an overwrite merge. In the dialog this
                // choice is locked by DisableMerge, so the user can't pick a different merge mode.
                Client.MergeType m = Client.MergeType.OverWrite;
                Client.PerformDeletionsType d = (Client.PerformDeletionsType) _clientInstance.UserOptions.GetInt( "DeleteLocally" );

                Client.MakeWritableType w = (Client.MakeWritableType) _clientInstance.UserOptions.GetInt( "MakeWritable" );
                bool overwrite = _clientInstance.UserOptions.GetBool( "PromptForOverwrite" );

                // The dialog appears when the user option asks for it, or when Shift is held in
                // either the main window or the owner window of the command.
                bool startDialog = ( dialogNeeded || ParentWindowReportsShiftKeyIsDown() || ParentWindowReportsShiftKeyIsDown( vhgcc.Owner ) );

                string newDestination = null;
                // determine if a dialog should be shown, and show it.
                if ( forceDialogShow || startDialog ) {
                    Hashtable inprop = new Hashtable();
                    Hashtable outprop = null;

                    inprop.Add( FormGetLatestVersion.Properties.To, bestWorkingFolder );
                    if ( folder != null ) {
                        // Only folders offer the Recursive checkbox, which starts from the saved
                        // option. Files always get Recursive=false with the control disabled.
                        inprop.Add( FormGetLatestVersion.Properties.Recursive, r );
                        inprop.Add( FormGetLatestVersion.Properties.EnableRecursive, true );
                    }
                    else {
                        inprop.Add( FormGetLatestVersion.Properties.Recursive, false );
                        inprop.Add( FormGetLatestVersion.Properties.EnableRecursive, false );
                    }
                    // OnlyShowWithShift is the inverse of the saved show option. The dialog then
                    // shows whether it appears only when Shift is held.
                    inprop.Add( FormGetLatestVersion.Properties.OnlyShowWithShift, !dialogNeeded );
                    inprop.Add( FormGetLatestVersion.Properties.SetFileTime, t );
                    inprop.Add( FormGetLatestVersion.Properties.Merge, m );
                    inprop.Add( FormGetLatestVersion.Properties.DisableMerge, true );
                    inprop.Add( FormGetLatestVersion.Properties.MakeWritable, w );
                    inprop.Add( FormGetLatestVersion.Properties.PromptForOverwrite, overwrite );
                    inprop.Add( FormGetLatestVersion.Properties.PerformDeletions, d );
                    // Takes the short name for the title. "$/a/b.txt" gives index 2, which is
                    // moved to 3, so the title shows "b.txt". A name without '/' gives -1, which
                    // is clamped to 0.
                    int index = h.Name.LastIndexOf( "/" );
                    if ( index < 0 )
                        index = 0;
                    else
                        index++;
                    inprop.Add( FormGetLatestVersion.Properties.Title, String.Format(
                        VaultClientPresentationLib.Resources.DialogStrings.GetString( "FormGetLatestVersion_ShortTitle" ), h.Name.Substring( index ), h.Version.ToString() ) );

                    // When running inside the COM wrapper, IDE-specific controls are hidden.
                    if ( this is GUIClientInstanceCOMWrapper ) {
                        inprop.Add( FormGetLatestVersion.Properties.HideControlsForIDE, true );
                    }

                    if ( InvokeDialog( vhgcc.Owner, typeof( FormGetLatestVersion ), inprop, out outprop ) != DialogResult.OK ) return ( false );
                    // The destination is compared case-insensitively. Only a real change of path
                    // makes newDestination non-null and sends the get to a non-working folder.
                    if ( bestWorkingFolder.ToLower() != ( (string) outprop[ FormGetLatestVersion.Properties.To ] ).ToLower() )
                        newDestination = (string) outprop[ FormGetLatestVersion.Properties.To ];
                    bool updateNeeded = false;
                    bool showControls = !(bool) outprop[ FormGetLatestVersion.Properties.OnlyShowWithShift ];
                    r = (bool) outprop[ FormGetLatestVersion.Properties.Recursive ];
                    t = (Client.SetFileTimeType) outprop[ FormGetLatestVersion.Properties.SetFileTime ];
                    m = (Client.MergeType) outprop[ FormGetLatestVersion.Properties.Merge ];
                    d = (Client.PerformDeletionsType) outprop[ FormGetLatestVersion.Properties.PerformDeletions ];
                    w = (Client.MakeWritableType) outprop[ FormGetLatestVersion.Properties.MakeWritable ];
                    overwrite = (bool) outprop[ FormGetLatestVersion.Properties.PromptForOverwrite ];

                    // When the user flips the "only show with Shift" box, the matching per-type
                    // option is updated and saved to the server once. An unchanged value causes no
                    // server write.
                    if ( showControls != dialogNeeded ) {
                        switch ( h.Type ) {
                            case (ushort) Vault.VaultItemType.Folder:
                                _clientInstance.UserOptions.SetBool( "ShowGetLatestFolder", showControls );
                                break;
                            case (ushort) Vault.VaultItemType.File:
                                _clientInstance.UserOptions.SetBool( "ShowGetLatestFile", showControls );
                                break;
                            default:
                                return ( false );
                        }
                        updateNeeded = true;
                    }
                    if ( updateNeeded )
                        _clientInstance.UserOptions.SaveToServer();
                }
                SetStatus( Client.Resources.StatusBarMessages.GetString( "DeterminingFilesToDownload" ) );

                GuiOverwritePrompt prompt = null;
                // An overwrite prompt is built only when the PromptForOverwrite option is on.
                // Otherwise a null prompt is passed to the get calls.
                if ( overwrite ) {
                    prompt = new GuiOverwritePrompt( m, new GuiPromptForOverwriteCallback( PromptForOverwrite ), vhgcc.Owner );
                }

                try {
                    switch ( h.Type ) {
                        case (ushort) Vault.VaultItemType.Folder: {
                                // The get is wrapped in begin and end progress messages that carry
                                // the historical version and path.
                                EmitMessage( new Client.ProgressMessageGetHistoricalVersionBeginFileOrFolder( folder.Version, folder.FullPath ) );
                                // The boolean passed to GetToNonWorkingFolder is true only when
                                // the merge mode is OverWrite.
                                if ( newDestination == null )
                                    _clientInstance.Get( folder, r, false, w, t, m, prompt );
                                else
                                    _clientInstance.GetToNonWorkingFolder( folder, r, false, m != Client.MergeType.OverWrite ? false : true, w, t, newDestination, prompt );
                                EmitMessage( new Client.ProgressMessageGetHistoricalVersionEndFileOrFolder( folder.Version, folder.FullPath ) );
                                // After the get, each file directly in the folder that the current
                                // user has checked out is made writable again. The login is
                                // matched case-insensitively, and the loop stops at the first
                                // matching checkout user.
                                Client.WorkingFolder wf = CreateWorkingFolder( folder );
                                foreach ( Client.VaultClientFile af in folder.Files ) {
                                    Client.VaultClientCheckOutItem itemco = _clientInstance.TreeCache.CheckOuts.FindByID( af.ID );
                                    // The FileID comparison confirms that the checkout entry
                                    // returned by FindByID belongs to this exact file before it is
                                    // acted on.
                                    if ( itemco != null && ( af.ID == itemco.FileID ) ) {
                                        for ( int i = 0; i < itemco.CheckOutUsers.Length; i++ ) {
                                            if ( itemco.CheckOutUsers[ i ].Name.ToLower() == _clientInstance.Connection.UserLogin.ToLower() ) {
                                                wf.MakeWritable( af, Client.MakeWritableType.If_Not_Exclusive );
                                                break;
                                            }
                                        }
                                    }
                                }

                                break;
                            }
                        case (ushort) Vault.VaultItemType.File: {
                                // Remote history fails because locally we don't track 'when' the file was checked out, and we don't have/want to go to the server.
                                // So we create an array of 1 file and call the multiple file get.
                                Client.VaultClientFile[] files = new Client.VaultClientFile[ 1 ] { file };
                                // The array always holds a single element here, so the single-file
                                // begin and end messages are the ones emitted.
                                if ( files.Length == 1 )
                                    EmitMessage( new Client.ProgressMessageGetHistoricalVersionBeginFileOrFolder( files[ 0 ].Version, files[ 0 ].FullPath ) );
                                else
                                    EmitMessage( new Client.ProgressMessageGetOtherVersionBeginMultipleFiles() );
                                // For a get to another folder, the file's current parent path is
                                // passed along with the new destination.
                                if ( newDestination == null )
                                    _clientInstance.Get( files, false, w, t, m, prompt );
                                else
                                    _clientInstance.GetToNonWorkingFolder( files, false, m != Client.MergeType.OverWrite ? false : true, w, t, ( (Client.VaultClientFolder) files[ 0 ].Parent ).FullPath, newDestination, prompt );
                                if ( files.Length == 1 )
                                    EmitMessage( new Client.ProgressMessageGetHistoricalVersionEndFileOrFolder( files[ 0 ].Version, files[ 0 ].FullPath ) );
                                else
                                    EmitMessage( new Client.ProgressMessageGetOtherVersionEndMultipleFiles() );
                                // As in the folder branch, a file that the current user has
                                // checked out is made writable after the historical content has
                                // been written.
                                foreach ( Client.VaultClientFile af in files ) {
                                    Client.WorkingFolder wf = CreateWorkingFolder( af );
                                    Client.VaultClientCheckOutItem itemco = _clientInstance.TreeCache.CheckOuts.FindByID( af.ID );
                                    if ( itemco != null && ( af.ID == itemco.FileID ) ) {
                                        for ( int i = 0; i < itemco.CheckOutUsers.Length; i++ ) {
                                            if ( itemco.CheckOutUsers[ i ].Name.ToLower() == _clientInstance.Connection.UserLogin.ToLower() ) {
                                                wf.MakeWritable( af, Client.MakeWritableType.If_Not_Exclusive );
                                                break;
                                            }
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }
                catch ( Client.GetLatestVersionFailedException ) {
                    // A failed get shows a generic failure message and returns false. The explorer
                    // is not repopulated.
                    ShowMessageBox( vhgcc.Owner, Resources.DialogStrings.GetString( "GetLatestVersionFailed_Message" ), Vault.Brander.CompanyWithProductName );
                    return ( false );
                }
                // Repopulating refreshes the explorer view after a successful get. It runs only on
                // the success path.
                PopulateRepositoryExplorer();
                return ( true );
            }
            finally {
                // Runs on every return, early ones included, so the busy state never remains set.
                SetUnBusy();
                SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString( "Ready" ) );
            }
        }

        /// <summary>
        /// Checks out an item chosen in a history view and then downloads the checked-out files.
        /// Returns false when the item can't be resolved, no working folder is set, the warning or
        /// options dialog is cancelled, or the get fails. Returns true once the operation has run,
        /// even when some individual checkouts failed; in that case the user is shown a message.
        /// </summary>
        public bool CheckOutHistorical( bool forceDialogShow, VaultHistoryGetCheckoutCommand vhgcc ) {
            SetBusy();
            SetStatus( Client.Resources.StatusBarMessages.GetString( "Working" ) );
            try {
                // Error messages are queued for the whole operation. The matching
                // EndQueueingErrorMessages call in the finally block releases them on every exit
                // path.
                BeginQueueingErrorMessages();

                Vault.VaultHistoryItemBase h = vhgcc.vhib;
                if ( h == null ) return ( false );

                Client.VaultClientFile singleFile = null;
                Client.VaultClientFile file = null;
                Client.VaultClientFolder folder = null;
                Client.VaultClientFolder parent = null;

                bool recursive = false;
                // `type` records whether a file or a folder was resolved. Later switches branch on
                // it instead of on h.Type. Its initial value, None, makes those switches return
                // false.
                RepositoryExplorer.SelectionStateType type = RepositoryExplorer.SelectionStateType.None;
                if ( h.Type == (ushort) Vault.VaultItemType.File ) {
                    // Uses the same lookup as the historical get: first the current name, then the
                    // historic name if the entry is a VaultHistoryItem.
                    singleFile = ClientInstance.TreeCache.Repository.Root.FindFileRecursive( h.Name );
                    if ( singleFile == null ) {
                        if ( h is Vault.VaultHistoryItem ) {
                            singleFile = ClientInstance.TreeCache.Repository.Root.FindFileRecursive( ( (Vault.VaultHistoryItem)(object) h ).HistoricName );
                            if ( singleFile == null ) {
                                ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ), Vault.Brander.CompanyWithProductName );
                                return ( false );
                            }
                        }
                        else {
                            ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ), Vault.Brander.CompanyWithProductName );
                            return ( false );
                        }
                    }
                    // The copy is stamped with the historical version fields. The cached tree
                    // object stays unchanged.
                    file = new Client.VaultClientFile( singleFile );
                    type = RepositoryExplorer.SelectionStateType.File;
                    parent = file.Parent;
                    file.Version = h.Version;
                    file.ObjVerID = h.ObjVerID;
                    file.TxDate = h.TxDate;
                    if ( h is Vault.VaultHistoryItem ) {
                        string name = ( (Vault.VaultHistoryItem)(object) h ).HistoricName;
                        int index = name.LastIndexOf( '/' ) + 1;
                        file.Name = name.Substring( index );
                    }
                }
                else {
                    // Any non-file entry is handled as a folder. The folder must exist in the
                    // current tree, and it provides the parent for the rebuilt folder.
                    Client.VaultClientFolder singleFolder = ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( h.Name );
                    if ( singleFolder == null ) {
                        ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                            Vault.Brander.CompanyWithProductName );
                        return ( false );
                    }
                    Vault.VaultFolderDelta remoteFolder = null;
                    ClientInstance.Connection.GetBranchStructure( ClientInstance.ActiveRepositoryID, h.Name, h.ID, h.Version, ref remoteFolder, true );
                    if ( remoteFolder == null ) {
                        ShowMessageBox( vhgcc.Owner, String.Format( VaultClientPresentationLib.Resources.DialogStrings.GetString( "Message_ObjectNotFound" ), h.Version.ToString(), h.Name ),
                            Vault.Brander.CompanyWithProductName );
                        return ( false );
                    }
                    // The rebuilt folder is attached directly under the current folder's parent.
                    folder = new Client.VaultClientFolder( remoteFolder, singleFolder.Parent );
                    type = RepositoryExplorer.SelectionStateType.Folder;
                    recursive = true;
                    // When the folder-checkout warning is enabled, it is shown first. Ticking
                    // "don't show again" turns the option off, and Cancel aborts before any
                    // checkout.
                    if ( _clientInstance.UserOptions.GetBool( "WarnCheckOutFolder" ) ) {
                        WarningDialog warnDlg = new WarningDialog( VaultClientPresentationLib.Resources.DialogStrings.GetString( "FormCheckOut_FolderCheckOutWarning" ) );
                        DialogResult result = ShowModalDialog( warnDlg, vhgcc.Owner );
                        bool bDontShowWarningAgain = warnDlg.bDontShowWarning;
                        warnDlg.Dispose();
                        if ( bDontShowWarningAgain ) {
                            _clientInstance.UserOptions.SetBool( "WarnCheckOutFolder", !bDontShowWarningAgain );
                        }
                        if ( result == DialogResult.Cancel )
                            return ( false );
                    }
                }

                // Tricky part for working folder settings.
                Client.VaultClientFolder deducedParent;
                // For a folder, the working folder is resolved from the rebuilt folder itself; for
                // a file, from its parent.
                if ( type == RepositoryExplorer.SelectionStateType.File ) deducedParent = file.Parent; else deducedParent = folder;
                if ( deducedParent == null ) return ( false );
                string bestWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder( deducedParent );
                if ( bestWorkingFolder == null ) {
                    // Any exception from SetWorkingFolder propagates out of this method. If no
                    // working folder exists afterwards, the method returns false.
                    SetWorkingFolder( deducedParent, vhgcc.Owner );
                    bestWorkingFolder = _clientInstance.TreeCache.GetBestWorkingFolder( deducedParent );
                    if ( bestWorkingFolder == null ) return ( false );
                }

                bool dialogNeeded;
                switch ( type ) {
                    case RepositoryExplorer.SelectionStateType.Folder:
                        dialogNeeded = _clientInstance.UserOptions.GetBool( "ShowCheckOutFolder" );
                        break;
                    case RepositoryExplorer.SelectionStateType.File:
                        dialogNeeded = _clientInstance.UserOptions.GetBool( "ShowCheckOutFile" );
                        break;
                    default:
                        return ( false );
                }
                bool exclusive = _clientInstance.UserOptions.GetBool( "ExclusiveLocks" );
                bool r = _clientInstance.UserOptions.GetBool( "Recursive" );
                Client.SetFileTimeType t = (Client.SetFileTimeType) _clientInstance.UserOptions.GetInt( "FileTime" );
                // Unlike the historical get, the merge mode here comes from the saved Merge
                // option.
                Client.MergeType m = (Client.MergeType) _clientInstance.UserOptions.GetInt( "Merge" );
                bool overwrite = _clientInstance.UserOptions.GetBool( "PromptForOverwrite" );

                string comment = String.Empty;
                // determine if a dialog should be shown, and show it.
                bool startDialog = dialogNeeded || ParentWindowReportsShiftKeyIsDown();
                if ( forceDialogShow || startDialog ) {
                    Hashtable inprop = new Hashtable();
                    Hashtable outprop = null;

                    inprop.Add( FormCheckOut.Properties.OnlyShowWithShift, !dialogNeeded );
                    // The exclusive-lock checkbox is always enabled and starts from the
                    // ExclusiveLocks option.
                    inprop.Add( FormCheckOut.Properties.EnableExclusiveLock, true );
                    inprop.Add( FormCheckOut.Properties.RequestExclusiveLock, exclusive );
                    if ( folder != null ) {
                        inprop.Add( FormCheckOut.Properties.EnableRecursive, true );
                        inprop.Add( FormCheckOut.Properties.Recursive, r );
                    }
                    else {
                        inprop.Add( FormCheckOut.Properties.EnableRecursive, false );
                        inprop.Add( FormCheckOut.Properties.Recursive, false );
                    }
                    inprop.Add( FormCheckOut.Properties.SetFileTime, t );
                    inprop.Add( FormCheckOut.Properties.Merge, m );
                    // The checkout comment starts empty. It stays empty unless the dialog is shown
                    // and the user types one.
                    inprop.Add( FormCheckOut.Properties.Comment, comment );
                    if ( this is GUIClientInstanceCOMWrapper ) {
                        // Controls are hidden only when the COM wrapper reports that it is running
                        // inside .NET.
                        inprop.Add( FormCheckOut.Properties.HideControlsForIDE, ( (GUIClientInstanceCOMWrapper) this )._bInsideDotNet );
                    }

                    if ( InvokeDialog( vhgcc.Owner, typeof( FormCheckOut ), inprop, out outprop ) != DialogResult.OK )
                        return ( false );

                    bool updateNeeded = false;
                    bool showControls = !(bool) outprop[ FormCheckOut.Properties.OnlyShowWithShift ];
                    exclusive = (bool) outprop[ FormCheckOut.Properties.RequestExclusiveLock ];
                    r = (bool) outprop[ FormCheckOut.Properties.Recursive ];
                    t = (Client.SetFileTimeType) outprop[ FormCheckOut.Properties.SetFileTime ];
                    m = (Client.MergeType) outprop[ FormCheckOut.Properties.Merge ];
                    comment = (string) outprop[ FormCheckOut.Properties.Comment ];

                    // A change to the "only show with Shift" box is saved per type, in the same
                    // way as in GetHistoricalVersion.
                    if ( showControls != dialogNeeded ) {
                        switch ( type ) {
                            case RepositoryExplorer.SelectionStateType.Folder:
                                _clientInstance.UserOptions.SetBool( "ShowCheckOutFolder", showControls );
                                break;
                            case RepositoryExplorer.SelectionStateType.File:
                                _clientInstance.UserOptions.SetBool( "ShowCheckOutFile", showControls );
                                break;
                            default:
                                return ( false );
                        }
                        updateNeeded = true;
                    }
                    if ( updateNeeded )
                        _clientInstance.UserOptions.SaveToServer();
                }

                // Becomes false when any response item reports a failure, so a single warning can
                // be shown after the get.
                bool checkoutStatus = true;

                // do the check outs
                Client.VaultClientFile[] updateFiles = null;
                Client.VaultClientFileColl updateFilesCollection = new Client.VaultClientFileColl();
                try {
                    Vault.VaultResponseItem[] ris = null;
                    switch ( type ) {
                        case RepositoryExplorer.SelectionStateType.Folder:
                            // A folder checkout fills updateFilesCollection through the out
                            // parameter. A file checkout adds the single file itself. The lock
                            // type is Exclusive or SharedWrite, depending on the checkbox.
                            ris = _clientInstance.CheckOut( folder, r, exclusive ? (byte) Vault.VaultLockType.Exclusive : (byte) Vault.VaultLockType.SharedWrite, comment, out updateFilesCollection );
                            break;
                        case RepositoryExplorer.SelectionStateType.File:
                            ris = _clientInstance.CheckOut( file, exclusive ? (byte) Vault.VaultLockType.Exclusive : (byte) Vault.VaultLockType.SharedWrite, comment );
                            updateFilesCollection.Add( file );
                            break;
                    }
                    // Takes a fixed snapshot before any removal. The loop below then pairs
                    // response i with the file that was originally at position i, because removals
                    // from the collection don't shift the array.
                    updateFiles = (Client.VaultClientFile[]) ( (ArrayList) updateFilesCollection ).ToArray( typeof( Client.VaultClientFile ) );

                    for ( int i = 0; i < ris.Length; i++ ) {
                        Vault.VaultResponseItem ri = ris[ i ];
                        // Status 1590 is accepted in the same way as Success. Any other status
                        // drops that file from the download list and marks the checkout as partly
                        // failed.
                        if ( ri.Status != (int) Vault.VaultErrorCodes.Success && ri.Status != 1590 ) {
                            updateFilesCollection.Remove( updateFiles[ i ] );
                            checkoutStatus = false;
                        }
                    }
                    // The array is rebuilt from the filtered collection, leaving only the files
                    // whose checkout succeeded.
                    updateFiles = (Client.VaultClientFile[]) ( (ArrayList) updateFilesCollection ).ToArray( typeof( Client.VaultClientFile ) );
                }
                catch ( Client.CheckOutFailedException e ) {
                    // A checkout exception is reported, but the method keeps going. If the
                    // exception comes from CheckOut, updateFiles stays null and no get follows.
                    ShowCommandException( e, vhgcc.Owner );
                }

                GuiOverwritePrompt prompt = null;
                if ( overwrite ) {
                    prompt = new GuiOverwritePrompt( m, new GuiPromptForOverwriteCallback( PromptForOverwrite ), vhgcc.Owner );
                }
                if ( updateFiles != null && updateFiles.Length > 0 ) {
                    try {
                        // The checked-out files are downloaded with If_Not_Exclusive writability,
                        // using the file time and merge settings chosen above.
                        _clientInstance.Get( updateFiles, false, Client.MakeWritableType.If_Not_Exclusive, t, m, prompt );
                    }
                    catch ( Client.GetLatestVersionFailedException ) {
                        ShowMessageBox( vhgcc.Owner, Resources.DialogStrings.GetString( "GetLatestVersionFailed_Message" ), Vault.Brander.CompanyWithProductName );
                        return ( false );
                    }
                }
                // The partial-failure message appears after the successful files have been
                // fetched. It does not change the true result.
                if ( checkoutStatus == false ) {
                    ShowMessageBox( vhgcc.Owner, Resources.DialogStrings.GetString( "CheckOutFailed_Message" ), Vault.Brander.CompanyWithProductName );
                }
                // The client state is refreshed before the explorer is repopulated, so the new
                // checkouts appear in the view.
                ClientInstance.Refresh();
                PopulateRepositoryExplorer();
                return ( true );
            }
            finally {
                // Releases the queued error messages before the busy state and status are reset.
                EndQueueingErrorMessages();
                SetUnBusy();
                SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString( "Ready" ) );
            }
        }

        #endregion
    }
}
