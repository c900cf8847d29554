/*
 * A modal dialog that lets the user choose parts of the client-side cache to erase and then
 * deletes them through the GUI client instance passed to its constructor. The OK handler blocks
 * re-entry with a volatile flag and a lock, asks for confirmation, and builds a list of cache
 * member file paths from the TreeCache for each checked box. It then deselects the active
 * repository, deletes the baseline folder and the listed files, and reports progress and errors as
 * messages. Finally it queues a command that chooses a repository again. The Shown handler enables
 * OK only while a repository is active.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
    public partial class FormClearClientCacheMembers : Form
    {
        /// <summary>
        /// True while the OK handler may run. It is cleared for the whole handler and restored at
        /// its end, so a second click or Enter press during the work does nothing. It is volatile
        /// so the unlocked read sees the latest value.
        /// </summary>
        private volatile bool _bOKToUse = true;

        //***********************************************************************
        //  Constructor




        public FormClearClientCacheMembers()
        {
            // With no client instance, _gci stays null, so OK only shows the "not assigned"
            // message.
            this.InitializeComponent();
            this.initMembers( null );
        }


        /// <summary>
        /// Supplies the client instance whose TreeCache, busy state, messages and command thread
        /// the OK handler uses.
        /// </summary>
        public FormClearClientCacheMembers( GUIClientInstance gci )
        {
            this.InitializeComponent();
            this.initMembers( gci );
        }




        /// <summary>
        /// Runs the whole clear operation on the UI thread. The dialog closes only if DialogResult
        /// is still OK when the handler returns.
        /// </summary>
        private void btnOK_Click( object sender, EventArgs e )
        {
            // A cheap unlocked check first. The flag is read again under the lock because another
            // click may have claimed it in between.
            bool bCanUse = _bOKToUse;

            if( bCanUse == true )
            {
                lock ( this )
                {
                    // Re-reading inside the lock means only one caller sees true and goes on to
                    // clear the flag.
                    bCanUse = _bOKToUse;
                    if ( bCanUse == true )
                    {
                        // Disables the button and claims the flag in one step, so later clicks
                        // fail both checks.
                        this.btnOK.Enabled = _bOKToUse = false;
                    }
                }


                if ( bCanUse == true )
                {
                    // Set up front so every path that does not reset it closes the dialog. For
                    // example, with no box checked the condition below is false, nothing is
                    // deleted, and the dialog simply closes.
                    this.DialogResult = DialogResult.OK;
                    // We were able to take the button out and not have anyone else use these results!

                    if ( this._gci != null && this._gci.ClientInstance != null && this._gci.ClientInstance.TreeCache != null )
                    {
                        TreeCache        tc              = this._gci.ClientInstance.TreeCache;

                        // The value -1 means no repository is active. This is the same value the
                        // handler later passes to deselect the repository.
                        int              idActiveRepo    = this._gci.ClientInstance.ActiveRepositoryID;
                        string           cachePath       = tc.LocalStoragePath;
                        // Baseline files live in a hidden subfolder of the cache storage path and
                        // are removed as a whole directory.
                        string           baselinePath    = Path.Combine( cachePath, WorkingFolder.HiddenFolderName );

                        string           messageToUser;


                        // The baseline box counts only while a repository is active, but the other
                        // three boxes count either way. With only Baseline checked and the ID at
                        // -1, nothing happens and the dialog closes.
                        if ( (idActiveRepo != -1 && this.chkBaselineFiles.Checked == true) ||
                             ( this.chkChangeSetInfo.Checked == true || this.chkRepositoryInfo.Checked == true || this.chkWorkingFolderInfo.Checked == true )
                           )
                        {
                            // We are trying to clear the client side cache...are you sure
                            messageToUser = String.Format( "Clearing any cached information will close this repository and remove all cached information.  "
                                                          +"You will be able to re-open the repository after the options dialog has been closed.{0}{0}"
                                                          +"This cannot be undone and may result in data loss on changes NOT yet commited to the repository.{0}{0}{0}"
                                                          +"Do you wish to continue?",
                                                          System.Environment.NewLine );
                            // Any answer but Yes takes the else branch, which keeps the dialog
                            // open.
                            if ( MessageBox.Show( this, messageToUser, "Clear Repository Client Cache", MessageBoxButtons.YesNo ) == DialogResult.Yes )
                            {
                                // we are going to clear the client side cache.
                                // inform the user to the actions we are performing:
                                List<string>    cacheMembersToDelete    = new List<string>();
                                // Paired with SetUnBusy and the cursor reset further down, which
                                // run once both deletion steps are finished.
                                this.UseWaitCursor = true;
                                _gci.SetBusy();


                                // If the user specifies the Repository Cache, then we need to populate a list of all files that deal with the Repository.
                                // We do not get the expanded nodes, etc specific files...we punch out all repository files for this user with respect to
                                // all repositories.
                                if ( this.chkRepositoryInfo.Checked == true )
                                {
                                    // If any of these getters throws, the names after it in this
                                    // group are skipped without notice. The names already added
                                    // are still deleted.
                                    try
                                    {
                                        cacheMembersToDelete.Add( tc.CacheMember_CheckOutList_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_ExpandedNodes_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_KnownChanges_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_LastStructureGetTime_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_Repository_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_SelectionString_Filename );
                                    }
                                    catch( Exception )
                                    {
                                    }

                                    // Resets the TreeCache's in-memory repository data as well as
                                    // queueing its files. Errors are ignored so deletion still
                                    // goes ahead.
                                    try
                                    {
                                        // We also need to reset the in-memory structures
                                        _gci.ClientInstance.TreeCache.ResetRepositoryCache();
                                    }
                                    catch( Exception )
                                    {
                                    }
                                }


                                if ( this.chkChangeSetInfo.Checked == true )
                                {
                                    // These are the change set files. Any exception here is
                                    // swallowed in the same way as in the repository group.
                                    try
                                    {
                                        cacheMembersToDelete.Add( tc.CacheMember_ChangeSetComment_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_ChangeSetItems_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_CommitDialogBugInfo_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_PendingLocalDeletions_Filename );
                                        cacheMembersToDelete.Add( tc.CacheMember_PendingServerNamespaceChanges_Filename );
                                    }
                                    catch( Exception )
                                    {
                                    }
                                }


                                if( this.chkWorkingFolderInfo.Checked == true )
                                {
                                    // Working folder information is global for this machine and user
                                    cacheMembersToDelete.Add( tc.CacheMember_WorkingFolderAssignments_Filename );
                                }



                                // unSelect ourselves so that we know we have the resources to punch out the client cache folder
                                try
                                {
                                    // Errors while deselecting are ignored, so deletion is still
                                    // attempted.
                                    _gci.ClientInstance.SetActiveRepositoryID( -1, null, null, false, true );
                                }
                                catch( Exception )
                                {
                                }




                                // ok...try to do what the user wants!
                                bool        bErrorOccurred  = false;
                                // Set to true by any failed deletion below. A single summary box
                                // is shown after all deletions have been tried.
                                string      msg             = null;
                                // This runs whenever the box is checked. It no longer looks at the
                                // active repository ID, because that was only needed to enter this
                                // branch.
                                if ( this.chkBaselineFiles.Checked == true )
                                {
                                    // A missing folder is reported as a normal message, not as an
                                    // error.
                                    if ( Directory.Exists( baselinePath ) == true )
                                    {
                                        msg = String.Format( "Deleting Baseline cache files in {0}{1}", baselinePath, Path.DirectorySeparatorChar );
                                        _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Normal ) );
                                        try
                                        {
                                            // Removes the folder tree, including read-only files.
                                            Misc.DeleteDirectoryRecursivelyIncludingReadOnly( baselinePath );

                                            msg = String.Format( "\tBaseline cache files deleted." );
                                            _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Normal ) );
                                        }
                                        catch( Exception ex )
                                        {
                                            msg = String.Format( "A Clear Client Cache exception occurred while deleting the baseline files found in {0} .  "
                                                                +"The files should be deleted manually.  Exception: {1}", cachePath, ex.Message );
                                            // The failure is logged, sent to the user as an error
                                            // message and flagged. Cache file deletion below still
                                            // runs.
                                            SimpleLogger.Log.WriteLine( null, msg );
                                            _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Error ) );
                                            bErrorOccurred = true;
                                        }
                                    }
                                    else
                                    {
                                        // this is an ok situation.  the cache folder is already clean of baseline files, probably because the user
                                        // did a repository clear clean
                                        msg = String.Format( "Deletion of baseline cache files skipped.  Directory not found: {0}{1}", baselinePath, Path.DirectorySeparatorChar );
                                        _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Normal ) );
                                    }
                                }




                                // We actually delete from the hard disk here...
                                if ( cacheMembersToDelete.Count > 0 )
                                {
                                    string      s;


                                    // The header shows only the folder of the first path, although
                                    // every member is deleted by its own full path.
                                    msg = String.Format( "Deleting cache members in {0}{1}", Path.GetDirectoryName( cacheMembersToDelete[0] ), Path.DirectorySeparatorChar );
                                    _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Normal ) );

                                    // Each file has its own try, so one failure does not stop the
                                    // rest. Each failure is logged and flagged separately.
                                    foreach( string fullPath in cacheMembersToDelete )
                                    {
                                        try
                                        {
                                            // The name is emitted before the delete, so the
                                            // message list shows which file was being handled when
                                            // an error follows.
                                            msg = String.Format( "\t{0}", Path.GetFileName( fullPath ) );
                                            _gci.EmitMessage( new ProgressMessageSimpleString( msg, ProgressMessage.MessageLevel.Normal ) );

                                            // Deletes the file even if it is read-only.
                                            Misc.DeleteFileEvenIfReadOnly( fullPath );
                                        }
                                        catch( Exception ex )
                                        {
                                            s = String.Format( "An exception occurred while deleting the cache member {0} .  "
                                                                + "The file will should be deleted manually.  Exception: {1}", Path.GetFileName( fullPath ), ex.Message );
                                            SimpleLogger.Log.WriteLine( null, s );
                                            _gci.EmitMessage( new ProgressMessageSimpleString( s, ProgressMessage.MessageLevel.Error ) );
                                            bErrorOccurred = true;
                                        }
                                    }
                                }



                                // Busy state and the wait cursor are cleared before any message
                                // box appears.
                                _gci.SetUnBusy();
                                this.UseWaitCursor = false;


                                // Only a summary is shown here. Details were already emitted one
                                // by one as error messages.
                                if ( bErrorOccurred == true )
                                {
                                    MessageBox.Show( this, "An error occurred while clearing some of the cache options.  Please see the Messages for additional detail.", "Clear Repository Client Cache", MessageBoxButtons.OK );
                                }

                                // re-select the repository
                                try
                                {
                                    // Queues a ChooseRepository command on the controlling thread
                                    // so the user can reopen a repository. This runs even if
                                    // errors occurred, and a failure to queue it is ignored.
                                    _gci.ControllingThread.BeginCommand( new GUIClientThreadCommand(_gci.ControllingThread.MakeNewCommandID(),
                                                                                                GUIClientThreadCommandType.ChooseRepository, false) );
                                }
                                catch( Exception )
                                {
                                }
                            }
                            else
                            {
                                // the user chickened out!
                                this.DialogResult = DialogResult.None;
                            }
                        }
                    }
                    else
                    {
                        // we don't have access to the guts of the client
                        MessageBox.Show( this, "The GUI\'s Client Instance has not been assigned to this dialog.  No data can be cleared from the system.", "Clear Repository Client Cache",
                                            MessageBoxButtons.OK );
                        // Resetting to None keeps the dialog open, since the OK button has no
                        // DialogResult of its own.
                        this.DialogResult = DialogResult.None;
                    }




                    // The user is finished...put the button back
                    lock ( this )
                    {
                        // Reached on every path once the flag was claimed, including a No answer
                        // and the missing-client case. It re-enables the button and frees the flag
                        // for the next click.
                        this.btnOK.Enabled = _bOKToUse = true;
                    }
                }
            }
        }


        /// <summary>
        /// OK starts disabled unless a client instance exists and its active repository ID is not
        /// -1. With no instance, the button stays disabled.
        /// </summary>
        private void FormClearClientCacheMembers_Shown( object sender, EventArgs e )
        {
            bool        bEnabled        = false;


            if ( this._gci != null && this._gci.ClientInstance != null )
            {
                bEnabled = (this._gci.ClientInstance.ActiveRepositoryID != -1);
            }

            this.btnOK.Enabled = bEnabled;
        }
    }
}
