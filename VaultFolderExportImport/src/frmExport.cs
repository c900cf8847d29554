/*
 * Runs a folder export as a modal progress dialog, over a cloned copy of the repository tree. On
 * load it starts an ExportWorkerThread and queues work through QueueExportCommand. Each work item
 * is built with ProcessResults as its completion callback. The current stage is kept in
 * _esCurrentState, and closing the form uses it to decide whether to pause the worker and ask for
 * confirmation. On close the form also signals the worker to exit and waits on its shutdown mutex,
 * then closes the export file and deletes the temp files. Helpers map history items to paths and
 * IDs, pick the delta path that best fits the main folder, and queue unexported ancestor folders
 * for later indirect passes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultClientUILib;
using VaultLib;

namespace VaultFolderExportImport
{
	public partial class frmExport : FormShiftQuery
	{
		/// <summary>
		/// Stages of the export. Complete and ErrorOccurred are the only values for which
		/// frmExport_Closing skips the pause-and-confirm step.
		/// </summary>
		internal enum ExportState
		{
			Initialize,
			GetFolderDeletedList,
			GetFolderExportInfo,
			BeginFolderLabelInfo,
			GetFolderLabelInfo,
			EndFolderLabelInfo,
			SyncTreeToLastRevision,
			ProcessTransaction,
			GetIndirectFoldersTxInfo,
			ProcessIndirectFolderTransaction,
			WriteChangeSetToExportFile_Prepare,
			WriteChangeSetToExportFile_Write,
			WriteTempLblToExportFile,
			Complete,
			ErrorOccurred
		}

		private Label lblLight_1;

		private Label lblDark_1;

		private Label label5;

		private Label label6;

		private Label label8;

		private ProgressBar progressBar1;

		private Label label9;

		private Label label10;

		private Label label11;

		private Label lblDark_2;

		private Label lblLight_2;

		private Label lblDark_3;

		private Label lblLight_3;

		private TextBox textBoxRepository;

		private TextBox textBoxFolder;

		private TextBox textBoxProcessing;

		private Label label1;

		private Label label2;

		private PictureBox pictureBoxExport;

		private TextBox textBoxProcessedTransactions;

		private TextBox textBoxProcessedLabels;

		private TextBox textBoxRetTransactions;

		private TextBox textBoxRetLabels;

		private Button btnClose;

		private long _nTxProgress;

		private long _nTxDenominator;

		private long _nProcessTxTotalDenominator;

		private string _strFileName = string.Empty;

		private bool _bExportDeletedItems = true;

		private bool _bTryImportDirectToFolder = true;

		private string _strComment = string.Empty;

		/// <summary>
		/// The worker that runs queued export commands. It is created in frmExport_Load, so it is
		/// null until the form has loaded.
		/// </summary>
		private ExportWorkerThread _ewt;

		/// <summary>
		/// Read by frmExport_Closing. Any value other than Complete or ErrorOccurred counts as an
		/// export still in progress.
		/// </summary>
		private ExportState _esCurrentState;

		private GUIClientInstance _gci;

		private VaultClientRepository _vcrRealRepository;

		/// <summary>
		/// The cloned repository. _vcfMainFolder and the root ID used in
		/// CheckObjPathForIndirectParentObjectIDs both come from it, not from _vcrRealRepository.
		/// </summary>
		private VaultClientRepository _vcrExportRepository;

		private VaultClientFolder _vcfMainFolder;

		private string _strOrigExportFolderPath;

		private string _strOrigExportFolderObjFullPath;

		/// <summary>
		/// A '/'-separated path of numeric object IDs, not names. GetMainFolderPathBestFitFromDelta
		/// splits it on '/' and compares the pieces as strings.
		/// </summary>
		private string _strMainFolderObjPath;

		private string _strMainFolderObjPathWithSlash;

		private bool _bMainFolderObjPathDeleted;

		private bool _bMainFolderSubItemDeleted;

		/// <summary>
		/// On close this file is closed but kept. The transaction and label temp files, by
		/// contrast, are deleted.
		/// </summary>
		private FileStreamBinaryReaderWriter _fsbrwExportFile;

		private FileStreamBinaryReaderWriter _fsbrwTxTempFile;

		private FileStreamBinaryReaderWriter _fsbrwLblTempFile;

		private bool _bMainFolderHadNonRootOperation;

		private VaultDeletedObject[] _vDelObjects;

		private long _nExportTxCount;

		/// <summary>
		/// Keyed by object ID. CheckObjPathForIndirectParentObjectIDs dereferences it without a
		/// null check, so it must be assigned before that method is called.
		/// </summary>
		private HybridDictionary _hdObjectDeltasToExport;

		/// <summary>
		/// Receives ancestor folder IDs that CheckObjPathForIndirectParentObjectIDs found were not
		/// yet exported. The key and the value are the same ID.
		/// </summary>
		private HybridDictionary _hdNextIndirectExportedObjectIDs = new HybridDictionary();

		/// <summary>
		/// May be null. CheckObjPathForIndirectParentObjectIDs treats null as an empty set.
		/// </summary>
		private HybridDictionary _hdCurrIndirectExportedObjectIDs;

		private HybridDictionary _hdAllIndirectExportedObjectIDs = new HybridDictionary();

		private HybridDictionary _hdBranchedObjIDsTxIDs;

		private HybridDictionary _hdSpecialTxOperations = new HybridDictionary();

		/// <summary>
		/// Synchronized because the close handler locks its SyncRoot while it deletes every entry.
		/// Entries may be null and are skipped.
		/// </summary>
		private ArrayList _alExportedTxTempFiles = ArrayList.Synchronized(new ArrayList());

		private FileStreamBinaryReaderWriter _fsbrwCurrIndirectExport;

		private VaultFolderExportTxInfo[] _vfeitTxInfo;

		private long _nTxWriteCnt;

		private HybridDictionary _hdTxLblUsers = new HybridDictionary();

		private HybridDictionary _hdOutofContextPaths = new HybridDictionary();

		private long _nFolderLabelCount;

		private long _nFolderLabelsRetrieved;

		private HybridDictionary _hdExportedLabels = new HybridDictionary();

		private HybridDictionary _hdObjectOriginalTxIDs = new HybridDictionary();

		private Stack _stack = Stack.Synchronized(new Stack());

		private const long GETLABELINFO_BATCH_SIZE = 1000L;

		private int _nProgressBarValueCheckPt;

		private bool _bStartedProcessTx;

		private bool _bStartedTempTx;

		private bool _bStartedTempLbl;

		private long _nExportFileTxCountPos;

		private long _nProcessingTxIdx;

		private long _nProcessingIndirectTxIdx;

		private bool _bImportOnlyToSubFolder;

		private long _nLastTxIDWrittenToExportFile;

		private HybridDictionary _hdTempTxToExport = new HybridDictionary();

		private const int PROGRESSBAR_CHUNK = 5;

		private const int PROGRESSBAR_LARGECHUNK = 25;

		private int _nProgressBarChunkFudge;

		private bool _bMovedIntoMainFolderPath;

		public frmExport(GUIClientInstance gci, string strExportFolderPath, string strFileName, bool bExportDeletedItems, string strComment)
		{
			InitializeComponent();
			// The window icon is made from the brand's 32-pixel bitmap, replacing the icon that
			// InitializeComponent loaded from resources.
			Icon = Icon.FromHandle(((Bitmap)(object)Brander.getInstance().getIconBitmap32()).GetHicon());
			_gci = gci;
			_vcrRealRepository = _gci.ClientInstance.TreeCache.Repository;
			// The export works against a clone, so tree changes made while syncing to past
			// revisions do not touch the live repository cache.
			_vcrExportRepository = _vcrRealRepository.Clone();
			SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Starting export of folder {0} from repository {1} to file {2}.  Deleted Items: {3}.  Comment: {4}", strExportFolderPath, _vcrRealRepository.RepName, strFileName, bExportDeletedItems, strComment ?? string.Empty);
			// FindFolderRecursive is called on the clone's root, and the result is dereferenced on
			// the next lines without a null check. The path must therefore name an existing
			// folder.
			_vcfMainFolder = _vcrExportRepository.Root.FindFolderRecursive(strExportFolderPath);
			_strOrigExportFolderPath = strExportFolderPath;
			_strOrigExportFolderObjFullPath = _vcfMainFolder.ObjFullPath;
			_strMainFolderObjPath = _vcfMainFolder.ObjFullPath;
			// The trailing slash lets a prefix test match only real descendants, so that "1/5"
			// does not match "1/50".
			_strMainFolderObjPathWithSlash = _strMainFolderObjPath + "/";
			_strFileName = strFileName;
			_bExportDeletedItems = bExportDeletedItems;
			_strComment = strComment;
			// Both AcceptButton and CancelButton point at this button, so Enter or Esc closes the
			// dialog through frmExport_Closing with a Cancel result.
			btnClose.DialogResult = DialogResult.Cancel;
			BrandingHelpers.BrandForm((Form)this);
		}

		/// <summary>
		/// Only forwards to the base class. No fields are released here; the files are closed in
		/// frmExport_Closing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the fixed-size dialog: repository, folder and processing fields, a progress bar,
		/// and retrieved/processed counters that start at "0 / 0 (0%)" for transactions and "0" for
		/// labels. It also hooks the Load and Closing handlers.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(frmExport));
			btnClose = new Button();
			lblLight_1 = new Label();
			lblDark_1 = new Label();
			lblDark_2 = new Label();
			lblLight_2 = new Label();
			lblDark_3 = new Label();
			lblLight_3 = new Label();
			label5 = new Label();
			textBoxRepository = new TextBox();
			textBoxFolder = new TextBox();
			label6 = new Label();
			label8 = new Label();
			progressBar1 = new ProgressBar();
			textBoxProcessing = new TextBox();
			label9 = new Label();
			textBoxRetTransactions = new TextBox();
			label10 = new Label();
			textBoxProcessedTransactions = new TextBox();
			textBoxProcessedLabels = new TextBox();
			textBoxRetLabels = new TextBox();
			label11 = new Label();
			label1 = new Label();
			label2 = new Label();
			pictureBoxExport = new PictureBox();
			SuspendLayout();
			btnClose.DialogResult = DialogResult.Cancel;
			btnClose.Location = new Point(344, 8);
			btnClose.Name = "btnClose";
			btnClose.Size = new Size(96, 24);
			btnClose.TabIndex = 0;
			btnClose.Text = "Cancel";
			btnClose.Click += new EventHandler(btnClose_Click);
			lblLight_1.BackColor = SystemColors.ControlLightLight;
			lblLight_1.Location = new Point(9, 80);
			lblLight_1.Name = "lblLight_1";
			lblLight_1.Size = new Size(431, 1);
			lblLight_1.TabIndex = 1;
			lblDark_1.BackColor = SystemColors.ControlDark;
			lblDark_1.Location = new Point(9, 81);
			lblDark_1.Name = "lblDark_1";
			lblDark_1.Size = new Size(431, 1);
			lblDark_1.TabIndex = 2;
			lblDark_2.BackColor = SystemColors.ControlDark;
			lblDark_2.Location = new Point(9, 153);
			lblDark_2.Name = "lblDark_2";
			lblDark_2.Size = new Size(431, 1);
			lblDark_2.TabIndex = 4;
			lblLight_2.BackColor = SystemColors.ControlLightLight;
			lblLight_2.Location = new Point(9, 152);
			lblLight_2.Name = "lblLight_2";
			lblLight_2.Size = new Size(431, 1);
			lblLight_2.TabIndex = 3;
			lblDark_3.BackColor = SystemColors.ControlDark;
			lblDark_3.Location = new Point(9, 233);
			lblDark_3.Name = "lblDark_3";
			lblDark_3.Size = new Size(431, 1);
			lblDark_3.TabIndex = 6;
			lblLight_3.BackColor = SystemColors.ControlLightLight;
			lblLight_3.Location = new Point(9, 232);
			lblLight_3.Name = "lblLight_3";
			lblLight_3.Size = new Size(431, 1);
			lblLight_3.TabIndex = 5;
			label5.Location = new Point(8, 96);
			label5.Name = "label5";
			label5.Size = new Size(64, 16);
			label5.TabIndex = 1;
			label5.Text = "Repository:";
			textBoxRepository.BorderStyle = BorderStyle.None;
			textBoxRepository.Location = new Point(80, 96);
			textBoxRepository.Name = "textBoxRepository";
			textBoxRepository.ReadOnly = true;
			textBoxRepository.Size = new Size(360, 13);
			textBoxRepository.TabIndex = 2;
			textBoxRepository.Text = "";
			textBoxFolder.BorderStyle = BorderStyle.None;
			textBoxFolder.Location = new Point(80, 128);
			textBoxFolder.Name = "textBoxFolder";
			textBoxFolder.ReadOnly = true;
			textBoxFolder.Size = new Size(360, 13);
			textBoxFolder.TabIndex = 4;
			textBoxFolder.Text = "";
			label6.Location = new Point(8, 128);
			label6.Name = "label6";
			label6.Size = new Size(64, 16);
			label6.TabIndex = 3;
			label6.Text = "Folder:";
			label8.Location = new Point(8, 168);
			label8.Name = "label8";
			label8.Size = new Size(64, 16);
			label8.TabIndex = 5;
			label8.Text = "Processing:";
			progressBar1.Location = new Point(80, 200);
			progressBar1.Name = "progressBar1";
			progressBar1.Size = new Size(360, 20);
			progressBar1.TabIndex = 8;
			textBoxProcessing.BorderStyle = BorderStyle.None;
			textBoxProcessing.Location = new Point(80, 168);
			textBoxProcessing.Name = "textBoxProcessing";
			textBoxProcessing.ReadOnly = true;
			textBoxProcessing.Size = new Size(360, 13);
			textBoxProcessing.TabIndex = 6;
			textBoxProcessing.Text = "";
			label9.Location = new Point(8, 200);
			label9.Name = "label9";
			label9.Size = new Size(64, 16);
			label9.TabIndex = 7;
			label9.Text = "Progress:";
			textBoxRetTransactions.BorderStyle = BorderStyle.None;
			textBoxRetTransactions.Location = new Point(144, 264);
			textBoxRetTransactions.Name = "textBoxRetTransactions";
			textBoxRetTransactions.ReadOnly = true;
			textBoxRetTransactions.Size = new Size(120, 13);
			textBoxRetTransactions.TabIndex = 12;
			textBoxRetTransactions.Text = "0 / 0 (0%)";
			textBoxRetTransactions.TextAlign = HorizontalAlignment.Right;
			label10.Location = new Point(8, 264);
			label10.Name = "label10";
			label10.Size = new Size(64, 16);
			label10.TabIndex = 11;
			label10.Text = "Transactions:";
			textBoxProcessedTransactions.BorderStyle = BorderStyle.None;
			textBoxProcessedTransactions.Location = new Point(312, 264);
			textBoxProcessedTransactions.Name = "textBoxProcessedTransactions";
			textBoxProcessedTransactions.ReadOnly = true;
			textBoxProcessedTransactions.Size = new Size(120, 13);
			textBoxProcessedTransactions.TabIndex = 13;
			textBoxProcessedTransactions.Text = "0 / 0 (0%)";
			textBoxProcessedTransactions.TextAlign = HorizontalAlignment.Right;
			textBoxProcessedLabels.BorderStyle = BorderStyle.None;
			textBoxProcessedLabels.Location = new Point(312, 288);
			textBoxProcessedLabels.Name = "textBoxProcessedLabels";
			textBoxProcessedLabels.ReadOnly = true;
			textBoxProcessedLabels.Size = new Size(120, 13);
			textBoxProcessedLabels.TabIndex = 16;
			textBoxProcessedLabels.Text = "0";
			textBoxProcessedLabels.TextAlign = HorizontalAlignment.Right;
			textBoxRetLabels.BorderStyle = BorderStyle.None;
			textBoxRetLabels.Location = new Point(144, 288);
			textBoxRetLabels.Name = "textBoxRetLabels";
			textBoxRetLabels.ReadOnly = true;
			textBoxRetLabels.Size = new Size(120, 13);
			textBoxRetLabels.TabIndex = 15;
			textBoxRetLabels.Text = "0";
			textBoxRetLabels.TextAlign = HorizontalAlignment.Right;
			label11.Location = new Point(8, 288);
			label11.Name = "label11";
			label11.Size = new Size(64, 16);
			label11.TabIndex = 14;
			label11.Text = "Labels:";
			label1.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Underline, GraphicsUnit.Point, 0);
			label1.Location = new Point(312, 240);
			label1.Name = "label1";
			label1.Size = new Size(120, 13);
			label1.TabIndex = 10;
			label1.Text = "Processed";
			label1.TextAlign = ContentAlignment.MiddleCenter;
			label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Underline, GraphicsUnit.Point, 0);
			label2.Location = new Point(144, 240);
			label2.Name = "label2";
			label2.Size = new Size(120, 13);
			label2.TabIndex = 9;
			label2.Text = "Retrieved";
			label2.TextAlign = ContentAlignment.MiddleCenter;
			pictureBoxExport.Image = (Image)resources.GetObject("pictureBoxExport.Image");
			pictureBoxExport.Location = new Point(32, 8);
			pictureBoxExport.Name = "pictureBoxExport";
			pictureBoxExport.Size = new Size(280, 64);
			pictureBoxExport.TabIndex = 25;
			pictureBoxExport.TabStop = false;
			AcceptButton = btnClose;
			AutoScaleBaseSize = new Size(5, 13);
			CancelButton = btnClose;
			ClientSize = new Size(450, 316);
			Controls.Add(textBoxProcessedLabels);
			Controls.Add(textBoxRetLabels);
			Controls.Add(textBoxProcessedTransactions);
			Controls.Add(textBoxRetTransactions);
			Controls.Add(textBoxProcessing);
			Controls.Add(textBoxFolder);
			Controls.Add(textBoxRepository);
			Controls.Add(pictureBoxExport);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(label11);
			Controls.Add(label10);
			Controls.Add(label9);
			Controls.Add(progressBar1);
			Controls.Add(label8);
			Controls.Add(label6);
			Controls.Add(label5);
			Controls.Add(lblDark_3);
			Controls.Add(lblLight_3);
			Controls.Add(lblDark_2);
			Controls.Add(lblLight_2);
			Controls.Add(lblDark_1);
			Controls.Add(lblLight_1);
			Controls.Add(btnClose);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "frmExport";
			StartPosition = FormStartPosition.CenterParent;
			Text = "Export Folder";
			Closing += new CancelEventHandler(frmExport_Closing);
			Load += new EventHandler(frmExport_Load);
			ResumeLayout(false);
		}

		private ExportWorkerThreadItem CreateExportThreadItem(ExportFolderCommandType cmdType, object objParam)
		{
			// Every queued command reports back through ProcessResults.
			return new ExportWorkerThreadItem(new ExportCommand(cmdType, objParam), new CompletedExportCommandAsyncDelegate(ProcessResults));
		}

		/// <summary>
		/// Same as the overload above, but for commands that carry no parameter. Completion still
		/// goes to ProcessResults.
		/// </summary>
		private ExportWorkerThreadItem CreateExportThreadItem(ExportFolderCommandType cmdType)
		{
			return new ExportWorkerThreadItem(new ExportCommand(cmdType), new CompletedExportCommandAsyncDelegate(ProcessResults));
		}

		private void frmExport_Load(object sender, EventArgs e)
		{
			_ewt = new ExportWorkerThread(_gci.ClientInstance, _strOrigExportFolderPath);
			// The worker thread is started before the first command is queued. QueueExportCommand
			// hands it work right away.
			new Thread(_ewt.WorkerExportProc).Start();
			// The title becomes the base "Export Folder" text followed by the folder's full path,
			// taken from the cloned tree.
			textBoxRepository.Text = _vcrExportRepository.RepName;
			textBoxFolder.Text = _vcfMainFolder.FullPath;
			Text = Text + " " + textBoxFolder.Text;
			QueueExportCommand();
		}

		/// <summary>
		/// Close does not stop the export by itself. frmExport_Closing decides whether to pause,
		/// ask the user, or cancel the close.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void frmExport_Closing(object sender, CancelEventArgs e)
		{
			// Closing during a running export pauses the worker first, so the confirmation prompt
			// is not racing it. The prompt is shown only if the worker actually reached Paused. If
			// the user answers No, the worker resumes and the close is cancelled.
			if (_esCurrentState != ExportState.Complete && _esCurrentState != ExportState.ErrorOccurred)
			{
				_ewt.SignalPauseThreadProc();
				if (ThreadState.WorkerThreadState.Paused == _ewt.GetCurrentThreadState() && MessageBox.Show(this, "Do you wish to cancel the Folder Export?", "Cancel Folder Export", MessageBoxButtons.YesNo) == DialogResult.No)
				{
					_ewt.SignalRunningThreadProc();
					e.Cancel = true;
				}
			}
			// e.Cancel is set only by the No answer above. In the Complete and ErrorOccurred
			// states, and when the worker did not reach Paused, cleanup runs without a prompt.
			if (!e.Cancel)
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Closing the Export Dialog with Dialog Result: {0}", base.DialogResult.ToString());
				textBoxProcessing.Text = "Cleaning up the Folder Export thread.";
				// The exit signal is sent before the mutex wait, so the wait ends once the worker
				// has seen the signal and finished.
				_ewt.SignalExitThreadProc();
				// The handler waits for the worker to release its shutdown mutex before closing
				// files. This keeps the streams the worker may still be writing open until it has
				// finished with them.
				if (_ewt.ThreadShutdownMutex != null)
				{
					_ewt.ThreadShutdownMutex.WaitOne();
				}
				try
				{
					// The export file is closed but not deleted. Only the transaction and label
					// temp files are removed.
					if (_fsbrwExportFile != null)
					{
						_fsbrwExportFile.CloseReaderWriter();
					}
				}
				catch
				{
				}
				// The temp file list is a synchronized ArrayList. It is locked across the whole
				// loop so the worker cannot add entries while they are being closed and deleted.
				lock (_alExportedTxTempFiles.SyncRoot)
				{
					for (int i = 0; i < _alExportedTxTempFiles.Count; i++)
					{
						FileStreamBinaryReaderWriter tempFile = (FileStreamBinaryReaderWriter)_alExportedTxTempFiles[i];
						if (tempFile != null)
						{
							try
							{
								// Each failure is swallowed separately, so one file that cannot be
								// closed or deleted does not stop the rest from being removed.
								tempFile.CloseReaderWriter(bDeleteFile: true);
							}
							catch
							{
							}
						}
					}
				}
				try
				{
					if (_fsbrwLblTempFile != null)
					{
						_fsbrwLblTempFile.CloseReaderWriter(bDeleteFile: true);
					}
				}
				catch
				{
				}
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "## FOLDER EXPORT END ##");
			}
		}

		/// <summary>
		/// Each defined member maps to its own name. A value outside the enum falls through the
		/// switch and yields an empty string.
		/// </summary>
		private string GetExportStateString(ExportState es)
		{
			string result = string.Empty;
			switch (es)
			{
			case ExportState.Initialize:
				result = "Initialize";
				break;
			case ExportState.GetFolderDeletedList:
				result = "GetFolderDeletedList";
				break;
			case ExportState.GetFolderExportInfo:
				result = "GetFolderExportInfo";
				break;
			case ExportState.BeginFolderLabelInfo:
				result = "BeginFolderLabelInfo";
				break;
			case ExportState.GetFolderLabelInfo:
				result = "GetFolderLabelInfo";
				break;
			case ExportState.EndFolderLabelInfo:
				result = "EndFolderLabelInfo";
				break;
			case ExportState.SyncTreeToLastRevision:
				result = "SyncTreeToLastRevision";
				break;
			case ExportState.ProcessTransaction:
				result = "ProcessTransaction";
				break;
			case ExportState.GetIndirectFoldersTxInfo:
				result = "GetIndirectFoldersTxInfo";
				break;
			case ExportState.ProcessIndirectFolderTransaction:
				result = "ProcessIndirectFolderTransaction";
				break;
			case ExportState.WriteChangeSetToExportFile_Prepare:
				result = "WriteChangeSetToExportFile_Prepare";
				break;
			case ExportState.WriteChangeSetToExportFile_Write:
				result = "WriteChangeSetToExportFile_Write";
				break;
			case ExportState.WriteTempLblToExportFile:
				result = "WriteTempLblToExportFile";
				break;
			case ExportState.Complete:
				result = "Complete";
				break;
			case ExportState.ErrorOccurred:
				result = "ErrorOccurred";
				break;
			}
			return result;
		}

		/// <summary>
		/// Fills nvc with full path to object ID. A file adds only its own entry. A folder is
		/// searched, for each history item of type nHistType, for every tree object beneath it with
		/// that item's ID. A path found twice keeps the last ID written. Any object that is not a
		/// VaultClientFile is cast to VaultClientFolder.
		/// </summary>
		private void FillPathAndObjIDNameValueCollection(VaultTxDetailHistoryItem txDetailItem, byte nHistType, VaultClientTreeObject to, VaultNameValueCollection nvc)
		{
			if (to is VaultClientFile)
			{
				((NameValueCollection)nvc)[to.FullPath] = to.ID.ToString();
				return;
			}
			long objID = 0L;
			HybridDictionary visitedIDs = new HybridDictionary();
			VaultClientTreeObjectColl foundObjects = new VaultClientTreeObjectColl();
			VaultClientFolder folder = (VaultClientFolder)to;
			VaultTransactionHistoryItem[] historyItems = txDetailItem.HistoryItems;
			foreach (VaultTransactionHistoryItem historyItem in historyItems)
			{
				if (historyItem.HistItemType != nHistType)
				{
					continue;
				}
				objID = historyItem.ID;
				// visitedIDs makes sure a folder subtree is searched only once per history ID,
				// even when the history lists that ID more than once.
				if (!visitedIDs.Contains(objID))
				{
					((ArrayList)(object)foundObjects).Clear();
					visitedIDs[objID] = 1;
					// foundObjects is shared across IDs and cleared just before this call, so each
					// search adds only the matches for the current ID.
					folder.FindTreeObjectsRecursive(objID, ref foundObjects);
					ArrayList foundList = foundObjects;
					foreach (VaultClientTreeObject item in foundList)
					{
						((NameValueCollection)nvc)[item.FullPath] = item.ID.ToString();
					}
				}
			}
		}

		private string GetMainFolderPathBestFitFromDelta(VaultRepositoryDeltaSummary summary)
		{
			string result = null;
			// Only summary items recorded under the main folder's ID are candidates. A null list
			// makes the method return null.
			ArrayList summaryItems = summary.GetSummaryItems(_vcfMainFolder.ID);
			if (summaryItems != null)
			{
				string[] mainParts = _strMainFolderObjPath.Split('/');
				int matchCount = 0;
				int bestMatchCount = -1;
				VaultRepositoryDeltaSummaryItem bestItem = null;
				foreach (VaultRepositoryDeltaSummaryItem item in summaryItems)
				{
					// Only summary items whose Change equals 1 are considered. If no item
					// qualifies, the method returns null.
					if (item.DeltaNode.Change == 1)
					{
						matchCount = 0;
						string[] itemParts = item.ObjPath.Split('/');
						bool done = false;
						// The two paths are compared from the end backwards, and matchCount is the
						// length of the common trailing run of IDs. For example, with main
						// "1/5/9/12" and item "1/7/9/12", the last two IDs match, so matchCount is
						// 2.
						int mainIdx = mainParts.Length;
						int itemIdx = itemParts.Length;
						while (!done)
						{
							// The pieces are compared as strings, so IDs must be written the same
							// way in both paths to count as a match.
							if (mainParts[--mainIdx] == itemParts[--itemIdx])
							{
								matchCount++;
							}
							else
							{
								done = true;
							}
							if (!done)
							{
								// This stops when either path runs out, so the pre-decrement above
								// never goes below index 0.
								done = mainIdx == 0 || itemIdx == 0;
							}
						}
						// The first item wins a tie. Because bestMatchCount starts at -1, any
						// candidate with Change == 1 is chosen even if nothing matches.
						if (matchCount > bestMatchCount)
						{
							bestItem = item;
							bestMatchCount = matchCount;
						}
					}
				}
				if (bestItem != null)
				{
					// Returns the ObjPath of the winning item, which may differ from
					// _strMainFolderObjPath in its leading IDs.
					result = bestItem.ObjPath;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when every ancestor below the root is already known. False means at
		/// least one ancestor was queued, or the path was empty.
		/// </summary>
		private bool CheckObjPathForIndirectParentObjectIDs(string strObjPath)
		{
			// Empty or null paths return false. Otherwise the path is a '/'-separated list of
			// numeric object IDs, and each one must parse as Int64 or Convert.ToInt64 throws.
			bool result = strObjPath != null && strObjPath.Length > 0;
			if (result)
			{
				string[] pathIDs = strObjPath.Split('/');
				// This walks from the leaf toward the root and stops at the repository root ID.
				// Every ancestor that is not yet exported directly, in a finished indirect pass,
				// or in the current one, is queued in _hdNextIndirectExportedObjectIDs for the
				// next pass. It does not stop at the first miss, so one call can queue several
				// ancestors.
				for (int i = pathIDs.Length - 1; i >= 0; i--)
				{
					long objID = Convert.ToInt64(pathIDs[i]);
					if (objID == _vcrExportRepository.Root.ID)
					{
						break;
					}
					// For example, take path "1/5/9" with root ID 1 and ID 9 in the deltas. The
					// check on 9 passes, 5 is queued and the result becomes false, and 1 ends the
					// loop. The next indirect pass then holds 5.
					if (!_hdObjectDeltasToExport.Contains(objID) && !_hdAllIndirectExportedObjectIDs.Contains(objID) && (_hdCurrIndirectExportedObjectIDs == null || !_hdCurrIndirectExportedObjectIDs.Contains(objID)))
					{
						result = false;
						_hdNextIndirectExportedObjectIDs[objID] = objID;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A linear search from nStartPos that returns the index of the first history item whose
		/// type equals nHistItemType. A start past the end returns -1. It logs when it starts and
		/// finishes on every call, even when nothing is searched.
		/// </summary>
		private int FindVaultHistoryType(VaultTxDetailHistoryItem txDetailItem, int nStartPos, byte nHistItemType)
		{
			// The method returns -1 when the item, its history array, or a matching type is
			// absent.
			int result = -1;
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, $"{VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX} {MethodBase.GetCurrentMethod().Name} started.");
			if (txDetailItem != null && txDetailItem.HistoryItems != null)
			{
				// A negative start position is clamped to 0, so the two-argument overload searches
				// from the beginning.
				if (nStartPos < 0)
				{
					nStartPos = 0;
				}
				for (int i = nStartPos; i < txDetailItem.HistoryItems.Length; i++)
				{
					if (txDetailItem.HistoryItems[i].HistItemType == nHistItemType)
					{
						result = i;
						break;
					}
				}
			}
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, $"{VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX} {MethodBase.GetCurrentMethod().Name} finished.");
			return result;
		}

		/// <summary>
		/// Searches the whole history array, because the start of -1 is clamped to 0.
		/// </summary>
		private int FindVaultHistoryType(VaultTxDetailHistoryItem txDetailItem, byte nHistItemType)
		{
			return FindVaultHistoryType(txDetailItem, -1, nHistItemType);
		}
	}
}
