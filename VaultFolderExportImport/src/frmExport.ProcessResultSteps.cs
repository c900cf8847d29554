using System;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Web.Services.Protocols;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultClientUILib;
using VaultLib;

using System.Security.Cryptography;

namespace VaultFolderExportImport
{
	public partial class frmExport : VaultClientUILib.FormShiftQuery
	{

		private ThreadResult.ProcessResultsReturnCode ProcessResults_Initialize(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				// The writer is shared by both try blocks. Any exception in the first block
				// returns before the second block runs, so the second block never sees a null
				// writer.
				BinaryWriter bw = null;
				try
				{
					// create the export File
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"Opening Export File {0}", _strFileName);
					// FileMode.Create truncates any existing file with this name. FileShare.None
					// keeps other processes out while the export runs.
					_fsbrwExportFile = new FileStreamBinaryReaderWriter(_strFileName, FileMode.Create,FileAccess.ReadWrite, FileShare.None);
					bw = _fsbrwExportFile.GetBinaryWriter();

					// write the Header
					VaultFolderExportHeader.WriteHeader(bw);
					// write the time
					bw.Write(DateTime.UtcNow.Ticks);
					// write the repository name
					bw.Write((string)ec.Result.ReturnVal);
				}
				catch(Exception exc)
				{
					string msg = VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"Exception in ProcessResults_Initialize() " + frmMain.GetExceptionMessage(exc);
					SimpleLogger.Log.WriteLine(null, msg, exc);
					// alert user
					MessageBox.Show(this, msg, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					// Nothing else is initialized when the export file cannot be created or its
					// header cannot be written. The file stream opened so far is left in place.
					return prrc;
				}

				// The order of writes defines the file layout: the header, the UTC ticks, the
				// repository name, and then the unique repository ID. Any reader must read them
				// back in that same order.
				try
				{
					// Continue writing the header
					bw.Write(_gci.ClientInstance.ActiveUniqueRepID);

					// create the Transaction temp File
					_fsbrwTxTempFile = new FileStreamBinaryReaderWriter(Path.GetTempFileName(), FileMode.Open,FileAccess.ReadWrite, FileShare.None);
					// The list is locked because it is shared. The transaction temp file is
					// registered in it so the exported temp files can be found later.
					lock(_alExportedTxTempFiles.SyncRoot)
					{
						_alExportedTxTempFiles.Add(_fsbrwTxTempFile);
					}

					// create the Label temp File
					_fsbrwLblTempFile = new FileStreamBinaryReaderWriter(Path.GetTempFileName(), FileMode.Open,FileAccess.ReadWrite, FileShare.None);

					// check to see if we are importing the folder as a sub folder
					_bImportOnlyToSubFolder = (_vcfMainFolder.PinFromObjVerID != 0);
					if(!_bImportOnlyToSubFolder)
					{
						if(_vcfMainFolder.Files != null)
						{
							foreach(object o in _vcfMainFolder.Files)
							{
								VaultClientFile vcFile = (VaultClientFile)o;
								if(vcFile.PinFromObjVerID != 0)
								{
									_bImportOnlyToSubFolder = true;
									break;
								}
							}
						}

						if(!_bImportOnlyToSubFolder)
						{
							if(_vcfMainFolder.Folders != null)
							{
								foreach(object o in _vcfMainFolder.Folders)
								{
									VaultClientFolder vcFolder = (VaultClientFolder)o;
									if(vcFolder.PinFromObjVerID != 0)
									{
										_bImportOnlyToSubFolder = true;
										break;
									}
								}
							}
						}
					}
					SimpleLogger.Log.WriteLine(null,
						String.Format("{0} Initialized export for Repository {1} (ID {2}), TX temp File name {3}, Label tmp file name {4}",
						VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, 
						_vcrExportRepository.RepName, _gci.ClientInstance.ActiveUniqueRepID,
						_fsbrwTxTempFile.Name,
						_fsbrwLblTempFile.Name));

					// return that we successfully initialized for the current command and that we can queue the next
					prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
				}
				catch(Exception exc)
				{
					string msg = VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"Exception in ProcessResults_Initialize() " + frmMain.GetExceptionMessage(exc);
					SimpleLogger.Log.WriteLine(null, msg, exc);
					// alert user
					MessageBox.Show(this, msg, VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_Initialize() " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The server's rsa information was not retrieved.  The export cannot continue.  " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_GetFolderDeletedList(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				// get the informaiton of the folders deleted
				_vDelObjects = (VaultDeletedObject[])ec.Result.ReturnVal;
				// return that we successfully initialized for the current command and that we can queue the next
				prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;

			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_GetFolderDeletedList()" + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The folder's deleted object information was not retrieved from the Vault server.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

	private ThreadResult.ProcessResultsReturnCode ProcessResults_GetFolderExportInfo(ExportCommand ec)
	{
		  SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
			  string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
			  System.Reflection.MethodBase.GetCurrentMethod().Name));

		  // default
		  ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
		  if  (ec.Result.StatusCode == 0)
		  {
			  object [] objs = (object[])ec.Result.ReturnVal;
			  try
			  {
				  // [0] long[] - List of objects and object versions to export
				  long [] nIDs = (long[])objs[0];
				  // The IDs are stored as both key and value, so the dictionary acts as a set for
				  // membership checks when change sets are built.
				  _hdObjectDeltasToExport = new HybridDictionary(nIDs.Length);
				  for(int i = 0; i < nIDs.Length; i++)
				  {
					  _hdObjectDeltasToExport[nIDs[i]] = nIDs[i];
			  }
				  // [1] VaultFolderExportTxInfo[]  - List of transactions associated with the objects
				  _vfeitTxInfo = (VaultFolderExportTxInfo[])objs[1];
				  // [2] HybridDictionary - Mapping of branced object ids to transaction ids
				  _hdBranchedObjIDsTxIDs = (HybridDictionary)objs[2];

				  // return that we successfully initialized for the current command and that we can queue the next
				  prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
			  }
			  catch(Exception exc)
			  {
				  SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					  "Exception in ProcessResults_GetFolderExportInfo() " + frmMain.GetExceptionMessage(exc), exc);
				  // alert user
				  MessageBox.Show(this,
					  "The folder's transaction information was not retrieved from the Vault server.  The export cannot continue. " +
					  exc.Message,
					  VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					  MessageBoxButtons.OK, MessageBoxIcon.Error);
			  }
		  }
		  else
		  {
			  SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
				  "Error in ProcessResults_GetFolderExportInfo()" + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
			  // alert user
			  MessageBox.Show(this,
				  "The folder's transaction information was not retrieved from the Vault server.  The export cannot continue. " +
				  (ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
				  VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
				  MessageBoxButtons.OK, MessageBoxIcon.Error);
		  }
		  
		  SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
			  string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
			  System.Reflection.MethodBase.GetCurrentMethod().Name));
		  return prrc;
	}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_BeginFolderLabelInfo(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				object [] objs = (object[])ec.Result.ReturnVal;
				string strFolderPath = (string)objs[0];
				// reset the counter for retrieving labels
				_nFolderLabelCount = (long)objs[1];
				_nFolderLabelsRetrieved = 0;

				SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX, "Beginning export of " + _nFolderLabelCount + " Folder labels");

