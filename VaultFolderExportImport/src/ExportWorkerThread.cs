using System;
using System.IO;
using System.Net;
using System.Threading;
using System.Collections;
using System.Collections.Specialized;

using VaultLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using C = VaultClientOperationsLib;

namespace VaultFolderExportImport
{
	internal class ExportWorkerThread
	{
		public ExportWorkerThread(VaultClientOperationsLib.ClientInstance ci, string strExportFolderPath)
		{
			_ci					= ci;
			_strExportFolderPath = strExportFolderPath;
		}

		public Mutex ThreadShutdownMutex			{ get{ return _mutexShutdownComplete; }}

		/// <summary>
		/// Sets Exiting unconditionally, even from Paused, and pulses the queue so a worker blocked
		/// in Monitor.Wait wakes up and sees the new state.
		/// </summary>
		public void SignalExitThreadProc()
		{
			lock (_otsLock)
			{
				_wtsState = ThreadState.WorkerThreadState.Exiting; 
			}

			lock (_q.SyncRoot)
			{
				Monitor.PulseAll(_q.SyncRoot);
			}
		}

		/// <summary>
		/// Only Running becomes Paused, so a pause can never undo Exiting.
		/// </summary>
		public void SignalPauseThreadProc()
		{
			lock (_otsLock)
			{
				if ( _wtsState == ThreadState.WorkerThreadState.Running )
					_wtsState = ThreadState.WorkerThreadState.Paused;
			}

			lock (_q.SyncRoot)
			{
				Monitor.PulseAll(_q.SyncRoot);
			}
		}

		/// <summary>
		/// Only Paused returns to Running. The pulse is sent after _otsLock is released, since the
		/// worker polls the state lock while it holds the queue lock inside a command.
		/// </summary>
		public void SignalRunningThreadProc()
		{
			lock (_otsLock)
			{
				if ( _wtsState == ThreadState.WorkerThreadState.Paused )
				{
					_wtsState = ThreadState.WorkerThreadState.Running; 
				}
			}

			lock (_q.SyncRoot)
			{
				Monitor.PulseAll(_q.SyncRoot);
			}
		}

		/// <summary>
		/// Polls every 100 ms while Paused and returns Running or Exiting. This blocks the worker
		/// thread, which still holds the queue lock when called from a command.
		/// </summary>
		private ThreadState.WorkerThreadState GetCurrentThreadStateWithYieldForPause()
		{
			ThreadState.WorkerThreadState ret;

			do
			{
				ret = GetCurrentThreadState();
				if ( ret == ThreadState.WorkerThreadState.Paused )
					Thread.Sleep(100);
			} while ( ret == ThreadState.WorkerThreadState.Paused );

			return ret;
		}

		/// <summary>
		/// Closes any previous stream and response before opening a new one on the same download
		/// token. Close failures are swallowed so a dead connection cannot block the reopen. Both
		/// ref parameters are replaced on return.
		/// </summary>
		private void GetDownloadFileStreamForDelta(long		nTxID,
												   string	strDownloadToken,
												   ref HttpWebResponse	httpResponse,
												   ref Stream	httpStream)
		{
			// Make sure file stream is closed as well as net response
			try
			{
				if ( httpStream != null )
					httpStream.Close();
			}
			catch
			{
			}

			try
			{
				if ( httpResponse != null )
					httpResponse.Close();
			}
			catch
			{
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("Creating file download stream for TxID {0}", nTxID));
			httpResponse = _ci.Connection.GetDownloadFileStream(strDownloadToken, true);
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("File download stream created for TxID {0}", nTxID));
			httpStream = httpResponse.GetResponseStream();
		}

		private enum ReadDeltaFromStreamStatusCode : int
		{
			Success				= 0,
			Failure				= 1,
			FailNewStreamRequired = 2,
			FailCRCCheck		= 4
		};

