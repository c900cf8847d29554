using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultClientUILib;
using VaultLib;

namespace VaultFolderExportImport
{
	/// <summary>
	/// The import dialog: it opens an export file, shows what the file holds, and on Import replays
	/// its transactions and labels into a folder of the active repository through ImportWorkerThread,
	/// one command at a time. After each transaction it records which imported objects stand for
	/// which exported ones, so later pins, branches and undeletes find them.
	/// </summary>
	public class frmImport : FormShiftQuery
	{
		private enum ImportState
		{
			Ready,
			Initialize,
			ProcessTransaction,
			ProcessLabel,
			PostImportCleanup_MoveItemsToImportFolder,
			PostImportCleanup_MoveDeletedItemsToImportFolder,
			PostImportCleanup_StagingFolder,
			Complete,
			ErrorOccurred
		}

		private TextBox textBoxExportFile;
		private TextBox textBoxExportedFolder;
		private TextBox textBoxExportedOn;
		private TextBox textBoxContents;
		private TextBox textBoxImportFolder;
		private TextBox textBoxStagingFolder;
		private CheckBox checkBoxImportLabels;
		private CheckBox checkBoxIgnoreLabelErrors;
		private ProgressBar progressBar1;
		private TextBox textBoxProcessing;
		private Button btnImport;
		private Button btnClose;

		private GUIClientInstance _gci;
		private string _strFileName;
		private FileStream _fsExportFile;
		private BinaryReader _br;
		private bool _bFileValid;
		// Where the next transaction or label starts: the import reads file contents from the same
		// stream at their own positions, so each read starts from here.
		private long _nNextReadPosition;

		// What the export file says about itself (in the order the export writes it).
		private DateTime _dtExportedTimestamp = VaultDate.EmptyDateTime();
		private string _strServerKey = string.Empty;
		private string _strExportedUniqueRepID = string.Empty;
		private HybridDictionary _hdTxUsers = new HybridDictionary();
		private string _strExportedFolderPath = string.Empty;
		private string _strExportedFolderObjPath = string.Empty;
		private long _nExportedObjID;
		private bool _bImportOnlyToSubFolder;
		private bool _bExportContainsDeletedItems;
		private string _strComment = string.Empty;
		private VaultDeletedObject[] _vdoRootDeletedObjs = new VaultDeletedObject[0];
		private long _nStartofCountPosition;
		private long _nTxCount;
		private long _nLabelCount;
		private bool _bTryImportDirectToFolder;
		private bool _bExportedMainFolderHadNonRootOps;
		private bool _bExportContainsIndirectFolders;

		// The running import.
		private frmImportParam _param;
		private ImportWorkerThread _iwt;
		private ImportState _isCurrentState = ImportState.Ready;
		private long _nTxDone;
		private long _nLabelsDone;
		private Hashtable _htImportedObjIDs = new Hashtable();
		private Hashtable _htDependentObjIDs = new Hashtable();
		private Hashtable _htExportedLabelObjIDs = new Hashtable();
		private HybridDictionary _hdDeletedObjects = new HybridDictionary();
		private HybridDictionary _hdExportedUsers = new HybridDictionary();

		/// <summary>
		/// The dialog for importing strFileName (which may be empty: the user picks the file) through gci.
		/// </summary>
		public frmImport(GUIClientInstance gci, string strFileName)
		{
			_gci = gci;
			_strFileName = (strFileName != null) ? strFileName : string.Empty;
			InitializeComponent();
			Icon = Icon.FromHandle(Brander.getInstance().getIconBitmap32().GetHicon());
			BrandingHelpers.BrandForm((Form)this);
		}

		/// <summary>
		/// The key under which a deletion made by the import is kept for a later undelete of the
		/// same exported object: the target parent folder, the exported object ID and version and
		/// the version it was pinned from (0 for none).
		/// </summary>
		public static string GetDeletedObjectsHash(long nParentID, long nObjID, long nVersion, long nPinnedFromObjVerID)
		{
			return string.Format("{0}:{1}:{2}:{3}", nParentID, nObjID, nVersion, nPinnedFromObjVerID);
		}