				// default the first stack request
				lock(_stack.SyncRoot)
				{
					// Any leftover range from an earlier pass is discarded, so only one range is
					// ever on the stack.
					_stack.Clear();
					// Indexes are inclusive, so the end is count - 1. With a label count of zero
					// the end is -1, which is below the start of 0. That makes
					// ProcessResults_GetFolderLabelInfo treat the range as already finished.
					_stack.Push(new object[] { strFolderPath, /*starting index*/0L,
												Math.Min(GETLABELINFO_BATCH_SIZE, _nFolderLabelCount) - 1});
				}
				// return that we successfully initialized for the current command and that we can queue the next
				prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;

			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_BeginFolderLabelInfo()" + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The folder's label count was not retrieved from the Vault server.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_GetFolderLabelInfo(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				object[] objs = null;
				try
				{
					// [0] - string full folder path
					// [1] - starting index
					// [2] - ending index
					lock(_stack.SyncRoot)
					{
						// The entry is peeked, not popped. The same array is then updated in place
						// below, so the next request reads the new range from the top of the
						// stack.
						objs = (object[])_stack.Peek();
					}
					string strFolderPath = (string)objs[0];
					long lStart = (long)objs[1];
					long lEnd = (long)objs[2];

					// Start greater than end means every label has been retrieved. In that case
					// the reply is ignored and the range is left as it is.
					if(lStart <= lEnd)
					{
						VaultLabelItemX [] labelInfos = (VaultLabelItemX[])ec.Result.ReturnVal;

						if(labelInfos != null)
						{
							// no linq
							int nCnt = 0;
							foreach(VaultLabelItemX info in labelInfos)
							{
								if(_hdExportedLabels.Contains(info.LabelID))
								{
									// A label already written for an earlier folder is not written
									// again, and it is taken off the total instead. Only newly
									// written labels are counted into _nFolderLabelsRetrieved, so
									// both counters stay comparable when the next range is worked
									// out.
									_nFolderLabelCount--;
								}
								else
								{
									// add the user id/name to the user dictionary, used for the user table
									_hdTxLblUsers[info.UserID] = info.UserLogin;

									// add the label we've exported to the collection, so we don't export it again
									_hdExportedLabels[info.LabelID] = info.LabelID;

									// wrap the vault history item
									VaultLabelItemX_ImpExp li = new VaultLabelItemX_ImpExp(info);
									// write the label to the temp file
									li.Write(_fsbrwLblTempFile.GetBinaryWriter());
									// log that we written the label
									SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS, 
										VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
										" Wrote label to temp file, Label: " + li.Label + " ID: " + li.ID);
									// count the labels
									nCnt++;
								}
							}
							// add the labels we've gotten, this might not be accurate, we are excluding already 
							// exported labels
							_nFolderLabelsRetrieved += nCnt;
						}

						// determine the next batch increment
						objs[1] = _nFolderLabelsRetrieved;
						// Batch end index is inclusive. With a batch size of 100, 250 labels in
						// total and 200 retrieved, the next range is 200 to 299 capped to 200 to
						// 249. Once everything is retrieved the end becomes start - 1, so the next
						// peek sees start > end and skips writing.
						objs[2] = _nFolderLabelsRetrieved + Math.Min(GETLABELINFO_BATCH_SIZE, _nFolderLabelCount - _nFolderLabelsRetrieved) - 1;
					}