		/// <summary>
		/// Copies one file's content from the shared download stream into the export file, then
		/// reads and checks the trailing server CRC. Items must be read in the same order as the
		/// requests given to BeginDownloadFiles, because they share one sequential stream.
		/// Exceptions are caught and returned through e with status Failure.
		/// </summary>
		private ReadDeltaFromStreamStatusCode ReadDeltaFromStream(
												Stream				httpStream,
												BinaryWriter		bw,
												string				strFileName,
												long				nObjVerID,
												long				nBytesExpected,
												long				nChangeSetItemDeltaLength,
												long				nDeltaLengthStreamPos,
												out Exception		e)
		{
			string	strPath				= string.Empty;
			long	nBytesTransferred	= 0;
			long	nFinalFilePostition = 0;
			uint	vaultServerCRC		= 0;
			uint	nCalcCRC			= 0;
			int		nVaultServerCRCBytes= System.Runtime.InteropServices.Marshal.SizeOf(vaultServerCRC);

			byte[] crcBuffer		= new byte[nVaultServerCRCBytes];

			e = null; 

			ReadDeltaFromStreamStatusCode ret = ReadDeltaFromStreamStatusCode.Failure;
			try
			{
				// Returns the "real" length of the delta, not what ChangeSetItems have.  We may
				// need to fix this in the future -- the ChangeSetItems show this delta length
				// of some files (usually files with a ton of unknown cross-linked items) to be
				// longer than what the network returned.  This appears to be an error in the ChangeSet.
				// The log output has been placed in GetInfoForFolderExport... but mainly this is here
				// because I figured we might need this info later.
				if ( _ci.Connection.ReadDownloadFileFromStream(
												httpStream,
												bw.BaseStream,
												out strPath,
												nBytesExpected,
												ref nBytesTransferred,
												null,
												true,
												out nCalcCRC) )
				{
					// Read the file's size, localpath and the CRC
					int	nBytesReadSoFar		= 0;
					int	nBytesRead			= nVaultServerCRCBytes;
					int nReadReturn			= -1;

					// Since the CRC is the last value written... we don't have a choice but
					// to loop through the bytes.
					do
					{
						nReadReturn = httpStream.Read(crcBuffer, nBytesReadSoFar, nBytesRead);
						nBytesReadSoFar += nReadReturn;
						nBytesRead -= nReadReturn;
					} while ( nReadReturn > 0 && nBytesRead > 0 );

					// A short read only logs. The missing bytes stay zero in crcBuffer, so the CRC
					// comparison below is what ends up failing the item.
					if ( nBytesRead > 0 )
					{
						SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Reading Delta From Stream: Server CRC value was missing from download stream.");
					}

					vaultServerCRC = BitConverter.ToUInt32(crcBuffer, 0);
					SimpleLogger.Log.WriteLine(	VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
												"Reading Delta From Stream: Server CRC = " + vaultServerCRC.ToString() +
												" nCalcCRC = " + nCalcCRC.ToString());

					// Determine if we need to swap out the length values.  If the downloaded file's
					// length doesn't match the ChangeSetItem length we need to swap the actual
					// length of the file (which, of course, we can't know until a download has
					// completed) with the length the ChangeSetItem has.
					if ( (nBytesExpected != nBytesTransferred) ||
						 (nBytesTransferred != nChangeSetItemDeltaLength) )
					{
						if ( nDeltaLengthStreamPos > 0 )
						{
							// Back-patches the length field written earlier by WriteVersion2 at
							// nDeltaLengthStreamPos, then seeks back to the end so the CRC is
							// appended after the content. A position of 0 or less means no length
							// slot was recorded, and nothing is patched.
							nFinalFilePostition = bw.BaseStream.Position;

							bw.BaseStream.Seek(nDeltaLengthStreamPos, SeekOrigin.Begin);
							bw.Write(nBytesTransferred);
							bw.BaseStream.Seek(nFinalFilePostition, SeekOrigin.Begin);

							SimpleLogger.Log.WriteLine(	VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
														"Reading Delta From Stream: Orig Pos = " + nFinalFilePostition.ToString() +
														" Base Stream Pos = " + bw.BaseStream.Position.ToString() );
						}
					}

					// Continue with checking the CRC values and processing the next ChangeSetItem.
					// This will appropriately abort the process as needed.
					if ( vaultServerCRC == nCalcCRC )
					{
						// The server CRC is written only when it matches, so each content block in
						// the export file ends with a verified 4-byte CRC. On mismatch nothing
						// follows the content, and the caller aborts the export.
						bw.Write(vaultServerCRC);
						ret = ReadDeltaFromStreamStatusCode.Success;
					}
					else
					{
						SimpleLogger.Log.WriteLine(null, 
							VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
							"File, {0} (ObjVerID: {1}) encountered a problem with the cyclical redundancy check (CRC) of the pysical network transfer ({2}).  It did not match the CRC as calculated by the Vault server ({3}).  It is possible an error occurred in the network stream.  The export cannot continue.",
							strFileName, nObjVerID, nCalcCRC, vaultServerCRC);

						ret = ReadDeltaFromStreamStatusCode.FailCRCCheck;
					}
				}
				else
				{
					// ReadDownloadFileFromStream returning false is treated as a broken stream.
					// The caller reopens the download stream and retries this one item once.
					ret = ReadDeltaFromStreamStatusCode.FailNewStreamRequired;
				}
			}
			catch ( Exception exc )
			{
				e = exc;

				SimpleLogger.Log.WriteLine(null, 
					VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX +
					"File, {0} (ObjVerID: {1}) encountered an exception with the pysical network transfer.  It is possible an error occurred in the network stream.  Exception: {2}.  The export cannot continue.",
					strFileName, nObjVerID, frmMain.GetExceptionMessage(e));
			}

			return ret;
		}

		public void QueueExportCommand(ExportWorkerThreadItem item)
		{
			lock ( _q.SyncRoot )
			{
				_q.Enqueue(item);
				Monitor.PulseAll(_q.SyncRoot);
			}
		}