		/// <summary>
		/// Reads the part of an export file in front of its transactions into this dialog's fields,
		/// leaving the reader at the first transaction. A file that does not start with the export
		/// header throws VaultFolderExportImportException.
		/// </summary>
		internal void ReadExportFileInfo(BinaryReader br)
		{
			string strH1 = br.ReadString();
			byte[] bH2 = br.ReadBytes(16);
			int nH3 = (bH2.Length == 16) ? br.ReadInt32() : 0;
			if (!VaultFolderExportHeader.IsValidHeader(strH1, (bH2.Length == 16) ? bH2 : null, nH3))
			{
				throw new VaultFolderExportImportException("The file is not a folder export file.", VaultClientException.InvalidRequest);
			}
			_dtExportedTimestamp = new DateTime(br.ReadInt64(), DateTimeKind.Utc).ToLocalTime();
			_strServerKey = br.ReadString();
			_strExportedUniqueRepID = br.ReadString();

			_hdTxUsers.Clear();
			int nUsers = br.ReadInt32();
			for (int i = 0; i < nUsers; i++)
			{
				int nUserID = br.ReadInt32();
				_hdTxUsers[nUserID] = br.ReadString();
			}

			int nVersion = br.ReadInt32();
			if (nVersion != 1)
			{
				throw new VaultFolderExportImportException("The export file's format " + nVersion.ToString() + " is not known.", VaultClientException.InvalidRequest);
			}
			_strExportedFolderPath = br.ReadString();
			_strExportedFolderObjPath = br.ReadString();
			_nExportedObjID = br.ReadInt64();
			_bImportOnlyToSubFolder = br.ReadBoolean();
			_bExportContainsDeletedItems = br.ReadBoolean();
			_strComment = br.ReadString();
			_vdoRootDeletedObjs = new VaultDeletedObject[br.ReadInt32()];
			for (int i = 0; i < _vdoRootDeletedObjs.Length; i++)
			{
				_vdoRootDeletedObjs[i] = VaultDeletedObject.ReadVersion2(br);
			}
			_nStartofCountPosition = br.BaseStream.Position;
			_nTxCount = br.ReadInt64();
			_nLabelCount = br.ReadInt64();
			_bTryImportDirectToFolder = br.ReadBoolean();
			_bExportedMainFolderHadNonRootOps = br.ReadBoolean();
			_bExportContainsIndirectFolders = br.ReadBoolean();
			_nNextReadPosition = br.BaseStream.Position;
		}

		internal string ExportedFolderPath
		{
			get { return _strExportedFolderPath; }
		}

		internal long TransactionCount
		{
			get { return _nTxCount; }
		}

		internal long LabelCount
		{
			get { return _nLabelCount; }
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				CloseExportFile();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			int nY = 12;
			textBoxExportFile = AddRow("Export file:", ref nY, true);
			textBoxExportedFolder = AddRow("Exported folder:", ref nY, true);
			textBoxExportedOn = AddRow("Exported on:", ref nY, true);
			textBoxContents = AddRow("Contents:", ref nY, true);
			textBoxImportFolder = AddRow("Import into:", ref nY, false);
			textBoxStagingFolder = AddRow("Staging folder:", ref nY, false);

			checkBoxImportLabels = new CheckBox();
			checkBoxImportLabels.Text = "Import labels";
			checkBoxImportLabels.Checked = true;
			checkBoxImportLabels.SetBounds(120, nY, 150, 22);
			checkBoxIgnoreLabelErrors = new CheckBox();
			checkBoxIgnoreLabelErrors.Text = "Ignore label errors";
			checkBoxIgnoreLabelErrors.SetBounds(280, nY, 180, 22);
			nY += 30;

			progressBar1 = new ProgressBar();
			progressBar1.SetBounds(12, nY, 456, 20);
			nY += 28;
			textBoxProcessing = new TextBox();
			textBoxProcessing.ReadOnly = true;
			textBoxProcessing.SetBounds(12, nY, 456, 20);
			nY += 32;

			btnImport = new Button();
			btnImport.Text = "&Import";
			btnImport.SetBounds(312, nY, 75, 25);
			btnImport.Click += new EventHandler(btnImport_Click);
			btnClose = new Button();
			btnClose.Text = "&Close";
			btnClose.SetBounds(393, nY, 75, 25);
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Click += new EventHandler(btnClose_Click);

			Controls.AddRange(new Control[] { checkBoxImportLabels, checkBoxIgnoreLabelErrors, progressBar1, textBoxProcessing, btnImport, btnClose });
			AcceptButton = btnImport;
			CancelButton = btnClose;
			ClientSize = new Size(480, nY + 37);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Folder Import";
			Load += new EventHandler(frmImport_Load);
			Closing += new System.ComponentModel.CancelEventHandler(frmImport_Closing);
			ResumeLayout(false);
		}

