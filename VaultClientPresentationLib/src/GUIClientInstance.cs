using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.IO;
using static VaultClientPresentationLib.RepositoryExplorer;
using VaultLib;
using VaultClientOperationsLib;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
  /// <summary>
  /// GUIClientInstance.
  /// </summary>
  public partial class GUIClientInstance: IDisposable
  {
    private string      _exactServerString             = null;

    // if this application has any forms that spawn, they should have their parent
    // set to this dialog owner.  by default DialogOwner is null.  the hosting
    // application can set this dialog owner if desired.
    private IWin32Window _dialogOwner                    = null;

    /// <summary>
    /// Gets the ClientInstance.
    /// </summary>
    protected ClientInstance _clientInstance;
    public ClientInstance ClientInstance
    {
      get
      {
        return this._clientInstance;
      }
    }

    /// <summary>
    /// Gets the Connection.
    /// </summary>
    public VaultConnection Connection
    {
      get
      {
        if (null == _clientInstance)
          return null;
        return _clientInstance.Connection;
      }
    }

    public RepositoryExplorer.SelectionStateType SelectionStateType
    {
      get
      {
        return (RepositoryExplorer.SelectionStateType)ClientInstance.SelectionStateType;
      }
      set
      {
        ClientInstance.SelectionStateType = (int)value;
      }
    }

    public CommitModeType CommitMode
    {
      get
      {
        return (CommitModeType)_clientInstance.CommitMode;
      }
    }

    /// <summary>
    /// Gets or sets the DialogOwner.
    /// </summary>
    /// <value>The DialogOwner.</value>
    public IWin32Window DialogOwner
    {
      get
      {
        return _dialogOwner;
      }
      set
      {
        _dialogOwner = value;
      }
    }

    #region Choose Repository
    /// <summary>
    /// Choose and set the repository for this active working folder.
    /// If the repository cannot be determined, we must return false to force a logout.
    /// </summary>
    /// <param name="forceDialogShow"></param>
    /// <returns></returns>
    public bool ChooseRepository( bool forceDialogShow, string inProfile )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        VaultRepositoryInfo selectedRepository  = null;

        bool bUsingProfileToDetermineRepository = false;
        bool bAutoChooseRepository              = false;
        string profileRepository                = string.Empty;

        //begin load of metadata
        string profileName                      = inProfile;

        // try to load the profile by the profile name specified or if none then LastProfileName
        if (string.IsNullOrEmpty(profileName))
          profileName = LocalSettings.GetString("LastProfileName");

        //If there is a profile for the required server then check it for a default repository.
        //otherwise fall back to the connection unique ID to determine the repository.
        if (string.IsNullOrEmpty(profileName) == false)
        {
          LoginProfiles allProfiles             = new LoginProfiles(_clientInstance);
          LoginProfiles.Profile lastProfile     = allProfiles.GetProfile(profileName);
          if (lastProfile != null)
          {
            bUsingProfileToDetermineRepository = true;
            bAutoChooseRepository              = lastProfile.AutoChooseRepository;
            profileRepository                  = lastProfile.Repository;
          }
        }
        
        // the repository unique id last used, as read from the user options.
        string uniqueRepId      = _clientInstance.UserOptions.GetString("LastRepositoryUniqueID");
        // Kept so the stored id is rewritten and saved to the server only when the final choice
        // differs from what was read.
        string oldUniqueRepId   = uniqueRepId;

        // get the set of repositories that this user has rights to see
        VaultRepositoryInfo[] repositories = null;
        _clientInstance.ListRepositories(ref repositories);
        // A null list means the user can see no repository; returning false here lets the caller
        // log out.
        if (repositories == null)
        {
          ShowMessageBox(Resources.DialogStrings.GetString("ChooseRepository_NoRightsToAnyRepositories"), Brander.CompanyWithProductName);
          return false;
        }

        // if a profile is used, find its repository by name, otherwise find the repository
        // matching the uniqueRepId.  if found, stuff it into selectedRepository.
        foreach (VaultRepositoryInfo ts in repositories)
        {
          // With a profile, matching is by repository name and the unique id is taken from the
          // match; without one, matching is by the stored unique id.
          if(bUsingProfileToDetermineRepository)
          {
            if (ts.RepName != profileRepository)
              continue;

            selectedRepository = ts;
            uniqueRepId = ts.UniqueRepID;
            break;
          }
          else
          {
            if (ts.UniqueRepID == uniqueRepId)
            {
              selectedRepository = ts;
              break;
            }
          }
        }
        
        // show the selection dialog unless a repository was found and the profile
        // asks for the repository to be chosen automatically.
        if (forceDialogShow || (selectedRepository == null) || (true == bAutoChooseRepository) == false)
        {
          // forced show, no previous repository id, or previous repository id is bad, show selection dialog
          Hashtable properties = new Hashtable();
          Hashtable outputs = null;
          properties.Add( FormChooseRepository.Properties.Repositories, repositories );
          properties.Add( FormChooseRepository.Properties.UniqueRepID, uniqueRepId );

          if ( null == _dialogOwner )
            properties.Add( FormChooseRepository.Properties.StartPosition, FormStartPosition.CenterScreen );

          // Cancel returns false without retry, so the caller treats the repository as
          // undetermined.
          if ( DialogResult.OK != InvokeDialog( typeof( FormChooseRepository ), properties, out outputs ) )
              return false; // no retry, they just clicked cancel.

          // we expect the output hashtable will always have the selected repository in it.
          VaultRepositoryInfo trepselection = (VaultRepositoryInfo)outputs[ FormChooseRepository.Properties.SelectedRepository ];
          // A dialog that returns OK without a selection is treated like cancel.
          if ( null != trepselection )
          {
            selectedRepository = trepselection;
            uniqueRepId = trepselection.UniqueRepID;
          }
          else
            return false;

          // so now that we are essentially setting the repository, store the id.
          bool bChanged = false;
          if (uniqueRepId != oldUniqueRepId)
          {
            _clientInstance.UserOptions.SetString("LastRepositoryUniqueID", uniqueRepId);
            bChanged = true;
          }

          // if we changed the repository, save the options to the server
          if ( bChanged )
            _clientInstance.UserOptions.SaveToServer();
        }

        // no selection, no vault connection or repository
        if (selectedRepository == null)
          return false;

        // we should have the uniqueRepId and the repository selected now.
        // set it to be the active repository, while retaining all other attributes
        // as specified above.
        SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString( "SettingActiveRepository" ) );

        // Reselecting the active repository returns early so it is not reloaded.
        if (ClientInstance.ActiveRepositoryID == selectedRepository.RepID)
          // no change
          return true;

        // The last argument is the inverse of the RequireCheckOut option.
        _clientInstance.SetActiveRepositoryID( selectedRepository.RepID,
          Connection.UserLogin,
          uniqueRepId,
          selectedRepository.RepName,
          true,
          !_clientInstance.UserOptions.GetBool("RequireCheckOut") );

        // warn the user without rights
        if (ClientInstance.Repository.Root == null)
          ShowMessageBox(Resources.DialogStrings.GetString("ChooseRepository_NoRights"), Brander.CompanyWithProductName);

        return true;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    #endregion

    #region Disconnect From Server
    public bool DisconnectFromServer( )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        // send out the disconnect begin message
        EmitMessage(new ProgressMessageDisconnectBegin(_exactServerString));

        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString( "DisconnectingFromServer" ) );

        // log out of the server
        _clientInstance.Logout();

        // send out the disconnect end message
        EmitMessage(new ProgressMessageDisconnectEnd(_exactServerString));

        return true;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    #endregion

    /// <summary>
    /// Starts the merge process
    /// </summary>
    public void ResolveMergeStatus( RepositoryExplorerSelection selection )
    {
      if ( null == selection )
        return;

      ResolveMergeStatus( selection.SelectedFiles );
    }

    /// <summary>
    /// Starts the merge process for a single file.
    /// </summary>
    /// <param name="file"></param>
    public void ResolveMergeStatus( VaultClientFile file )
    {
      ResolveMergeStatus(new VaultClientFile[] {file});
    }

    /// <summary>
    /// Starts the merge process for an array of files
    /// </summary>
    /// <param name="files"></param>
    public void ResolveMergeStatus( VaultClientFile[] files )
    {
      // The warning can be turned off from the dialog itself; once the box is ticked the option is
      // saved to the server before the cancel check, so it sticks even when the user cancels.
      bool bWarnResolveMergeStatus   = _clientInstance.UserOptions.GetBool("WarnResolveMergeStatus");

      // let user cancel with a warning
      if ( bWarnResolveMergeStatus )
      {
        WarningDialog warning = new WarningDialog(String.Format(Resources.DialogStrings.GetString("Message_ResolveMergeWarning")));
        DialogResult retval = ShowModalDialog(warning);
        bool dontShowWarning = warning.bDontShowWarning;
        warning.Dispose();
        // save changes to user options
        if ( dontShowWarning )
        {
          _clientInstance.UserOptions.SetBool("WarnResolveMergeStatus", !dontShowWarning);
          _clientInstance.UserOptions.SaveToServer();
        }
        if ( retval == DialogResult.Cancel ) 
          return;
      }

      try
      {

        SetBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
        // kick the magic into action if we have rights in a merged status scenario
        foreach ( VaultClientFile file in files )
        {
          // Files without a working folder, or neither Merged nor needing a merge (Conflict,
          // NotLatestChanged), are skipped quietly rather than reported.
          WorkingFolder wf = _clientInstance.GetWorkingFolder( file.Parent );
          if ( wf == null )
            continue;
          WorkingFolderFileStatus status = wf.GetStatus(file);
          if ( status != WorkingFolderFileStatus.Merged && status != WorkingFolderFileStatus.Conflict && status != WorkingFolderFileStatus.NotLatestChanged )
            continue;

          // Each file has its own try so one failure is reported and the rest of the batch still
          // runs.
          try
          {
            // When the merge cannot be resolved against the local baseline, the user must agree to
            // fetch the latest version first; declining skips only this file.
            if ( !wf.CanResolveMergeStatus( file.ID, file.ObjVerID ) )
            {
              string promptText = String.Format(Resources.DialogStrings.GetString("Message_ResolveMergePrompt"), file.FullPath );
              DialogResult retval = ShowOnOwnerThread(_dialogOwner, delegate { return MessageBox.Show(_dialogOwner, promptText, Brander.CompanyWithProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2); });
              if ( retval != DialogResult.OK )
                continue;
              
              // get the latest version
              _clientInstance.RetrieveLatestVersionForDiffOrMerge(file);
            }

            // resolve the merge status.
            wf.ResolveMergeStatus( file );
          }
          catch ( Exception ex )
          {
            ShowMessageBox(string.Format("Resolve Merge Status failed.  File: {0}  Exception: {1}", file.FullPath, ex.Message), Brander.CompanyWithProductName);
          }
        }
        PopulateRepositoryExplorer();
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }

    /// <summary>
    /// Explores the working folder.
    /// </summary>
    /// <param name="selection">The repository explorer selection.</param>
    /// <returns></returns>
    public bool ExploreWorkingFolder( RepositoryExplorerSelection selection )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        if ( selection == null )
          return false;

        // a folder is always selected even on root
        VaultClientFolder selectedFolder = selection.SelectedFolder;
        if ( selectedFolder == null )
          return false;

        string workingFolderDiskPath = null;
        // Ghost folders carry their own disk path; other folders use the best working folder from
        // the tree cache, which may be inherited.
        if(selectedFolder.IsGhost)
        {
          workingFolderDiskPath = selectedFolder.GhostFolderDiskPath;
        }
        else
        {
          workingFolderDiskPath = _clientInstance.TreeCache.GetBestWorkingFolder( selectedFolder );
        }

        if ( workingFolderDiskPath == null )
          return false;

        // A working folder that is set but absent on disk is treated as not explorable.
        if (!System.IO.Directory.Exists( workingFolderDiskPath ))
          return false;

        bool bWebMode = false;
        // With exactly one file selected and present on disk, Explorer opens with that file
        // highlighted; otherwise the folder itself is opened.
        if( selection.SelectionState == SelectionStateType.File )
        {
          if(selection.SelectedFiles != null && selection.SelectedFiles.Length == 1)
          {
            // ask for local file
            string selectedFile = System.IO.Path.Combine(workingFolderDiskPath, selection.SelectedFiles[0].Name);
            if( System.IO.File.Exists( selectedFile ) )
            {
              bWebMode = true;
              Process.Start(new ProcessStartInfo("explorer", String.Format("/select,\"{0}\"", selectedFile)));
            }
          }
        }

        if(!bWebMode)
          Process.Start( workingFolderDiskPath ); // expand it
        return true;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }

    /// <summary>
    /// Sets the working folder.
    /// </summary>
    /// <param name="selection">Current selection.</param>
    /// <returns></returns>
    public bool SetWorkingFolder( RepositoryExplorerSelection selection )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        if ( selection == null )
          return false;

        // a folder is always selected even on root
        VaultClientFolder selectedFolder = selection.SelectedFolder;
        if ( selectedFolder == null )
          return false;

        bool bRet = this.SetWorkingFolder( selectedFolder, _dialogOwner );
        // the file list's statuses follow the working folder set or removed
        PopulateRepositoryExplorer();
        return bRet;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }

    public bool SetWorkingFolder( VaultClientFolder f, IWin32Window dialogOwner )
    {
      return this.SetWorkingFolder( f, null, false, dialogOwner );
    }

    public bool SetWorkingFolder( VaultClientFolder f, string overrideFolderDisplayName, bool isForLabel, IWin32Window dialogOwner )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        // can't set it on parent, so just bail out.
        if (f == null)
          return false;

        Hashtable properties    = new Hashtable();
        Hashtable outputs       = null;
        // The dialog is prefilled with the current, possibly inherited, working folder; label
        // working folders come from a separate mapping.
        properties.Add( FormSetWorkingFolder.Properties.Text, f.FullPath );

        // if we have a current working folder set, grab that to prefill
        if (!isForLabel)
        {
          properties.Add( FormSetWorkingFolder.Properties.FolderPath, _clientInstance.TreeCache.GetBestWorkingFolder( f ) );
        }
        else
        {
          properties.Add( FormSetWorkingFolder.Properties.FolderPath, _clientInstance.TreeCache.GetBestLabelWorkingFolder( f ) );
        }

        // system folders
        string[] systemFolders = { WorkingFolder.HiddenFolderName, WorkingFolder.BackupFolderName };

        // begin - code to compute and build the inherited working folder
        // and pass it down the rabbit hole...after really a bit of simple
        // work.
        VaultClientFolder parent = f.Parent;
        // The inherited path is the parent's working folder plus this folder's name, e.g. parent
        // at C:\work and folder "lib" gives C:\work\lib; with no parent mapping, or at the root,
        // the dialog offers removal instead.
        if ( parent != null )
        {
          string inheritedString = null;
          if (!isForLabel)
          {
            inheritedString = _clientInstance.TreeCache.GetBestWorkingFolder( parent );
          }
          else
          {
            inheritedString = _clientInstance.TreeCache.GetBestLabelWorkingFolder( parent );
          }
            
          if ( inheritedString == null )
            properties.Add( FormSetWorkingFolder.Properties.InheritedText, "Remove working folder association." );
          else
            properties.Add( FormSetWorkingFolder.Properties.InheritedPath,  Path.Combine( inheritedString, f.Name ) );
        }
        else
        {
          properties.Add( FormSetWorkingFolder.Properties.InheritedText, "Remove working folder association." );
        }
        // end - code to compute and build inherited working folder
        
        DialogResult dr;
        string newFolderPath;
        bool overrideSubFolders;
        bool bHasSystemFolders;
        // The dialog reopens until the path has no system folder component, so a path that would
        // place a working folder inside the client's hidden or backup folders is never stored.
        do
        {
          // Child visibility is marked modal only while the dialog is up and cleared before the
          // result is examined.
          SetChildVisible( ChildVisibleType.Modal );
          dr = InvokeDialog( dialogOwner, typeof( FormSetWorkingFolder ), properties, out outputs );
          SetChildVisible( ChildVisibleType.None );

          if ( dr != DialogResult.OK ) // no retry, they just clicked cancel
            return false;

          newFolderPath     = (string)outputs[ FormSetWorkingFolder.Properties.FolderPath ];
          overrideSubFolders = (bool)outputs[ FormSetWorkingFolder.Properties.ForceSubfoldersToUseInherited ];

          // clear the working folder if no path is set
          if( newFolderPath == null || newFolderPath == string.Empty )
          {
            if (!isForLabel)
            {
              _clientInstance.TreeCache.RemoveWorkingFolder( f.FullPath, overrideSubFolders );
            }
            else
            {
              _clientInstance.TreeCache.RemoveLabelWorkingFolder( f, overrideSubFolders );
            }
            if(ClientInstance.UserOptions != null)
            {
              if(ClientInstance.UserOptions.GetBool("ShowGhostFolders"))
              {
                // a working folder had to have been removed to get a matching ghost folder.  refresh ghost lists
                WorkingFolder wf = _clientInstance.GetWorkingFolder(f);
                if(wf != null)
                  wf.LastGhostFolderUpdate = VaultDateTime.MinValue.GetDateTime();
                NotifyGhostFolderRefreshNeeded(f.FullPath);
              }
            }
            return true;
          }

          // split the folder into components and test for an illegal value
          string[] components    = newFolderPath.Split( Path.DirectorySeparatorChar );
          bHasSystemFolders      = false;
          foreach ( string testcomp in components )
          {
            foreach ( string sysfolder in systemFolders )
            {
              if ( testcomp.ToLower() == sysfolder.ToLower() )
              {
                // inform the user
                string folderNames = string.Empty;
                foreach( string tfolder in systemFolders )
                  folderNames = folderNames + tfolder + " ";
                  
                ShowMessageBox(dialogOwner, string.Format(Resources.DialogStrings.GetString("SetWorkingFolder_InvalidFolder"), folderNames ), Brander.CompanyWithProductName );
                bHasSystemFolders = true;
              }
            }
          }
        }
        while( bHasSystemFolders );

        // commit the information in a transaction
        if (!isForLabel)
        {
          _clientInstance.TreeCache.SetWorkingFolder( f.FullPath, newFolderPath, overrideSubFolders, false );
        }
        else
        {
          _clientInstance.TreeCache.SetLabelWorkingFolder( f, newFolderPath, overrideSubFolders );
        }
        // Setting a folder may hide or reveal ghost folders, so the same refresh is forced as on
        // removal.
        if(ClientInstance.UserOptions != null)
        {
          if(ClientInstance.UserOptions.GetBool("ShowGhostFolders"))
          {
            // a new working folder having been set may have implications on ghost folder creation
            WorkingFolder wf = _clientInstance.GetWorkingFolder(f);
            if(wf != null)
              wf.LastGhostFolderUpdate = VaultDateTime.MinValue.GetDateTime();
            NotifyGhostFolderRefreshNeeded(f.FullPath);
          }
        }

        return true;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }

    /// <summary>
    /// A dialog wrapper for changing the user password.
    /// </summary>
    /// <returns></returns>
    public bool ChangePassword()
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      bool result = false;
      try
      {
        Hashtable input = new Hashtable();
        Hashtable output = null;

          // determine if user is just user or admin user
        if ( this._clientInstance.Connection.UserLogin.ToLower() == "admin" )
          input.Add( FormChangePassword.Properties.Admin, true );
        else
          input.Add( FormChangePassword.Properties.Admin, false );

        if (InvokeDialog(typeof(FormChangePassword), input, out output) == DialogResult.OK)
        {
          result = _clientInstance.ChangePassword( (String)output[FormChangePassword.Properties.OldPassword],
            (String)output[FormChangePassword.Properties.NewPassword] );

        }
        // The success message appears only when the dialog was confirmed and the server accepted
        // the change; cancel returns false silently.
        if (result == true)
        {
          ShowMessageBox(Resources.DialogStrings.GetString("stringChangedPassword"), Brander.CompanyWithProductName);
          
        }
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
      return result;
    }

    #region Resolve By Selection Frame
    public bool DeleteFromStatusSearchPane( VaultClientFile[] filesToDelete )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        Hashtable properties = new Hashtable();
        Hashtable outputs = null;

        properties.Add( FormDelete.Properties.Message, Resources.DialogStrings.GetString( "FormDelete_DeleteFileMessage" ) );

        // make an array of strings representing the full paths
        ArrayList fullPaths = new ArrayList();

        // An empty or null list returns before any dialog is shown.
        if(filesToDelete == null || filesToDelete.Length == 0)
          return false;

        foreach ( VaultClientFile file in filesToDelete )
          fullPaths.Add( file.FullPath);
        
        // add our full paths
        properties.Add( FormDelete.Properties.Files, (string[])fullPaths.ToArray( typeof( string ) ) );

        bool result = false;
        if ( InvokeDialog( typeof( FormDelete ), properties, out outputs ) == DialogResult.OK )
        {
          ChangeSetItemColl itemCollDelete = new ChangeSetItemColl();
          foreach ( VaultClientFile file in filesToDelete)
          {
            ChangeSetItem_DeleteFile fileDel2 = new ChangeSetItem_DeleteFile( VaultDateTime.Now, string.Empty, string.Empty, file.ID, file.FullPath );
            itemCollDelete.Add( fileDel2 );
          }

          // Unlike pin and unpin, a failed append does not stop the commit in automatic mode; the
          // commit result overwrites it.
          result = _clientInstance.InternalChangeSet_Append( itemCollDelete );
          if ( this.CommitMode == CommitModeType.Automatic )
            result = _clientInstance.Commit( itemCollDelete );
        }
        return result;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    
    public bool PinFromStatusSearchPane( VaultClientFile[] filesToPin )
    {
      bool result = false;

      if(filesToPin == null || filesToPin.Length == 0)
        return result;

      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        ChangeSetItemColl itemCollPin = new ChangeSetItemColl();
        foreach ( VaultClientFile file in filesToPin )
        {
          ChangeSetItem_Pin pin = new ChangeSetItem_Pin( VaultDateTime.Now, string.Empty, string.Empty, file.ObjVerID, file.FullPath );
          itemCollPin.Add( pin );
        }

        result = _clientInstance.InternalChangeSet_Append( itemCollPin );
        // The commit is attempted only if the items were appended to the pending change set; in
        // manual mode they stay pending.
        if ( result && ( this.CommitMode == CommitModeType.Automatic ) )
          result = _clientInstance.Commit( itemCollPin );
        return result;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    
    public bool UnpinFromStatusSearchPane( VaultClientFile[] filesToUnpin )
    {
      bool result = false;

      if(filesToUnpin == null || filesToUnpin.Length == 0)
        return result;
      
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        ChangeSetItemColl itemCollUnpin = new ChangeSetItemColl();
        foreach ( VaultClientFile file in filesToUnpin )
        {
          ChangeSetItem_Unpin unpin = new ChangeSetItem_Unpin( VaultDateTime.Now, string.Empty, string.Empty, file.ObjVerID, file.FullPath );
          itemCollUnpin.Add( unpin );
        }

        result = _clientInstance.InternalChangeSet_Append( itemCollUnpin );
        if ( result && ( this.CommitMode == CommitModeType.Automatic ) )
          result = _clientInstance.Commit( itemCollUnpin );
        return result;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    #endregion

    #region File Manipulation
    /// <summary>
    /// Deletes the selected repository items.  This case is complex since the items can
    /// be files or folders.  We start by asking the user for confirmation.
    /// We also offer the working folder option only if we know there is a working folder association.
    /// </summary>
    /// <returns></returns>
    public bool Delete( RepositoryExplorerSelection selection )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      try
      {
        SelectionStateType selectionState = selection.SelectionState;
        Hashtable properties = new Hashtable();
        Hashtable outputs = null;
        bool somethingModified = false;

        ArrayList listFiles = new ArrayList();
        VaultClientFolder folder = null;
        ArrayList fullPaths = new ArrayList();

        if(selectionState == SelectionStateType.File)
        {
          // we have a file(s) selected, so we need to collect the information to compose the dialog
          // display for the user.
          bool atLeastOneFileInWF = false;
          foreach(VaultClientFile file in selection.SelectedFiles)
          {
            listFiles.Add(file); // not the fullpath, the file object
            // Once both a working-folder file and a modified one are found, later files skip the
            // working folder lookups.
            if (!somethingModified || !atLeastOneFileInWF)
            {
              WorkingFolder wf = _clientInstance.GetWorkingFolder( file );
              if ( null != wf )
              {
                if(wf.Exists(file))
                {
                  if (!somethingModified)
                    somethingModified = wf.IsModified(file);
                  atLeastOneFileInWF = true;
                }
              }
            }
          }

          properties.Add( FormDelete.Properties.Message, Resources.DialogStrings.GetString( "FormDelete_DeleteFileMessage" ) );
          // The option to also delete from disk is enabled only when some selected file exists in
          // a working folder; its default comes from SyncFileDeletes.
          properties.Add(FormDelete.Properties.EnableWorkingFolderCheckbox, atLeastOneFileInWF);
          if(atLeastOneFileInWF)
            properties.Add(FormDelete.Properties.CheckWorkingFolderCheckbox, ClientInstance.UserOptions.GetBool("SyncFileDeletes"));
          else
            properties.Add(FormDelete.Properties.CheckWorkingFolderCheckbox, false);
        }

        if (selectionState == SelectionStateType.Folder)
        {
          // we have a folder selected to be deleted, so we need to collect the information to compose the dialog
          // display for the user.
          folder = selection.SelectedFolder;

          
          // Check that we are not trying to remove the current root.
          VaultClientRepository repository = ((VaultClientRepository)ClientInstance.TreeCache.Repository);
          VaultClientFolder currentRootFolder = (VaultClientFolder)(repository.Root);

          // Deleting the current root folder is refused before the confirmation dialog.
          if(folder.ID == currentRootFolder.ID)
          {
            ShowMessageBox(Resources.DialogStrings.GetString("FormDelete_CantDeleteRootFolder"), Brander.CompanyWithProductName);
            return false;
          }
          
          properties.Add( FormDelete.Properties.Message, Resources.DialogStrings.GetString( "FormDelete_DeleteFolderMessage" ) );
          // Folder deletes never offer the working folder option, so isShadow stays false and the
          // modified-file prompt is skipped.
          properties.Add(FormDelete.Properties.EnableWorkingFolderCheckbox, false);
        }

        if (listFiles.Count == 0 && folder == null)
          return false;

        foreach ( VaultClientFile file in listFiles )
          fullPaths.Add( file.FullPath );
        if ( folder != null )
          fullPaths.Add( folder.FullPath );

        properties.Add( FormDelete.Properties.Files, (string[])fullPaths.ToArray( typeof( string ) ) );

        
        bool result = false;
        if ( InvokeDialog( typeof( FormDelete ), properties, out outputs ) == DialogResult.OK )
        {
          bool isShadow = false;

          ChangeSetItemColl itemColl = new ChangeSetItemColl();
          if ( selectionState == SelectionStateType.File )
          {
            // The checkbox output is read only for file deletes, the only case where the dialog
            // enabled it.
            isShadow = (bool)outputs[FormDelete.Properties.CheckWorkingFolderCheckbox];
            foreach(VaultClientFile files in listFiles)
            {
              ChangeSetItem_DeleteFile fileDel = new ChangeSetItem_DeleteFile( VaultDateTime.Now, string.Empty, string.Empty, files.ID, files.FullPath );
              fileDel.ShouldPerformInWorkingFolder = isShadow;
              itemColl.Add( fileDel );
            }
          }

          if ( selectionState == SelectionStateType.Folder )
          {
            itemColl.Add( new ChangeSetItem_DeleteFolder( VaultDateTime.Now, string.Empty, string.Empty, folder.ID, folder.FullPath ) );
          }

          // if a file has been modified and will be removed from the working folder, we stop the deletion for user confirmation.
          if(isShadow)
          {
            if(somethingModified)
            {
              Control invokeControl;
              // When the owner lives on another thread, the message box is marshalled through
              // Invoke so it is created on the owner's UI thread.
              if(OwnerRequiresInvoke(_dialogOwner, out invokeControl))
              {
                MessageBoxDelegate d = new MessageBoxDelegate(MessageBox.Show);
                object[] parameters = 
                  {
                    _dialogOwner,
                    "You are deleting at least one file that has local modifications.  This action will remove files from the working folder.\n\nDo you wish to continue with the delete?",
                    "Confirm: Deleting a Locally Modified File",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Exclamation,
                    MessageBoxDefaultButton.Button2
                  };
                if ( (DialogResult)invokeControl.Invoke( d, parameters ) != DialogResult.Yes )
                  return true;
              }
              else
              {
                // inform the user.
                if ( MessageBox.Show(_dialogOwner, "You are deleting at least one file that has local modifications.  This action will remove files from the working folder.\n\nDo you wish to continue with the delete?", "Confirm: Deleting a Locally Modified File", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) != DialogResult.Yes )
                  return true; // they answered in the negative
              }
            }
          }

          result = _clientInstance.InternalChangeSet_Append( itemColl );
          if ( this.CommitMode == CommitModeType.Automatic )
            result = _clientInstance.Commit( itemColl );
        }
        return result;
      }
      finally
      {
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }

    /// <summary>
    /// Creates the folder.  The create folder window asks the user for the
    /// name of the new folder.
    /// </summary>
    /// <returns></returns>
    public bool CreateFolder( RepositoryExplorerSelection selection )
    {
      SetBusy();
      SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working") );
      FormCreateFolder window = null;
      try
      {
        if (selection == null)
          return false;

        // a folder is always selected even on root
        VaultClientFolder selectedFolder = selection.SelectedFolder;
        if ( selectedFolder == null )
          return false;

        window = new FormCreateFolder( selectedFolder.FullPath );
        if ( null == _dialogOwner )
          window.StartPosition = FormStartPosition.CenterScreen;
        
        bool result = false;
        string fullpath = null;
        if ( ShowModalDialog( window ) == DialogResult.OK )
        {
          fullpath = window.FolderFullName;
          ChangeSetItem css = new ChangeSetItem_CreateFolder( VaultDateTime.Now, string.Empty, string.Empty, fullpath );

          ChangeSetItemColl cscoll = new ChangeSetItemColl();
          cscoll.Add( css );

          result = _clientInstance.InternalChangeSet_Append( cscoll );
          // The COM and DW wrappers always commit folder creation, whatever the commit mode.
          if ( CommitMode == CommitModeType.Automatic || ( this is GUIClientInstanceCOMWrapper ) || ( this is GUIClientInstanceDWWrapper ) )
            result = _clientInstance.Commit( cscoll );

          // display the selected node in the tree.
          SelectFolderInRepositoryExplorers( fullpath );
        }
        return result;
      }
      finally
      {
        // The form is disposed in finally so it is released on every return path, including
        // exceptions.
        if (null != window)
          window.Dispose();
        SetUnBusy();
        SetStatus( VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready") );
      }
    }
    #endregion
  }
}