		public ThreadState.WorkerThreadState GetCurrentThreadState()
		{
			ThreadState.WorkerThreadState ret;

			lock ( _otsLock )
			{
				ret = _wtsState;
			}

			return ret;
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void CompletedCommandResults(IAsyncResult ar)
		{
			CompletedExportCommandAsyncDelegate ced = (CompletedExportCommandAsyncDelegate)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
			ced.EndInvoke(ar);
		}

		private ExportCommandResult GetVaultServerInfo()
		{
			int			retCode	= 1;
			Exception	retEx	= null;
			string		strRSAKey = string.Empty;

			try
			{
				_ci.Connection.GetRSAKey(ref strRSAKey);

				retCode = 0;
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered retrieving the Vault Server Information.", e);
			}

			return new ExportCommandResult(retCode, strRSAKey, retEx);
		}

		private ExportCommandResult GetFolderDeletedList(string strFolderPath)
		{
			int								retCode	= 1;
			Exception						retEx	= null;
			VaultDeletedObject[]			deleteds = null;

			try
			{
				// A null or empty path succeeds with a null list rather than querying the server.
				if ( strFolderPath != null && strFolderPath.Length > 0 )
					deleteds = _ci.ListDeletedObjects(strFolderPath, false);

				retCode = 0;
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered retrieving the Deleted List of " + strFolderPath, e);
			}

			return new ExportCommandResult(retCode, deleteds, retEx);
		}

		private ExportCommandResult GetFolderTxInfo(GetFolderTxInfoParam ti)
		{
			int								retCode	= 1;
			Exception						retEx	= null;
			long[]							nActualTxs = null;
			VaultFolderExportTxInfo[]		txInfo = null;
			HybridDictionary				indirectFolderIDs = null;

			try
			{
				_ci.GetInfoForFolderExport(ti.RepID, ti.TxIDCeiling, ti.ObjID, ti.GetDeletedItems, out nActualTxs, out txInfo, out indirectFolderIDs);

				retCode = 0;
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered retrieving the Folder Transaction information for " + (_strExportFolderPath != null ? _strExportFolderPath : "Unknown folder"), e);
			}

			return new ExportCommandResult(retCode, new object[] {nActualTxs, txInfo, indirectFolderIDs}, retEx);
		}

		private ExportCommandResult BeginFolderLabelInfo(BeginFolderLabelInfoParam blip)
		{
			int			retCode		= 1;
			Exception	retEx		= null;
			long		nLabelCount = 0;
			long		nPageSize	= 0;
			string		strToken	= null;

			try
			{
				_ci.BeginLabelQueryForFolderExport(blip.LabelTreeType,
													blip.LabeledFolder.FullPath,
													blip.LabeledFolder.ID,
													true,
													false,
													true,
													true,
													-1,
													out nLabelCount,
													out nPageSize,
													out strToken );

				retCode = 0;
			}
			catch ( Exception e )
			{
				// Clears the token on failure so callers do not page or end a query that was never
				// begun.
				nPageSize	= 0;
				strToken	= null;

				retEx = new ApplicationException("An exception was encountered searching for all the labels applied to " + (_strExportFolderPath != null ? _strExportFolderPath : "Unknown folder"), e);
			}

			return new ExportCommandResult(retCode, new object[] {strToken, nPageSize}, retEx);
		}

		private ExportCommandResult GetFolderLabelInfo(string strToken, long nBeg, long nEnd)
		{
			int						retCode	= 1;
			Exception				retEx	= null;
			VaultLabelItemX[]		pagedItems = null;

			// A range with nBeg greater than nEnd is an empty page and succeeds with null items.
			if ( nBeg <= nEnd )
			{
				try
				{
					_ci.GetLabelQueryItems_Recursive(strToken, nBeg, nEnd, out pagedItems);

					retCode = 0;
				}
				catch ( Exception e )
				{
					retEx = new ApplicationException("An exception was encountered retrieving the label information for " + (_strExportFolderPath != null ? _strExportFolderPath : "Unknown folder") + " with " + strToken, e);
				}
			}
			else
			{
				retCode = 0;
			}

			return new ExportCommandResult(retCode, pagedItems, retEx);
		}

		private ExportCommandResult EndFolderLabelInfo(string strToken)
		{
			Exception		retEx	= null;
			int				retCode	= 1;

			try
			{	
				_ci.EndLabelQuery(strToken);

				retCode = 0;
			}	
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered closing the label query for " + (_strExportFolderPath != null ? _strExportFolderPath : "Unknown folder") + " with " + strToken, e);
			}

			return new ExportCommandResult(retCode, null, retEx);
		}

		/// <summary>
		/// Updates the server-side tree structure up to nLastTxID from the repository's current
		/// RevID. A nLastTxID equal to RevID needs no work and succeeds. Zero or negative fails
		/// without throwing.
		/// </summary>
		private ExportCommandResult SyncTreeToLastRevision(VaultClientRepository vcrRep, long nLastTxID)
		{
			int							retCode	= 1;
			Exception					retEx	= null;
			VaultRepositoryDelta		repDelta = null;

			try
			{
				// Rather than sync tree using DoRepositoryOperation() here we will manually
				// synchronize the delta (forces a sync to rev) using just the Connection object.
				// This avoids a lot of code paths that end up going through procedures that
				// would break what we are trying to do here.
				if ( nLastTxID > 0 && nLastTxID != vcrRep.RevID )
				{
					VaultDateTime clientResponse = VaultDate.EmptyDate();

					this._ci.Connection.GetRepositoryStructure(
							this._ci.ActiveRepositoryID, 
							vcrRep.RevID, 
							nLastTxID, 
							out nLastTxID, 
							this._ci.TreeCache.LastStructureGetTime, 
							out clientResponse, 
							out repDelta);

					this._ci.TreeCache.LastStructureGetTime = clientResponse;
					retCode = 0;
				}
				else if ( nLastTxID == vcrRep.RevID )
				{
					retCode = 0;
				}
				else
				{
					retEx = new ApplicationException("Folder Export failed to syncrhonize the current repository to the last known transaction of the folder.  Last Tx: " + nLastTxID.ToString() + "  Repository Tx: " + vcrRep.RevID.ToString());
				}
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("Folder Export failed to syncrhonize the current repository to the last known transaction of the folder.  Last Tx: " + nLastTxID.ToString() + "  Repository Tx: " + vcrRep.RevID.ToString(), e);
			}

			return new ExportCommandResult(retCode, repDelta, retEx);
		}
		
