/*
 * Runs a single background worker that takes queued folder-import commands from a synchronized
 * queue, executes each one against a repository client instance, stores the result on the command
 * and hands it back through the item's own delegate. Later commands depend on state left by
 * earlier ones. Initialize records the staging folder path and may create that folder. Each
 * replayed transaction rewrites exported paths and IDs through GenerateImportPath and the ID maps
 * given at startup, then commits. The cleanup commands move staged items and deleted items into
 * the import folder and remove the staging folder. Other threads steer the loop by setting a state
 * under m_otsLock and pulsing the queue's SyncRoot.
 */
namespace VaultFolderExportImport
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.Threading;
	using System.Runtime.Remoting.Messaging;
	using VaultClientOperationsLib;
	using VaultLib;

	/// <summary>
	/// This is the worker thread that actually processes the shelled folder import commands
	/// given to it
	/// </summary>
	internal class ImportWorkerThread
	{
		/// <summary>
		/// Copies the shared maps and settings from the startup info. It also precomputes the
		/// slash-terminated forms of the exported folder path and object path, so that prefix tests
		/// in GenerateImportPath do not match sibling names. For example, exported "$/Proj" gives
		/// "$/proj/", and "$/Project/a.cs", lower-cased to "$/project/a.cs", does not start with
		/// it.
		/// </summary>
		public ImportWorkerThread( ImportThreadStartupInfo si )
		{
			m_ci						= si.ClientInstance;

			m_strImportFolderPath		= si.ImportFolderPath;
			m_bImportToSubfolder		= si.ImportToSubfolder;

			m_bTryImportDestPath		= si.TryImportDestPath;
			m_hdExportedUserIDs			= si.ExportedUserIDs;
			m_htDependentImportedObjIDs	= si.ImportedObjIDs;
			m_htDependentObjIDs			= si.DependentObjIDs;
			m_htExportedLabelObjIDs		= si.ExportedLabelObjIDs;
			m_hdDeletedObjects			= si.DeletedObjects;
			m_nExportedObjID			= si.ExportedObjID;
			m_strExportedFolderPath		= si.ExportedFolderPath;
			// The exported folder path is lower-cased here, so it must not be null; item paths are
			// lower-cased the same way before the prefix test.
			m_strLCExportedFolderPathWithSlash = si.ExportedFolderPath.ToLower() + "/";

			m_strExportedFolderObjPath	= si.ExportedFolderObjPath;
			m_strExportedFolderObjPathWithSlash = si.ExportedFolderObjPath + "/";

			m_bImportToSameVaultServer	= si.ImportToSameVaultServer;
			m_bImportToSameRepository	= si.ImportToSameRepository;
		}

		/// <summary>
		/// The worker thread creates this mutex already owned and releases it only when its loop
		/// ends. A caller can wait on it to learn that shutdown finished, but it stays null until
		/// WorkerImportProc has started.
		/// </summary>
		public Mutex ThreadShutdownMutex
		{
			get{ return m_mutexShutdownComplete; }
		}

		/// <summary>
		/// The state is set first and the pulse comes second, so a worker blocked in Monitor.Wait
		/// wakes up, finds the queue empty and sees Exiting at its loop test.
		/// </summary>
		public void SignalExitThreadProc(  )
		{
			lock( m_otsLock ) 
			{
				m_wtsState = ThreadState.WorkerThreadState.Exiting;
			}
			lock( m_q.SyncRoot ) 
			{
				// PulseAll runs under the queue's SyncRoot because Monitor requires the lock to be
				// held to pulse the object the worker waits on.
				Monitor.PulseAll( m_q.SyncRoot ); 
			}
		}

		/// <summary>
		/// Moves the state to Paused only from Running, so a pause cannot override Exiting. The
		/// pulse wakes an idle worker so that it enters its 200 ms sleep-and-recheck cycle.
		/// </summary>
		public void SignalPauseThreadProc(  )
		{
			lock( m_otsLock ) 
			{
				if (m_wtsState == ThreadState.WorkerThreadState.Running)
					m_wtsState = ThreadState.WorkerThreadState.Paused;
			}
			lock( m_q.SyncRoot ) 
			{
				Monitor.PulseAll( m_q.SyncRoot ); 
			}
		}

		/// <summary>
		/// Resumes only from Paused and pulses while still holding the state lock. This takes
		/// m_otsLock before the queue's SyncRoot.
		/// </summary>
		public void SignalRunningThreadProc(  )
		{
			lock( m_otsLock ) 
			{
				if (m_wtsState == ThreadState.WorkerThreadState.Paused)
				{
					m_wtsState = ThreadState.WorkerThreadState.Running;
					lock( m_q.SyncRoot ) 
					{
						Monitor.PulseAll( m_q.SyncRoot ); 
					}
				}
			}
		}

		/// <summary>
		/// Maps one exported path to its place in this repository. When destination remapping is on
		/// and the item lies under the exported folder by both object-ID path and name path, it
		/// builds a candidate under the import folder. It uses that candidate only if the
		/// candidate's parent exists in the tree cache or was created earlier in this transaction.
		/// With bPathMustExist, the item itself must exist as well. Otherwise it mirrors the path
		/// under the staging folder. hdCreatedItems is only read here; callers add to it.
		/// </summary>
		private string GenerateImportPath( string strItemPath, string strObjPath, bool bCheckBothPathAndSubPath, bool bPathMustExist, 
			ref HybridDictionary hdCreatedItems )
		{
			string		strPath			= string.Empty;
			bool		bPathMatch		= false;
			bool		bPathMatchWhole	= false;

			if (m_bTryImportDestPath)
			{
				// The object path is tested with a case-sensitive StartsWith, while the item path
				// is lowered first and tested against the lower-cased exported path. Both must
				// hold.
				bPathMatch			= strObjPath.StartsWith(m_strExportedFolderObjPathWithSlash) && strItemPath.ToLower().StartsWith(m_strLCExportedFolderPathWithSlash);

				// With bCheckBothPathAndSubPath, the exported folder itself also counts as a
				// match, compared case-insensitively, not just items below it.
				if (bCheckBothPathAndSubPath && !bPathMatch)
				{
					bPathMatchWhole =  string.Compare(strObjPath, m_strExportedFolderObjPath, true) == 0 &&
						string.Compare(strItemPath, m_strExportedFolderPath, true) == 0;
				}
			}
			if (bPathMatch || bPathMatchWhole)
			{
				bool			bImportPathExists		= false;
				string			strCheckPath			= string.Empty;

				// In subfolder mode, the cut point is the length of the exported folder's parent
				// plus one, so the exported folder's own name is kept. For example, exported
				// "$/A/Proj" has parent "$/A" (length 3), giving a cut at 4. Then "$/A/Proj/x.cs"
				// becomes the import folder + "Proj/x.cs".
				if (m_bImportToSubfolder)
				{
					int		nSubFolderDropIdx = RepositoryPath.GetFolder(m_strExportedFolderPath).Length + 1;

					if (strItemPath.Length > nSubFolderDropIdx)
					{
						strCheckPath	= RepositoryPath.Combine(m_strImportFolderPath, strItemPath.Substring(nSubFolderDropIdx));
					}
					else
					{
						strCheckPath	= m_strImportFolderPath;
					}
				}
				else
				{
					// Without subfolder mode, the exported folder and its slash are removed.
					// "$/A/Proj/x.cs" becomes the import folder + "x.cs", and "$/A/Proj" itself
					// maps to the import folder.
					if (strItemPath.Length > m_strExportedFolderPath.Length)
					{
						strCheckPath	= RepositoryPath.Combine(m_strImportFolderPath, strItemPath.Substring(m_strExportedFolderPath.Length + 1));
					}
					else
					{
						strCheckPath	= m_strImportFolderPath;
					}
				}

				// The lookups and hdCreatedItems keys both use lower-case paths, matching how
				// callers store created paths.
				string	strLCCheckPath		= strCheckPath.ToLower();
				string	strLCCheckDirectory	= RepositoryPath.GetFolder(strLCCheckPath);

				// Check the current repository tree first
				bImportPathExists = m_ci.TreeCache.Repository.Root.FindFolderRecursive(strLCCheckDirectory) != null;

				// Then check the files we created along the way
				if (!bImportPathExists)
				{
					bImportPathExists = hdCreatedItems.Contains(strLCCheckDirectory);
				}

				// When the item itself must exist, it has to be found in the tree cache or among
				// items created earlier in this transaction; a missing parent has already failed.
				if (bImportPathExists && bPathMustExist)
				{
					bImportPathExists = m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive(strLCCheckPath) != null ||
						hdCreatedItems.Contains(strLCCheckPath);
				}

				if (bImportPathExists)
				{
					strPath			= strCheckPath;
				}
			}

			// Fallback to the staging mirror: "$/A/x.cs" minus its leading "$/" becomes staging +
			// "/A/x.cs", and the root "$" maps to the staging folder itself. This relies on
			// m_strStagingFolderPath having been set by ProcessInitialize and on every non-root
			// path starting with "$/".
			if (strPath.Length == 0)
			{
				if (string.Compare(strItemPath, "$", true) != 0)
				{
					strPath		= RepositoryPath.Combine(m_strStagingFolderPath, strItemPath.Substring(2));
				}
				else
				{
					strPath		= m_strStagingFolderPath;
				}
			}

			return strPath;
		}

		/// <summary>
		/// Completion callback for the BeginInvoke in WorkerImportProc. EndInvoke finishes the
		/// asynchronous call, and any exception thrown by the receiving delegate is rethrown here,
		/// on the callback's thread.
		/// </summary>
		[OneWay]
		public void CompletedCommandResults( IAsyncResult ar )
		{
			CompletedImportCommandAsyncDelegate	d		= (CompletedImportCommandAsyncDelegate) ((AsyncResult) ar).AsyncDelegate;
			d.EndInvoke( ar );
		}

		/// <summary>
		/// Enqueues under the queue's SyncRoot and pulses, so a worker waiting on an empty queue
		/// wakes up. A running command holds that same lock, so this call waits until the command
		/// finishes.
		/// </summary>
		public void QueueImportCommand( ImportWorkerThreadItem item )
		{
			lock( m_q.SyncRoot ) 
			{
				m_q.Enqueue( item ); 
				Monitor.PulseAll( m_q.SyncRoot );
			}
		}

		/// <summary>
		/// Reads the state under m_otsLock so that the value matches what the signal methods last
		/// wrote.
		/// </summary>
		public ThreadState.WorkerThreadState GetCurrentThreadState(  )
		{
			ThreadState.WorkerThreadState		ws;

			lock( m_otsLock ) 
			{
				ws							= m_wtsState;
			}

			return ws;
		}

		/// <summary>
		/// Records the staging path, and if asked, commits a one-item change set that creates the
		/// staging folder. The commit writes its transaction ID into m_nBegTxID. nResult starts at
		/// 1 and turns into ResultOk only on a successful commit, or when no folder is requested.
		/// The returned result carries the created flag and any exception.
		/// </summary>
		private ImportCommandResult ProcessInitialize( InitializeImportParam iip )
		{
			int									nResult		= 1;
			Exception							ex			= null;

			m_bStagingFolderCreated			= false;
			m_strStagingFolderPath			= iip.StagingFolderPath;

			if (iip.CreateStagingFolder)
			{
				try
				{
					// The same timestamp is used on the create-folder item and in the commit
					// comment, so the two agree.
					VaultDateTime							serverNow		= VaultDateTime.Now;
					ChangeSetItem_CreateFolder	csiFolder		= new ChangeSetItem_CreateFolder( serverNow, null, string.Empty,
						m_strStagingFolderPath );

					ChangeSetItemColl			csiCollection	= new ChangeSetItemColl( 1 );
					csiCollection.Add( csiFolder );

					if( m_ci.Commit( csiCollection, string.Format( "Vault Import Folder for Import to {0} (exported {1} {2}).  Import ran by {3} at {4} {5}",
						m_strImportFolderPath, iip.ExportedTimestamp.ToShortDateString(), iip.ExportedTimestamp.ToShortTimeString(),
						m_ci.Connection.UserLogin, serverNow.ToShortDateString(), serverNow.ToShortTimeString() ),
						ref m_nBegTxID ) )
					{
						m_bStagingFolderCreated		= true;
						nResult						= FolderCommandResult.ResultOk;
						// An exported root has no folder of its own to create: the staging folder stands for it.
						if (m_strExportedFolderPath == "$")
						{
							// When the root was exported, the new staging folder's ID is mapped to
							// the exported object ID. The cleanup steps then recognise the staging
							// folder as the exported folder. If the folder is not in the tree
							// cache, the .ID read throws and the catch below reports it.
							m_htDependentImportedObjIDs[m_ci.TreeCache.Repository.Root.FindFolderRecursive( m_strStagingFolderPath ).ID]	= m_nExportedObjID;
						}
					}
				}
				catch(Exception exCreate)
				{
					// This is an "exception-worthy" error as it will foil the whole import process!
					ex		= new ApplicationException( "An exception occurred initializing for the import trying to create staging folder " +
						m_strStagingFolderPath + ".", exCreate);
				}
			}
			else
			{
				// If we are not creating a staging folder, then we are successful at initializing even so
				nResult		= FolderCommandResult.ResultOk;
			}

			// A commit that returned false without throwing still needs an exception, so the
			// caller gets a reason to stop.
			if ((nResult != FolderCommandResult.ResultOk) && (ex == null))
			{
				ex			= new ApplicationException( "The import was unable to create a working scratch folder used during import." +
					"  The import cannot proceed.");
			}

			return new ImportCommandResult( nResult, m_bStagingFolderCreated, ex );
		}

		/// <summary>
		/// Replays one exported transaction. It copies the header into a new transaction, orders
		/// the items, clones each item and rewrites its paths and IDs for this repository, and
		/// drops items that have nothing to do. It then commits all of them as the exported user at
		/// the original begin time. After a successful commit, deletions flagged for obliteration
		/// are obliterated. The result carries the original transaction and, on failure, an
		/// exception that describes both the exported and imported change sets.
		/// </summary>
		private ImportCommandResult ProcessTransaction( ChangeSet_Transaction csTx )
		{
			int									nResult		= 1;
			Exception							ex			= null;
			Hashtable							htObjVersion	= null;
			ChangeSet_Transaction				nct			= null;

			// Collects delete items whose originals ask for obliteration. Their DeletionID can
			// only be read from the response after the import commit.
			ArrayList							alDeleted	= new ArrayList();

			try
			{
				// The lock on the exported transaction covers the Sort, the Tag writes and the
				// possible Clear below.
				lock( csTx )
				{
					nct					= new ChangeSet_Transaction( csTx.TxID, csTx.TxUserID, csTx.BeginTx,
						csTx.EndTx, csTx.Comment, csTx.Count );
					// Items are visited in the order set by IChangeSet_Dependency_ImpExp_Comparer.
					// A transaction with a single item is left as is.
					if (csTx.Count > 1)
						csTx.Sort( new IChangeSet_Dependency_ImpExp_Comparer() );

					// Cleared only by an Undelete that finds no matching deleted object. It
					// disables the share conflict checks and the final commit.
					bool								bContinueImport	= true;

					// Lower-case paths created earlier in this transaction that the tree cache
					// does not hold yet. GenerateImportPath reads it so that later items can map
					// beneath them. The stored value is not used.
					HybridDictionary					hdCreatedItems	= new HybridDictionary();

					for (int nIdx = 0; nIdx < csTx.Count; nIdx++)
					{
						ChangeSetItem					csi				= csTx[nIdx];
						long							nObjID			= 0;

						// Work happens on a clone, so the exported item keeps its original paths
						// for error messages and can point to its clone through Tag.
						ChangeSetItem					newChangeItem	= csi.Clone();

						switch ((ChangeSetItemType) newChangeItem.Type)
						{
							case ChangeSetItemType.Add:
								{
									ChangeSetItem_AddFile_ImpExp	cs		= (ChangeSetItem_AddFile_ImpExp) newChangeItem;

									// A new file needs only an existing parent, not an existing
									// path. The mapped path is then recorded so later items in
									// this transaction can target it.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, false, false, ref hdCreatedItems );
									hdCreatedItems[cs.RepositoryPath.ToLower()]	= 1;
								}
								break;

							case ChangeSetItemType.CopyBranch:
								{
									// Map or create the path for this added object.
									ChangeSetItem_CopyBranch_ImpExp	cs		= (ChangeSetItem_CopyBranch_ImpExp) newChangeItem;

									// The source must exist, but only the parent of the branch
									// target must exist. The local ID is then resolved through the
									// tree cache.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									cs.BranchPath								= GenerateImportPath( cs.BranchPath, cs.BranchObjPath, true, false, ref hdCreatedItems );
									cs.ObjID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath).ID;

									// Local ID maps to the exported object ID, which leads through
									// m_htDependentObjIDs by original transaction ID to a table
									// keyed by the local object ID. If any entry is missing, the
									// unboxing cast of null throws and the catch reports the
									// failure.
									nObjID										= (long) m_htDependentImportedObjIDs[cs.ObjID];
									htObjVersion								= ((Hashtable) ((Hashtable) m_htDependentObjIDs[nObjID])[cs.OrigTxID] );
									cs.objVerID									= (long) htObjVersion[cs.ObjID];
								}
								break;

							case ChangeSetItemType.ShareBranch:
								{
									ChangeSetItem_ShareBranch_ImpExp	cs					= (ChangeSetItem_ShareBranch_ImpExp) newChangeItem;

									// Branch and repository paths get the same mapped path, and
									// the version comes from the object currently at that path.
									cs.RepositoryPath							= cs.BranchPath = GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									cs.objVerID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath ).ObjVerID;
								}
								break;

							case ChangeSetItemType.ChangeExtProperties:
								{
									ChangeSetItem_ChangeExtProperties_ImpExp	cs			= (ChangeSetItem_ChangeExtProperties_ImpExp) newChangeItem;

									// The object must already exist at its mapped path.
									cs.RepositoryItemPath						= GenerateImportPath( cs.RepositoryItemPath, cs.ObjPath, true, true, ref hdCreatedItems );
								}
								break;

							case ChangeSetItemType.ChangeFileProperties:
								{
									ChangeSetItem_ChangeFileProperties_ImpExp	cs			= (ChangeSetItem_ChangeFileProperties_ImpExp) newChangeItem;

									// The file must exist at its mapped path; its current version
									// ID replaces the exported one.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, false, true, ref hdCreatedItems );
									cs.ObjVerID									= ((VaultClientFile) m_ci.TreeCache.Repository.Root.FindFileRecursive(cs.RepositoryPath)).ObjVerID;
								}
								break;

							case ChangeSetItemType.CreateFolder:
								{
									// Map or create the path for this added folder.
									ChangeSetItem_CreateFolder_ImpExp	cs						= (ChangeSetItem_CreateFolder_ImpExp) newChangeItem;

									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, false, ref hdCreatedItems );
									// The path is recorded before the skip checks below, so even a
									// folder that is skipped counts as present for later items in
									// this transaction.
									hdCreatedItems[cs.RepositoryPath.ToLower()]	= 1;

									// NOTE - we only skip this step if we expect a staging folder AND this folder is above the path we are 
									//	re-mapping to!
									if ((m_bTryImportDestPath) && !m_bStagingFolderCreated && (cs.ObjPath.Length < m_strExportedFolderObjPath.Length)
										&& m_strExportedFolderObjPath.StartsWith(cs.ObjPath + "/"))
									{
										// Don't map the exported folder, because we will do it for the root path also
										// instead.
										continue;
									}

									// If the mapped folder already exists and is either the root
									// "$" or the exported folder itself, no create is needed. The
									// local folder ID is then mapped to the exported object ID so
									// later lookups through m_htDependentImportedObjIDs succeed.
									VaultClientFolder					vcfAddTest		= m_ci.TreeCache.Repository.Root.FindFolderRecursive(cs.RepositoryPath );

									// If the folder already exists, just map this folder to the export ID
									if ((vcfAddTest != null) && ((string.Compare(vcfAddTest.Name,"$",true) == 0) 
										|| (cs.ObjID == m_nExportedObjID)))
									{
										m_htDependentImportedObjIDs[vcfAddTest.ID]		= cs.ObjID;

										// Skip adding this folder, and move to next item.
										continue;
									}
								}
								break;

							case ChangeSetItemType.DeleteFile:
								{
									ChangeSetItem_DeleteFile_ImpExp	cs				= (ChangeSetItem_DeleteFile_ImpExp) newChangeItem;

									// A file already gone at its mapped path is skipped, so it is
									// neither tagged nor committed. Otherwise its current ID,
									// version, pin and version number replace the exported values.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, false, true, ref hdCreatedItems );
									VaultClientFile				vcfDelFile		= m_ci.TreeCache.Repository.Root.FindFileRecursive( cs.RepositoryPath );
									if (vcfDelFile == null)
									{
										continue;
									}

									cs.ObjID									= vcfDelFile.ID;
									cs.ObjVerID									= vcfDelFile.ObjVerID;
									cs.PinnedFromObjVerID						= vcfDelFile.PinFromObjVerID;
									cs.Version									= vcfDelFile.Version;
									// The obliterate flag is read from the exported item, but the
									// clone is queued, because only the clone is committed and
									// gets a response.
									if (((ChangeSetItem_Delete_ImpExp)csi).ObliterateAfterDelete)
									{
										alDeleted.Add( cs );
									}
								}
								break;

							case ChangeSetItemType.DeleteFolder:
								{
									ChangeSetItem_DeleteFolder_ImpExp		cs			= (ChangeSetItem_DeleteFolder_ImpExp) newChangeItem;

									// Same rule as file deletion: a missing folder is skipped, and
									// otherwise current identifiers from the tree cache are taken.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									VaultClientFolder			vcfDelFolder		= m_ci.TreeCache.Repository.Root.FindFolderRecursive( cs.RepositoryPath );
									if (vcfDelFolder == null)
									{
										continue;
									}

									cs.ObjID									= vcfDelFolder.ID;
									cs.ObjVerID									= vcfDelFolder.ObjVerID;
									cs.PinnedFromObjVerID						= vcfDelFolder.PinFromObjVerID;
									cs.Version									= vcfDelFolder.Version;
									if (((ChangeSetItem_Delete_ImpExp)csi).ObliterateAfterDelete)
									{
										alDeleted.Add( cs );
									}
								}
								break;

							case ChangeSetItemType.Modified:
								{
									ChangeSetItem_Modified_ImpExp	cs				= (ChangeSetItem_Modified_ImpExp) newChangeItem;

									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, false, true, ref hdCreatedItems );
									// There is no null check. A file missing at the mapped path
									// makes the property reads throw, which fails the whole
									// transaction through the catch.
									VaultClientFile				vcfModifiedFile	= m_ci.TreeCache.Repository.Root.FindFileRecursive( cs.RepositoryPath );
									cs.ObjID									= vcfModifiedFile.ID;
									cs.ObjVerID									= vcfModifiedFile.ObjVerID;
									cs.Version									= vcfModifiedFile.Version;
								}
								break;

							case ChangeSetItemType.MoveBranchObject:
								{
									ChangeSetItem_Move_ImpExp		cs				= (ChangeSetItem_Move_ImpExp) newChangeItem;

									// Both the moved object and its new owner must exist. The
									// local ID is resolved from the old path.
									cs.OldRepositoryPath						= GenerateImportPath( cs.OldRepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									cs.NewOwnerPath								= GenerateImportPath( cs.NewOwnerPath, cs.NewOwnerObjPath, true, true, ref hdCreatedItems );
									cs.ObjID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.OldRepositoryPath).ID;
								}
								break;

							case ChangeSetItemType.PinItem:
								{
									ChangeSetItem_Pin_ImpExp		cs				= (ChangeSetItem_Pin_ImpExp) newChangeItem;

									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									// When the object is not yet at its mapped path, a Share
									// immediately before it can supply the ID. This applies if
									// that Share moved the same exported object into the folder
									// that holds this pin's object path. The Share's clone,
									// reached through Tag, already carries the local ID set during
									// its own rewrite.
									VaultClientTreeObject		vctoPinObj		= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath );
									if (vctoPinObj != null)
									{
										cs.ObjID								= vctoPinObj.ID;
									}
									else
									{
										if ((nIdx > 0) && (csTx[nIdx - 1] is ChangeSetItem_Share_ImpExp))
										{
											ChangeSetItem_Share_ImpExp	prevcs	= (ChangeSetItem_Share_ImpExp) csTx[nIdx - 1];
											if ((prevcs.ObjID == cs.ObjID) && 
												RepositoryPath.AreEqual(prevcs.NewShareObjPath, RepositoryPath.GetFolder(cs.ObjPath)))
											{
												cs.ObjID						= ((ChangeSetItem_Share_ImpExp) ((IChangeSet_ImpExp) prevcs).Tag).ObjID;
											}
										}
									}

									// Same map chain as CopyBranch; the exported version entry for
									// this transaction becomes the pinned version.
									nObjID										= (long) m_htDependentImportedObjIDs[cs.ObjID];
									htObjVersion								= ((Hashtable) ((Hashtable) m_htDependentObjIDs[nObjID])[cs.OrigTxID] );
									cs.ObjVerID									= (long) htObjVersion[cs.ObjID];
								}
								break;

							case ChangeSetItemType.Rename:
								{
									// Map or create the path for this renamed object.
									ChangeSetItem_Rename_ImpExp	cs					= (ChangeSetItem_Rename_ImpExp) newChangeItem;

									// Only the old location is mapped. The new name is left as
									// exported.
									cs.OldRepositoryPath						= GenerateImportPath( cs.OldRepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									cs.ObjID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.OldRepositoryPath).ID;
								}
								break;

							case ChangeSetItemType.Rollback:
								{
									ChangeSetItem_Rollback_ImpExp	cs			= (ChangeSetItem_Rollback_ImpExp) newChangeItem;

									// The file must exist; its version is resolved through the
									// same maps as CopyBranch.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, false, true, ref hdCreatedItems );
									cs.ObjID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath).ID;

									nObjID										= (long) m_htDependentImportedObjIDs[cs.ObjID];
									htObjVersion								= ((Hashtable) ((Hashtable) m_htDependentObjIDs[nObjID])[cs.OrigTxID] );
									cs.ObjVerID									= (long) htObjVersion[cs.ObjID];
								}
								break;

							case ChangeSetItemType.Share:
								{
									ChangeSetItem_Share_ImpExp		cs				= (ChangeSetItem_Share_ImpExp) newChangeItem;
									VaultClientTreeObject			shareToObject	= null;

									// The shared source must already exist at its mapped path.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );

									// If we are re-mapping, and this shared object is the new FOLDER selected, then we do not just shoehorn it in, but rename
									//	its path into the top level STAGING FOLDER name
									if ((string.Compare(RepositoryPath.Combine(cs.NewShareObjPath, cs.ObjID.ToString()), m_strExportedFolderObjPath) == 0)
										&& m_bImportToSubfolder && m_bTryImportDestPath)
									{
										// For example, a share object path "X" with ObjID 7 gives
										// "X/7". If that equals the exported folder's object path,
										// the share lands directly in the import folder and is not
										// mapped.
										cs.NewSharePath						= m_strImportFolderPath;
									}
									else
									{
										cs.NewSharePath						= GenerateImportPath( cs.NewSharePath, cs.NewShareObjPath, true, true, ref hdCreatedItems );
									}

									// First, add this shared item to our dictionary in case it is not yet there
									// We don't add it to the DependentObjIDs mapping data, as we aren't going to create a new object (just a new folder branch & share).
									string							strSharePath		= RepositoryPath.Combine( cs.NewSharePath, RepositoryPath.GetFile(cs.RepositoryPath) ).ToLower( );
									// The share destination is recorded in lower case, so later
									// items in this transaction treat it as existing.
									hdCreatedItems[strSharePath]						= 1;

									shareToObject	= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath );
									// From here on the item carries the local ID of the source
									// object.
									cs.ObjID		= shareToObject.ID;

									if (bContinueImport)
									{
										// Looks for an object with the source's name already at
										// the destination.
										VaultClientTreeObject			checkConflictWithThis	= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive(
											RepositoryPath.Combine( cs.NewSharePath, shareToObject.Name) );

										if (checkConflictWithThis != null)
										{
											// The loop scans items already accepted into this
											// transaction. If one deletes or moves away the path
											// at the share destination, or renames something to
											// that path, the conflict is already resolved. The
											// first such item stops the scan with bRename false.
											bool						bRename	= true;
											// This object has already been brought in by someone who ran this destination import in the past
											// We need to compare it to see if it is a different version than the one we are about to bring in.

											for (int nComboIdx = 0, nCountComboIdx = nct.Count; nComboIdx < nCountComboIdx; nComboIdx++ )
											{
												ChangeSetItem			csComboIdxCS		= nct[nComboIdx];
												switch( csComboIdxCS.Type )
												{
													case ChangeSetItemType.DeleteFile:
													case ChangeSetItemType.DeleteFolder:
													case ChangeSetItemType.MoveBranchObject:
														{
															// Delete and move items clear the conflict when
															// their path equals the share destination, compared
															// case-insensitively.
															bRename		= string.Compare(strSharePath, csComboIdxCS.DisplayRepositoryPath, true) != 0;
														}
														break;

													case ChangeSetItemType.Rename:
														{
															// A rename clears the conflict when the parent of
															// the renamed item plus its new name equals the
															// share destination.
															bRename		= string.Compare(strSharePath,
																RepositoryPath.Combine(RepositoryPath.GetFolder(csComboIdxCS.DisplayRepositoryPath),
																((ChangeSetItem_Rename_ImpExp) csComboIdxCS).NewName), true) != 0;
														}
														break;

													case ChangeSetItemType.CopyBranch:
														break;

													case ChangeSetItemType.Share:
														break;

													default:
														break;
												}

												if (!bRename)
													break;
											}

											if (bRename)
											{
												// If a different object blocks the destination, it
												// is deleted in a separate commit before the import
												// commit. If the blocking object is the source
												// itself, the share is dropped instead.
												if (shareToObject.ID != checkConflictWithThis.ID)
												{
												ChangeSetItemColl	cschk						= new ChangeSetItemColl( );

													if (checkConflictWithThis.ID == cs.ObjID)
													{
														// We're going to share this into a place where the original exact version already exists -
														// What we will do in this case is go ahead and rename the EXISTING object with a new name instead of
														// trying to move this existing object out of the way by renaming the object we're trying to
														// import.  Simply, if the new object is the exact same object, don't rename it -
														// Just rename the other conflicting object out of the way.
														hdCreatedItems.Remove( strSharePath );
														string				strOriginalRepositoryPath	= cs.RepositoryPath;
														cs.RepositoryPath							= RepositoryPath.Combine( cs.NewSharePath,
															RepositoryPath.GetFile( strOriginalRepositoryPath ));
														cs.NewSharePath								= RepositoryPath.GetFolder( strOriginalRepositoryPath );
														strSharePath								= RepositoryPath.Combine( cs.NewSharePath,
															RepositoryPath.GetFile( cs.RepositoryPath ) ).ToLower( );
														hdCreatedItems[strSharePath]				= 1;
													
														VaultClientTreeObject	treeObj						= shareToObject;
														shareToObject								= checkConflictWithThis;
														checkConflictWithThis						= treeObj;
													}

													// The delete item type follows the blocking object,
													// and the item is dated at the exported
													// transaction's begin time.
													if (checkConflictWithThis is VaultClientFile)
													{
														cschk.Add( new ChangeSetItem_DeleteFile( csTx.BeginTx,
															string.Format("Vault Import : Remove conflicting file before share at {0}", checkConflictWithThis.FullPath),
															string.Empty, checkConflictWithThis.ID, checkConflictWithThis.FullPath ));
													}
													else
													{
														cschk.Add( new ChangeSetItem_DeleteFolder( csTx.BeginTx,
															string.Format("Vault Import : Remove conflicting folder before share at {0}", checkConflictWithThis.FullPath),
															string.Empty, checkConflictWithThis.ID, checkConflictWithThis.FullPath ));
													}
													// This commit's return value is ignored; only a
													// thrown exception fails the transaction.
													m_ci.Commit( cschk, "Deleting conflict before share in Folder Import of " + m_strImportFolderPath);
												}
												else
												{
													// Note the transaction conflict, but we do not add the share
													// or create the item again.
													newChangeItem						= null;
												}
											}
										}
									}
								}
								break;

							case ChangeSetItemType.SnapshotBranch:
								{
									ChangeSetItem_Snapshot_ImpExp	cs				= (ChangeSetItem_Snapshot_ImpExp) newChangeItem;

									// The source must exist, but only the parent of the snapshot
									// target. The version is resolved through the same maps as
									// CopyBranch.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									cs.SnapshotPath								= GenerateImportPath( cs.SnapshotPath, cs.SnapshotObjPath, true, false, ref hdCreatedItems );
									cs.ObjID									= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath).ID;

									nObjID										= (long) m_htDependentImportedObjIDs[cs.ObjID];
									htObjVersion								= ((Hashtable) ((Hashtable) m_htDependentObjIDs[nObjID])[cs.OrigTxID] );
									cs.ObjVerID									= (long) htObjVersion[cs.ObjID];
								}
								break;

							case ChangeSetItemType.Undelete:
								{
									ChangeSetItem_Undelete_ImpExp	cs				= (ChangeSetItem_Undelete_ImpExp) newChangeItem;

									// Rather than a path lookup, the deleted object is found by a
									// key built from the mapped parent folder's ID and the
									// exported ID and version. A pinned-from version is added only
									// when m_htDependentObjIDs has the exported ID; otherwise 0 is
									// used.
									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, false, ref hdCreatedItems );

									VaultClientTreeObject		vctoUndeleteFolder	= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( RepositoryPath.GetFolder(cs.RepositoryPath) );

									long						lrObjID				= m_htDependentObjIDs.ContainsKey( cs.ObjID ) ? cs.PinnedFromObjVerID : 0;
									string						strAssoc			= frmImport.GetDeletedObjectsHash( vctoUndeleteFolder.ID, cs.ObjID,
										cs.Version, lrObjID );
									Queue						qLookupList			= (Queue) m_hdDeletedObjects[strAssoc];
									if ((qLookupList != null) && (qLookupList.Count > 0))
									{
										// Entries are dequeued in order. Each entry holds the
										// local object ID first and the deletion ID second.
										long[]					lret				= (long[]) qLookupList.Dequeue();

										cs.ObjID											= lret[0];
										cs.DeletionID										= lret[1];
										// An emptied queue is removed, so a missing key later
										// means that every matching deletion is used up.
										if (qLookupList.Count == 0)
											m_hdDeletedObjects.Remove( strAssoc );
									}
									else
									{
										// The item is still added, but with bContinueImport false
										// nothing is committed, and this result code is returned.
										nResult												= 1209;
										bContinueImport										= false;
									}
								}
								break;

							case ChangeSetItemType.UnpinItem:
								{
									ChangeSetItem_Unpin_ImpExp		cs						= (ChangeSetItem_Unpin_ImpExp) newChangeItem;

									cs.RepositoryPath							= GenerateImportPath( cs.RepositoryPath, cs.ObjPath, true, true, ref hdCreatedItems );
									// An unpin of a folder at version 1 with no pin is dropped. A
									// file in the same state still goes through.
									VaultClientTreeObject		vctoUnpinObj		= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( cs.RepositoryPath );

									// If this is a no-op unpin, then just skip it and move on...
									if ((vctoUnpinObj.Version == 1) && (vctoUnpinObj.PinFromObjVerID == 0))
									{
										if (vctoUnpinObj is VaultClientFolder)
											continue;
									}
									cs.ObjVerID									= vctoUnpinObj.ObjVerID;
								}
								break;

							default:
								// Item types not handled above are neither tagged nor added.
								continue;
						}

						// Skip to add when NULL is the new item!
						if (newChangeItem != null)
						{
							((IChangeSet_ImpExp) csi).Tag					= newChangeItem;
							// The Tag on the exported item links it to its clone; the Pin case
							// reads it back from a preceding Share.
							nct.Add( newChangeItem );
						}
					}

					if (bContinueImport)
					{
						if (nct.Count > 0)
						{
							// Both slots start at 1. On failure, the first non-zero slot becomes
							// the result: {0, 5} gives 5, and {3, 5} gives 3.
							int []						nAffectedItems		= new int[] { 1, 1 };
							// The commit runs as the exported user mapped through
							// m_hdExportedUserIDs, at the exported begin time, with the exported
							// comment. The end transaction ID is written to m_nEndTxID.
							if (m_ci.Commit_FolderImport( (ChangeSetItemColl) nct, csTx.BeginTx,
								((VaultUser)m_hdExportedUserIDs[csTx.TxUserID]).UserID, csTx.Comment, ref m_nEndTxID,
								ref nAffectedItems ))
							{
								nResult					= FolderCommandResult.ResultOk;
							}
							else
							{
								nResult					= (nAffectedItems[0] != 0) ? nAffectedItems[0] : nAffectedItems[1];
							}
						}
						else
						{
							// We're okay, just commited nothing because of combination actions between commits
							// They cancelled each other out
							// We will continue
							nResult					= FolderCommandResult.ResultOk;
							// The exported transaction is emptied in place, and it is that emptied
							// object the result returns.
							csTx.Clear();
						}
					}
				}
			}
			catch( Exception exProcessTx )
			{
				// Both descriptions are added when present, so the message shows the exported
				// items and the rewritten ones.
				string		strTxDesc	= string.Empty;
				if (csTx != null)
				{
					strTxDesc	+= "Exported Info by " + ((VaultUser)m_hdExportedUserIDs[csTx.TxUserID]).Login + " - " + frmMain.GetTransactionAsString(csTx);
				}
				if (nct != null)
				{
					strTxDesc	+= "\nImported Change Set - " + frmMain.GetTransactionAsString( nct );
				}

				ex		= new ApplicationException( "An exception occurred processing a transaction." + strTxDesc, exProcessTx);
			}

			// A successful import will obliterate any wasted duplicate folders from our staging location
			//	When we have a collapsed info view (as we wind up with during staging to our staging location)
			//	Some folders and files will not yet be "used" and we need to remove them.
			if ((nResult == FolderCommandResult.ResultOk) && (alDeleted.Count > 0))
			{
				// Runs only after a successful import. Any failure here is swallowed and does not
				// change the returned result.
				try
				{
					ChangeSetItemColl		ocstDel		= new ChangeSetItemColl();

					foreach (ChangeSetItem cstDel in alDeleted)
					{
						long							lItemID	= 0;
						long							lVersion = 0;
						if (cstDel is ChangeSetItem_DeleteFile)
						{
							ChangeSetItem_DeleteFile	tmpDel	= (ChangeSetItem_DeleteFile) cstDel;
							lItemID	= tmpDel.FileID;
							// The deletion ID comes from the response that the import commit
							// stored on the queued clone, and obliterate uses it as the version.
							lVersion = ((VaultResponseDelete) tmpDel.Request.Response).DeletionID;
						}
						else
						{
							ChangeSetItem_DeleteFolder	tmpDel	= (ChangeSetItem_DeleteFolder) cstDel;
							lItemID	= tmpDel.FolderID;
							lVersion = ((VaultResponseDelete) tmpDel.Request.Response).DeletionID;
						}

						ocstDel.Add(new ChangeSetItem_Obliterate(csTx.BeginTx, null, null, cstDel.DisplayRepositoryPath, lItemID, lVersion));
					}
					m_ci.Commit(ocstDel, "Obliterating unnecesary folders from Folder Import of " + m_strImportFolderPath);

				}
				catch
				{
				}
			}

			return new ImportCommandResult( nResult, csTx, ex );
		}

		/// <summary>
		/// Copies one exported label into a label item for the server. The import path gets " (I)"
		/// appended when the target is a different repository. Only recursive labels are sent; a
		/// non-recursive one is reported as ResultOk without a server call. The finally block wraps
		/// any non-OK outcome in an exception, whose inner exception may be null when the server
		/// returned a failure code.
		/// </summary>
		private ImportCommandResult ProcessLabel( VaultLabelItemX_ImpExp label )
		{
			int								nResult			= 1;
			Exception						ex				= null;
			VaultLib.VaultLabelItem			labeli			= null;

			try
			{
				labeli						= new VaultLabelItem();
				labeli.ItemPath				= label.CurrentPath;
				labeli.ImportItemPath		= (m_bImportToSameRepository ? label.LabelCreationPath : label.LabelCreationPath + " (I)" );
				labeli.Label				= label.Label;
				labeli.ObjVerID				= label.ObjVerID;
				labeli.Comment				= label.Comment;
				labeli.LabelDate			= label.LabelDate;
				labeli.Recursive			= label.Recursive;

				if (labeli.Recursive)
				{
					// The label is created as the exported user, mapped through
					// m_hdExportedUserIDs.
					nResult					= m_ci.Connection.AddLabelImport(m_ci.ActiveRepositoryID, ref labeli, ((VaultUser)m_hdExportedUserIDs[label.UserID]).UserID );
				}
				else
				{
					nResult					= FolderCommandResult.ResultOk;
				}
			}
			catch( Exception exLabel )
			{
				ex							= exLabel;
			}
			finally
			{
				if (nResult != FolderCommandResult.ResultOk)
				{
					string		strLabelDesc	= string.Empty;
					if (labeli != null)
					{
						strLabelDesc		= "  Label " + labeli.Label + " on " + labeli.LabelDate.ToString() + " by " + ((VaultUser)m_hdExportedUserIDs[label.UserID]).Login;
					}

					ex							= new ApplicationException( "An exception occurred during an import label." + strLabelDesc, ex);
				}
			}

			return new ImportCommandResult( nResult, labeli, ex );
		}

		/// <summary>
		/// Promotes one exported root label in two steps. First it adds a non-recursive label on
		/// the folder at CurrentPath, at that folder's current version. Then it promotes the items
		/// of the first promotion entry into that label, using the label ID returned in
		/// LabelResult. The promotion runs only if the add succeeded. An empty promotion list makes
		/// the indexer throw, which is wrapped like any other failure.
		/// </summary>
		private ImportCommandResult PromoteRootLabel( VaultLabelItemX_ImpExp label )
		{
			int								nResult			= 1;
			Exception						ex				= null;
			VaultLib.VaultLabelItem			labeli			= null;

			try
			{
				labeli						= new VaultLabelItem();
				labeli.ItemPath				= label.CurrentPath;
				labeli.Label				= label.Label;
				labeli.ObjVerID				= ((VaultClientFolder) m_ci.TreeCache.Repository.Root.FindFolderRecursive(labeli.ItemPath)).ObjVerID;
				labeli.Comment				= label.Comment;
				labeli.LabelDate			= label.LabelDate;
				labeli.Recursive			= false;

				// To promote a label, add it as a partial label for our root folder, then promote the delta
				//	labels into it.
				nResult						= m_ci.Connection.AddLabelImport( m_ci.ActiveRepositoryID, ref labeli, ((VaultUser)
					m_hdExportedUserIDs[label.UserID]).UserID );

				if (nResult == FolderCommandResult.ResultOk)
				{
					VaultDateTime			vdtLastAppliedDate	= VaultDate.EmptyDate();
					int						nApplied			= 0;
					string					strLabelApplied		= null;

					nResult				= m_ci.Connection.PromoteLabelItems( m_ci.ActiveRepositoryID, labeli.ItemPath, labeli.LabelResult.LabelID,
						labeli.Label, ref vdtLastAppliedDate, label.LabelPromotions[0].PromotionItems, out nApplied, out strLabelApplied );
				}
			}
			catch( Exception exLabel )
			{
				ex							= exLabel;
			}
			finally
			{
				if (nResult != FolderCommandResult.ResultOk)
				{
					string		strLabelDesc	= string.Empty;
					if (labeli != null)
					{
						strLabelDesc		= "  Label " + labeli.Label + " on " + labeli.LabelDate.ToString() + " by " + ((VaultUser)m_hdExportedUserIDs[label.UserID]).Login;
					}

					ex							= new ApplicationException( "An exception occurred during an import label." + strLabelDesc, ex);
				}
			}

			return new ImportCommandResult( nResult, labeli, ex );
		}

		/// <summary>
		/// Moves the staged copy of the exported folder into the import folder. It acts only when
		/// the staged folder exists and maps to the exported object ID. A pinned folder is unpinned
		/// first, missing import folders are created, and then either the folder itself or its
		/// direct children are moved. After the move the pin is restored. The result is ResultOk
		/// when there was nothing to move or the commit succeeded.
		/// </summary>
		private ImportCommandResult PostImportCleanup_MoveItemsToImportFolder(  )
		{
			ChangeSetItemColl					ocstCollection			= new ChangeSetItemColl();
			VaultDateTime						serverNow				= VaultDateTime.Now;

			int									nResult					= 1;
			Exception							ex						= null;

			// Based on the mode, we will continue to map the selected folder to the new import folder (perhaps as a child if we select the base
			// project folder ($/$), we will map everything in).  In other cases, we just want to move the selected folder to this new location.
			long								lPinnedFromObjVerIDToMove		= 0;
			long								lObjVerIDToMove					= 0;
			string								strFileNameToImport				= string.Empty;
			string								strRepositoryPath				= m_strStagingFolderPath;
			if (m_strExportedFolderPath != "$")
			{
				// A root export is staged at the staging folder itself; any other export sits at
				// its own path beneath staging.
				strRepositoryPath				= RepositoryPath.Combine(m_strStagingFolderPath, m_strExportedFolderPath.Substring(2));
			}
			try
			{
				VaultClientFolder				vcfItem			= m_ci.TreeCache.Repository.Root.FindFolderRecursive( strRepositoryPath );
				// An ID missing from m_htDependentImportedObjIDs makes the unboxing cast throw,
				// which the catch reports.
				if ((vcfItem != null) && ((long) m_htDependentImportedObjIDs[vcfItem.ID] == m_nExportedObjID))
				{
					strFileNameToImport						= vcfItem.Name;

					lObjVerIDToMove							= vcfItem.ObjVerID;
					lPinnedFromObjVerIDToMove				= vcfItem.PinFromObjVerID;
					if (lPinnedFromObjVerIDToMove != 0)
					{
						// Unpin the old staging folder to get rid of that step...
						ChangeSetItemColl				ocstUnpinCollection		= new ChangeSetItemColl( 1 );
						ocstUnpinCollection.Add( new ChangeSetItem_Unpin( serverNow, null, null, lObjVerIDToMove, strRepositoryPath ) );
						try
						{
							// Unpin failures are ignored; the move goes ahead either way.
							m_ci.Commit( ocstUnpinCollection, "Unpinning Folder from Import of " + m_strExportedFolderPath );
						}
						catch
						{
						}
					}

					VaultClientFolder				vcfImportFolder	= m_ci.TreeCache.Repository.Root.FindFolderRecursive( m_strImportFolderPath );
					// A new import folder is made, from its first missing parent down, in the same commit as the moves into it.
					for (string strNewFolder = m_strImportFolderPath; vcfImportFolder == null; strNewFolder = RepositoryPath.GetFolder( strNewFolder ))
					{
						// Walks up from the import folder and inserts each missing level at the
						// front. For example, import "$/a/b/c" with only "$/a" present queues
						// create "$/a/b" and then create "$/a/b/c", ahead of the moves in the same
						// commit.
						ocstCollection.Insert( 0, new ChangeSetItem_CreateFolder( serverNow, null, null, strNewFolder ) );
						vcfImportFolder	= m_ci.TreeCache.Repository.Root.FindFolderRecursive( RepositoryPath.GetFolder( strNewFolder ) );
					}
					// In subfolder mode the exported folder keeps its name under the import
					// folder. Otherwise its files and folders are moved up one level.
					if (m_bImportToSubfolder)
					{
						// Move the top level folder (which has the same name as the project/exported folder) to the new path
						ocstCollection.Add( new ChangeSetItem_Move( serverNow, null, null, vcfItem.ID,
							vcfItem.FullPath, m_strImportFolderPath ) );
					}
					else
					{
						// Move the top level sub folders and files so that they do not retain the extra indent of the export name
						if (vcfItem.Files != null)
						{
							foreach (VaultClientFile vcfChild in vcfItem.Files)
							{
								ocstCollection.Add( new ChangeSetItem_Move( serverNow, null, null, vcfChild.ID,
									vcfChild.FullPath, m_strImportFolderPath ) );
							}
						}

						if (vcfItem.Folders != null)
						{
							foreach (VaultClientFolder vcfChild in vcfItem.Folders)
							{
								ocstCollection.Add( new ChangeSetItem_Move( serverNow, null, null, vcfChild.ID,
									vcfChild.FullPath, m_strImportFolderPath ) );
							}
						}
					}
				}
			}
			catch( Exception exFindStagingFolder )
			{
				ex				= new ApplicationException("An exception was encountered on Post Import Cleanup (Move Items) while looking up the objects " +
					strRepositoryPath + " and " + m_strImportFolderPath + ".", exFindStagingFolder);
			}

			// Preset to 1 when moves are pending, so any path that does not reach a successful
			// commit reports failure.
			nResult					= (ocstCollection.Count > 0) ? 1 : FolderCommandResult.ResultOk;
			if ((ex == null) && (ocstCollection.Count > 0))
			{
				try
				{
					if (m_ci.Commit( ocstCollection, "Folder from Import of " + m_strExportedFolderPath))
					{
						nResult			= FolderCommandResult.ResultOk;
						// Restore the pin that we originally had on the folder being pinned, now that we're done...
						if (lPinnedFromObjVerIDToMove != 0)
						{
							ChangeSetItemColl				ocstPinCollection		= new ChangeSetItemColl( 1 );
							// The pin is restored at the import folder plus the staged folder's
							// name, and errors are ignored.
							ocstPinCollection.Add( new ChangeSetItem_Pin( serverNow, null, null, lObjVerIDToMove, RepositoryPath.Combine(
								m_strImportFolderPath, strFileNameToImport ) ) );
							try
							{
								m_ci.Commit( ocstPinCollection, "Pinning Folder from Import of " + m_strExportedFolderPath );
							}
							catch
							{
							}
						}
					}
				}
				catch( Exception exMove )
				{
					string		strTxDesc						= "  Tx Info - ";
					if (ocstCollection != null)
					{
						strTxDesc								+= frmMain.GetTransactionAsString(ocstCollection);
					}

					ex				= new ApplicationException( "An exception was encountered on Post Import Cleanup (Move Items) while committing the the move of items in root." +
						strTxDesc + ".", exMove);
				}
			}

			return new ImportCommandResult( nResult, null, ex );
		}

		/// <summary>
		/// Carries items deleted directly under the staged exported folder over to the import
		/// folder. It undeletes them, unpins the pinned ones, moves them all and re-pins them, then
		/// deletes them again at the new place. A failed undelete, move or delete sets
		/// bEarlyTermination, which skips the later stages and makes the result 1. Unpin and pin
		/// failures are ignored.
		/// </summary>
		private ImportCommandResult PostImportCleanup_MoveDeletedItemsToImportFolder(  )
		{
			Exception							ex						= null;
			ChangeSetItemColl					ocstCollection			= new ChangeSetItemColl();
			VaultDateTime						serverNow				= VaultDateTime.Now;
			bool								bEarlyTermination		= false;
			HybridDictionary					hdPinnedItems			= new HybridDictionary();
			VaultDeletedObject[]				veoItems				= null;
			string								strRepositoryPath		= string.Empty;
			try
			{
				// Find any deleted items at the top level
				strRepositoryPath				= m_strStagingFolderPath;
				if (m_strExportedFolderPath != "$")
				{
					strRepositoryPath				= RepositoryPath.Combine(m_strStagingFolderPath, m_strExportedFolderPath.Substring(2));
				}
				VaultClientFolder				vcfRootLevel	= m_ci.TreeCache.Repository.Root.FindFolderRecursive( strRepositoryPath );
				if ((vcfRootLevel != null) && ((long) m_htDependentImportedObjIDs[vcfRootLevel.ID] == m_nExportedObjID))
				{
					// Deleted objects are listed only when the staged folder exists and maps to
					// the exported object ID. Otherwise veoItems stays null and nothing follows.
					m_ci.Connection.ListDeletedObjects( m_ci.ActiveRepositoryID, strRepositoryPath, false, ref veoItems );
				}
			}
			catch( Exception exFindStagingFolder )
			{
				bEarlyTermination				= true;
				veoItems						= null;
				ex								= new ApplicationException("An exception was encountered on Post Import Cleanup (Move Deleted Items) while looking up the deleted objects of " +
					strRepositoryPath + ".", exFindStagingFolder);
			}

			if (veoItems != null)
			{
				foreach (VaultDeletedObject deletedObj in veoItems)
				{
					ocstCollection.Add( new ChangeSetItem_Undelete( serverNow, null, null, deletedObj.ID, deletedObj.FullPath,
						deletedObj.DeletionID ) );
				}
			}
			if (!bEarlyTermination && (ocstCollection.Count > 0))
			{
				try
				{
					m_ci.Commit( ocstCollection, "Temporary Undelete for Vault Import on " + m_strImportFolderPath );
				}
				catch( Exception exUndelete )
				{
					string		strTxDesc			= "  Tx Info -  ";
					if (ocstCollection != null)
					{
						strTxDesc					+= frmMain.GetTransactionAsString(ocstCollection);
					}

					ex								= new ApplicationException("An exception was encountered on Post Import Cleanup (Move Deleted Items) while undeleting the objects of " +
						strRepositoryPath + "." + strTxDesc + ".", exUndelete);

					bEarlyTermination					= true;
				}
			}
			if (!bEarlyTermination && (ocstCollection.Count > 0))
			{
				// Unpin the items we need to move over...
				ChangeSetItemColl						ocstUnpinCollection	= new ChangeSetItemColl();

				foreach (VaultDeletedObject deletedObj in veoItems)
				{
					VaultClientTreeObject				treeObj				= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( deletedObj.FullPath );
					if (treeObj.PinFromObjVerID != 0)
					{
						// The object version ID is the key; it is later used as the version to pin
						// again.
						hdPinnedItems[treeObj.ObjVerID]						= treeObj;
						ocstUnpinCollection.Add( new ChangeSetItem_Unpin( serverNow, null, null, treeObj.ObjVerID, deletedObj.FullPath ));

					}
				}

				if (ocstUnpinCollection.Count > 0)
				{
					try
					{
						m_ci.Commit( ocstUnpinCollection, "Unpin from Folder Import " + m_strImportFolderPath );
					}
					catch
					{
					}
				}
			}
			if (!bEarlyTermination && (ocstCollection.Count > 0))
			{
				// Now, move the items to the right location...
				ocstCollection.Clear();
				foreach (VaultDeletedObject deletedObj in veoItems)
				{
					ocstCollection.Add( new ChangeSetItem_Move( serverNow, null, null, deletedObj.ID, deletedObj.FullPath,
						m_strImportFolderPath ) );
				}
				try
				{
					m_ci.Commit( ocstCollection, "Move from Folder Import " + m_strImportFolderPath  );
				}
				catch( Exception exMove )
				{
					string		strTxDesc			= "  Tx Info - ";
					if (ocstCollection != null)
					{
						strTxDesc					+= frmMain.GetTransactionAsString(ocstCollection);
					}

					ex								= new ApplicationException("An exception was encountered on Post Import Cleanup (Move Deleted Items) while moving the deleted objects of " +
						strRepositoryPath + "." + strTxDesc + ".", exMove);

					bEarlyTermination					= true;
				}
			}
			// Re-pinning runs whenever unpins were recorded, even if the move failed.
			if (hdPinnedItems.Count > 0)
			{
				string	strCheckFullRepositoryPath	= null;
				ChangeSetItemColl					ocstPinCollection	= new ChangeSetItemColl( hdPinnedItems.Count );
				VaultClientFolder					vcfImportFolder	= m_ci.TreeCache.Repository.Root.FindFolderRecursive( m_strImportFolderPath );

				foreach (DictionaryEntry deItem in hdPinnedItems)
				{
					VaultClientTreeObject			treeObj				= (VaultClientTreeObject) deItem.Value;
					VaultClientTreeObject			treeObjCheck		= null;
					if (treeObj is VaultClientFile)
					{
						treeObjCheck									= vcfImportFolder.FindFileRecursive( treeObj.ID );
					}
					else
					{
						treeObjCheck									= vcfImportFolder.FindFolderRecursive( treeObj.ID );
					}

					strCheckFullRepositoryPath							= RepositoryPath.Combine( m_strImportFolderPath, treeObj.Name);
					// An item is re-pinned only if it is found by ID under the import folder and
					// its full path equals the import folder plus its name, compared
					// case-insensitively.
					if ((treeObjCheck != null) && (string.Compare(treeObjCheck.FullPath, strCheckFullRepositoryPath, true) == 0))
					{
						ocstPinCollection.Add( new ChangeSetItem_Pin( serverNow, null, null, (long) deItem.Key, strCheckFullRepositoryPath ));
					}
				}

				if (ocstPinCollection.Count > 0)
				{
					try
					{
						m_ci.Commit( ocstPinCollection, "Pin from Folder Import " + m_strImportFolderPath );
					}
					catch
					{
					}
				}
			}

			if (!bEarlyTermination && (ocstCollection.Count > 0))
			{
				// Now, as long as we had success above in committing, attempt to delete the
				// temporarily undeleted objects
				ocstCollection.Clear();
				try
				{
					foreach (VaultDeletedObject deletedObj in veoItems)
					{
						// Each item is looked up by name directly under the import folder. A name
						// not found there leaves treeObj null, so the path read throws and the
						// catch reports the failure.
						VaultClientTreeObject		treeObj			= m_ci.TreeCache.Repository.Root.FindTreeObjectRecursive( RepositoryPath.Combine(
							m_strImportFolderPath, deletedObj.Name) );

						if (treeObj is VaultClientFile)
						{
							ocstCollection.Add( new ChangeSetItem_DeleteFile(serverNow, null, null, deletedObj.ID,
								treeObj.FullPath) );
						}
						else
						{
							ocstCollection.Add( new ChangeSetItem_DeleteFolder(serverNow, null, null, deletedObj.ID,
								treeObj.FullPath) );
						}
					}

					m_ci.Commit( ocstCollection, "Deleted as part of Folder Import " + m_strImportFolderPath );
				}
				catch( Exception exDelete )
				{
					string		strTxDesc			= "  Tx Info - ";
					if (ocstCollection != null)
					{
						strTxDesc					+= frmMain.GetTransactionAsString(ocstCollection);
					}

					bEarlyTermination				= true;
					ex		= new ApplicationException("An exception was encountered on Post Import Cleanup (Move Deleted Items) while deleting the moved / deleted objects of " +
						strRepositoryPath + "." + strTxDesc + ".", exDelete);
				}
			}

			return new ImportCommandResult( (bEarlyTermination) ? 1 : FolderCommandResult.ResultOk, null, ex );
		}

		/// <summary>
		/// Removes the staging folder with a system delete in one commit, and that commit's
		/// transaction ID is written into m_nEndTxID. If the folder is not in the tree cache, the
		/// .ID read throws and the catch reports it.
		/// </summary>
		private ImportCommandResult PostImportCleanup_StagingFolder(  )
		{
			int									nResult						= 1;
			Exception							ex							= null;

			try
			{
				// Destroy the staging folder
				ChangeSetItemColl				ocstCollection				= new ChangeSetItemColl();
				VaultClientFolder				vcfStagingFolder			= m_ci.TreeCache.Repository.Root.FindFolderRecursive(m_strStagingFolderPath);

				// Using SystemDelete to bypass any "folders have items" warning (may happen in pin situations where things are left
				// in place...
				ChangeSetItem_SystemDeleteFolder	csiSystemDelFolder		= new ChangeSetItem_SystemDeleteFolder( VaultDateTime.Now, null, null,
					vcfStagingFolder.ID, m_strStagingFolderPath);

				ocstCollection.Add( csiSystemDelFolder );
				m_ci.Commit( ocstCollection, "Removed working project from Import of " + m_strExportedFolderPath, ref m_nEndTxID );

				nResult									= FolderCommandResult.ResultOk;
			}
			catch( Exception exCreate )
			{
				ex		= new ApplicationException("An exception was encountered on Post Import Cleanup (Obliterate Staging Folder) with " +
					m_strStagingFolderPath + ".", exCreate);
			}

			return new ImportCommandResult( nResult, null, ex );
		}

		/// <summary>
		/// Thread body. It creates the shutdown mutex owned by this thread, marks itself Running,
		/// and runs queued commands one at a time until the state becomes Exiting. Commands run
		/// while the queue lock is held. Each finished command is handed to its item's delegate
		/// through BeginInvoke, with CompletedCommandResults ending the call. The mutex is released
		/// on exit by this same thread, as a Mutex requires.
		/// </summary>
		public void WorkerImportProc(  )
		{
			m_mutexShutdownComplete		= new Mutex(true);

			lock( m_otsLock ) 
			{
				m_wtsState				= ThreadState.WorkerThreadState.Running;
			}

			while (GetCurrentThreadState() != ThreadState.WorkerThreadState.Exiting )
			{
				lock( m_q.SyncRoot ) 
				{
					// A wake-up with an empty queue, such as from a pause or exit signal, falls
					// through with no item, and the loop test rechecks the state.
					if( m_q.Count == 0 ) 
						Monitor.Wait( m_q.SyncRoot );

					if( m_wtsState == ThreadState.WorkerThreadState.Paused ) 
					{ 
						// While paused, the loop sleeps 200 ms and starts over, leaving queued
						// items in place.
						Thread.Sleep( 200 );
						continue;
					}
					ImportWorkerThreadItem	item	= null;
					if( m_q.Count > 0 ) 
					{
                        try
                        {
                            // A failed dequeue yields no item, and that pass is skipped.
                            item = (ImportWorkerThreadItem)m_q.Dequeue();
                        }
                        catch
                        {
                            item = null;
                        }
					}

                    if (item != null)
                    {
                        // A command type not listed leaves Result unchanged but is still returned
                        // through the delegate.
                        switch (item.Cmd.Type)
                        {
                            case ImportFolderCommandType.Initialize:
                                item.Cmd.Result	= ProcessInitialize((InitializeImportParam) item.Cmd.Param);
                                break;

                            case ImportFolderCommandType.VerifyExportFile:
                                // Verification always succeeds here.
                                item.Cmd.Result = new ImportCommandResult(FolderCommandResult.ResultOk);
                                break;

                            case ImportFolderCommandType.ProcessTransaction:
                                item.Cmd.Result	= ProcessTransaction((ChangeSet_Transaction) item.Cmd.Param);
                                break;

                            case ImportFolderCommandType.ProcessLabel:
                                item.Cmd.Result	= ProcessLabel((VaultLabelItemX_ImpExp) item.Cmd.Param);
                                break;

                            case ImportFolderCommandType.PromoteRootLabel:
                                item.Cmd.Result	= PromoteRootLabel((VaultLabelItemX_ImpExp) item.Cmd.Param);
                                break;

							case ImportFolderCommandType.PostImportCleanup_MoveItemsToImportFolder:
								item.Cmd.Result	= PostImportCleanup_MoveItemsToImportFolder( );
								break;

							case ImportFolderCommandType.PostImportCleanup_MoveDeletedItemsToImportFolder:
								item.Cmd.Result	= PostImportCleanup_MoveDeletedItemsToImportFolder( );
								break;

							case ImportFolderCommandType.PostImportCleanup_StagingFolder:
								item.Cmd.Result	= PostImportCleanup_StagingFolder( );
								break;

								// Just put the error in our results and return it
                            case ImportFolderCommandType.Error:
                                // An Error command carries its exception as the parameter and
                                // reports it with result code 1.
                                item.Cmd.Result = new ImportCommandResult(1, null,
                                    (Exception)item.Cmd.Param);
                                break;
						}

                        AsyncCallback d = new AsyncCallback(CompletedCommandResults);
						// The delegate runs asynchronously on a pool thread; the state object is
						// not used by CompletedCommandResults.
						item.Delegate.BeginInvoke( item.Cmd, d, new object());
					}
				}
			}

			m_mutexShutdownComplete.ReleaseMutex();
		}

		/// <summary>
		/// The client instance used for all tree-cache lookups and commits.
		/// </summary>
		private ClientInstance						m_ci;

		// private! not to be messed with by the main thread
		private Mutex								m_mutexShutdownComplete;
		/// <summary>
		/// Synchronized queue of pending items; its SyncRoot is also the monitor used for Wait and
		/// the pulses.
		/// </summary>
		private Queue								m_q								= Queue.Synchronized( new Queue() );
		/// <summary>
		/// Guarded by m_otsLock for the signal methods and GetCurrentThreadState.
		/// </summary>
		private ThreadState.WorkerThreadState		m_wtsState;
		private object								m_otsLock						= new Object();
		private bool								m_bImportToSameVaultServer;
		private bool								m_bImportToSameRepository;
		private bool								m_bTryImportDestPath;
		private bool								m_bImportToSubfolder;
		/// <summary>
		/// Set by ProcessInitialize and read by the CreateFolder skip rule in ProcessTransaction.
		/// </summary>
		private bool								m_bStagingFolderCreated;
		/// <summary>
		/// Stays -1 until the staging folder commit writes its transaction ID.
		/// </summary>
		private long								m_nBegTxID						= -1;
		/// <summary>
		/// Rewritten by each transaction commit and by the staging folder removal.
		/// </summary>
		private long								m_nEndTxID						= -1;
		private string								m_strImportFolderPath			= string.Empty;
		/// <summary>
		/// Empty until ProcessInitialize sets it; GenerateImportPath's fallback and every cleanup
		/// step build on it.
		/// </summary>
		private string								m_strStagingFolderPath			= string.Empty;
		private string								m_strExportedFolderPath			= string.Empty;
		private string								m_strLCExportedFolderPathWithSlash	= '/'.ToString();
		/// <summary>
		/// Exported object ID, then original transaction ID, then local object ID to version ID, as
		/// read by the version lookups.
		/// </summary>
		private Hashtable							m_htDependentObjIDs;
		/// <summary>
		/// Local object ID to exported object ID, filled at Initialize and by existing folders
		/// found during CreateFolder.
		/// </summary>
		private Hashtable							m_htDependentImportedObjIDs;
		private Hashtable							m_htExportedLabelObjIDs;
		private long								m_nExportedObjID;
		private string								m_strExportedFolderObjPath		= string.Empty;
		private string								m_strExportedFolderObjPathWithSlash	= '/'.ToString();

		/// <summary>
		/// Exported user ID to a VaultUser, whose UserID is used for commits and labels and whose
		/// Login is used in messages.
		/// </summary>
		private System.Collections.Specialized.HybridDictionary	m_hdExportedUserIDs;
		/// <summary>
		/// Key from frmImport.GetDeletedObjectsHash to a Queue of two-element long arrays, consumed
		/// by Undelete.
		/// </summary>
		private System.Collections.Specialized.HybridDictionary	m_hdDeletedObjects;
	}
}