		private TextBox AddRow(string strLabel, ref int nY, bool bReadOnly)
		{
			Label lbl = new Label();
			lbl.Text = strLabel;
			lbl.SetBounds(12, nY + 3, 105, 18);
			TextBox tb = new TextBox();
			tb.ReadOnly = bReadOnly;
			tb.SetBounds(120, nY, 348, 20);
			Controls.Add(lbl);
			Controls.Add(tb);
			nY += 26;
			return tb;
		}

		private void frmImport_Load(object sender, EventArgs e)
		{
			if (_strFileName.Length == 0)
			{
				using (OpenFileDialog ofd = new OpenFileDialog())
				{
					ofd.Title = "Open Folder Export File";
					if (ofd.ShowDialog(this) == DialogResult.OK)
					{
						_strFileName = ofd.FileName;
					}
				}
			}
			textBoxExportFile.Text = _strFileName;
			OpenExportFile();
		}

		/// <summary>
		/// Opens the export file and shows what it holds; a file that cannot be read leaves Import
		/// off and says why.
		/// </summary>
		private void OpenExportFile()
		{
			_bFileValid = false;
			if (_strFileName.Length == 0)
			{
				textBoxProcessing.Text = "No export file was chosen.";
			}
			else
			{
				try
				{
					_fsExportFile = new FileStream(_strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
					_br = new BinaryReader(_fsExportFile);
					ReadExportFileInfo(_br);
					_bFileValid = true;
					textBoxExportedFolder.Text = _strExportedFolderPath;
					textBoxExportedOn.Text = _dtExportedTimestamp.ToString();
					textBoxContents.Text = string.Format("{0} transaction(s), {1} label(s){2}", _nTxCount, _nLabelCount,
						_bExportContainsDeletedItems ? ", deleted items" : string.Empty);
					textBoxImportFolder.Text = _strExportedFolderPath;
					textBoxStagingFolder.Text = RepositoryPath.Combine("$", "Import Staging " + DateTime.Now.ToString("yyyyMMdd HHmmss"));
					textBoxProcessing.Text = (_strComment.Length > 0) ? _strComment : "Ready to import.";
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + "Opened export file {0} of {1}: {2} transactions, {3} labels.",
						_strFileName, _strExportedFolderPath, _nTxCount, _nLabelCount);
				}
				catch (Exception ex)
				{
					CloseExportFile();
					textBoxProcessing.Text = "The export file could not be read: " + ex.Message;
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + "Could not read export file " + _strFileName + " " + frmMain.GetExceptionMessage(ex), ex);
				}
			}
			btnImport.Enabled = _bFileValid;
		}