		private ExportCommandResult ProcessTransaction(string strProcessMsgType, long nTxID, long nPrevTxID)
		{
			int							retCode	= 1;
			Exception					retEx	= null;
			VaultTxDetail				txDetail = null;
			VaultRepositoryDelta		repDelta = null;

			try
			{
				// Prepare to copy file versions
				txDetail = _ci.GetTxDetailForFolderExport(nTxID);

				// Need a repository delta so it can be used to write out the tree to the export file; calling GetRepositoryStructure every time
				// is EXTREMELY slow (100x over what it was, this will enable it to be what it was).
				_ci.GetRepositoryDeltaForFolderExport(this._ci.ActiveRepositoryID, nTxID, nPrevTxID, out repDelta);
				retCode = 0;
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered retrieving the " + strProcessMsgType + " for " + (_strExportFolderPath != null ? _strExportFolderPath : "Unknown folder") + ".  Tx: " + nTxID.ToString() + " Previous Tx: " + nPrevTxID.ToString(), e);
			}

			return new ExportCommandResult(retCode, new object[] {txDetail, repDelta}, retEx);
		}

		private ExportCommandResult GetIndirectFoldersTxInfo(GetIndirectFoldersTxInfoParam iftip)
		{
			int								retCode	= 1;
			Exception						retEx	= null;
			VaultFolderExportTxInfo[]		txInfo	= null;
			VaultClientRepository			repWorking = null;
			HybridDictionary				addedObjects = null;

			try
			{
				long i = 0;
				long[] folderIDs = new long[iftip.FolderObjIDs.Count];

				foreach (DictionaryEntry d in iftip.FolderObjIDs)
				{
					folderIDs[i++] = (long) d.Value;
				}

				this._ci.GetInfoForIndirectFoldersExport(	this._ci.ActiveRepositoryID,
															iftip.TxIDCeiling,
															folderIDs,
															out txInfo,
															out addedObjects);

				// Rather than sync tree using DoRepositoryOperation() here we will manually
				// synchronize the delta (forces a sync to rev) using just the Connection object.
				// This avoids a lot of code paths that end up going through procedures that
				// would break what we are trying to do here.

				// "Clone" the repository as we might need to make some changes to it before
				// the export is completed.
				repWorking = iftip.RealRepository.Clone();

				// Assumes txInfo is non-empty and ordered, using the last entry as the target
				// revision. The clone, not the caller's repository, is advanced to it.
				long nLastTxID = txInfo[txInfo.Length-1].TxID;

				try
				{
					if ( nLastTxID > 0 && nLastTxID != repWorking.RevID )
					{
						VaultRepositoryDelta		repDeltaForTx = null;
						VaultDateTime				clientResponse = VaultDate.EmptyDate();

						this._ci.Connection.GetRepositoryStructure(
												this._ci.ActiveRepositoryID, 
												repWorking.RevID, 
												nLastTxID, 
												out nLastTxID, 
												this._ci.TreeCache.LastStructureGetTime, 
												out clientResponse, 
												out repDeltaForTx);

						this._ci.TreeCache.LastStructureGetTime = clientResponse;
						repWorking.Update(repDeltaForTx, null);
						retCode = 0;
					}
					else if ( nLastTxID == repWorking.RevID )
					{
						retCode = 0;
					}
					else
					{
						retEx = new ApplicationException("Folder Export failed to syncrhonize the current repository to the last known transaction of the folder.  Last Tx: " + nLastTxID.ToString() + "  Repository Tx: " + repWorking.RevID.ToString());
					}
				}
				catch ( Exception synce )
				{
					retEx = new ApplicationException("Folder Export failed to syncrhonize the current repository to the last known transaction of the folder.  Last Tx: " + nLastTxID.ToString() + ((repWorking != null) ? ("  Repository Tx: " + repWorking.RevID.ToString()) : string.Empty), synce);
				}
			}
			catch ( Exception e )
			{
				retEx = new ApplicationException("An exception was encountered retrieving the Indirect Folder Transaction information.", e);
			}

			return new ExportCommandResult(retCode, new object[] {repWorking, txInfo, addedObjects}, retEx);
		}

