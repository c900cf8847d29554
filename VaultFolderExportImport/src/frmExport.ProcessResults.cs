using System;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using System.IO;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultClientNetLib;
using VaultClientUILib;
using VaultLib;

namespace VaultFolderExportImport
{
    public partial class frmExport : FormShiftQuery
    {
#if FRMEXPORT_7_EXPORTSTATE // repeats frmExport.ExportState in frmExport.cs; that copy is built
        private enum ExportState
        {
            Initialize = 0,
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
        };
#endif
        public class UnsuportedOperationWithinNamespaceChangeException : Exception
        {
            public UnsuportedOperationWithinNamespaceChangeException(string operation, string path)
                : base("Folder Export Import does not support the " + operation + " operation when performed on an item within a folder that is being moved or renamed in the same transaction. (item: " + path + ")")
            {
            }
        }

        /// <summary>
        /// Handles one indirect-folder transaction result. ec.Result.ReturnVal must be an object
        /// array holding the VaultTxDetail at index 0 and the VaultRepositoryDelta at index 1.
        /// Returns Success_QueueNextCommand only when the tree cache update succeeds; every other
        /// path returns Failure after reporting to the user.
        /// </summary>
        private ThreadResult.ProcessResultsReturnCode ProcessResults_ProcessIndirectFolderTransaction(ExportCommand ec)
        {
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            ThreadResult.ProcessResultsReturnCode ret = ThreadResult.ProcessResultsReturnCode.Failure;

            if (ec.Result.StatusCode == 0)
            {
                try
                {
                    // get transaction data
                    long txIdx = _vfeitTxInfo.Length - _nProcessingIndirectTxIdx - 1;

                    // txIdx goes negative once _nProcessingIndirectTxIdx reaches
                    // _vfeitTxInfo.Length, and then nothing is processed and Failure is returned.
                    if (txIdx >= 0)
                    {
                        // Transactions are walked from the end of _vfeitTxInfo toward the start.
                        // With 5 entries, indirect index 0 maps to entry 4 and index 4 maps to
                        // entry 0. This order matches applying each reverse delta to the tree
                        // cache below.
                        VaultFolderExportTxInfo currTxInfo = _vfeitTxInfo[txIdx];
                        object[] returnVal = (object[])ec.Result.ReturnVal;

                        VaultTxDetail currTx = (VaultTxDetail)returnVal[0];
                        VaultRepositoryDelta delta = (VaultRepositoryDelta)returnVal[1];

                        VaultRepositoryDeltaSummary repDelta = new VaultRepositoryDeltaSummary(delta);

                        // Special operations are keyed as "TxID:..." strings, so a prefix match
                        // counts the ones recorded for this transaction. The count is taken before
                        // building the change set so it can be compared afterwards.
                        int specialTXOperationsCountB = 0;
                        foreach (DictionaryEntry de in _hdSpecialTxOperations)
                        {
                            // The trailing colon keeps TxID 12 from also matching keys of TxID
                            // 123.
                            if (((string)de.Key).StartsWith(currTx.TxID.ToString() + ":"))
                            {
                                specialTXOperationsCountB++;
                            }
                        }

                        // check for an unsupported copy branch from another project or unsupported move on existing items
                        CheckForUnsupportedNamespaceChanges(currTx);

                        PathConverter pc = BuildPathConverter(currTx, _vcrExportRepository);

                        ChangeSet_Transaction applyCS = BuildChangesetForTransaction("ProcessResults_ProcessIndirectFolderTransaction", null, null, _hdCurrIndirectExportedObjectIDs, currTxInfo, currTx, repDelta, pc);

                        // A transaction that produces an empty change set writes nothing to the
                        // temp file, but its delta is still applied to the tree cache below.
                        if ((applyCS).Count > 0)
                        {
                            int specialTXOperationsCountA = 0;
                            foreach (DictionaryEntry de in _hdSpecialTxOperations)
                            {
                                if (((string)de.Key).StartsWith(currTx.TxID.ToString() + ":"))
                                {
                                    specialTXOperationsCountA++;
                                }
                            }

                            // A different count means building the change set added special
                            // operations for this transaction. Only then are dependent objects
                            // re-pointed to the change set's TxID.
                            if (specialTXOperationsCountA != specialTXOperationsCountB)
                            {
                                UpdateDependentObjectTxID(repDelta, applyCS.TxID);
                            }

                            // write change set to a binary file that we can stream to from the command results
                            try
                            {
                                // The change set is written to the current indirect export's temp
                                // file. A write failure returns Failure at once and skips the tree
                                // cache update.
                                WriteChangeSetTransactionToTempFile(_fsbrwCurrIndirectExport.GetBinaryWriter(), applyCS);
                            }
                            catch (Exception ex)
                            {
                                string exceptionMsg = string.Format("{0}  Failed to write the Change Set to a temporary File, {1}.  Tx: {2}.  Exception {3}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, _fsbrwCurrIndirectExport.Name, frmMain.GetTransactionAsString(applyCS), frmMain.GetExceptionMessage(ex));
                                SimpleLogger.Log.WriteLine(null, exceptionMsg, ex);
                                MessageBox.Show(this, exceptionMsg, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                                return ret;
                            }
                        }

                        // update the tree cache with the reverse delta
                        try
                        {
                            // This must run even when the change set was empty, so the cached tree
                            // stays in step with the next, earlier transaction in the reverse
                            // walk.
                            _vcrExportRepository.Update(delta, null);
                            ret = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
                        }
                        catch (Exception ex)
                        {
                            string exceptionMsg = string.Format("{0}  Failed to update the Repository Tree with the reverse delta.  Tx: {1}.  Exception {2}", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, frmMain.GetTransactionAsString(applyCS), frmMain.GetExceptionMessage(ex));
                            SimpleLogger.Log.WriteLine(null, exceptionMsg, ex);
                            MessageBox.Show(this, exceptionMsg, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The logged text names ProcessResults_ProcessTransaction although it comes
                    // from the indirect handler; keep this in mind when searching the log.
                    SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "An exception occurred in ProcessResults_ProcessTransaction() " + frmMain.GetExceptionMessage(ex), ex);
                    MessageBox.Show(this, "An exception occurred processing a transaction for the folder.  The export cannot continue. " + ex.Message, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Error in ProcessResults_ProcessTransaction() " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
                MessageBox.Show(this, "An error was encountered processing a transaction for the folder.  The export cannot continue. " + ((ec.Result.Ex != null) ? ec.Result.Ex.Message : string.Empty), VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }

            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            return ret;
        }

        /// <summary>
        /// Runs once the prepare step finishes. It moves the state to the write phase and queues
        /// the write command directly. It returns Success rather than Success_QueueNextCommand, so
        /// ProcessResults does not also queue a command from the state.
        /// </summary>
        private ThreadResult.ProcessResultsReturnCode ProcessResults_PrepareChangeSetForExportFile(ExportCommand ec, PrepareChangeSetForExportFileParam p)
        {
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            ThreadResult.ProcessResultsReturnCode ret = ThreadResult.ProcessResultsReturnCode.Failure;
            if (ec.Result.StatusCode == 0)
            {
                // The state is set before queuing so that the state matches the command already
                // running when its results come back.
                _esCurrentState = ExportState.WriteChangeSetToExportFile_Write;

                // _hdObjectOriginalTxIDs is passed along so the writer can resolve the dependent
                // TxIDs that its failure codes report.
                WriteChangeSetToExportFileParam fileParam = new WriteChangeSetToExportFileParam(_fsbrwExportFile, _hdObjectOriginalTxIDs, p);

                // start the command to write the change set to the export file
                _ewt.QueueExportCommand(CreateExportThreadItem(ExportFolderCommandType.WriteChangeSetToExportFile, fileParam));

                ret = ThreadResult.ProcessResultsReturnCode.Success;
            }
            else
            {
                SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Error in ProcessResults_PrepareChangeSetForExportFile() with temporary file " + _fsbrwTxTempFile.Name + " " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
                MessageBox.Show(this, "An error was encountered processing the temporary transaction file.  The export cannot continue. " + ((ec.Result.Ex != null) ? ec.Result.Ex.Message : string.Empty), VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));

            return ret;
        }

        /// <summary>
        /// ec.Result.ReturnVal is cast before the status check, so a failed command must still
        /// return the WriteChangeSetToExportFileParam. The error switch below reads
        /// fileParam.RetCode in every case.
        /// </summary>
        private ThreadResult.ProcessResultsReturnCode ProcessResults_WriteChangeSetToExportFile(ExportCommand ec)
        {
            ThreadResult.ProcessResultsReturnCode ret = ThreadResult.ProcessResultsReturnCode.Failure;
            WriteChangeSetToExportFileParam fileParam = (WriteChangeSetToExportFileParam)ec.Result.ReturnVal;
            if (ec.Result.StatusCode == 0)
            {
                if (fileParam.Tx != null)
                {
                    // This is recorded whenever a transaction came back, even if RetCode then
                    // stops the export. It therefore records the last transaction attempted, not
                    // only the last one that succeeded.
                    _nLastTxIDWrittenToExportFile = fileParam.Tx.TxID;
                }
                // if no errors occurred, continue processing
                if (fileParam.RetCode == WriteChangeSetToExportFileStatusCode.SuccessContinue)
                {
                    // Only SuccessContinue moves on to prepare the next transaction. Any other
                    // code, including one with StatusCode 0, is treated as a failure.
                    _nProcessingTxIdx++;
                    _esCurrentState = ExportState.WriteChangeSetToExportFile_Prepare;
                    ret = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
                }
            }

            if (ret != ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
            {
                string reportError = "An error occurred while writing the change set to the export file from the temporary file " + _fsbrwTxTempFile.Name + ". " + frmMain.GetExceptionMessage(ec.Result.Ex) + " The export cannot continue.";
                switch (fileParam.RetCode)
                {
                    case WriteChangeSetToExportFileStatusCode.FailCRCFromDeltaDownload:
                        // fileParam.Tx and the user lookup are dereferenced here, so this code
                        // relies on Tx being set.
                        reportError = "An error occurred downloading one of the deltas for " + frmMain.GetTransactionHeaderAsString(fileParam.Tx, (string)_hdTxLblUsers[fileParam.Tx.TxUserID]) + ".  The export cannot continue.";
                        break;
                    case WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentCopyBranch:
                        reportError = "Folder export encountered an invalid transaction for a copy branch operation.  See the VaultFolderExportImport log for additional information.  The export cannot continue.";
                        break;
                    case WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentPin:
                        reportError = "Folder export encountered an invalid transaction for a pin operation.  See the VaultFolderExportImport log for additional information.  The export cannot continue.";
                        break;
                    case WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentRollback:
                        reportError = "Folder export encountered an invalid transaction for a rollback operation.  See the VaultFolderExportImport log for additional information.  The export cannot continue.";
                        break;
                    case WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentSnapshot:
                        reportError = "Folder export encountered an invalid transaction for a snapshot operation.  See the VaultFolderExportImport log for additional information.  The export cannot continue.";
                        break;
                    default:
                        // Only the default case logs here. The specific cases point the user to
                        // the log, which holds entries written elsewhere.
                        SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Error in ProcessResults_WriteChangeSetToExportFile() with temporary file " + _fsbrwTxTempFile.Name + " " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
                        break;
                }
                MessageBox.Show(this, reportError, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            return ret;
        }

        /// <summary>
        /// Writes one label record per call. A null result marks the end of the temporary label
        /// file and completes the export. Either outcome returns Success_QueueNextCommand, so the
        /// dispatcher keeps the chain moving.
        /// </summary>
        private ThreadResult.ProcessResultsReturnCode ProcessResults_WriteTempLblToExportFile(ExportCommand ec)
        {
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            ThreadResult.ProcessResultsReturnCode ret = ThreadResult.ProcessResultsReturnCode.Failure;
            if (ec.Result.StatusCode == 0)
            {
                try
                {
                    VaultLabelItemX_ImpExp temp = (VaultLabelItemX_ImpExp)ec.Result.ReturnVal;
                    // The label is written straight to the export file. Labels are appended after
                    // the change sets, in the order they are read.
                    if (temp != null)
                    {
                        ((VaultHistoryItemBase)temp).Write(_fsbrwExportFile.GetBinaryWriter());
                    }
                    else
                    {
                        // ProcessResults also sets Complete when ReturnVal is null. Both checks
                        // must agree on what null means.
                        _esCurrentState = ExportState.Complete;
                    }
                    ret = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
                }
                catch (Exception ex)
                {
                    SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "An exception occurred in ProcessResults_WriteTempLblToExportFile() with temporary file " + _fsbrwLblTempFile.Name + " " + frmMain.GetExceptionMessage(ex), ex);
                    MessageBox.Show(this, "An exception occurred processing the temporary label file.  The export cannot continue. " + ex.Message, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
            }
            else
            {
                SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Error in ProcessResults_WriteTempLblToExportFile() with temporary file " + _fsbrwLblTempFile.Name + " " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
                MessageBox.Show(this, "An error was encountered processing the temporary label file.  The export cannot continue. " + ((ec.Result.Ex != null) ? ec.Result.Ex.Message : string.Empty), VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            return ret;
        }

        /// <summary>
        /// One delegate per handler lets ProcessResults call each handler on the UI thread through
        /// Invoke. The handlers show message boxes owned by this form.
        /// </summary>
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_Initialize(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_GetFolderDeletedList(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_GetFolderExportInfo(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_BeginFolderLabelInfo(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_GetFolderLabelInfo(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_SyncTreeToLastRevision(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_ProcessTransaction(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_GetIndirectFoldersTxInfo(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_ProcessIndirectFolderTransaction(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_PrepareChangeSetForExportFile(ExportCommand ec, PrepareChangeSetForExportFileParam p);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_WriteChangeSetToExportFile(ExportCommand ec);
        private delegate ThreadResult.ProcessResultsReturnCode Delegate_ProcessResults_WriteTempLblToExportFile(ExportCommand ec);
        private delegate void Delegate_QueueExportCommand();
        public delegate void Delegate_Close();

        /// <summary>
        /// Dispatches the result of each worker command. It runs the matching handler on the UI
        /// thread and moves _esCurrentState forward only on Success_QueueNextCommand. After that it
        /// either queues the next command from the state or closes the form with ErrorOccurred.
        /// </summary>
        private void ProcessResults(ExportCommand ec)
        {
            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
            Exception ex = ec.Result.Ex;

            // A failed command with an inner exception aborts at once on the UI thread, and the
            // switch below is skipped.
            if ((ec.Result.StatusCode != 0) &&
                (ex != null) &&
                (ex.InnerException != null)
                )
            {
                MethodInvoker abort = delegate
                {
                    _gci.ShowCommandException(ex.InnerException, this);
                    _esCurrentState = ExportState.ErrorOccurred;
                    DialogResult = DialogResult.Abort;
                    Close();
                };
                if (InvokeRequired)
                {
                    Invoke(abort);
                }
                else
                {
                    abort();
                }
                return;
            }

            ThreadResult.ProcessResultsReturnCode ret = ThreadResult.ProcessResultsReturnCode.Failure;

            try
            {
                switch (ec.Type)
                {
                    case ExportFolderCommandType.Initialize:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_Initialize(this.ProcessResults_Initialize), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_Initialize(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.GetFolderDeletedList;
                        }
                        break;
                    case ExportFolderCommandType.GetFolderDeletedList:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_GetFolderDeletedList(this.ProcessResults_GetFolderDeletedList), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_GetFolderDeletedList(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.GetFolderExportInfo;
                        }

                        break;

                    case ExportFolderCommandType.GetInfoForFolderExport:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_GetFolderExportInfo(this.ProcessResults_GetFolderExportInfo), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_GetFolderExportInfo(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.BeginFolderLabelInfo;
                        }
                        break;

                    case ExportFolderCommandType.BeginFolderLabelInfo:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_BeginFolderLabelInfo(this.ProcessResults_BeginFolderLabelInfo), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_BeginFolderLabelInfo(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.GetFolderLabelInfo;
                        }
                        break;

                    case ExportFolderCommandType.GetFolderLabelInfo:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_GetFolderLabelInfo(this.ProcessResults_GetFolderLabelInfo), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_GetFolderLabelInfo(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            // The stack is shared with the worker, so it is locked while it is
                            // read. The top entry holds a query position at index 1 and a total at
                            // index 2 as longs. When the position reaches the total, or the stack
                            // is empty, the label query is finished.
                            lock (_stack.SyncRoot)
                            {
                                if (_stack.Count > 0)
                                {
                                    object[] info = ((object[])((object[])_stack.Peek()));
                                    long nLblQueryLastIDIdx = ((long)info[1]);
                                    long nLblQueryLastIDCount = ((long)info[2]);
                                    if (nLblQueryLastIDIdx >= nLblQueryLastIDCount)
                                    {
                                        _esCurrentState = ExportState.EndFolderLabelInfo;
                                    }
                                }
                                else
                                {
                                    _esCurrentState = ExportState.EndFolderLabelInfo;
                                }
                            }
                        }
                        break;

                    case ExportFolderCommandType.EndFolderLabelInfo:
                        // The labels exported so far are only needed during the label queries. The
                        // state moves on without running any handler.
                        _hdExportedLabels.Clear();
                        ret = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;

                        _esCurrentState = ExportState.SyncTreeToLastRevision;
                        break;

                    case ExportFolderCommandType.SyncTreeToLastRevision:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_SyncTreeToLastRevision(this.ProcessResults_SyncTreeToLastRevision), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_SyncTreeToLastRevision(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.ProcessTransaction;
                        }

                        break;

                    case ExportFolderCommandType.ProcessTransaction:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_ProcessTransaction(this.ProcessResults_ProcessTransaction), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_ProcessTransaction(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _nProcessingTxIdx++;
                            // Normal transactions are walked forward by _nProcessingTxIdx. When
                            // they run out, the indirect-folder phase starts.
                            if (_nProcessingTxIdx >= _vfeitTxInfo.Length)
                            {
                                _esCurrentState = ExportState.GetIndirectFoldersTxInfo;
                            }
                        }
                        break;

                    case ExportFolderCommandType.GetIndirectFoldersTxInfo:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_GetIndirectFoldersTxInfo(this.ProcessResults_GetIndirectFoldersTxInfo), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_GetIndirectFoldersTxInfo(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _esCurrentState = ExportState.ProcessIndirectFolderTransaction;
                        }

                        break;

                    case ExportFolderCommandType.ProcessIndirectFolderTransaction:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_ProcessIndirectFolderTransaction(this.ProcessResults_ProcessIndirectFolderTransaction), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_ProcessIndirectFolderTransaction(ec);
                        }

                        if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            _nProcessingIndirectTxIdx++;
                            // This switches back to GetIndirectFoldersTxInfo after the last
                            // indirect transaction, which fetches the next indirect folder's
                            // information. The handler for that step must decide when no folders
                            // remain.
                            if (_nProcessingIndirectTxIdx >= _vfeitTxInfo.Length)
                            {
                                _esCurrentState = ExportState.GetIndirectFoldersTxInfo;
                            }
                        }
                        break;

                    // No state change happens here. The prepare handler sets the write state
                    // itself and queues its own command.
                    case ExportFolderCommandType.PrepareChangeSetForExportFile:
                        PrepareChangeSetForExportFileParam p = (PrepareChangeSetForExportFileParam)ec.Result.ReturnVal;
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_PrepareChangeSetForExportFile(this.ProcessResults_PrepareChangeSetForExportFile), ec, p);
                        }
                        else
                        {
                            ret = this.ProcessResults_PrepareChangeSetForExportFile(ec, p);
                        }
                        break;

                    // The write handler sets the state and advances _nProcessingTxIdx itself on
                    // SuccessContinue.
                    case ExportFolderCommandType.WriteChangeSetToExportFile:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_WriteChangeSetToExportFile(this.ProcessResults_WriteChangeSetToExportFile), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_WriteChangeSetToExportFile(ec);
                        }
                        break;

                    case ExportFolderCommandType.WriteTempLblToExportFile:
                        if (InvokeRequired)
                        {
                            ret = (ThreadResult.ProcessResultsReturnCode)Invoke(new Delegate_ProcessResults_WriteTempLblToExportFile(this.ProcessResults_WriteTempLblToExportFile), ec);
                        }
                        else
                        {
                            ret = this.ProcessResults_WriteTempLblToExportFile(ec);
                        }

                        // Success is accepted here as well as Success_QueueNextCommand, and a null
                        // ReturnVal ends the export. This repeats the handler's own check, so it
                        // holds even if the handler's return value changes.
                        if (ret == ThreadResult.ProcessResultsReturnCode.Success ||
                            ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
                        {
                            if (ec.Result.ReturnVal == null)
                            {
                                _esCurrentState = ExportState.Complete;
                            }
                        }
                        break;

                }
            }
            catch (Exception exc)
            {
                SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "An exception occurred in ProcessResults() for Command: " + ec.Type.ToString() + frmMain.GetExceptionMessage(exc), exc);
                MessageBox.Show(this, "An exception occurred processing the results for an Export command - " + ec.Type.ToString() + ".  The export cannot continue. " + exc.Message, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                ret = ThreadResult.ProcessResultsReturnCode.Failure;
            }

            // The next command is built from _esCurrentState. Every case above must therefore set
            // the state before this point. A case that leaves the state as it was will re-queue
            // the same step.
            if (ret == ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand)
            {
                try
                {
                    if (InvokeRequired)
                    {
                        Invoke(new Delegate_QueueExportCommand(this.QueueExportCommand));
                    }
                    else
                    {
                        this.QueueExportCommand();
                    }
                }
                catch (Exception exc)
                {
                    SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "An exception occurred in QueueExportCommand() for " + GetExportStateString(_esCurrentState) + ".  Exception: " + frmMain.GetExceptionMessage(exc), exc);
                    MessageBox.Show(this, "An exception occurred queuing the next command " + GetExportStateString(_esCurrentState) + ": [" + exc.Message + "].  The export cannot continue.", VaultFolderExportImportDefines.FOLER_EXPORT_ERROR, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    ret = ThreadResult.ProcessResultsReturnCode.Failure;
                }
            }

            // Both Success and Success_QueueNextCommand leave the form open. Success is used when
            // a handler has already queued its own command. Anything else marks the error state
            // before closing, so closing code can tell a failed export from a finished one.
            if (ret != ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand && ret != ThreadResult.ProcessResultsReturnCode.Success)
            {
                _esCurrentState = ExportState.ErrorOccurred;
                if (InvokeRequired)
                {
                    Invoke(new Delegate_Close(this.Close));
                }
                else
                {
                    this.Close();
                }
            }

            SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, MethodBase.GetCurrentMethod().Name));
        }
    }
}