		private void CloseExportFile()
		{
			if (_br != null)
			{
				_br.Close();
				_br = null;
			}
			if (_fsExportFile != null)
			{
				_fsExportFile.Close();
				_fsExportFile = null;
			}
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Starts the import: the target must be a connected repository; transactions are
		/// attributed to their exported authors, whose IDs hold only on the server the export came
		/// from (the client has no call listing another server's users).
		/// </summary>
		private void btnImport_Click(object sender, EventArgs e)
		{
			ClientInstance ci = _gci.ClientInstance;
			if (ci == null || ci.ActiveRepositoryID <= 0 || ci.TreeCache == null || ci.TreeCache.Repository.Root == null)
			{
				MessageBox.Show(this, "Connect to the repository to import into first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			bool bSameRepository = string.Compare(ci.ActiveUniqueRepID, _strExportedUniqueRepID, true) == 0;
			if (!bSameRepository)
			{
				MessageBox.Show(this, "The export's transactions keep their authors, whose IDs are known only for the repository the folder was exported from.  Import into that repository.",
					Text, MessageBoxButtons.OK, MessageBoxIcon.Stop);
				return;
			}
			string strImportFolder = textBoxImportFolder.Text.Trim();
			bool bImportToSubfolder = _bImportOnlyToSubFolder || ci.TreeCache.Repository.Root.FindFolderRecursive(strImportFolder) != null;
			_param = new frmImportParam(_gci, _strExportedFolderPath, _strExportedFolderObjPath, _bTryImportDirectToFolder,
				_bExportedMainFolderHadNonRootOps, _bExportContainsIndirectFolders, textBoxStagingFolder.Text.Trim(),
				checkBoxImportLabels.Checked, checkBoxIgnoreLabelErrors.Checked, _nExportedObjID, _bExportContainsDeletedItems,
				strImportFolder, true, bSameRepository, bImportToSubfolder, _strFileName, _fsExportFile, _dtExportedTimestamp,
				_hdTxUsers, _nStartofCountPosition, _vdoRootDeletedObjs);

			_hdExportedUsers.Clear();
			foreach (DictionaryEntry de in _hdTxUsers)
			{
				_hdExportedUsers[de.Key] = new VaultUser((int)de.Key, (string)de.Value, 0, 0);
			}

			ImportThreadStartupInfo si = new ImportThreadStartupInfo(ci, _param.ImportFolderPath, _param.ImportToSubfolder,
				_param.TryImportDirectToFolder, _hdExportedUsers, _htImportedObjIDs, _htDependentObjIDs, _htExportedLabelObjIDs,
				_hdDeletedObjects, _param.ExportedObjID, _param.ExportedFolderPath, _param.ExportedFolderObjPath,
				_param.ImportToSameVaultServer, _param.ImportToSameRepository);
			_iwt = new ImportWorkerThread(si);
			Thread t = new Thread(new ThreadStart(_iwt.WorkerImportProc));
			t.IsBackground = true;
			t.Start();

			btnImport.Enabled = false;
			textBoxImportFolder.ReadOnly = textBoxStagingFolder.ReadOnly = true;
			_nTxDone = _nLabelsDone = 0;
			progressBar1.Maximum = (int)Math.Max(1, _nTxCount + (_param.ImportLabels ? _nLabelCount : 0) + 3);
			_isCurrentState = ImportState.Initialize;
			SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + "## FOLDER IMPORT START ## {0} into {1}", _strFileName, _param.ImportFolderPath);
			Queue(new ImportCommand(ImportFolderCommandType.Initialize,
				new InitializeImportParam(_dtExportedTimestamp, _param.StagingFolderPath, true)));
		}

		private void Queue(ImportCommand ic)
		{
			_iwt.QueueImportCommand(new ImportWorkerThreadItem(ic, new CompletedImportCommandAsyncDelegate(CommandCompleted)));
		}

		/// <summary>
		/// Called on the worker's callback thread: hands the result to the dialog's thread.
		/// </summary>
		private void CommandCompleted(ImportCommand ic)
		{
			BeginInvoke(new CompletedImportCommandAsyncDelegate(ProcessResults), new object[] { ic });
		}

		/// <summary>
		/// Takes one command's result and queues the next command: the transactions in file order,
		/// then the labels, then the three clean-up steps. A failure stops the import (a label
		/// failure only when label errors are not ignored).
		/// </summary>
		private void ProcessResults(ImportCommand ic)
		{
			ImportCommandResult r = ic.Result;
			bool bOk = r != null && r.StatusCode == FolderCommandResult.ResultOk;
			if (ic.Type == ImportFolderCommandType.ProcessTransaction && bOk)
			{
				RecordImportedObjects((ChangeSet_Transaction)ic.Param);
			}
			if (!bOk && !(ic.Type == ImportFolderCommandType.ProcessLabel && _param.IgnoreLabelErrors))
			{
				_isCurrentState = ImportState.ErrorOccurred;
				string strMsg = string.Format("The import stopped at {0} (status {1}).  {2}", ic.Type, (r != null) ? r.StatusCode : -1,
					(r != null && r.Ex != null) ? frmMain.GetExceptionMessage(r.Ex) : string.Empty);
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + strMsg, (r != null) ? r.Ex : null);
				textBoxProcessing.Text = "The import stopped.";
				MessageBox.Show(this, strMsg, "Folder Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			if (progressBar1.Value < progressBar1.Maximum)
			{
				progressBar1.Value++;
			}
			try
			{
				QueueNext();
			}
			catch (Exception ex)
			{
				_isCurrentState = ImportState.ErrorOccurred;
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + "Reading the export file failed " + frmMain.GetExceptionMessage(ex), ex);
				textBoxProcessing.Text = "The import stopped.";
				MessageBox.Show(this, "The export file could not be read.  " + ex.Message, "Folder Import Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		private void QueueNext()
		{
			if (_nTxDone < _nTxCount)
			{
				_isCurrentState = ImportState.ProcessTransaction;
				_fsExportFile.Seek(_nNextReadPosition, SeekOrigin.Begin);
				ChangeSet_Transaction csTx = ChangeSet_Transaction.Deserialize(_br, true);
				_nNextReadPosition = _fsExportFile.Position;
				_nTxDone++;
				textBoxProcessing.Text = string.Format("Importing transaction {0} of {1}.", _nTxDone, _nTxCount);
				Queue(new ImportCommand(ImportFolderCommandType.ProcessTransaction, csTx));
			}
			else if (_param.ImportLabels && _nLabelsDone < _nLabelCount)
			{
				_isCurrentState = ImportState.ProcessLabel;
				_fsExportFile.Seek(_nNextReadPosition, SeekOrigin.Begin);
				VaultLabelItemX_ImpExp label = VaultLabelItemX_ImpExp.Deserialize(_br);
				_nNextReadPosition = _fsExportFile.Position;
				MapLabelToImportedObject(label);
				_nLabelsDone++;
				textBoxProcessing.Text = string.Format("Importing label {0} of {1}.", _nLabelsDone, _nLabelCount);
				Queue(new ImportCommand(ImportFolderCommandType.ProcessLabel, label));
			}
			else if (_isCurrentState < ImportState.PostImportCleanup_MoveItemsToImportFolder)
			{
				_isCurrentState = ImportState.PostImportCleanup_MoveItemsToImportFolder;
				textBoxProcessing.Text = "Moving the imported items into the import folder.";
				Queue(new ImportCommand(ImportFolderCommandType.PostImportCleanup_MoveItemsToImportFolder));
			}
			else if (_isCurrentState == ImportState.PostImportCleanup_MoveItemsToImportFolder)
			{
				_isCurrentState = ImportState.PostImportCleanup_MoveDeletedItemsToImportFolder;
				Queue(new ImportCommand(ImportFolderCommandType.PostImportCleanup_MoveDeletedItemsToImportFolder));
			}
			else if (_isCurrentState == ImportState.PostImportCleanup_MoveDeletedItemsToImportFolder)
			{
				_isCurrentState = ImportState.PostImportCleanup_StagingFolder;
				textBoxProcessing.Text = "Removing the staging folder.";
				Queue(new ImportCommand(ImportFolderCommandType.PostImportCleanup_StagingFolder));
			}
			else
			{
				_isCurrentState = ImportState.Complete;
				progressBar1.Value = progressBar1.Maximum;
				textBoxProcessing.Text = "The import is complete.";
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_IMPORT_PREFIX + "## FOLDER IMPORT END ##");
			}
		}

		/// <summary>
		/// Points an exported label at the imported object that stands for the labelled one, at
		/// the version the labelled version's transaction made (as RecordImportedObjects kept it).
		/// </summary>
		private void MapLabelToImportedObject(VaultLabelItemX_ImpExp label)
		{
			Hashtable htByTx = (Hashtable)_htDependentObjIDs[label.ID];
			Hashtable htVersions = (htByTx != null) ? (Hashtable)htByTx[label.TxID] : null;
			if (htVersions == null)
			{
				return;
			}
			foreach (DictionaryEntry de in htVersions)
			{
				long nID = (long)de.Key;
				VaultClientTreeObject vcto = (VaultClientTreeObject)_gci.ClientInstance.TreeCache.Repository.Root.FindFileRecursive(nID)
					?? _gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(nID);
				if (vcto != null)
				{
					label.ObjVerID = (long)de.Value;
					label.CurrentPath = vcto.FullPath;
					return;
				}
			}
		}

		/// <summary>
		/// After a transaction was committed: refreshes the tree and, for each exported item the
		/// worker committed (its Tag), records the imported object that now stands for the exported
		/// one (by ID, and by version for the transaction), and keeps each deletion for a later
		/// undelete of the same exported object.
		/// </summary>
		private void RecordImportedObjects(ChangeSet_Transaction csTx)
		{
			ClientInstance ci = _gci.ClientInstance;
			ci.Refresh();
			foreach (ChangeSetItem csi in csTx)
			{
				IChangeSet_ImpExp icsi = csi as IChangeSet_ImpExp;
				ChangeSetItem committed = (icsi != null) ? icsi.Tag as ChangeSetItem : null;
				if (committed == null)
				{
					continue;
				}
				long nExportedObjID = icsi.ObjID;
				if (csi is ChangeSetItem_Delete_ImpExp)
				{
					ChangeSetItem_Delete_ImpExp del = (ChangeSetItem_Delete_ImpExp)csi;
					VaultResponseDelete resp = (committed.Request != null) ? committed.Request.Response as VaultResponseDelete : null;
					VaultClientFolder vcfParent = ci.TreeCache.Repository.Root.FindFolderRecursive(RepositoryPath.GetFolder(committed.DisplayRepositoryPath));
					if (resp != null && vcfParent != null)
					{
						long nPinned = _htDependentObjIDs.ContainsKey(nExportedObjID) ? del.PinnedFromObjVerID : 0;
						string strKey = GetDeletedObjectsHash(vcfParent.ID, nExportedObjID, del.Version, nPinned);
						Queue qDeleted = (Queue)_hdDeletedObjects[strKey];
						if (qDeleted == null)
						{
							_hdDeletedObjects[strKey] = qDeleted = new Queue();
						}
						qDeleted.Enqueue(new long[] { ((IChangeSet_ImpExp)committed).ObjID, resp.DeletionID });
					}
					RecordImportedVersions(vcfParent, csTx.TxID);
					continue;
				}
				VaultClientTreeObject vcto = ci.TreeCache.Repository.Root.FindTreeObjectRecursive(committed.DisplayRepositoryPath);
				if (vcto == null)
				{
					continue;
				}
				_htImportedObjIDs[vcto.ID] = nExportedObjID;
				// a shared file's change gives the folders of each of its places new versions
				VaultClientTreeObjectColl vctcPlaces = null;
				ci.TreeCache.Repository.Root.FindTreeObjectsRecursive(vcto.ID, ref vctcPlaces);
				foreach (VaultClientTreeObject vctoPlace in vctcPlaces)
				{
					RecordImportedVersions(vctoPlace, csTx.TxID);
				}
			}
		}

		/// <summary>
		/// Records, for the transaction nTxID, the version of the imported object vcto and of each
		/// imported folder above it (the change gave them new versions too, which labels may name).
		/// </summary>
		private void RecordImportedVersions(VaultClientTreeObject vcto, long nTxID)
		{
			for (; vcto != null && _htImportedObjIDs.ContainsKey(vcto.ID); vcto = vcto.Parent)
			{
				long nExportedObjID = (long)_htImportedObjIDs[vcto.ID];
				Hashtable htByTx = (Hashtable)_htDependentObjIDs[nExportedObjID];
				if (htByTx == null)
				{
					_htDependentObjIDs[nExportedObjID] = htByTx = new Hashtable();
				}
				Hashtable htVersions = (Hashtable)htByTx[nTxID];
				if (htVersions == null)
				{
					htByTx[nTxID] = htVersions = new Hashtable();
				}
				htVersions[vcto.ID] = vcto.ObjVerID;
			}
		}

		/// <summary>
		/// Closing during an import asks first; the worker is stopped and the file closed.
		/// </summary>
		private void frmImport_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (_iwt != null && _isCurrentState != ImportState.Complete && _isCurrentState != ImportState.ErrorOccurred)
			{
				// the worker waits for the answer, as the export's does
				_iwt.SignalPauseThreadProc();
				if (MessageBox.Show(this, "Do you wish to cancel the Folder Import?", "Cancel Folder Import", MessageBoxButtons.YesNo) == DialogResult.No)
				{
					_iwt.SignalRunningThreadProc();
					e.Cancel = true;
					return;
				}
			}
			if (_iwt != null)
			{
				_iwt.SignalExitThreadProc();
			}
			CloseExportFile();
		}
	}
}