		/// <summary>
		/// Builds one VaultRequestGetFile per added or modified file. Adds use base 0, so the full
		/// file comes back, and modifications download a delta from BaseObjVerID. It also records
		/// each item's download length. Requests are matched back to items by the "base-target"
		/// ObjVerID key. Duplicate keys keep only the last item, and that item alone gets a
		/// DeltaLength. A null transaction, or one with no file items, succeeds with no token.
		/// </summary>
		private ExportCommandResult PrepareChangeSetForExportFile(ChangeSet_Transaction csTx)
		{
			int							retCode		= 1;
			Exception					retEx		= null;
			VaultRequestGetFile[]		getFileReqs = null;
			string						downloadToken = string.Empty;

			if ( csTx != null )
			{
				ArrayList				getFileReqsArray		= new ArrayList();
				ChangeSetItem_AddFile_ImpExp	afileItem;
				ChangeSetItem_Modified_ImpExp	mfileItem;
				VaultRequestGetFile		reqGetFile;
				HybridDictionary		itemReqs				= new HybridDictionary();

				for ( int i = 0; i < csTx.Count; ++i )
				{
					ChangeSetItem csItem = csTx[i];

					if ( csItem is ChangeSetItem_AddFile_ImpExp )
					{
						afileItem = (ChangeSetItem_AddFile_ImpExp) csItem;

						reqGetFile = new VaultRequestGetFile();
						reqGetFile.ItemPath = afileItem.RepositoryPath;
						reqGetFile.BaseObjVerID = 0;
						reqGetFile.TargetObjVerID = afileItem.FileObjVerID;
						reqGetFile.ObjID = afileItem.FileID;
						reqGetFile.Version = afileItem.Version;

						getFileReqsArray.Add(reqGetFile);

						// For example, a new file with target ObjVerID 57 becomes key "0-57".
						// Modify requests use their real base, so they do not collide with adds of
						// the same target.
						itemReqs[reqGetFile.BaseObjVerID.ToString() + "-" + reqGetFile.TargetObjVerID.ToString()] = afileItem;
					}
					else if ( csItem is ChangeSetItem_Modified_ImpExp )
					{
						mfileItem = (ChangeSetItem_Modified_ImpExp) csItem;

						reqGetFile = new VaultRequestGetFile();
						reqGetFile.ItemPath = mfileItem.RepositoryPath;
						reqGetFile.BaseObjVerID = mfileItem.BaseObjVerID;
						reqGetFile.TargetObjVerID = mfileItem.FileObjVerID;
						reqGetFile.ObjID = mfileItem.FileID;
						reqGetFile.Version = mfileItem.Version;

						getFileReqsArray.Add(reqGetFile);

						itemReqs[reqGetFile.BaseObjVerID.ToString() + "-" + reqGetFile.TargetObjVerID.ToString()] = mfileItem;
					}
				}

				// Crude on/off with pausing... ideally, we need to pause more inline with the writing
				// of the ChangeSet to the file
				if ( GetCurrentThreadStateWithYieldForPause() == ThreadState.WorkerThreadState.Running )
				{
					if ( getFileReqsArray.Count > 0 )
					{
						getFileReqs = (VaultRequestGetFile[]) getFileReqsArray.ToArray(typeof(VaultRequestGetFile));

						try
						{
							_ci.Connection.BeginDownloadFiles(	_ci.ActiveRepositoryID,
																ref getFileReqs,
																ref downloadToken);

							retCode = 0;

							// Success... now get the required file information
							foreach ( VaultRequestGetFile vcrgf in getFileReqs )
							{
								// Make sure the item downloaded okay
								if ( vcrgf != null && vcrgf.Response != null && vcrgf.Response.Status == 1590 )
								{
									VaultResponseGetFile		respGetFile = (VaultResponseGetFile) vcrgf.Response;
									C.ChangeSetItem	matchingChangeSetItem = (C.ChangeSetItem) itemReqs[vcrgf.BaseObjVerID.ToString() + "-" + vcrgf.TargetObjVerID.ToString()];

									// Length of download will either be the file's length or the delta's length
									if ( matchingChangeSetItem is ChangeSetItem_AddFile_ImpExp )
									{
										afileItem = (ChangeSetItem_AddFile_ImpExp) matchingChangeSetItem;

										// A positive delta length means the server sends a delta,
										// otherwise the whole file, so DeltaLength always holds
										// the byte count that will come down the stream.
										afileItem.DeltaLength = (respGetFile.DeltaFileInfoIDLength > 0) ? respGetFile.DeltaFileInfoIDLength :
																																respGetFile.FileLength;
									}
									else
									{
										mfileItem = (ChangeSetItem_Modified_ImpExp) matchingChangeSetItem;

										mfileItem.DeltaLength = (respGetFile.DeltaFileInfoIDLength > 0) ? respGetFile.DeltaFileInfoIDLength :
																																respGetFile.FileLength;
									}
								}
								else
								{
									retEx = new ApplicationException("An error was encountered determining file downloads for Tx: " + csTx.TxID.ToString() + " on " + csTx.BeginTx.ToString());
									retCode = 1;
									break;
								}
							}

						}
						catch ( Exception exc )
						{
							retEx = new ApplicationException("An error was encountered determining file downloads for Tx: " + csTx.TxID.ToString() + " on " + csTx.BeginTx.ToString(), exc);
						}
					}
					else
						retCode = 0;
				}
				else
					retCode = 1;
			}
			else
				retCode = 0;

			return new ExportCommandResult(retCode, new PrepareChangeSetForExportFileParam(csTx, getFileReqs, downloadToken), retEx);
		}

