namespace VaultFolderExportImport
{
  using System;
  using System.Collections;
  using System.Collections.Specialized;
  using System.Drawing;
  using System.IO;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Threading;
  using VaultClientNetLib;
  using VaultClientOperationsLib;
  using VaultClientPresentationLib;
  using VaultClientUILib;
  using VaultLib;
  using System.Windows.Forms;

  public partial class frmExport : FormShiftQuery
  {
#if FRMEXPORT_5_FIELDS // these fields repeat frmExport.cs; that copy is built
    private System.Windows.Forms.ProgressBar progressBar1;
    private System.Windows.Forms.TextBox textBoxProcessing;
    private System.Windows.Forms.PictureBox pictureBoxExport;
    private System.Windows.Forms.TextBox textBoxProcessedTransactions;
    private System.Windows.Forms.TextBox textBoxProcessedLabels;
    private System.Windows.Forms.TextBox textBoxRetTransactions;
    private System.Windows.Forms.TextBox textBoxRetLabels;
    private System.Windows.Forms.Button btnClose;
    private long _nTxProgress;
    private long _nTxDenominator;
    private long _nProcessTxTotalDenominator;

    /// <summary>
    /// Command Thread that deals with the processing required for exporting out
    /// a folder.
    /// </summary>
    private ExportWorkerThread _ewt;
    private ExportState _esCurrentState;
    private GUIClientInstance _gci;
    private VaultClientRepository _vcrRealRepository;
    private VaultClientRepository _vcrExportRepository;
    private VaultClientFolder _vcfMainFolder;
    private string _strOrigExportFolderPath;
    private string _strOrigExportFolderObjFullPath;
    private FileStreamBinaryReaderWriter _fsbrwExportFile;
    private FileStreamBinaryReaderWriter _fsbrwLblTempFile;
    private bool _bMainFolderHadNonRootOperation;
    private VaultDeletedObject[] _vDelObjects;
    private long _nExportTxCount;
    private HybridDictionary _hdCurrIndirectExportedObjectIDs;
    private FileStreamBinaryReaderWriter _fsbrwCurrIndirectExport;
    private VaultFolderExportTxInfo[] _vfeitTxInfo;
    private long _nTxWriteCnt;
    private long _nFolderLabelCount;
    private long _nFolderLabelsRetrieved;
    private int _nProgressBarValueCheckPt;
    private bool _bStartedProcessTx;
    private bool _bStartedTempTx;
    private bool _bStartedTempLbl;
    /// <summary>
    /// Position in the file where the Transaction count is kept.  This needs to be known to actually push the 
    /// TransactionCount on the file.
    /// </summary>
    private long _nExportFileTxCountPos;
    private long _nProcessingTxIdx;
    private long _nProcessingIndirectTxIdx;
    //Flag to know if we are importing directly to existing folder
    private bool _bImportOnlyToSubFolder;
    private long _nLastTxIDWrittenToExportFile;
    private const int PROGRESSBAR_LARGECHUNK = 25;
    private int _nProgressBarChunkFudge;
    //Flag to know if there was an indirect folder in the main folder path.
    private bool _bMovedIntoMainFolderPath;
    private string _strFileName;
    private bool _bExportDeletedItems;
    //Flag to know if import direct to folder is allowed in the import stage of the export file.
    private bool _bTryImportDirectToFolder;
    private string _strComment;
    private HybridDictionary _hdNextIndirectExportedObjectIDs;
    private HybridDictionary _hdAllIndirectExportedObjectIDs;
    private ArrayList _alExportedTxTempFiles;
    /// <summary>
    /// Contains the Transaction User IDs and their logins when we retrieve them through the SyncTreeToLastRevision
    /// process.  We keep this to write it out to the export file.
    /// </summary>
    private HybridDictionary _hdTxLblUsers;

    /// <summary>
    /// Data structure to hold all of the Labels that we need to export out.  This stack is used
    /// because of the setup for the Vault Label API.  You need a Label at a certain Transaction and
    /// that information comes back in a VaultLabelItem.  So we need to keep a queue of Labels and then
    /// we look at the VaultLabelItem returned from a ReadBeginFolderLabelInfo call to determine how many
    /// GetFolderLabelInfo calls to make, 1 per Label.
    /// 
    /// GetFolderLabelData call logic:
    /// 1. BeginFolderLableData
    /// 2. Loop - GetFolderLabelData
    /// 3. EndFolderLabelData
    /// </summary>
    private Stack _stack;
    private HybridDictionary _hdTempTxToExport;
#endif

