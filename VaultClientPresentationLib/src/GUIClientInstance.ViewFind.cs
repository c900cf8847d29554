using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// View and Edit (open a file with the chosen program), the shelvesets (find, unshelve,
	/// shelve all), find in files and the technical support information.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>The server's status: the repository is not indexed for find in files.</summary>
		private const int STATUS_NOT_INDEXED = 1233;
		/// <summary>The server's status: the repository is being indexed.</summary>
		private const int STATUS_INDEXING_IN_PROGRESS = 1234;
		/// <summary>
		/// The server's status when the index database holds no state for the repository (the
		/// index service never took it up): its lookup of the repository's index state fails.
		/// </summary>
		private const int STATUS_NO_INDEX_STATE = 1104;
		/// <summary>The local setting holding the count of the custom external programs.</summary>
		private const string LS_CUSTOM_APPS = "CustomExternalApps";

		#region View and Edit

		/// <summary>
		/// Opens the selected file with the viewer (FormView asks which, when the "ShowView" option
		/// or the Shift key says so): the working copy when there is one, else the latest version
		/// fetched to a temporary folder.
		/// </summary>
		public bool View(ViewCommand cmd)
		{
			RepositoryExplorer.RepositoryExplorerSelection selection = (cmd != null) ? cmd.Selection : null;
			if (selection == null || selection.SelectedFiles.Length == 0 || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			UserOptions opts = _clientInstance.UserOptions;
			bool bShowDialog = opts.GetBool("ShowView");
			if (bShowDialog || ParentWindowReportsShiftKeyIsDown())
			{
				Hashtable inprop = new Hashtable();
				Hashtable outprop = null;
				inprop[FormView.Properties.UseDefaultViewer] = opts.GetBool("UseDefaultViewer") || string.IsNullOrEmpty(opts.GetString("CustomViewer"));
				inprop[FormView.Properties.CustomViewer] = opts.GetString("CustomViewer");
				inprop[FormView.Properties.OnlyShowWithShift] = !bShowDialog;
				if (InvokeDialog(typeof(FormView), inprop, out outprop) != DialogResult.OK)
				{
					return false;
				}
				string strCustom = ((string)outprop[FormView.Properties.CustomViewer] ?? string.Empty).Trim();
				UserOptionsCollection col = new UserOptionsCollection();
				col.SetOption("UseDefaultViewer", ((bool)outprop[FormView.Properties.UseDefaultViewer] || strCustom.Length == 0).ToString());
				col.SetOption("CustomViewer", strCustom);
				col.SetOption("ShowView", (!(bool)outprop[FormView.Properties.OnlyShowWithShift]).ToString());
				opts.SaveOnlyTheseOptions(col);
			}

			VaultClientFile file = selection.SelectedFiles[0];
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				string strPath = null;
				WorkingFolder wf = _clientInstance.GetWorkingFolder(file);
				if (wf != null && File.Exists(wf.GetWorkingFilename(file)))
				{
					strPath = wf.GetWorkingFilename(file);
				}
				else
				{
					// No working copy: the latest version goes to a folder of its own.
					string strTemp = MakeTempPath();
					_clientInstance.GetToNonWorkingFolder(file, true, true, MakeWritableType.Off, SetFileTimeType.Current, file.Parent.FullPath, strTemp, null);
					strPath = Path.Combine(strTemp, file.Name);
					if (!File.Exists(strPath))
					{
						return false;
					}
				}
				return OpenWithViewer(file.Name, strPath);
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// Opens the version of the file that the history item of cmd names, fetched to a
		/// temporary folder, with the viewer as View opens a file (the options' viewer, or the
		/// custom external program of its type). False for a folder or a file no longer in the tree.
		/// </summary>
		public bool ViewHistorical(VaultHistoryGetCheckoutCommand cmd)
		{
			VaultHistoryItemBase h = cmd.vhib;
			if (h == null || h.Type != (ushort)VaultItemType.File || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultClientFile treeObject = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(h.Name);
			if (treeObject == null)
			{
				ShowMessageBox(cmd.Owner, String.Format(Resources.DialogStrings.GetString("Message_ObjectNotFound"), h.Version.ToString(), h.Name), Brander.CompanyWithProductName);
				return false;
			}
			VaultClientFile file = new VaultClientFile(treeObject);
			file.Version = h.Version;
			file.ObjVerID = h.ObjVerID;
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				string strTemp = MakeTempPath();
				_clientInstance.GetByDisplayVersionToNonWorkingFolder(file, MakeWritableType.Off, SetFileTimeType.Current, file.Parent.FullPath, strTemp, null);
				string strPath = Path.Combine(strTemp, file.Name);
				if (!File.Exists(strPath))
				{
					return false;
				}
				return OpenWithViewer(file.Name, strPath);
			}
			catch (Exception e)
			{
				ShowCommandException(e, cmd.Owner);
				return false;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// Opens the working copy of the selected file with the editor (FormEdit asks which, and
		/// whether to check the file out first, when the "ShowEdit" option or the Shift key says
		/// so). A file not yet checked out here is checked out first unless the user says no; a
		/// missing working copy is fetched. A binary (not mergeable) file is warned of first when
		/// the "WarnEditBinaryFile" option is on.
		/// </summary>
		public bool Edit(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFiles.Length == 0 || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			VaultClientFile file = selection.SelectedFiles[0];
			UserOptions opts = _clientInstance.UserOptions;
			if (!_clientInstance.TreeCache.IsMergeable(file) && !Warn("WarnEditBinaryFile", string.Format(Resources.DialogStrings.GetString("Message_EditBinaryFileWarning"), file.Name)))
			{
				return false;
			}
			if (_clientInstance.GetWorkingFolder(file) == null)
			{
				SetWorkingFolder((VaultClientFolder)file.Parent, _dialogOwner);
			}
			WorkingFolder wf = _clientInstance.GetWorkingFolder(file);
			if (wf == null)
			{
				ShowMessageBox(string.Format(Resources.DialogStrings.GetString("Message_NoLocalVersion"), file.Name), Brander.CompanyWithProductName);
				return false;
			}
			bool bCheckedOut = wf.IsCheckedOutByMeOnThisMachine(file);
			bool bCheckOut = !bCheckedOut;
			bool bShowDialog = opts.GetBool("ShowEdit");
			if (bShowDialog || ParentWindowReportsShiftKeyIsDown())
			{
				Hashtable inprop = new Hashtable();
				Hashtable outprop = null;
				inprop[FormEdit.Properties.UseDefaultEditor] = opts.GetBool("UseDefaultEditor") || string.IsNullOrEmpty(opts.GetString("CustomEditor"));
				inprop[FormEdit.Properties.CustomEditor] = opts.GetString("CustomEditor");
				inprop[FormEdit.Properties.OnlyShowWithShift] = !bShowDialog;
				inprop[FormEdit.Properties.CheckoutFile] = bCheckOut;
				inprop[FormEdit.Properties.DisableCheckOut] = bCheckedOut;
				if (InvokeDialog(typeof(FormEdit), inprop, out outprop) != DialogResult.OK)
				{
					return false;
				}
				bCheckOut = !bCheckedOut && (bool)outprop[FormEdit.Properties.CheckoutFile];
				string strCustom = ((string)outprop[FormEdit.Properties.CustomEditor] ?? string.Empty).Trim();
				UserOptionsCollection col = new UserOptionsCollection();
				col.SetOption("UseDefaultEditor", ((bool)outprop[FormEdit.Properties.UseDefaultEditor] || strCustom.Length == 0).ToString());
				col.SetOption("CustomEditor", strCustom);
				col.SetOption("ShowEdit", (!(bool)outprop[FormEdit.Properties.OnlyShowWithShift]).ToString());
				opts.SaveOnlyTheseOptions(col);
			}

			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				if (bCheckOut)
				{
					_clientInstance.CheckOut(file, opts.GetBool("ExclusiveLocks") ? VaultCheckOutTypes.Exclusive : VaultCheckOutTypes.CheckOut, null);
				}
				string strPath = wf.GetWorkingFilename(file);
				if (!File.Exists(strPath))
				{
					_clientInstance.Get(file, true, MakeWritableType.Off, (SetFileTimeType)opts.GetInt("FileTime"), MergeType.None, null);
				}
				PopulateRepositoryExplorer();
				if (!File.Exists(strPath))
				{
					return false;
				}
				string strApp = GetViewEditApp(file.Name);
				if (strApp == null && !opts.GetBool("UseDefaultEditor"))
				{
					strApp = opts.GetString("CustomEditor");
				}
				return OpenWithProgram(strApp, strPath);
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		/// <summary>
		/// The view/edit program of the custom external program (FormCustomExternalProgram)
		/// whose file types hold strFileName's extension; null when none has one.
		/// </summary>
		private static string GetViewEditApp(string strFileName)
		{
			string strExt = Path.GetExtension(strFileName).TrimStart('.');
			if (strExt.Length == 0)
			{
				return null;
			}
			int nCount = LocalSettings.GetInt(LS_CUSTOM_APPS);
			for (int i = 0; i < nCount; i++)
			{
				string strKey = LS_CUSTOM_APPS + "." + i + ".";
				LocalSettings.CustomExternalApp app = new LocalSettings.CustomExternalApp(LocalSettings.GetString(strKey + "Name"), LocalSettings.GetString(strKey + "Extensions"));
				string strApp = LocalSettings.GetString(strKey + "ViewEditApp");
				if (LocalSettings.GetBool(strKey + "ViewEditEnabled") && !string.IsNullOrEmpty(strApp) && app.HasExtension(strExt, true))
				{
					return strApp;
				}
			}
			return null;
		}

		/// <summary>
		/// Opens strPath, a copy of the file strFileName, with the view/edit program of the custom
		/// external program of its type, else the options' viewer ("CustomViewer" unless
		/// "UseDefaultViewer"), else the program the system associates with it.
		/// </summary>
		private bool OpenWithViewer(string strFileName, string strPath)
		{
			string strApp = GetViewEditApp(strFileName);
			if (strApp == null && !_clientInstance.UserOptions.GetBool("UseDefaultViewer"))
			{
				strApp = _clientInstance.UserOptions.GetString("CustomViewer");
			}
			return OpenWithProgram(strApp, strPath);
		}

		/// <summary>
		/// Starts strApp on strPath, or the program the system associates with the file when
		/// strApp is empty.
		/// </summary>
		private bool OpenWithProgram(string strApp, string strPath)
		{
			try
			{
				if (string.IsNullOrEmpty(strApp))
				{
					StartWithSystemProgram(strPath);
				}
				else
				{
					System.Diagnostics.Process.Start(strApp, "\"" + strPath + "\"");
				}
				EmitMessage(new ProgressMessage("Opened " + strPath));
				return true;
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return false;
			}
		}

		#endregion

		#region Shelvesets

		/// <summary>
		/// Shows the shelvesets of the repository (FindShelvesetControl): their details, diffs,
		/// renaming and deleting.
		/// </summary>
		public bool ViewShelvedChanges()
		{
			if (!_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ShelvesetDetails ssDetails;
			ShowFindShelveset(false, out ssDetails);
			return true;
		}

		/// <summary>
		/// Unshelves the shelveset the user picks: pending changes to the same items are undone
		/// first (FormPendingChangesConflicts), then Unshelve restores the rest.
		/// </summary>
		public bool Unshelve()
		{
			if (!_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ShelvesetDetails ssDetails;
			if (!ShowFindShelveset(true, out ssDetails) || ssDetails == null)
			{
				return false;
			}
			ChangeSetItemColl csic = _clientInstance.DeserializeShelvesetContents(ssDetails);
			if (!ReleaseConflictingPendingChanges(ssDetails))
			{
				return false;
			}
			bool bAutoDelete = _clientInstance.UserOptions.GetBool("UnshelveAutoDelete")
				&& string.Compare(ssDetails.CreatorLogin, _clientInstance.Connection.UserLogin, true) == 0;
			return Unshelve(ssDetails, csic, ssDetails.Items, bAutoDelete, SetFileTimeType.Current);
		}

		/// <summary>
		/// Shelves every pending change.
		/// </summary>
		public bool ShelveAll()
		{
			if (!_clientInstance.HasActiveRepository)
			{
				return false;
			}
			ChangeSetItemColl csic = _clientInstance.InternalChangeSet_GetItems(true);
			ChangeSetViewItem[] items = new ChangeSetViewItem[csic.Count];
			for (int i = 0; i < csic.Count; i++)
			{
				items[i] = new ChangeSetViewItem((ChangeSetItem)csic[i]);
			}
			if (items.Length == 0)
			{
				EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Warning, "There are no pending changes to shelve."));
				return false;
			}
			return ShelveChangeSetView(items, null);
		}

		/// <summary>
		/// The pending changes to the shelveset's items are listed (FormPendingChangesConflicts);
		/// on Release / Undo the check outs are undone and the other changes taken out of the
		/// change set. False when the user cancels.
		/// </summary>
		private bool ReleaseConflictingPendingChanges(ShelvesetDetails ssDetails)
		{
			ChangeSetItemColl conflicts = new ChangeSetItemColl();
			foreach (ChangeSetItem csi in _clientInstance.InternalChangeSet_GetItems(true))
			{
				foreach (ShelvesetItem si in ssDetails.Items)
				{
					if (string.Compare(csi.DisplayRepositoryPath, si.RepositoryPath, true) == 0)
					{
						conflicts.Add(csi);
						break;
					}
				}
			}
			if (conflicts.Count == 0)
			{
				return true;
			}
			using (FormPendingChangesConflicts form = new FormPendingChangesConflicts(conflicts))
			{
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
			}
			ArrayList alCheckedOut = new ArrayList();
			foreach (ChangeSetItem csi in conflicts)
			{
				if (csi.Type == ChangeSetItemType.Modified || csi.Type == ChangeSetItemType.Unmodified || csi.Type == ChangeSetItemType.CheckedOutMissing)
				{
					VaultClientFile file = _clientInstance.TreeCache.Repository.Root.FindFileRecursive(csi.DisplayRepositoryPath);
					if (file != null)
					{
						alCheckedOut.Add(file);
					}
				}
				else
				{
					_clientInstance.InternalChangeSet_Undo(csi);
				}
			}
			if (alCheckedOut.Count > 0)
			{
				_clientInstance.UndoCheckOut((VaultClientFile[])alCheckedOut.ToArray(typeof(VaultClientFile)), LocalCopyType.Replace);
			}
			return true;
		}

		/// <summary>
		/// Shows FindShelvesetControl in a dialog. With bChoose it offers Unshelve and Cancel, and
		/// ssDetails is the shelveset chosen; else it only browses (ssDetails null). The users'
		/// list lets the control pick the current user's shelvesets.
		/// </summary>
		private bool ShowFindShelveset(bool bChoose, out ShelvesetDetails ssDetails)
		{
			ssDetails = null;
			VaultUser[] users = _clientInstance.GetUserList();
			using (Form form = new Form())
			{
				FindShelvesetControl control = new FindShelvesetControl(this, users, null);
				control.SelectCurrentUser = true;
				control.Dock = DockStyle.Fill;
				Panel panelButtons = new Panel();
				panelButtons.Dock = DockStyle.Bottom;
				panelButtons.Height = 40;
				// the buttons' right anchor keeps the distance they have in the panel when added
				panelButtons.Width = form.ClientSize.Width;
				Button buttonCancel = new Button();
				buttonCancel.Text = bChoose ? Resources.DialogStrings.GetString("buttonCancel") : "Close";
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
				buttonCancel.SetBounds(form.ClientSize.Width - 87, 8, 75, 25);
				panelButtons.Controls.Add(buttonCancel);
				form.CancelButton = buttonCancel;
				if (bChoose)
				{
					Button buttonOK = new Button();
					buttonOK.Text = "Unshelve";
					buttonOK.DialogResult = DialogResult.OK;
					buttonOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
					buttonOK.SetBounds(form.ClientSize.Width - 168, 8, 75, 25);
					panelButtons.Controls.Add(buttonOK);
					form.AcceptButton = buttonOK;
				}
				form.Text = bChoose ? "Unshelve" : "Shelvesets";
				form.StartPosition = FormStartPosition.CenterParent;
				form.ShowInTaskbar = false;
				form.MinimizeBox = false;
				form.ClientSize = new System.Drawing.Size(560, 320);
				form.Controls.Add(control);
				form.Controls.Add(panelButtons);
				BrandingHelpers.BrandForm(form);
				if (ShowModalDialog(form) != DialogResult.OK)
				{
					return false;
				}
				ssDetails = control.SelectedShelveset;
				return true;
			}
		}

		#endregion

		#region Find in files

		/// <summary>
		/// Searches the contents of the selected files, or of the files below the selected folder,
		/// for what the user gives (FormFindInFiles). The results go to the find in files results
		/// pane (FindInFilesResultsEvent). The search needs the index service: when the repository
		/// is not indexed the user is told that find in files isn't available.
		/// </summary>
		public bool FindInFiles(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || selection.SelectedFolder == null || !_clientInstance.HasActiveRepository)
			{
				return false;
			}
			Hashtable inprop = new Hashtable();
			Hashtable outprop = null;
			inprop[FormFindInFiles.ParamProperties.GuiClientInstance] = this;
			inprop[FormFindInFiles.ParamProperties.RepositoryExplorerSelection] = selection;
			if (_clientInstance.UserOptions.GetBool("Recursive"))
			{
				inprop[FormFindInFiles.ParamProperties.Recursive] = true;
			}
			if (InvokeDialog(typeof(FormFindInFiles), inprop, out outprop) != DialogResult.OK)
			{
				return false;
			}
			string strSearch = (string)outprop[FormFindInFiles.SEARCH_STRING];
			if (string.IsNullOrEmpty(strSearch))
			{
				return false;
			}
			string strFolder = (string)outprop[FormFindInFiles.REPOSITORY_FOLDER_PATH];
			string[] arFiles = (string[])outprop[FormFindInFiles.FILE_LIST];

			FindInFilesQuery q;
			if (selection.SelectionState == RepositoryExplorer.SelectionStateType.File && arFiles != null && arFiles.Length > 0)
			{
				// The chosen files by name in the folder looked in.
				FindInFilesByFileListQuery qFiles = new FindInFilesByFileListQuery();
				qFiles.Files = new string[arFiles.Length];
				for (int i = 0; i < arFiles.Length; i++)
				{
					qFiles.Files[i] = RepositoryPath.NormalizeFolder(strFolder) + "/" + arFiles[i];
				}
				q = qFiles;
			}
			else
			{
				FindInFilesByFolderQuery qFolder = new FindInFilesByFolderQuery();
				qFolder.FolderPath = strFolder;
				qFolder.Recursive = (bool)outprop[FormFindInFiles.RECURSIVE];
				qFolder.IncludeFiles = arFiles;
				qFolder.ExcludeFiles = (string[])outprop[FormFindInFiles.EXCLUDE_FILE_LIST];
				q = qFolder;
			}
			q.RepID = _clientInstance.ActiveRepositoryID;
			q.SearchString = strSearch;
			q.MatchCase = (bool)outprop[FormFindInFiles.MATCH_CASE];
			q.MatchWord = (bool)outprop[FormFindInFiles.WHOLE_WORD];
			q.PatternMatch = (int)(VaultFindInFilesDefine.PatternMatch)outprop[FormFindInFiles.PATTERN_MATCH];
			return RunFindInFiles(q);
		}

		/// <summary>
		/// Runs the query q on the server and hands its results to the results pane; the user is
		/// told when the index service can't answer it. True when the search ran.
		/// </summary>
		private bool RunFindInFiles(FindInFilesQuery q)
		{
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				FireEvent(new ClientInstanceDataChangedEvent(ClientInstanceDataChangedEvent.DataChangeEventType.FindInFilesJobStart));
				FindInFilesData[] arData;
				int nStatus = (q is FindInFilesByFileListQuery)
					? _clientInstance.Connection.FindInFilesByFileList((FindInFilesByFileListQuery)q, out arData)
					: _clientInstance.Connection.FindInFilesByFolder((FindInFilesByFolderQuery)q, out arData);
				if (nStatus == STATUS_NOT_INDEXED || nStatus == STATUS_INDEXING_IN_PROGRESS || nStatus == STATUS_NO_INDEX_STATE)
				{
					string strMsg = (nStatus == STATUS_INDEXING_IN_PROGRESS)
						? "Find in files is not available yet: the index service is still indexing this repository."
						: String.Format("Find in files is not available: the index service is not running, or it does not index this repository (status {0}).", nStatus);
					EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Error, strMsg));
					ShowMessageBox(strMsg, Brander.CompanyWithProductName);
					return false;
				}
				if (nStatus != VaultServiceCodes.Success)
				{
					EmitMessage(new ProgressMessage(ProgressMessage.MessageLevel.Error, VaultConnection.GetSoapExceptionMessage(nStatus)));
					return false;
				}
				arData = arData ?? new FindInFilesData[0];
				FireEvent(new FindInFilesResultsEvent(q, arData));
				EmitMessage(new ProgressMessage(String.Format("Find in files: \"{0}\" found in {1} file(s).", q.SearchString, arData.Length)));
				return true;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
		}

		#endregion

		#region Technical support

		/// <summary>
		/// Shows the technical support information (server and client versions, system details).
		/// </summary>
		public bool TechSupport()
		{
			using (FormTechSupport form = new FormTechSupport(this))
			{
				ShowModalDialog(form);
			}
			return true;
		}

		#endregion
	}
}