		/// <summary>
		/// Writes one transaction: the header, then each item's type code followed by its data. For
		/// file items that data includes content from the download stream. Any non-Success RetCode
		/// stops the loop, which can leave a partially written transaction in the file. The stream,
		/// the response and the server-side download are always closed in finally.
		/// </summary>
		private ExportCommandResult WriteChangeSetToExportFile(WriteChangeSetToExportFileParam p)
		{
			Exception						retEx		= null;
			Stream							httpStream	= null;
			HttpWebResponse					httpResponse = null;

			p.RetCode = WriteChangeSetToExportFileStatusCode.Success;

			try
			{
				ExportWorkerThread.ReadDeltaFromStreamStatusCode nDFResult =
									ExportWorkerThread.ReadDeltaFromStreamStatusCode.Failure;
				BinaryWriter					bw			   = p.ExportFileBinaryReaderWriter.GetBinaryWriter();
				Exception						exDelta		   = null;

				// A download stream is opened only when PrepareChangeSetForExportFile produced
				// requests. Without one, httpStream stays null for every file item.
				if ( p.GetFileRequests != null && p.GetFileRequests.Length > 0 )
				{
					GetDownloadFileStreamForDelta(p.Tx.TxID, p.DownloadToken, ref httpResponse, ref httpStream);
				}

				// find all CopyBranch items (when submitting from a shadow folder the copy branch item is the first user action...
				// regardless of this item being created when you create a folder w/in a shadow folder).
				System.Collections.Generic.List<C.ChangeSetItem> copyBranches = null;

				foreach (ChangeSetItem csItem in p.Tx)
				{
					if ((csItem is ChangeSetItem_CopyBranch) ||
						(csItem is ChangeSetItem_CopyBranch_ImpExp) ||
						(csItem is ChangeSetItem_ShareBranch) ||
						(csItem is ChangeSetItem_ShareBranch_ImpExp))
					{
						if (copyBranches == null)
							copyBranches = new System.Collections.Generic.List<C.ChangeSetItem>();

						copyBranches.Add(csItem);
					}
				}
					
				// If the change set contains a CopyBranch item at the folder level, we'll assume
				// that the 1st item or the next several sequential items are part of the branch.  If we find an item
				// further down in the change set that is absolutely an ancestor of the copy branch
				// item, we will remove the affected item from the change set.  This can create an  
				// issue if someone adds a file outside of the shadow path at the same time, but 
				// the single export transaction will export that as well (even though it wasn't 
				// part of the original commit process).  We will log the exposure; however, since
				// submits are nearly atomic it is doubtful this will ever be a problem.  We see this
				// issue when we branch a new folder from within a shadow folder.
				if ((copyBranches != null) && (copyBranches.Count < p.Tx.Count))
				{
					// Any items beneath the copy branch item may be orphans... they were copied
					// into the tx because the ChangeSetItem_CopyBranch* was found at the same time
					// their files/folder was added.
					System.Collections.Generic.List<C.ChangeSetItem> orphans = new System.Collections.Generic.List<C.ChangeSetItem>();

					foreach (C.ChangeSetItem cbi in copyBranches)
					{
						// The transaction is only read here, and the removals happen after the
						// inner foreach, so the collection is not changed while it is being
						// enumerated.
						foreach (C.ChangeSetItem csItem in p.Tx)
						{
							// Ignore any change set items that match the ChangeSetItem_CopyBranch type
							if ((csItem != cbi) &&
								RepositoryPath.IsAncestorOf(cbi.DisplayRepositoryPath, csItem.DisplayRepositoryPath))
							{
								orphans.Add(csItem);
							}
						}
	
						// The copy branch item might result in more than one orphan.  All orphans found must
						// be removed for this tx.
						if (orphans.Count > 0)
						{
							foreach (C.ChangeSetItem csItem in orphans)
							{
								p.Tx.Remove(csItem);
							}

							orphans.Clear();
						}
					}
				}

				// Write out the ChangeSet's basic info (we operate on this info when importing)
				p.Tx.WriteImportExport(bw, false);

				// Write out all items within the ChangSet.
				for ( int curCT = 0; curCT < p.Tx.Count; ++curCT )
				{
					// Make sure we should continue
					if ( GetCurrentThreadStateWithYieldForPause() == ThreadState.WorkerThreadState.Exiting )
					{
						p.RetCode = WriteChangeSetToExportFileStatusCode.FailThreadAborted;
						break;
					}

					ChangeSetItem			changeSetItem = p.Tx[curCT];

					// The type code precedes every item so the importer can pick the reader. File
					// items write their own data plus content and then continue, skipping the
					// generic WriteVersion2 at the bottom.
					bw.Write((int)changeSetItem.Type);

					if ( changeSetItem is ChangeSetItem_Modified_ImpExp )
					{
						ChangeSetItem_Modified_ImpExp mod = (ChangeSetItem_Modified_ImpExp) changeSetItem;

						mod.WriteVersion2(bw);

						nDFResult = ReadDeltaFromStream(
													httpStream,
													bw,
													mod.DisplayRepositoryPath,
													mod.ObjVerID,
													mod.DeltaLength,
													mod.DeltaLength,
													mod.DeltaLengthStreamPos,
													out exDelta);

						// Sometimes the stream opened above goes belly up, we will close and
						// re-open it then try this same file one more time.
						if ( nDFResult == ExportWorkerThread.ReadDeltaFromStreamStatusCode.FailNewStreamRequired )
						{
							SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
								"Writing ChangeSet to Export File: ChangeSetItem_Modified_ImpExp for 2nd attempt " +
								mod.DisplayRepositoryPath + "(" + mod.ObjID.ToString() + ") DeltaLen = " +
								mod.DeltaLength.ToString() + " DeltaLenStreamPos = " + mod.DeltaLengthStreamPos.ToString());

							GetDownloadFileStreamForDelta(p.Tx.TxID, p.DownloadToken, ref httpResponse, ref httpStream);

							nDFResult = ReadDeltaFromStream(
								httpStream,
								bw,
								mod.DisplayRepositoryPath,
								mod.ObjVerID,
								mod.DeltaLength,
								mod.DeltaLength,
								mod.DeltaLengthStreamPos,
								out exDelta);
						}

						if ( nDFResult != ExportWorkerThread.ReadDeltaFromStreamStatusCode.Success )
						{
							retEx = exDelta;

							if ( nDFResult == ExportWorkerThread.ReadDeltaFromStreamStatusCode.FailCRCCheck )
								p.RetCode = WriteChangeSetToExportFileStatusCode.FailCRCFromDeltaDownload;
							else
								p.RetCode = WriteChangeSetToExportFileStatusCode.Failure;

							break;
						}

						continue;
					}
					else if ( changeSetItem is ChangeSetItem_AddFile_ImpExp )
					{
						ChangeSetItem_AddFile_ImpExp add = (ChangeSetItem_AddFile_ImpExp) changeSetItem;

						add.WriteVersion2(bw);

						nDFResult = ReadDeltaFromStream(
													httpStream,
													bw,
													add.DisplayRepositoryPath, 
													add.FileObjVerID,
													add.FileLength,
													add.DeltaLength, 
													add.DeltaLengthStreamPos,
													out exDelta);

						// Sometimes the stream opened above goes belly up, we will close and
						// re-open it then try this same file one more time.
						if ( nDFResult == ExportWorkerThread.ReadDeltaFromStreamStatusCode.FailNewStreamRequired )
						{
							SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
								"Writing ChangeSet to Export File: ChangeSetItem_AddFile_ImpExp for 2nd attempt " +
								add.DisplayRepositoryPath + "(" + add.ObjID.ToString() + ") DeltaLen = " +
								add.DeltaLength.ToString() + " DeltaLenStreamPos = " + add.DeltaLengthStreamPos.ToString());

							GetDownloadFileStreamForDelta(p.Tx.TxID, p.DownloadToken, ref httpResponse, ref httpStream);

							nDFResult = ReadDeltaFromStream(
								httpStream,
								bw,
								add.DisplayRepositoryPath, 
								add.FileObjVerID,
								add.FileLength,
								add.DeltaLength, 
								add.DeltaLengthStreamPos,
								out exDelta);
						}

						if ( nDFResult != ExportWorkerThread.ReadDeltaFromStreamStatusCode.Success )
						{
							retEx = exDelta;

							if ( nDFResult == ExportWorkerThread.ReadDeltaFromStreamStatusCode.FailCRCCheck )
								p.RetCode = WriteChangeSetToExportFileStatusCode.FailCRCFromDeltaDownload;
							else
								p.RetCode = WriteChangeSetToExportFileStatusCode.Failure;

							break;
						}

						continue;
					}
					else if ( changeSetItem is ChangeSetItem_CopyBranch_ImpExp )
					{
						ChangeSetItem_CopyBranch_ImpExp branch = (ChangeSetItem_CopyBranch_ImpExp) changeSetItem;

						// Maps the base object's version to the transaction it came from in the
						// export, keyed as ObjectOriginalTxIDs[objID][version]. An entry of 0
						// fails the export. A missing key throws or casts null, which ends up in
						// the catch as Failure.
						branch.OrigTxID = (long) ((SortedList) p.ObjectOriginalTxIDs[branch.BaseObjID])[branch.BaseVersion];

						if ( branch.OrigTxID == 0 )
						{
							p.RetCode = WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentCopyBranch;
							SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Invalid Tx ID for a copy branch dependency on : " + frmMain.GetTransactionAsString(p.Tx) + ".  The export cannot continue.");
						}
					}
					else if ( changeSetItem is ChangeSetItem_Pin_ImpExp )
					{
						ChangeSetItem_Pin_ImpExp pin = (ChangeSetItem_Pin_ImpExp) changeSetItem;

						pin.OrigTxID = (long) ((SortedList) p.ObjectOriginalTxIDs[pin.ObjID])[pin.Version];

						if ( pin.OrigTxID == 0 )
						{
							p.RetCode = WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentPin;
							SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Invalid Tx ID for a pin dependency on : " + frmMain.GetTransactionAsString(p.Tx) + ".  The export cannot continue.");
						}
					}
					else if ( changeSetItem is ChangeSetItem_Rollback_ImpExp )
					{
						ChangeSetItem_Rollback_ImpExp rollback = (ChangeSetItem_Rollback_ImpExp) changeSetItem;

						rollback.OrigTxID = (long) ((SortedList) p.ObjectOriginalTxIDs[rollback.ObjID])[rollback.Version];

						if ( rollback.OrigTxID == 0 )
						{
							p.RetCode = WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentRollback;
							SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Invalid Tx ID for a rollback dependency on : " + frmMain.GetTransactionAsString(p.Tx) + ".  The export cannot continue.");
						}
					}
					else if ( changeSetItem is ChangeSetItem_Snapshot_ImpExp )
					{
						ChangeSetItem_Snapshot_ImpExp snap = (ChangeSetItem_Snapshot_ImpExp) changeSetItem;

						snap.OrigTxID = (long) ((SortedList) p.ObjectOriginalTxIDs[snap.BaseObjID])[snap.BaseVersion];

						if ( snap.OrigTxID == 0 )
						{
							p.RetCode = WriteChangeSetToExportFileStatusCode.FailTXIDFromDependentSnapshot;
							SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + "Invalid Tx ID for a snapshot dependency on : " + frmMain.GetTransactionAsString(p.Tx) + ".  The export cannot continue.");
						}
					}