    /// <summary>
    /// Drives the export as a state machine: each call looks at _esCurrentState, updates the
    /// progress display and queues one command on the worker thread, or moves to the next state and
    /// calls itself again when no worker command is needed. It is re-entered once per step, so
    /// anything carried between steps lives in fields, not locals.
    /// </summary>
    private void QueueExportCommand()
    {
      bool bOperationFailed = false;
      long nPosition = 0;
      string strFailureMessage = string.Empty;
      BinaryWriter bwBinaryWriter = null;
      int nDeletedCollCnt = 0;
      SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodInfo.GetCurrentMethod().Name));
      switch(this._esCurrentState)
      {
        case ExportState.Initialize:
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "## FOLDER EXPORT START ##");
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Initializing Export.");
          this.progressBar1.Value = 5;
          this.textBoxProcessing.Text = "Preparing for Folder Export.";

          this.textBoxRetTransactions.Text = "0 / 0 (0%)";
          this.textBoxProcessedTransactions.Text = "0 / 0 (0%)";
          this.textBoxRetLabels.Text = "0";
          this.textBoxProcessedLabels.Text = "0";

          this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.Initialize));
          break;
        case ExportState.GetFolderDeletedList:
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Retrieving Deleted Object List for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          this.progressBar1.Value += 5;
          this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.GetFolderDeletedList, this._bExportDeletedItems ? this._strOrigExportFolderPath : null));
          break;
        case ExportState.GetFolderExportInfo:
          this.progressBar1.Value += 5;
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Retrieving Folder Transaction Information for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          this.textBoxProcessing.Text = "Retrieving transaction information.";
          this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.GetInfoForFolderExport, new GetFolderTxInfoParam(this._gci.ClientInstance.ActiveRepositoryID, this._vcrRealRepository.RevID, this._vcfMainFolder.ID, this._bExportDeletedItems)));
          break;
        case ExportState.BeginFolderLabelInfo:
          this._nProgressBarValueCheckPt = this.progressBar1.Value;
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Retrieving Labels for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          this.textBoxProcessing.Text = "Retrieving labels.";
          BeginFolderLabelInfoParam bflip = new BeginFolderLabelInfoParam(this._vcfMainFolder, this._bExportDeletedItems ? (short)2 : (short)1);
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Begin Folder Label Data for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.BeginFolderLabelInfo, bflip));
          break;
        case ExportState.GetFolderLabelInfo:
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Retrieving Label Data for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          // Since we don't really know how many labels we have until we get them back.  We'll resort to bumping the progress bar up because of
          // multiple labels on the same object.
          if(this._nFolderLabelCount != 0)
            this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + (int)(((this._nFolderLabelsRetrieved) * 5) / this._nFolderLabelCount), 10);
          this.textBoxProcessing.Text = "Retrieving label data.";
          lock(this._stack.SyncRoot)
          {
            //Get the current label data, keep it in the stack and do the next one
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.GetFolderLabelInfo, this._stack.Peek()));
          }
          break;
        case ExportState.EndFolderLabelInfo:
          this.progressBar1.Value = this._nProgressBarValueCheckPt + 5;
          this.textBoxRetLabels.Text = this._nFolderLabelCount.ToString();
          lock(this._stack.SyncRoot)
          {
            //Close the Label Data.
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.EndFolderLabelInfo, this._stack.Pop()));
          }
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Finished Retrieving Label Data for {0} (ID: {1})", this._vcfMainFolder.FullPath, this._vcfMainFolder.ID);
          break;
        case ExportState.SyncTreeToLastRevision:
          this.progressBar1.Value += 5;
          this.textBoxProcessing.Text = "Syncrhonizing tree cache with last known transaction.";
          nPosition = 0;
          if(this._vfeitTxInfo.Length > 0)
            nPosition = this._vfeitTxInfo[this._vfeitTxInfo.Length - 1].TxID;
          SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Synchronizing tree cache with last known transaction (TxID: {0})", nPosition);
          this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.SyncTreeToLastRevision, new object[] { this._vcrExportRepository, nPosition }));
          break;
        case ExportState.ProcessTransaction:
          if(!this._bStartedProcessTx)
          {
            SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Starting the Transaction Processing.");
            this._nProgressBarValueCheckPt = this.progressBar1.Value;
            this._bStartedProcessTx = true;
            this._nTxProgress = this._nProcessingTxIdx = 0;
            // Pads the denominator by a fifth so the main and indirect transaction passes can both
            // count against it. Example: 10 transactions give max(10,1)*6/5 = 12, and 1 or 0
            // transactions give 1. The floor of 1 keeps the later divisions from hitting zero.
            this._nProcessTxTotalDenominator = this._nTxDenominator = Math.Max((long)this._vfeitTxInfo.Length, 1L) * 6L / 5L;
          }
          this._nTxProgress += 1;
          this.textBoxRetTransactions.Text = string.Format("{0} / {1} ({2}%)", this._nTxProgress, this._nProcessTxTotalDenominator, (this._nTxProgress * 100) / this._nProcessTxTotalDenominator);
          // Transaction retrieval takes at most 25 points of the bar, counted from the checkpoint,
          // and is capped at 40.
          this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + (int)((this._nTxProgress * frmExport.PROGRESSBAR_LARGECHUNK) / this._nTxDenominator), 40);
          if(this._nProcessingTxIdx < this._vfeitTxInfo.Length)
          {
            long[] nTXIDs = new long[2];
            // Walks the transaction list from the last entry back to the first, so index 0 maps to
            // the final element.
            long nCurLoc = this._vfeitTxInfo.Length - this._nProcessingTxIdx - 1;
            // The first entry has no predecessor, so nTXIDs[0] stays 0 as the lower bound of the
            // range.
            if(nCurLoc > 0)
            {
              nTXIDs[0] = this._vfeitTxInfo[nCurLoc - 1].TxID;
            }
            nTXIDs[1] = this._vfeitTxInfo[nCurLoc].TxID;
            SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + string.Format("Retrieving transaction for {0} on {1} TxID: {2}.", this._vfeitTxInfo[nCurLoc].UserLogin, this._vfeitTxInfo[nCurLoc].TxBegin, this._vfeitTxInfo[nCurLoc].TxID));
            this.textBoxProcessing.Text = string.Format("Retrieving transaction for {0} on {1}.", this._vfeitTxInfo[nCurLoc].UserLogin, this._vfeitTxInfo[nCurLoc].TxBegin);
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.ProcessTransaction, nTXIDs));
          }
          else
          {
            // Reaching this branch means the index ran past the transaction list.
            throw new VaultFolderExportImportException(string.Format("The Export could not find the correct transaction index {0} from Array.Length {1}", this._nProcessingTxIdx, this._vfeitTxInfo.Length), VaultFolderExportImportExceptionTypes.Export_CannotFindTransactionIndex);
          }
          break;
        case ExportState.GetIndirectFoldersTxInfo:
          // Starts a new round only when the previous round is finished (current set is null) and
          // earlier processing queued more IDs. Each round gets its own temp file, so folders
          // nested in indirect folders are handled one round at a time.
          if(this._hdCurrIndirectExportedObjectIDs == null && this._hdNextIndirectExportedObjectIDs.Count > 0)
          {
            //We have to start working from a new Hashtable.  This is to support export of indirect folders in indirect folders.
            //Otherwise, we would be using these temp folder reader writers throughout the entire export process.  Essentially, this will
            //create temp files for each indirect folder that is contained within the main folder.
            this.textBoxProcessing.Text = "Retrieving information for indirect folders and moves.";
            this._hdCurrIndirectExportedObjectIDs = this._hdNextIndirectExportedObjectIDs;
            this._hdNextIndirectExportedObjectIDs = new HybridDictionary();
            this._nProcessingIndirectTxIdx = 0;
            // The temp file is added to _alExportedTxTempFiles under its lock so the write stage
            // can read it back later.
            this._fsbrwCurrIndirectExport = new FileStreamBinaryReaderWriter(Path.GetTempFileName(), FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            lock(this._alExportedTxTempFiles.SyncRoot)
            {
              this._alExportedTxTempFiles.Add(this._fsbrwCurrIndirectExport);
            }
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.GetIndirectFoldersTxInfo, new GetIndirectFoldersTxInfoParam(this._vcrRealRepository, this._hdCurrIndirectExportedObjectIDs)));
          }
          else
          {
            if(this._hdCurrIndirectExportedObjectIDs != null)
            {
              // Merges the finished round into the full set. The header flag written later depends
              // on the count of this set.
              foreach(DictionaryEntry de in this._hdCurrIndirectExportedObjectIDs)
              {
                this._hdAllIndirectExportedObjectIDs[de.Key] = de.Value;
              }
            }

            //If we have anything new queued up to be processed from an indirect folder (for folders directly inder the main folder or in other indirect folders).
            if(this._hdNextIndirectExportedObjectIDs.Count > 0)
            {
              // Clearing the current set makes the next call take the first branch and start a new
              // round from the queued IDs.
              this._hdCurrIndirectExportedObjectIDs = null;
            }
            else
            {
              // With no IDs left to follow, the indirect passes are done and writing begins.
              this._esCurrentState = ExportState.WriteChangeSetToExportFile_Prepare;
            }
            QueueExportCommand();
          }
          break;
        case ExportState.ProcessIndirectFolderTransaction:
          //3 Cases of Indirect Folders
          // 1. Indirect Folder IS IN the main folder's path.  Move.  Will exist in nparents or nchildren
          // 2. Indirect Folder IS NOT IN the main folder's path. nTXModParRev == nchildren
          // 3. Indirect Folder is MOVED out of the main folder path to another new location on the drive. [it's still kept as indirect
          //    find teh parents and add to the tx]
          this._nTxProgress += 1;
          this.textBoxRetTransactions.Text = string.Format("{0} / {1} ({2}%)", this._nTxProgress, this._nProcessTxTotalDenominator, (this._nTxProgress * 100) / this._nProcessTxTotalDenominator);
          this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + (int)((this._nTxProgress * frmExport.PROGRESSBAR_LARGECHUNK) / this._nTxDenominator), 40);
          if(this._nProcessingIndirectTxIdx < this._vfeitTxInfo.Length)
          {
            long[] nTXIDs = new long[2];
            // Uses the same back-to-front indexing and previous-TxID lower bound as
            // ProcessTransaction, but with its own index, so each indirect round rescans the whole
            // transaction list.
            long nCurLoc = this._vfeitTxInfo.Length - this._nProcessingIndirectTxIdx - 1;
            if(nCurLoc > 0)
            {
              nTXIDs[0] = this._vfeitTxInfo[nCurLoc - 1].TxID;
            }
            nTXIDs[1] = this._vfeitTxInfo[nCurLoc].TxID;
            SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + string.Format("Indirect folder transaction for {0} on {1}. TxID: {2}.", this._vfeitTxInfo[nCurLoc].UserLogin, this._vfeitTxInfo[nCurLoc].TxBegin, this._vfeitTxInfo[nCurLoc].TxID));
            this.textBoxProcessing.Text = string.Format("Indirect folder transaction for {0} on {1}.", this._vfeitTxInfo[nCurLoc].UserLogin, this._vfeitTxInfo[nCurLoc].TxBegin);
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.ProcessIndirectFolderTransaction, nTXIDs));
          }
          else
          {
            //The current temp file for incoming data has now been processed.  Go back and check the dictionary(if the current has something "new" added to it)
            //to catch items we may have added to the export list as we people through the temp file.  This is for folders that are nested inside
            //other indirect folders.
            this._esCurrentState = ExportState.GetIndirectFoldersTxInfo;
            QueueExportCommand();
          }
          break;
        case ExportState.WriteChangeSetToExportFile_Prepare:
          bOperationFailed = false;
          // This only indicates whether or not we've actually opened up the Export File.
          // We write a number of datums to the file upfront (namely the header information and transaction counts) and cache the position of both
          // so they can be overwritten once we actually know.  At present, this translates to 2 binarywriters.
          if(!this._bStartedTempTx)
          {
            this.textBoxProcessing.Text = string.Format("Writing to Export file...");
            // Moves the checkpoint forward by one large chunk, capped at 65, so the write stage
            // fills its own part of the bar.
            this.progressBar1.Value = this._nProgressBarValueCheckPt = Math.Min(this._nProgressBarValueCheckPt + frmExport.PROGRESSBAR_LARGECHUNK, 65);
            try
            {
              this.WriteTxUsersToExportFile();
            }
            catch(Exception e)
            {
              bOperationFailed = true;
              strFailureMessage = string.Format("{0} Failed to write the Transaction Users to the Folder Export File, {1}.  Exception: {2}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, this._strFileName, frmMain.GetExceptionMessage(e));
              SimpleLogger.Log.WriteLine(null, strFailureMessage, e);
              MessageBox.Show(this, strFailureMessage, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            if(!bOperationFailed)
            {
              try
              {
                bwBinaryWriter = this._fsbrwExportFile.GetBinaryWriter();
                // The field order below is the file format. It must match the reader on the import
                // side exactly.
                int nVersion = 1;
                bwBinaryWriter.Write(nVersion);
                bwBinaryWriter.Write(this._strOrigExportFolderPath);
                bwBinaryWriter.Write(this._strOrigExportFolderObjFullPath);
                bwBinaryWriter.Write(this._vcfMainFolder.ID);
                bwBinaryWriter.Write(this._bImportOnlyToSubFolder);
                bwBinaryWriter.Write(this._bExportDeletedItems);
                bwBinaryWriter.Write(this._strComment);
                if(this._vDelObjects != null)
                  nDeletedCollCnt = this._vDelObjects.Length;
                bwBinaryWriter.Write(nDeletedCollCnt);
                SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} Writing out {1} deleted items.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, nDeletedCollCnt.ToString()));
                if(nDeletedCollCnt > 0)
                {
                  foreach(VaultDeletedObject vdo in this._vDelObjects)
                  {
                    vdo.WriteVersion2(bwBinaryWriter);
                    SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} Writing out deleted item ID - {1}, full path {2}.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, vdo.ID.ToString(), vdo.FullPath));
                  }
                }
                // Remembers where the transaction count sits so Complete can seek back and write
                // _nExportTxCount in its place.
                this._nExportFileTxCountPos = this._fsbrwExportFile.Position;
                bwBinaryWriter.Write(this._nTxWriteCnt);
                bwBinaryWriter.Write(this._nFolderLabelCount);
                bwBinaryWriter.Write(this._bTryImportDirectToFolder);
                bwBinaryWriter.Write(this._bMainFolderHadNonRootOperation);
                // Tells the importer that indirect folders or moves into the main folder path are
                // present.
                bwBinaryWriter.Write((this._hdAllIndirectExportedObjectIDs.Count > 0 || this._bMovedIntoMainFolderPath));
              }
              catch(Exception e)
              {
                bOperationFailed = true;
                strFailureMessage = string.Format("{0}  Failed to write the transaction and label counts to the Export File, {1}.  Exception {2}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, this._strFileName, frmMain.GetExceptionMessage(e));
                SimpleLogger.Log.WriteLine(null, strFailureMessage, e);
                MessageBox.Show(this, strFailureMessage, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
              }

              if(!bOperationFailed)
              {
                // The number of transactions retrieved becomes the denominator for the writing
                // stage, and the counters restart at zero.
                this._nTxDenominator = this._nTxProgress;
                this.textBoxRetTransactions.Text = string.Format("{0} / {0} (100%)", this._nTxProgress);
                this._nProcessingTxIdx = this._nTxProgress = 0;
                this._bStartedTempTx = true;
              }
            }
          }

          try
          {
            //Alright, let's take our FileStreamBinaryReaderWriter objects from the _alExportedTxTempFiles and write those out
            lock(this._alExportedTxTempFiles.SyncRoot)
            {
              for(int nFileIdx = 0; nFileIdx < this._alExportedTxTempFiles.Count; nFileIdx++)
              {
                FileStreamBinaryReaderWriter fsbrwTempTxFile = (FileStreamBinaryReaderWriter)this._alExportedTxTempFiles[nFileIdx];
                // If we don't have a length then don't bother. 
                // If the indexer is already in the hashtable, we need to move onto the next file.
                if(fsbrwTempTxFile.Position > 0 && !this._hdTempTxToExport.Contains(nFileIdx))
                {
                  // Store the current binary reader along with a the TX
                  BinaryReader br = fsbrwTempTxFile.GetBinaryReader();
                  // We need to move back 4 bytes to read the size of the stream.
                  long nTxStreamSizeSeekPosition = (-1) * Marshal.SizeOf(typeof(int));
                  br.BaseStream.Seek(nTxStreamSizeSeekPosition, SeekOrigin.Current);
                  // Example: with a 100-byte record, the offset is -100 + -4 = -104 relative to
                  // the start of the length field (the stream sits after it once it has been
                  // read). This lands on the record's first byte.
                  long nTxStreamStartPosition = (-1) * br.ReadInt32() + nTxStreamSizeSeekPosition;
                  br.BaseStream.Seek(nTxStreamStartPosition, SeekOrigin.Current);
                  this._hdTempTxToExport[nFileIdx] = ChangeSet_Transaction.Deserialize(br);
                  // now that we've read the TX information move from the beginning of the 
                  // serialized TX and set it to the start of the next one.
                  br.BaseStream.Seek(nTxStreamStartPosition - nTxStreamSizeSeekPosition, SeekOrigin.Current);
                }
              }
            }
          }
          catch(Exception e)
          {
            bOperationFailed = true;
            strFailureMessage = string.Format("{0}  Failed to write the transaction and label counts to the Export File, {1}.  Exception {2}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, this._strFileName, frmMain.GetExceptionMessage(e));
            SimpleLogger.Log.WriteLine(null, strFailureMessage, e);
            MessageBox.Show(this, strFailureMessage, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
          }

          //Alright.  Now we have an accumulation of temp files and offsets in the ChangeSet file into those temp files.
          //If we process whole Transaction (for example: above indirect folder operation e.g. a CheckIn Event on an indirect folder tx for file.ext
          //is single entry, we'll need 1 binaryreader for a call to ReadChangeSetFromFile_BinaryReader)
          //Build up the ChangeSet
          ChangeSet_Transaction cstxSend = null;
          if(!bOperationFailed)
          {
            // In order to actually write something out to the file, we need the TX out of all the temp indirect queries and the main folder queries.
            // Setup a collection to hold the transactions that share the smallest TxID.
            System.Collections.ArrayList differentTransactions = new System.Collections.ArrayList();
            nPosition = long.MaxValue;
            foreach(DictionaryEntry de in this._hdTempTxToExport)
            {
              ChangeSet_Transaction cstxTemp = (ChangeSet_Transaction)de.Value;
              TxTempFileToExportFile tfef = new TxTempFileToExportFile((int)de.Key, cstxTemp);
              if(cstxTemp.TxID < nPosition)
              {
                // It's a new, smaller TXID.  Whack out the array and add that first.
                differentTransactions.Clear();
                differentTransactions.Add(tfef);
                nPosition = cstxTemp.TxID;
              }
              else if(cstxTemp.TxID == nPosition)
              {
                //Putting it into a collection allows us to process the transactions in the correct order.
                differentTransactions.Add(tfef);
              }
            }

            if(differentTransactions.Count > 0)
            {
              TxTempFileToExportFile tfef = (TxTempFileToExportFile)differentTransactions[0];
              this._hdTempTxToExport.Remove(tfef.Idx);
              cstxSend = tfef.Tx;
              if(differentTransactions.Count > 1)
              {
                for(int nCollIdx = 1; nCollIdx < differentTransactions.Count; nCollIdx++)
                {
                  tfef = (TxTempFileToExportFile)differentTransactions[nCollIdx];
                  this._hdTempTxToExport.Remove(tfef.Idx);
                  cstxSend.AddRange(tfef.Tx);
                }
                // The merged parts come from different files, so they are sorted again into
                // import/export order.
                cstxSend.Sort(new IChangeSet_TxOrder_ImpExp_Comparer());
              }
              SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Writing out Transaction {0} to Folder Export File {1}", cstxSend.TxID, this._strFileName);
              ++this._nExportTxCount;
              this.textBoxProcessing.Text = string.Format("Exporting transaction for {0} on {1}.", this._hdTxLblUsers[cstxSend.TxUserID], cstxSend.BeginTx);
            }
          }

          if(!bOperationFailed)
          {
            if(cstxSend != null)
            {
              this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.PrepareChangeSetForExportFile, cstxSend));
            }
            else
            {
              // No pending transactions are left in any temp file, so labels come next.
              this._esCurrentState = ExportState.WriteTempLblToExportFile;
              QueueExportCommand();
            }
          }
          this._nTxProgress += 1;
          // This runs on every pass, including the final one that moves on to labels.
          this.textBoxProcessedTransactions.Text = string.Format("{0} / {1} ({2}%)", this._nTxProgress, this._nTxDenominator, (this._nTxProgress * 100) / this._nTxDenominator);
          this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + (int)((this._nTxProgress * frmExport.PROGRESSBAR_LARGECHUNK) / this._nTxDenominator), 65);
          break;
        case ExportState.WriteTempLblToExportFile:
          // Flag to determine if the operation failed.  Based on this we'll queue up a new command for the state of things.
          bOperationFailed = false;
          if(!this._bStartedTempLbl)
          {
            this._bStartedTempLbl = true;
            this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + frmExport.PROGRESSBAR_LARGECHUNK, 90);
            this._nProgressBarValueCheckPt = this.progressBar1.Value;
            // Labels share whatever part of the bar is left above the checkpoint, which is at most
            // 90.
            this._nProgressBarChunkFudge = this.progressBar1.Maximum - this._nProgressBarValueCheckPt;
            this._nFolderLabelsRetrieved = 0;
            // Rewinds the label temp file so labels are read from the start, in the order they
            // were written.
            this._fsbrwLblTempFile.Position = 0;
          }
          if(this._nFolderLabelCount != 0)
            this.progressBar1.Value = Math.Min(this._nProgressBarValueCheckPt + (int)((this._nFolderLabelsRetrieved * this._nProgressBarChunkFudge) / (this._nFolderLabelCount)), 90);
          VaultLabelItemX_ImpExp vlixie = null;
          // After the last label, vlixie stays null. The worker still gets the command, and that
          // appears to be how the end of the label stage is signalled.
          if(this._nFolderLabelsRetrieved < this._nFolderLabelCount)
          {
            try
            {
              vlixie = VaultLabelItemX_ImpExp.Deserialize(this._fsbrwLblTempFile.GetBinaryReader());

              // Since we're only writing glabally used labels to hybrid, we need to update the Tx to whatever is latest when we write it out - this is going to be
              // in the ChangeSet file we're importing into.
              if(vlixie.TxID > this._nLastTxIDWrittenToExportFile)
                vlixie.TxID = this._nLastTxIDWrittenToExportFile;

              this.textBoxProcessing.Text = string.Format("Exporting label {0}.", vlixie.Label);
              this.textBoxProcessedLabels.Text = (++this._nFolderLabelsRetrieved).ToString();
              SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Writing out Label {0} at {1}", vlixie.Label, vlixie.LabelCreationPath);
            }
            catch(Exception e)
            {
              bOperationFailed = true;
              strFailureMessage = string.Format("{0}  Failed to read a label from the Export File, {1}. Exception {2}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, this._strFileName, frmMain.GetExceptionMessage(e));
              SimpleLogger.Log.WriteLine(null, strFailureMessage, e);
              MessageBox.Show(this, strFailureMessage, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

          }
          if(!bOperationFailed)
          {
            // We need to setup to ready the Serialized transaction
            this._ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.WriteTempLblToExportFile, vlixie));
          }
          break;
        case ExportState.Complete:
          // Fills in the placeholder written during the header stage with the real count of
          // transactions exported.
          this._fsbrwExportFile.Seek(this._nExportFileTxCountPos, SeekOrigin.Begin);
          bwBinaryWriter = this._fsbrwExportFile.GetBinaryWriter();
          bwBinaryWriter.Write(this._nExportTxCount);
          this.textBoxProcessedTransactions.Text = string.Format("{0} / {0} (100%)", this._nTxDenominator);
          string strFinal = this._nFolderLabelCount.ToString();
          this.textBoxRetLabels.Text = strFinal;
          this.textBoxProcessedLabels.Text = strFinal;
          // The stream must stay open for the lifetime of the Bitmap.
          Stream pictureStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("VaultFolderExportImport.Resources.FILEMOVE_START.GIF");
          this.pictureBoxExport.Image = new Bitmap(pictureStream);
          this.btnClose.Text = "Finished";
          this.btnClose.DialogResult = DialogResult.OK;
          this.textBoxProcessing.Text = "Complete.";
          this.progressBar1.Value = this.progressBar1.Maximum;
          SimpleLogger.Log.WriteLine(null, string.Format("{0} The export of {1} has successfully been saved to {2}.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, this._strOrigExportFolderPath, this._strFileName));
          MessageBox.Show(this, string.Format("The export of {0} has successfully been saved to {1}", this._strOrigExportFolderPath, this._strFileName), "Folder Export Complete", MessageBoxButtons.OK, MessageBoxIcon.None);
          break;
      }
      SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodInfo.GetCurrentMethod().Name));
    }
  }
}
