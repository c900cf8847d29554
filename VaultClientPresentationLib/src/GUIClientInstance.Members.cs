using System;
using System.Collections;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The members of the GUI client instance that its other pieces and the client programs call
	/// but that none of the pieces holds.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		private bool _bDisposed = false;
		private int _nBusyCount = 0;
		private RepositoryExplorer _repositoryExplorer = null;
		private StatusSearchView _statusSearchView = null;
		private GUIEventEngine _guiEventEngine = null;
		private int _nErrorQueueDepth = 0;
		private System.Text.StringBuilder _sbQueuedErrors = new System.Text.StringBuilder();
		private IWin32Window _queuedErrorsOwner = null;
		private int _nFolderPropertiesTab = 0;

		/// <summary>The tab the folder properties dialog showed last (it opens there again).</summary>
		public int FolderPropertiesTab
		{
			get { return _nFolderPropertiesTab; }
			set { _nFolderPropertiesTab = value; }
		}

		/// <summary>
		/// A new empty folder below the system's temporary folder, for copies the user looks at.
		/// </summary>
		public string MakeTempPath()
		{
			string strPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "VaultTemp"), Guid.NewGuid().ToString("N"));
			System.IO.Directory.CreateDirectory(strPath);
			return strPath;
		}

		/// <summary>
		/// Opens the local file strPath in the viewer the options name ("CustomViewer" unless
		/// "UseDefaultViewer"), or else in the program the system associates with it.
		/// </summary>
		public void ViewLocalFile(string strPath)
		{
			string strViewer = (_clientInstance != null) ? _clientInstance.UserOptions.GetString("CustomViewer") : null;
			bool bDefault = (_clientInstance == null) || _clientInstance.UserOptions.GetBool("UseDefaultViewer") || string.IsNullOrEmpty(strViewer);
			try
			{
				if (bDefault)
				{
					StartWithSystemProgram(strPath);
				}
				else
				{
					System.Diagnostics.Process.Start(strViewer, "\"" + strPath + "\"");
				}
			}
			catch (Exception e)
			{
				ShowCommandException(e);
			}
		}

		/// <summary>
		/// Starts the program the system associates with the file strPath: off Windows through
		/// xdg-open, as the runtime there starts only a file that is itself a program.
		/// </summary>
		private static void StartWithSystemProgram(string strPath)
		{
			if (Environment.OSVersion.Platform == PlatformID.Unix)
			{
				System.Diagnostics.Process.Start("xdg-open", "\"" + strPath + "\"");
			}
			else
			{
				System.Diagnostics.Process.Start(strPath);
			}
		}

		/// <summary>
		/// The diff program for the file strFileName (null for folders) and its arguments: the
		/// first program of the options' external programs ("CustomExternalApps") that diffs
		/// files with its extension, else the program and arguments of the local settings
		/// ("DiffApp", "DiffArgs"; the arguments default to the two paths). False, after telling
		/// the user, when no program is set.
		/// </summary>
		public bool GetDiffApp(string strFileName, out string appName, out string appArgs, IWin32Window owner)
		{
			appName = LocalSettings.GetString("DiffApp");
			appArgs = LocalSettings.GetString("DiffArgs");
			string strKey = GetCustomExternalAppKey(strFileName, "Diff");
			if (strKey != null)
			{
				appName = LocalSettings.GetString(strKey + "DiffApp");
				appArgs = LocalSettings.GetString(strKey + "DiffArgs");
			}
			if (string.IsNullOrEmpty(appName))
			{
				ShowMessageBox(owner, "No diff program is set. Choose one in the options (Diff/Merge).", Brander.CompanyWithProductName);
				return false;
			}
			if (string.IsNullOrEmpty(appArgs))
			{
				appArgs = "\"" + ClientInstance.DIFF_ARG_LEFT_PATH + "\" \"" + ClientInstance.DIFF_ARG_RIGHT_PATH + "\"";
			}
			return true;
		}

		/// <summary>
		/// Runs the diff program on the backup copy strBackupPath (left) and file's working copy (right).
		/// </summary>
		public bool DiffBackup(VaultClientFile file, string strBackupPath)
		{
			string appName;
			string appArgs;
			if (!GetDiffApp(file.Name, out appName, out appArgs, _dialogOwner))
			{
				return false;
			}
			WorkingFolder wf = _clientInstance.GetWorkingFolder(file);
			if (wf == null)
			{
				ShowMessageBox(string.Format(Resources.DialogStrings.GetString("Message_NoLocalVersion"), file.Name), Brander.CompanyWithProductName);
				return false;
			}
			string strWorking = wf.GetWorkingFilename(file);
			appArgs = _clientInstance.ReplaceDiffArgs(appArgs, strBackupPath, "Backup: " + System.IO.Path.GetFileName(strBackupPath), strWorking, "Working: " + strWorking);
			try
			{
				System.Diagnostics.Process.Start(appName, appArgs);
				return true;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
		}

		/// <summary>
		/// Brings the deleted items back (committed at once in automatic commit mode, else kept in
		/// the pending change set).
		/// </summary>
		public bool Undelete(VaultDeletedObject[] items)
		{
			if (items == null || items.Length == 0)
			{
				return false;
			}
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				ChangeSetItemColl coll = new ChangeSetItemColl();
				foreach (VaultDeletedObject item in items)
				{
					coll.Add(new ChangeSetItem_Undelete(VaultDateTime.Now, string.Empty, string.Empty, item.ID, item.FullPath, item.DeletionID));
				}
				bool result = _clientInstance.InternalChangeSet_Append(coll);
				if (CommitMode == CommitModeType.Automatic)
				{
					result = _clientInstance.Commit(coll);
				}
				return result;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// Makes the client instance (for the access level accessLevel) whose dialogs are owned by
		/// dialogOwner; its events reach the listeners of EventEngine on their own threads. Server
		/// certificates with problems are asked about (ValidateServerCertificate).
		/// </summary>
		public void Init(IWin32Window dialogOwner, VaultConnection.AccessLevelType accessLevel)
		{
			_dialogOwner = dialogOwner;
			_clientInstance = new ClientInstance();
			_clientInstance.Init(accessLevel);
			_guiEventEngine = new GUIEventEngine(_clientInstance.EventEngine);
			System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
			if (_isVsipIDE)
			{
				_ideInstance = this;
			}
		}

		/// <summary>
		/// The events of the client and of this instance, delivered on each listener's thread.
		/// </summary>
		public GUIEventEngine EventEngine
		{
			get { return _guiEventEngine; }
		}

		/// <summary>
		/// Selects file's folder and then file in the repository explorer, if there is one.
		/// </summary>
		public void FindFileInRepositoryExplorers(VaultClientFile file)
		{
			if (_repositoryExplorer != null && file != null && file.Parent != null)
			{
				_repositoryExplorer.SelectFolder(file.Parent.FullPath);
				foreach (ListViewItem item in _repositoryExplorer.FileList.Items)
				{
					item.Selected = (item.Tag == file) || (item.Tag is VaultClientFile && ((VaultClientFile)item.Tag).ID == file.ID);
				}
			}
		}

		/// <summary>
		/// Selects folder in the repository explorer, if there is one.
		/// </summary>
		public void FindFolderInRepositoryExplorers(VaultClientFolder folder)
		{
			if (_repositoryExplorer != null && folder != null)
			{
				_repositoryExplorer.SelectFolder(folder.FullPath);
			}
		}

		/// <summary>
		/// The repository explorer view this instance made (CreateManagedViewControl), or null.
		/// </summary>
		public RepositoryExplorer Repository_Explorer
		{
			get { return _repositoryExplorer; }
		}

		/// <summary>
		/// Makes a view this instance keeps up to date; null for a kind of view this library does
		/// not make.
		/// </summary>
		public object CreateManagedViewControl(ViewControlType type)
		{
			switch (type)
			{
				case ViewControlType.RepositoryExplorer:
					_repositoryExplorer = new RepositoryExplorer(_clientInstance);
					_repositoryExplorer.Populate();
					_guiEventEngine.addListener(_repositoryExplorer, typeof(ChangeSetItemsChangedEvent));
					_guiEventEngine.addListener(_repositoryExplorer, typeof(ActiveRepositoryChangedEvent));
					_guiEventEngine.addListener(_repositoryExplorer, typeof(UserOptionsChangedEvent));
					_guiEventEngine.addListener(_repositoryExplorer, typeof(GhostFolderRefreshNeededEvent));
					return _repositoryExplorer;
				case ViewControlType.StatusSearchView:
					_statusSearchView = new StatusSearchView(this);
					return _statusSearchView;
				case ViewControlType.ChangeSetViewWithWorkItems:
					_changeSetView = new ChangeSetViewWithWorkItems(this);
					return _changeSetView;
				case ViewControlType.MessagesView:
					return new MessagesView(this);
				case ViewControlType.NotificationsView:
					return new NotificationsView(this);
				case ViewControlType.FindInFilesResultsView:
					return new FindInFilesResultsView(this);
				case ViewControlType.ClientUsernameStatusBarView:
					return new UsernameStatusBarPanel(this);
				case ViewControlType.ClientSecurityStatusBarView:
					return new SecurityStatusBarPanel(this);
				case ViewControlType.ClientConnectedStatusBarView:
					return new ConnectedStateStatusBarPanel(this);
				default:
					return null;
			}
		}

		/// <summary>
		/// Removes a view made by CreateManagedViewControl from its parent and disposes it.
		/// </summary>
		public void DestroyManagedViewControl(Control view)
		{
			if (view == null)
			{
				return;
			}
			if (view == _repositoryExplorer)
			{
				_guiEventEngine.removeListener(_repositoryExplorer, typeof(ChangeSetItemsChangedEvent));
				_guiEventEngine.removeListener(_repositoryExplorer, typeof(ActiveRepositoryChangedEvent));
				_guiEventEngine.removeListener(_repositoryExplorer, typeof(UserOptionsChangedEvent));
				_guiEventEngine.removeListener(_repositoryExplorer, typeof(GhostFolderRefreshNeededEvent));
				_repositoryExplorer = null;
			}
			if (view == _changeSetView)
			{
				_changeSetView = null;
			}
			if (view == _statusSearchView)
			{
				_statusSearchView = null;
			}
			if (view.Parent != null)
			{
				view.Parent.Controls.Remove(view);
			}
			view.Dispose();
		}

		/// <summary>
		/// Runs the search of settings (StatusSearchView.NOSEARCH clears it) in the status search
		/// view made by CreateManagedViewControl; false when there is none.
		/// </summary>
		public bool StatusSearch(StatusSearchSettings settings)
		{
			StatusSearchView view = _statusSearchView;
			if (view == null || view.IsDisposed)
			{
				return false;
			}
			view.Search(settings);
			return true;
		}

		/// <summary>
		/// Brings the client's tree up to date before a dialog works on it: when logged in with an
		/// active repository, the changes are fetched from the server.
		/// </summary>
		public void PreWorkCheckList()
		{
			if (_clientInstance != null && IsLoggedIn() && _clientInstance.HasActiveRepository)
			{
				_clientInstance.Refresh();
			}
		}

		/// <summary>
		/// Fetches the repository's changes from the server, looks at the checked out files'
		/// working copies again (their edits come into the pending change set) and redraws the
		/// repository explorer.
		/// </summary>
		public void Refresh()
		{
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				if (_clientInstance != null && _clientInstance.HasActiveRepository)
				{
					_clientInstance.Refresh();
					_clientInstance.LocalRefresh();
				}
				PopulateRepositoryExplorer();
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		private bool IsLoggedIn()
		{
			return _clientInstance.ConnectionStateType == ConnectionStateType.Connected
				|| _clientInstance.ConnectionStateType == ConnectionStateType.LoggedIn;
		}

		/// <summary>
		/// Shows text in the status bar (a StatusMessageEvent to the listeners).
		/// </summary>
		public void SetStatus(string strStatus)
		{
			FireEvent(new StatusMessageEvent(strStatus));
		}

		/// <summary>
		/// Marks the client busy; calls nest, and only the first raises BusyStateChangedEvent.
		/// </summary>
		public void SetBusy()
		{
			if (System.Threading.Interlocked.Increment(ref _nBusyCount) == 1)
			{
				FireEvent(new BusyStateChangedEvent(true));
			}
		}

		/// <summary>
		/// Ends one SetBusy; the last one raises BusyStateChangedEvent(false).
		/// </summary>
		public void SetUnBusy()
		{
			int nCount = System.Threading.Interlocked.Decrement(ref _nBusyCount);
			if (nCount <= 0)
			{
				_nBusyCount = 0;
				FireEvent(new BusyStateChangedEvent(false));
			}
		}

		/// <summary>
		/// Reports a progress message to the client's message listeners.
		/// </summary>
		public void EmitMessage(ProgressMessage msg)
		{
			if (_clientInstance != null)
			{
				_clientInstance.EmitMessage(msg);
			}
		}

		/// <summary>
		/// Tells the listeners whether a child window (dialog) is showing.
		/// </summary>
		public void SetChildVisible(ChildVisibleType state)
		{
			FireEvent(new ChildVisibleChangedEvent(state));
		}

		/// <summary>
		/// Asks the views to reread the ghost (disk-only) folders under strFolderPath.
		/// </summary>
		public void NotifyGhostFolderRefreshNeeded(string strFolderPath)
		{
			FireEvent(new GhostFolderRefreshNeededEvent(strFolderPath));
		}

		/// <summary>
		/// Redraws the repository explorer, if there is one, and selects the folder strFolderPath
		/// in it, on the explorer's own thread.
		/// </summary>
		public void SelectFolderInRepositoryExplorers(string strFolderPath)
		{
			RepositoryExplorer explorer = _repositoryExplorer;
			if (explorer == null || explorer.IsDisposed)
			{
				return;
			}
			PopulateRepositoryExplorer();
			if (explorer.IsHandleCreated && explorer.InvokeRequired)
				explorer.Invoke(new Func<string, bool>(explorer.SelectFolder), strFolderPath);
			else
				explorer.SelectFolder(strFolderPath);
		}

		/// <summary>
		/// A message box with an OK button, owned by the dialog owner.
		/// </summary>
		public DialogResult ShowMessageBox(string strText, string strCaption)
		{
			return ShowMessageBox(_dialogOwner, strText, strCaption);
		}

		/// <summary>
		/// A message box with an OK button, owned by owner (on the owner's thread when needed).
		/// </summary>
		public DialogResult ShowMessageBox(IWin32Window owner, string strText, string strCaption)
		{
			Control invokeControl;
			if (OwnerRequiresInvoke(owner, out invokeControl))
			{
				return (DialogResult)invokeControl.Invoke(new MessageBoxDelegate(MessageBox.Show),
					new object[] { owner, strText, strCaption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1 });
			}
			SetChildVisible(ChildVisibleType.Modal);
			try
			{
				return MessageBox.Show(owner, strText, strCaption);
			}
			finally
			{
				SetChildVisible(ChildVisibleType.None);
			}
		}

		/// <summary>
		/// From now until the matching EndQueueingErrorMessages, command errors are gathered and
		/// shown together at the end; calls nest.
		/// </summary>
		public void BeginQueueingErrorMessages()
		{
			_nErrorQueueDepth++;
		}

		/// <summary>
		/// Ends one BeginQueueingErrorMessages; the last one shows the gathered errors in one box.
		/// </summary>
		public void EndQueueingErrorMessages()
		{
			if (_nErrorQueueDepth > 0)
			{
				_nErrorQueueDepth--;
			}
			if (_nErrorQueueDepth == 0 && _sbQueuedErrors.Length > 0)
			{
				string strErrors = _sbQueuedErrors.ToString().TrimEnd();
				_sbQueuedErrors.Length = 0;
				ShowMessageBox(_queuedErrorsOwner != null ? _queuedErrorsOwner : _dialogOwner, strErrors, Brander.CompanyWithProductName);
				_queuedErrorsOwner = null;
			}
		}

		/// <summary>
		/// Tells the user a command failed with e (gathered while errors are queued).
		/// </summary>
		public void ShowCommandException(Exception e, IWin32Window owner)
		{
			SimpleLogger.Log.WriteLine_Urgent(e);
			string strMessage = (e.InnerException != null) ? e.Message + Environment.NewLine + e.InnerException.Message : e.Message;
			if (_nErrorQueueDepth > 0)
			{
				_sbQueuedErrors.AppendLine(strMessage);
				if (_queuedErrorsOwner == null)
				{
					_queuedErrorsOwner = owner;
				}
				return;
			}
			ShowMessageBox(owner, strMessage, Brander.CompanyWithProductName);
		}

		/// <summary>
		/// Tells the user a command failed with e, over the dialog owner.
		/// </summary>
		public void ShowCommandException(Exception e)
		{
			ShowCommandException(e, _dialogOwner);
		}

		/// <summary>
		/// Whether Shift is held down (which opens the command dialogs that are turned off).
		/// </summary>
		public bool ParentWindowReportsShiftKeyIsDown()
		{
			return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
		}

		/// <summary>
		/// Whether Shift is held down while owner is the active window (the key state is the same
		/// for every window of the session).
		/// </summary>
		public bool ParentWindowReportsShiftKeyIsDown(IWin32Window owner)
		{
			return ParentWindowReportsShiftKeyIsDown();
		}

		/// <summary>
		/// The working folder of folder, its local directory created when missing; null when the
		/// folder has no working folder.
		/// </summary>
		public WorkingFolder CreateWorkingFolder(VaultClientFolder folder)
		{
			WorkingFolder wf = _clientInstance.GetWorkingFolder(folder);
			if (wf != null && !System.IO.Directory.Exists(wf.GetLocalFolderPath()))
			{
				System.IO.Directory.CreateDirectory(wf.GetLocalFolderPath());
			}
			return wf;
		}

		/// <summary>
		/// The working folder of file's folder, its local directory created when missing.
		/// </summary>
		public WorkingFolder CreateWorkingFolder(VaultClientFile file)
		{
			return CreateWorkingFolder(file.Parent);
		}

		/// <summary>
		/// Asks whether the modified working file strOrigFile is replaced by the fetched version,
		/// kept, or left as it is for a later merge, and whether the answer holds for the rest of
		/// the get; false cancels the get (GuiPromptForOverwriteCallback).
		/// </summary>
		public bool PromptForOverwrite(WorkingFolder wf, VaultClientFile file, string strOrigFile, string strNewFile, ref MergeType merge, ref bool applyToAll, IWin32Window dialogOwner)
		{
			using (Form prompt = new Form())
			{
				Label text = new Label();
				CheckBox all = new CheckBox();
				Button overwrite = new Button();
				Button keep = new Button();
				Button later = new Button();
				Button cancel = new Button();
				prompt.Text = Brander.CompanyWithProductName;
				prompt.FormBorderStyle = FormBorderStyle.FixedDialog;
				prompt.StartPosition = FormStartPosition.CenterParent;
				prompt.ClientSize = new System.Drawing.Size(420, 110);
				text.SetBounds(10, 10, 400, 40);
				text.Text = strOrigFile + " has been modified. Replace it with the version from the repository?";
				all.SetBounds(10, 52, 400, 20);
				all.Text = "Do this for all modified files";
				overwrite.SetBounds(10, 78, 95, 23);
				overwrite.Text = "Overwrite";
				overwrite.DialogResult = DialogResult.Yes;
				keep.SetBounds(110, 78, 95, 23);
				keep.Text = "Do not overwrite";
				keep.DialogResult = DialogResult.No;
				later.SetBounds(210, 78, 95, 23);
				later.Text = "Merge later";
				later.DialogResult = DialogResult.Ignore;
				cancel.SetBounds(310, 78, 95, 23);
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				prompt.Controls.AddRange(new Control[] { text, all, overwrite, keep, later, cancel });
				prompt.CancelButton = cancel;
				DialogResult dr = ShowOnOwnerThread(dialogOwner, delegate { return (dialogOwner != null) ? prompt.ShowDialog(dialogOwner) : prompt.ShowDialog(); });
				switch (dr)
				{
					case DialogResult.Yes:
						merge = MergeType.OverWrite;
						break;
					case DialogResult.No:
						merge = MergeType.SkipFileIfModified;
						break;
					case DialogResult.Ignore:
						merge = MergeType.None;
						break;
					default:
						return false;
				}
				applyToAll = all.Checked;
				return true;
			}
		}

		/// <summary>
		/// Shows the warning strMessage when the user option strOption (Tools - Options' Warnings) is
		/// on, as the folder check out's warning shows; its "don't show again" turns the option off.
		/// Returns false when the user cancels.
		/// </summary>
		internal bool Warn(string strOption, string strMessage)
		{
			UserOptions opts = _clientInstance.UserOptions;
			if (!opts.GetBool(strOption))
			{
				return true;
			}
			WarningDialog warnDlg = new WarningDialog(strMessage);
			DialogResult result = ShowModalDialog(warnDlg);
			bool bDontShowWarningAgain = warnDlg.bDontShowWarning;
			warnDlg.Dispose();
			if (bDontShowWarningAgain)
			{
				opts.SetBool(strOption, false);
				opts.SaveToServer();
			}
			return result != DialogResult.Cancel;
		}

		/// <summary>
		/// Shows form modally over owner (or the dialog owner when owner is null).
		/// </summary>
		public DialogResult ShowModalDialog(Form form, IWin32Window owner)
		{
			if (owner == null)
			{
				return ShowModalDialog(form);
			}
			SetChildVisible(ChildVisibleType.Modal);
			try
			{
				return ShowOnOwnerThread(owner, delegate { return form.ShowDialog(owner); });
			}
			finally
			{
				SetChildVisible(ChildVisibleType.None);
			}
		}

		/// <summary>
		/// Shows form modally over the dialog owner.
		/// </summary>
		public DialogResult ShowModalDialog(Form form)
		{
			SetChildVisible(ChildVisibleType.Modal);
			try
			{
				return ShowOnOwnerThread(_dialogOwner, delegate { return (_dialogOwner != null) ? form.ShowDialog(_dialogOwner) : form.ShowDialog(); });
			}
			finally
			{
				SetChildVisible(ChildVisibleType.None);
			}
		}

		/// <summary>
		/// Shows the dialog dialogType (a FormDialogBase made from the inputs table) over the dialog owner.
		/// </summary>
		public DialogResult InvokeDialog(Type dialogType, Hashtable inputs, out Hashtable outputs)
		{
			return InvokeDialog(_dialogOwner, dialogType, inputs, out outputs);
		}

		/// <summary>
		/// Shows the dialog dialogType, made by its constructor taking the inputs table, modally
		/// over owner; outputs is its GetDialogOutput() after OK, else null. The dialog is made
		/// and shown on the owner's thread.
		/// </summary>
		public DialogResult InvokeDialog(IWin32Window owner, Type dialogType, Hashtable inputs, out Hashtable outputs)
		{
			outputs = null;
			Control invokeControl;
			if (OwnerRequiresInvoke(owner, out invokeControl))
			{
				Hashtable htOutputs = null;
				DialogResult drOwner = (DialogResult)invokeControl.Invoke(new Func<DialogResult>(delegate { return InvokeDialog(owner, dialogType, inputs, out htOutputs); }));
				outputs = htOutputs;
				return drOwner;
			}
			using (FormDialogBase dialog = (FormDialogBase)Activator.CreateInstance(dialogType, new object[] { inputs }))
			{
				DialogResult dr = (owner != null) ? dialog.ShowDialog(owner) : dialog.ShowDialog();
				if (dr == DialogResult.OK)
				{
					outputs = dialog.GetDialogOutput();
				}
				return dr;
			}
		}

		/// <summary>
		/// Runs show, which shows a window over owner, on owner's thread (through Invoke when owner
		/// is a control of another thread: a second thread's message loop on the one X connection
		/// of Mono can wait for good on events the other loop takes) and returns its result.
		/// </summary>
		private DialogResult ShowOnOwnerThread(IWin32Window owner, Func<DialogResult> show)
		{
			Control invokeControl;
			return OwnerRequiresInvoke(owner, out invokeControl) ? (DialogResult)invokeControl.Invoke(show) : show();
		}

		/// <summary>
		/// Whether the dialog owner is a control of another thread (see the overload).
		/// </summary>
		public bool OwnerRequiresInvoke(out Control invokeControl)
		{
			return OwnerRequiresInvoke(_dialogOwner, out invokeControl);
		}

		/// <summary>
		/// Whether owner is a control of another thread, so that windows over it must be made
		/// through invokeControl.Invoke.
		/// </summary>
		public bool OwnerRequiresInvoke(IWin32Window owner, out Control invokeControl)
		{
			invokeControl = owner as Control;
			if (invokeControl == null && owner != null)
			{
				invokeControl = Control.FromHandle(owner.Handle);
			}
			return (invokeControl != null && invokeControl.InvokeRequired);
		}

		private void FireEvent(BaseEvent e)
		{
			if (_clientInstance != null && _clientInstance.EventEngine != null)
			{
				_clientInstance.EventEngine.fireEvent(e);
			}
		}

		/// <summary>
		/// Logs out of the server, if still connected, and lets the views go.
		/// </summary>
		public void Dispose()
		{
			if (_bDisposed)
			{
				return;
			}
			_bDisposed = true;
			if (_clientInstance != null && IsLoggedIn())
			{
				_clientInstance.Logout();
			}
			GC.SuppressFinalize(this);
		}
	}
}