					// Any failures (e.g., Invalid Tx Info for a dependency) is cause to bail out.
					if ( p.RetCode != WriteChangeSetToExportFileStatusCode.Success )
						break;

					changeSetItem.WriteVersion2(bw);
				}
			}
			catch ( Exception e )
			{
				// Keeps any more specific failure code already set, such as a CRC or dependency
				// failure, instead of overwriting it with generic Failure.
				if ( p.RetCode == WriteChangeSetToExportFileStatusCode.Success )
					p.RetCode = WriteChangeSetToExportFileStatusCode.Failure;

				retEx = e;
			}
			finally
			{
				try
				{
					if ( httpStream != null )
						httpStream.Close();
				}
				catch {}

				try
				{
					if ( httpResponse != null )
						httpResponse.Close();
				}
				catch {}

				if ( p.GetFileRequests != null && p.GetFileRequests.Length > 0 )
				{
					try
					{
						SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("Ending download stream for TxID {0}", p.Tx.TxID));
						// Ends the server-side download session even after a failure. Errors are
						// ignored so cleanup never masks the real result.
						_ci.Connection.EndDownloadFiles(p.DownloadToken);
						SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, string.Format("Ended download stream for TxID {0}", p.Tx.TxID));
					}
					catch 
					{
					}
				}
			}

			return new ExportCommandResult(p.RetCode == WriteChangeSetToExportFileStatusCode.Success ? 0 : 1, p, retEx);
		}

		private ExportCommandResult WriteTempLblToExportFile(VaultLabelItemX_ImpExp vlix)
		{
			int			retCode		= 0;
			Exception	retEx		= null;

			// Might want to do some explicit formatting here; this is just a simple pass-through
			// (but done in the worker thread).

			return new ExportCommandResult(retCode, vlix, retEx);
		}

		public void WorkerExportProc()
		{
			ExportWorkerThreadItem headItem = null;

			// Created owned by the worker thread and released only when the loop exits. Another
			// thread waiting on ThreadShutdownMutex therefore waits for shutdown, though it cannot
			// read the property before this line runs.
			_mutexShutdownComplete = new Mutex(true);

			lock ( _otsLock )
			{
				_wtsState = ThreadState.WorkerThreadState.Running; 
			}

			while ( GetCurrentThreadState() != ThreadState.WorkerThreadState.Exiting )
			{
				lock ( _q.SyncRoot )
				{
					if ( _q.Count == 0 )
					{
						// Waits without re-checking in a loop. A pulse from a pause or exit wakes
						// it with an empty queue, which the Count checks below handle.
						Monitor.Wait(_q.SyncRoot);
					}

					if ( _wtsState == ThreadState.WorkerThreadState.Paused )
					{
						// Ugly, but works... we are absolutely guaranteed not to get stuck in Monitor.Wait
						// above since any decent odds are that a SignalRunningThreadProc or SignalExitThreadProc
						// call will occur.
						Thread.Sleep(200);
						continue;
					}

					headItem = null;

					// The queue is also a Synchronized wrapper, and Dequeue on an empty queue
					// throws, so a failed dequeue just yields no item this pass.
					if ( _q.Count > 0 )
					{
						// Can't rely on just the count... other threads can empty the queue
						try
						{
							headItem = (ExportWorkerThreadItem) _q.Dequeue();
						}
						catch
						{
							headItem = null;
						}
					}

					if ( headItem != null )
					{
						switch ( headItem.Cmd.Type )
						{
							case ExportFolderCommandType.Initialize:
								headItem.Cmd.Result = GetVaultServerInfo();
								break;
							case ExportFolderCommandType.GetFolderDeletedList:
								headItem.Cmd.Result = GetFolderDeletedList((string)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.GetInfoForFolderExport:
								headItem.Cmd.Result = GetFolderTxInfo((GetFolderTxInfoParam)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.BeginFolderLabelInfo:
								headItem.Cmd.Result = BeginFolderLabelInfo((BeginFolderLabelInfoParam)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.GetFolderLabelInfo:
							{
								object[] pa = (object[])headItem.Cmd.Param;
								string   strToken = (string)pa[0];
								long     nBeg = (long)pa[1];
								long     nEnd = (long)pa[2];
								headItem.Cmd.Result = GetFolderLabelInfo(strToken,nBeg,nEnd);
							}
								break;
							case ExportFolderCommandType.EndFolderLabelInfo:
							{
								string strToken = (string)((object[])headItem.Cmd.Param)[0];
								headItem.Cmd.Result = EndFolderLabelInfo(strToken);
							}
								break;
							case ExportFolderCommandType.SyncTreeToLastRevision:
							{	
								object[] pa = (object[])headItem.Cmd.Param;
								VaultClientRepository vcr = (VaultClientRepository)pa[0];
								long		 nLastTxID = (long)pa[1];
								headItem.Cmd.Result = SyncTreeToLastRevision(vcr, nLastTxID);
							}
								break;
							case ExportFolderCommandType.ProcessTransaction:
							{
								// Param is {previous TxID, TxID}, and ProcessTransaction takes
								// them in the reverse order.
								long[]		pItemTx = (long[])headItem.Cmd.Param;
								headItem.Cmd.Result = ProcessTransaction("Tx Information",
																		 (long)pItemTx[1],
																		 (long)pItemTx[0]);
							}
								break;
							case ExportFolderCommandType.GetIndirectFoldersTxInfo:
								headItem.Cmd.Result = GetIndirectFoldersTxInfo((GetIndirectFoldersTxInfoParam)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.ProcessIndirectFolderTransaction:
							{
								long[]		pItemTx = (long[])headItem.Cmd.Param;
								headItem.Cmd.Result = ProcessTransaction("Indirect Folder Tx Information",
																		 (long)pItemTx[1],
																		 (long)pItemTx[0]);
							}
								break;
							case ExportFolderCommandType.PrepareChangeSetForExportFile:
								headItem.Cmd.Result = PrepareChangeSetForExportFile((ChangeSet_Transaction)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.WriteChangeSetToExportFile:
								headItem.Cmd.Result = WriteChangeSetToExportFile((WriteChangeSetToExportFileParam)headItem.Cmd.Param);
								break;
							case ExportFolderCommandType.WriteTempLblToExportFile:
								headItem.Cmd.Result = WriteTempLblToExportFile((VaultLabelItemX_ImpExp)headItem.Cmd.Param);
								break;
						}

						AsyncCallback acb = new AsyncCallback(this.CompletedCommandResults);
						// Results go back through the caller's delegate asynchronously.
						// CompletedCommandResults calls EndInvoke, which is required to release
						// the async call's resources.
						headItem.Delegate.BeginInvoke(headItem.Cmd, acb, new object());
					}
				}
			}

			_mutexShutdownComplete.ReleaseMutex();
		}

		private Mutex						_mutexShutdownComplete;
		private Queue						_q						= Queue.Synchronized(new Queue());
		private ThreadState.WorkerThreadState _wtsState;
		private object						_otsLock				= new object();
		private C.ClientInstance			_ci;
		private string						_strExportFolderPath;
	}
} //namespace