					// let user know we've retreived some more labels
					textBoxRetLabels.Text = _nFolderLabelsRetrieved.ToString();

					// return that we successfully initialized for the current command and that we can queue the next
					prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
				}
				catch(Exception exc)
				{
					SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX+
						"Exception in ProcessResults_GetFolderLabelInfo() " + frmMain.GetExceptionMessage(exc), exc);
					// alert user
					MessageBox.Show(this,
						"The folder's label information was not retrieved from the Vault server.  The export cannot continue. " +
						exc.Message,
						VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null,VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX+
					"Error in ProcessResults_GetFolderLabelInfo() ",
					frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The folder's label information was not retrieved from the Vault server.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_SyncTreeToLastRevision(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				VaultRepositoryDelta repdelta = (VaultRepositoryDelta)ec.Result.ReturnVal;

				try
				{
					// overall success check, will fail in certain situations - we don't get a repo delta if we sync once we already have sync'ed
					bool bResult = repdelta == null;

					if(repdelta != null)
					{
						string strMainFolderObjPathLocal = _strMainFolderObjPath;
                        VaultFSObjectDelta[] vfsod = VaultRepositoryDeltaHelper.FindDeltaObjectsRecursiveByObjPath(repdelta, _strMainFolderObjPath);
						// If the main folder's delta shows change code 2, the new location is
						// found from the delta before the update is applied, because the old path
						// can no longer be resolved once the delta has been applied.
						if(vfsod != null && vfsod[0].Change == 2)
						{
							// Use the parent's directory to find the path
							strMainFolderObjPathLocal = GetMainFolderPathBestFitFromDelta(new VaultRepositoryDeltaSummary(repdelta));
						}
						
						// *******************
						// Update the export Repository or your com object caches/repositories
						// *******************
						_vcrExportRepository.Update(repdelta, null);
						SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
							"Applied Repository Delta - base revision " + repdelta.BaseRevision + " Target Revision - " +  repdelta.TargetRevision);
						// check to see where the main folder is after the update
						bResult = strMainFolderObjPathLocal == _strMainFolderObjPath;
						if(!bResult)
						{
							// look for the new path by object path
							VaultClientFolder vcfNew = (VaultClientFolder)(object)_vcrExportRepository.Root.FindTreeObjectRecursiveByObjPath(strMainFolderObjPathLocal);
							if(vcfNew != null)
							{
								_vcfMainFolder = vcfNew;
								_strMainFolderObjPath = strMainFolderObjPathLocal;
								_strMainFolderObjPathWithSlash = _strMainFolderObjPath + "/";
								bResult = true;
							}
							else
							{
								// log
								SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
									_vcfMainFolder.FullPath + " has been moved, but the new repository was not found after the repository tree has been syncronized.  Applied Repository Delta - base revision " + 
									repdelta.BaseRevision + " Target Revision - " + repdelta.TargetRevision);

								// alert user
								MessageBox.Show(this,
									"An error occurred looking for the new path location of " + 
										_vcfMainFolder.FullPath +  ".  The export cannot continue.",
									VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
									MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
					}

					if(bResult)
					{
						// return that we successfully initialized for the current command and that we can queue the next
						prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
					}
				}
				catch(Exception exc)
				{
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"Error in ProcessResults_SyncTreeToLastRevision() " + frmMain.GetExceptionMessage(exc), exc);
					// alert user
					MessageBox.Show(this,
						"An exception was encountered trying to synchronize the repository to the last known transaction of this folder.  The export cannot continue. " +
						exc.Message,
						VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_SyncTreeToLastRevision() " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The repository was not syncronized to the last known transaction of this folder.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_ProcessTransaction(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				try
				{
					// Delta Changes are reversed, the latest transaction will be returned first
					long lTxIdx = _vfeitTxInfo.Length - _nProcessingTxIdx - 1;
					if(lTxIdx >= 0)
					{
						// need the transaction list index because we will ask for the delta between 2 TxIDs
						VaultFolderExportTxInfo vfeitTxInfo = _vfeitTxInfo[lTxIdx];

						object[] oRet = (object[])ec.Result.ReturnVal;
						// change set of the transaction
						VaultTxDetail vTxDetail = (VaultTxDetail)oRet[0];
						// reverse delta to update the repository tree
						VaultRepositoryDelta repdeltaR = (VaultRepositoryDelta)oRet[1];
						// summary of the delta changes
						VaultRepositoryDeltaSummary repdeltaSummary = new VaultRepositoryDeltaSummary(repdeltaR);

						// check to see if the path of the main folder changed during this transaction
						string strMainFolderObjPathLocal = _strMainFolderObjPath;
						string strMainFolderObjPathWithSlashLocal = _strMainFolderObjPathWithSlash;
						if(!_bMainFolderObjPathDeleted)
						{
							// look in the delta to determine if we need to change path
							VaultFSObjectDelta[] vfsod = 
								VaultRepositoryDeltaHelper.FindDeltaObjectsRecursiveByObjPath(repdeltaR, _strMainFolderObjPath);
							// A change code of 2 on the main folder's delta is treated here as the
							// folder leaving its current path. When that happens the path that
							// fits best is searched for in the delta summary, and the deleted flag
							// is set so later transactions keep searching.
							if(vfsod != null && vfsod[0].Change == 2)
							{
								strMainFolderObjPathLocal = GetMainFolderPathBestFitFromDelta(repdeltaSummary);
								strMainFolderObjPathWithSlashLocal = strMainFolderObjPathLocal + "/";
								// log that we've deleted the main folder
								_bMainFolderObjPathDeleted = true;
							}
						}
						else
						{
							// if the folder is moved to a subdirectory and moved back, we need to scan recursively for the new path
							strMainFolderObjPathLocal = GetMainFolderPathBestFitFromDelta(repdeltaSummary);
							strMainFolderObjPathWithSlashLocal = strMainFolderObjPathLocal + "/";
							// The flag stays set, also when no path was found, so the next
							// transaction looks the path up from the delta again. It is cleared
							// below once a new main folder path is taken.
						}

						// check
						CheckForUnsupportedNamespaceChanges(vTxDetail);

						PathConverter pcForwardNamespace = BuildPathConverter(vTxDetail, _vcrExportRepository);

						// make the changeset						
						ChangeSet_Transaction changeset = BuildChangesetForTransaction("ProcessResults_ProcessTransaction",
							strMainFolderObjPathLocal,
							strMainFolderObjPathWithSlashLocal,
							_hdObjectDeltasToExport,
							vfeitTxInfo,
							vTxDetail,
							repdeltaSummary,
							pcForwardNamespace);

						// check to see if the changeset was empty, and make sure the count is greater than zero
						if(changeset.Count > 0)
						{
							// update the branched delta information of dependent objects
							UpdateDependentObjectTxID(repdeltaSummary, changeset.TxID);

							try
							{
								// write the object to the temp file
								WriteChangeSetTransactionToTempFile(_fsbrwTxTempFile.GetBinaryWriter(), changeset);
								// success
								_nTxWriteCnt ++;
							}
							catch(Exception exc)
							{
								string strMsg = string.Format("{0}  Failed to write the Change Set to a temporary File, {1}.  Tx: {2}.  Exception {3}",
									VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
									_fsbrwTxTempFile.Name, frmMain.GetTransactionAsString(changeset), frmMain.GetExceptionMessage(exc));
								// logging
								SimpleLogger.Log.WriteLine(null, strMsg, exc);
								// alert user
								MessageBox.Show(this, strMsg,
									VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
									MessageBoxButtons.OK, MessageBoxIcon.Error);
								// fail the export
								return prrc;
							}
						}


						try
						{
							// Update the Vault Repository object to move to the previous transaction
							_vcrExportRepository.Update(repdeltaR, null);
							// success
							prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
							// Update the main Folder object path - we do this last because we need the old path for the delta to change sets
							if(strMainFolderObjPathLocal != _strMainFolderObjPath && strMainFolderObjPathLocal != null && 
								strMainFolderObjPathLocal.Length > 0)
							{
								_strMainFolderObjPath = strMainFolderObjPathLocal;
								_strMainFolderObjPathWithSlash = strMainFolderObjPathWithSlashLocal;
								_bMainFolderObjPathDeleted = false;
							}
						}
						catch(Exception exc)
						{
							string strMsg = string.Format("{0}  Failed to update the Repository Tree with the reverse delta.  Tx: {1}.  Exception {2}",
								VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
								frmMain.GetTransactionAsString(changeset), frmMain.GetExceptionMessage(exc));
							// logging
							SimpleLogger.Log.WriteLine(null, strMsg, exc);

							// alert user
							MessageBox.Show(this,strMsg,
								VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
								MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
				catch(Exception exc)
				{
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"An exception occurred in ProcessResults_ProcessTransaction() " + frmMain.GetExceptionMessage(exc), exc);
					// alert user
					MessageBox.Show(this,
						"An exception occurred processing a transaction for the folder.  The export cannot continue. " +
						exc.Message,
						VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_ProcessTransaction() " + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"An error was encountered processing a transaction for the folder.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			return prrc;
		}

		private ThreadResult.ProcessResultsReturnCode ProcessResults_GetIndirectFoldersTxInfo(ExportCommand ec)
		{
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} started.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));

			// default
			ThreadResult.ProcessResultsReturnCode prrc = ThreadResult.ProcessResultsReturnCode.Failure;
			if  (ec.Result.StatusCode == 0)
			{
				try
				{
					object [] objs = (object[])ec.Result.ReturnVal;
					// This reply replaces the repository, the transaction list and the branch
					// mapping that the previous steps set.
					_vcrExportRepository = (VaultClientRepository)objs[0];
					_vfeitTxInfo = (VaultFolderExportTxInfo[])objs[1];
					_hdBranchedObjIDsTxIDs = (HybridDictionary)objs[2];

					if(_vfeitTxInfo != null)
					{
						// The progress denominator accumulates across calls, so the transactions
						// of indirect folders are added to the running total rather than replacing
						// it.
						_nProcessTxTotalDenominator += _vfeitTxInfo.Length;
					}

					// return that we successfully initialized for the current command and that we can queue the next
					prrc = ThreadResult.ProcessResultsReturnCode.Success_QueueNextCommand;
				}
				catch(Exception exc)
				{
					SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
						"Exception in ProcessResults_GetIndirectFoldersTxInfo() " + frmMain.GetExceptionMessage(exc), exc);
					// alert user
					MessageBox.Show(this,
						"The folder's transaction information for indirect folders was not retrieved from the Vault server.  The export cannot continue. " +
						exc.Message,
						VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
						MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
			else
			{
				SimpleLogger.Log.WriteLine(null, VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX + 
					"Error in ProcessResults_GetIndirectFoldersTxInfo()" + frmMain.GetExceptionMessage(ec.Result.Ex), ec.Result.Ex);
				// alert user
				MessageBox.Show(this,
					"The folder's transaction information for indirect folders was not retrieved from the Vault server.  The export cannot continue. " +
					(ec.Result.Ex != null ? ec.Result.Ex.Message : string.Empty),
					VaultFolderExportImportDefines.FOLER_EXPORT_ERROR,
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			
			SimpleLogger.Log.WriteLine(VaultFolderExportImportDefines.IMPORT_EXPORT_CLASS,
				string.Format( "{0} {1} finished.", VaultFolderExportImportDefines.FOLDER_EXPORT_PREFIX,
				System.Reflection.MethodBase.GetCurrentMethod().Name));
			return prrc;
		}

	}
}
