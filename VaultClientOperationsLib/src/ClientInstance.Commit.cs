using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Committing pending changes: one server transaction with a request for each change,
	/// the content of added and changed files uploaded as VCDIFF deltas (from nothing, or
	/// from the baseline the edit started from).
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// One request of the transaction being built, with the file whose delta goes up for it.
		/// </summary>
		private class TxRequest
		{
			public VaultRequestItem Request;
			public string DiskFile;
			public string DeltaFile;
			public ChangeSetItem Item;
		}

		/// <summary>
		/// Commits items with the pending change set's comment (see Commit(items, comment)).
		/// </summary>
		public bool Commit( ChangeSetItemColl items )
		{
			return Commit( items, null );
		}

		/// <summary>
		/// Commits items in one transaction with strComment (the change set's comment when
		/// null). Unmodified check outs are released instead; a checked out file missing from
		/// disk is left pending. After a commit the working copies of deleted files go when the
		/// delete says so (ShouldPerformInWorkingFolder), the tree is refreshed, renamed and moved
		/// working files go to their new places, committed working files become the new
		/// baselines, and the items leave the pending change set. Returns false (nothing
		/// committed) when the server refuses a request.
		/// </summary>
		public bool Commit( ChangeSetItemColl items, string strComment )
		{
			return CommitItems( items, strComment, false, false );
		}

		/// <summary>
		/// Commits items with the pending change set's comment (see Commit(items, comment)).
		/// With bKeepCheckedOut the checked in files are checked out again (with the lock they
		/// had) and unmodified check outs are kept; with bCheckInUnmodified unmodified checked
		/// out files are sent as new versions instead of being released. nRevision gets the
		/// revision the commit made (it is left as it is when nothing was sent).
		/// </summary>
		public bool Commit( ChangeSetItemColl items, bool bKeepCheckedOut, bool bCheckInUnmodified, ref long nRevision )
		{
			return Commit( items, null, bKeepCheckedOut, bCheckInUnmodified, ref nRevision );
		}

		/// <summary>
		/// Commits items with strComment (the change set's comment when null), as
		/// Commit(items, bKeepCheckedOut, bCheckInUnmodified, ref nRevision) does.
		/// </summary>
		public bool Commit( ChangeSetItemColl items, string strComment, bool bKeepCheckedOut, bool bCheckInUnmodified, ref long nRevision )
		{
			_nLastCommitRevision = 0;
			bool bRet = CommitItems( items, strComment, bKeepCheckedOut, bCheckInUnmodified );
			if ( bRet && _nLastCommitRevision != 0 )
			{
				nRevision = _nLastCommitRevision;
			}
			return bRet;
		}

		private bool CommitItems( ChangeSetItemColl items, string strComment, bool bKeepCheckedOut, bool bCheckInUnmodified )
		{
			if ( strComment == null )
			{
				strComment = _treeCache.ChangeSetComment;
			}
			List<TxRequest> txRequests = new List<TxRequest>();
			List<VaultClientFile> unmodified = new List<VaultClientFile>();
			List<ChangeSetItem> done = new List<ChangeSetItem>();
			Dictionary<long, int> lockTypes = new Dictionary<long, int>();
			Dictionary<long, string> localPaths = new Dictionary<long, string>();
			string strTempFolder = Path.Combine( Path.GetTempPath(), "vaultcommit-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( strTempFolder );
			try
			{
				foreach ( ChangeSetItem item in items )
				{
					if ( item is ChangeSetItem_Unmodified && bCheckInUnmodified == false )
					{
						VaultClientFile f = ( Repository.Root != null ) ? Repository.Root.FindFileRecursive( ( (ChangeSetItem_Unmodified)item ).FileID ) : null;
						if ( f != null && bKeepCheckedOut == false )
						{
							unmodified.Add( f );
						}
						done.Add( item );
					}
					else if ( item is ChangeSetItem_Unmodified )
					{
						ChangeSetItem_Unmodified unmod = (ChangeSetItem_Unmodified)item;
						AddRequests( new ChangeSetItem_Modified( unmod.Time, unmod.Comment, unmod.Properties, unmod.FileID, unmod.FileObjVerID, unmod.DiskFile, unmod.RepositoryPath ), strComment, strTempFolder, txRequests );
						done.Add( item );
					}
					else if ( item is ChangeSetItem_CheckedOutMissing )
					{
						EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, item.DisplayRepositoryPath + " is checked out but missing from disk; it was not committed." ) );
					}
					else
					{
						AddRequests( item, strComment, strTempFolder, txRequests );
						done.Add( item );
					}
				}

				foreach ( TxRequest r in txRequests )
				{
					VaultClientCheckOutUser co = ( r.Request is VaultRequestCheckIn ) ? FindCheckOut( Repository.Root.FindFileRecursive( ( (VaultRequestCheckIn)r.Request ).ID ), true, true, false ) : null;
					if ( co != null )
					{
						lockTypes[( (VaultRequestCheckIn)r.Request ).ID] = co.LockType;
						localPaths[( (VaultRequestCheckIn)r.Request ).ID] = co.LocalPath;
					}
				}
				if ( txRequests.Count > 0 && RunTransaction( txRequests, strComment ) == false )
				{
					return false;
				}
			}
			finally
			{
				Directory.Delete( strTempFolder, true );
			}

			if ( txRequests.Count > 0 )
			{
				foreach ( ChangeSetItem item in done )
				{
					ChangeSetItem_DeleteFile del = item as ChangeSetItem_DeleteFile;
					VaultClientFile f = ( del != null && del.ShouldPerformInWorkingFolder ) ? Repository.Root.FindFileRecursive( del.FileID ) : null;
					WorkingFolder wf = GetWorkingFolder( f );
					if ( wf != null && File.Exists( wf.GetWorkingFilename( f ) ) )
					{
						File.SetAttributes( wf.GetWorkingFilename( f ), FileAttributes.Normal );
						File.Delete( wf.GetWorkingFilename( f ) );
					}
				}
				Refresh();
				foreach ( ChangeSetItem item in done )
				{
					if ( item is ChangeSetItemNamespaceChange )
					{
						string strDest = ( (ChangeSetItemNamespaceChange)item ).DestReposPath;
						PerformPendingServerNamespaceChanges( strDest );
						// the server gives a renamed or moved file a new version of the same content (or of the content checked in with it)
						VaultClientFile f = Repository.Root.FindFileRecursive( strDest );
						WorkingFolder wf = GetWorkingFolder( f );
						if ( f != null && localPaths.ContainsKey( f.ID ) && File.Exists( localPaths[f.ID] ) == false )
						{
							// its check out's working file went with it; a shared file's other places keep theirs
							localPaths[f.ID] = GetWorkingFilename( f );
						}
						if ( wf != null && wf.HasManagedFile( f ) && File.Exists( wf.GetWorkingFilename( f ) )
							&& new FileCRC32().GetCRC( wf.GetWorkingFilename( f ) ) == f.FileCRC )
						{
							wf.SetBaseline( f );
							wf.MakeWritable( f, _wfOptions.MakeWritable );
						}
					}
				}
				foreach ( TxRequest r in txRequests )
				{
					if ( r.DiskFile == null )
					{
						continue;
					}
					VaultClientFile f = Repository.Root.FindFileRecursive( r.Request.ItemPath );
					WorkingFolder wf = GetWorkingFolder( f );
					if ( f != null && wf != null && string.Compare( wf.GetWorkingFilename( f ), Path.GetFullPath( r.DiskFile ), StringComparison.OrdinalIgnoreCase ) == 0 )
					{
						SetMyCheckOut( f, 0, null, false );
						wf.SetBaseline( f );
						wf.MakeWritable( f, _wfOptions.MakeWritable );
					}
				}
			}
			if ( bKeepCheckedOut )
			{
				CheckOutAgain( lockTypes, localPaths );
			}
			if ( unmodified.Count > 0 )
			{
				UndoCheckOut( unmodified.ToArray(), LocalCopyType.Leave );
			}
			ChangeSetItemColl pending = _treeCache.ChangeSetItems;
			foreach ( ChangeSetItem item in done )
			{
				pending.Remove( item );
			}
			if ( pending.Count == 0 )
			{
				_treeCache.ChangeSetComment = string.Empty;
			}
			_treeCache.SaveChangeSet();
			_treeCache.Save();
			NotifyChangeSetItemsChanged();
			return true;
		}

		/// <summary>
		/// Checks out again the checked in files of lockTypes (file ID, lock it had), each at the
		/// place whose working file its check out named (localPaths: file ID, local path); a check
		/// out the server refuses is reported as a message.
		/// </summary>
		private void CheckOutAgain( Dictionary<long, int> lockTypes, Dictionary<long, string> localPaths )
		{
			foreach ( KeyValuePair<long, int> kv in lockTypes )
			{
				VaultClientFile f = FindCheckedOutFile( kv.Key, localPaths[kv.Key] );
				if ( f == null )
				{
					continue;
				}
				string strError = null;
				try
				{
					VaultResponseItem[] responses = CheckOut( f, (byte)kv.Value, null );
					if ( responses[0].Status != 0 && responses[0].Status != STATUS_READY_FOR_DOWNLOAD )
					{
						strError = VaultConnection.GetSoapExceptionMessage( responses[0].Status );
					}
				}
				catch ( CheckOutFailedException e )
				{
					strError = e.Message;
				}
				if ( strError != null )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, f.FullPath + " was checked in but could not be checked out again: " + strError ) );
				}
			}
		}

		/// <summary>
		/// Begins the transaction, uploads the deltas, and commits it; on any refusal the
		/// transaction is aborted and false returned.
		/// </summary>
		private bool RunTransaction( List<TxRequest> txRequests, string strComment )
		{
			VaultRequestItem[] requests = new VaultRequestItem[txRequests.Count];
			for ( int i = 0; i < requests.Length; i++ )
			{
				requests[i] = txRequests[i].Request;
			}
			string strTxID;
			int nBeginStatus = _connection.BeginTx( _nActiveRepositoryID, strComment, ref requests, out strTxID );
			bool bOK = true;
			for ( int i = 0; i < requests.Length; i++ )
			{
				txRequests[i].Item.Request = requests[i];
				int nStatus = ( requests[i] != null && requests[i].Response != null ) ? requests[i].Response.Status : -1;
				if ( nStatus != 0 )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, txRequests[i].Request.ItemPath + ": " + VaultConnection.GetSoapExceptionMessage( nStatus ) ) );
					bOK = false;
				}
			}
			if ( nBeginStatus != 0 )
			{
				// the server keeps no transaction that it refused, so there is nothing to abort
				if ( bOK )
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, "The commit failed: " + VaultConnection.GetSoapExceptionMessage( nBeginStatus ) ) );
				return false;
			}
			VaultDateTime dtBegin;
			long nNewRevision;
			VaultResponseItem[] responses;
			if ( bOK )
			{
				for ( int i = 0; i < requests.Length; i++ )
				{
					if ( txRequests[i].DeltaFile != null )
					{
						string strToken = ( requests[i].Response is VaultResponseAddFile ) ? ( (VaultResponseAddFile)requests[i].Response ).FileToken
							: ( requests[i].Response is VaultResponseCheckIn ) ? ( (VaultResponseCheckIn)requests[i].Response ).FileToken : null;
						try
						{
							_connection.UploadFile( strTxID, strToken, txRequests[i].DeltaFile );
						}
						catch ( System.Net.WebException e )
						{
							EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, txRequests[i].Request.ItemPath + ": " + e.Message ) );
							bOK = false;
							break;
						}
					}
				}
			}
			int nEndStatus = _connection.EndTx( strTxID, bOK ? VaultTxAction.Commit : VaultTxAction.Abort, out dtBegin, out nNewRevision, out responses );
			if ( bOK && nEndStatus != 0 )
			{
				EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Error, "The commit failed: " + VaultConnection.GetSoapExceptionMessage( nEndStatus ) ) );
				bOK = false;
			}
			if ( bOK )
			{
				_nLastCommitRevision = nNewRevision;
				EmitMessage( new ProgressMessage( "Committed at revision " + nNewRevision.ToString() + "." ) );
			}
			return bOK;
		}

		/// <summary>
		/// Adds the request(s) of one change.
		/// </summary>
		private void AddRequests( ChangeSetItem item, string strComment, string strTempFolder, List<TxRequest> txRequests )
		{
			switch ( item.Type )
			{
				case ChangeSetItemType.AddFile:
				{
					ChangeSetItem_AddFile add = (ChangeSetItem_AddFile)item;
					txRequests.Add( FileRequest( new VaultRequestAddFile(), add.RepositoryPath, add.DiskFile, null, strComment, strTempFolder, item ) );
					break;
				}
				case ChangeSetItemType.Modified:
				{
					ChangeSetItem_Modified mod = (ChangeSetItem_Modified)item;
					VaultClientFile f = FindCheckedOutFile( mod.FileID );
					WorkingFolder wf = GetWorkingFolder( f );
					long nBase = ( wf != null ) ? wf.GetBaselineVersion( f ) : 0;
					string strBaseline = ( wf != null ) ? wf.GetBaselineFilename( f.ID, nBase ) : null;
					VaultRequestCheckIn ci = new VaultRequestCheckIn();
					ci.ID = mod.FileID;
					ci.ObjVerID = nBase;
					txRequests.Add( FileRequest( ci, mod.RepositoryPath, mod.DiskFile, ( strBaseline != null && File.Exists( strBaseline ) ) ? strBaseline : null, strComment, strTempFolder, item ) );
					break;
				}
				case ChangeSetItemType.CreateFolder:
					txRequests.Add( Plain( NewRequest<VaultRequestAddFolder>( ( (ChangeSetItem_CreateFolder)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.AddFolder:
				{
					ChangeSetItem_AddFolder add = (ChangeSetItem_AddFolder)item;
					AddDiskFolder( add.DiskFolder, add.RepositoryPath, strComment, strTempFolder, item, txRequests );
					break;
				}
				case ChangeSetItemType.AddPartialFolder:
				{
					ChangeSetItem_AddPartialFolder add = (ChangeSetItem_AddPartialFolder)item;
					txRequests.Add( Plain( NewRequest<VaultRequestAddFolder>( add.RepositoryPath ), item ) );
					foreach ( DictionaryEntry de in add.InclusionList )
					{
						PartialFolderItem pfi = (PartialFolderItem)de.Value;
						string strPath = ( (string)de.Key ).TrimEnd( '/' );
						if ( pfi.bInclude && RepositoryPath.AreEqual( strPath, add.RepositoryPath ) == false )
						{
							txRequests.Add( pfi.bIsFolder ? Plain( NewRequest<VaultRequestAddFolder>( strPath ), item )
								: FileRequest( new VaultRequestAddFile(), strPath, pfi.strDiskPath, null, strComment, strTempFolder, item ) );
						}
					}
					break;
				}
				case ChangeSetItemType.DeleteFile:
					txRequests.Add( Plain( NewRequest<VaultRequestDelete>( ( (ChangeSetItem_DeleteFile)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.DeleteFolder:
					txRequests.Add( Plain( NewRequest<VaultRequestDelete>( ( (ChangeSetItem_DeleteFolder)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.SystemDeleteFolder:
					txRequests.Add( Plain( NewRequest<VaultRequestDelete>( ( (ChangeSetItem_SystemDeleteFolder)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.Rename:
				{
					VaultRequestRename r = NewRequest<VaultRequestRename>( ( (ChangeSetItem_Rename)item ).SourceReposPath );
					r.NewName = ( (ChangeSetItem_Rename)item ).NewName;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Move:
				{
					VaultRequestMove r = NewRequest<VaultRequestMove>( ( (ChangeSetItem_Move)item ).OldRepositoryPath );
					r.DestFolderPath = ( (ChangeSetItem_Move)item ).NewOwnerPath;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Share:
				{
					VaultRequestShare r = NewRequest<VaultRequestShare>( ( (ChangeSetItem_Share)item ).RepositoryPath );
					r.DestFolderPath = ( (ChangeSetItem_Share)item ).NewSharePath;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Pin:
				{
					VaultRequestPin r = NewRequest<VaultRequestPin>( ( (ChangeSetItem_Pin)item ).RepositoryPath );
					r.PinToObjVerID = ( (ChangeSetItem_Pin)item ).ObjVerID;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Unpin:
					txRequests.Add( Plain( NewRequest<VaultRequestUnpin>( ( (ChangeSetItem_Unpin)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.CopyBranch:
				{
					VaultRequestCopyBranch r = NewRequest<VaultRequestCopyBranch>( ( (ChangeSetItem_CopyBranch)item ).RepositoryPath );
					r.DestBranchPath = ( (ChangeSetItem_CopyBranch)item ).BranchPath;
					r.ObjVerID = ( (ChangeSetItem_CopyBranch)item ).objVerID;
					r.ModTime = ( (ChangeSetItem_CopyBranch)item ).BranchWithOrigModTime ? BranchingModTime.Original : BranchingModTime.Same;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.ShareBranch:
				{
					VaultRequestBranch r = NewRequest<VaultRequestBranch>( ( (ChangeSetItem_ShareBranch)item ).BranchPath );
					r.ModTime = ( (ChangeSetItem_ShareBranch)item ).BranchWithOrigModTime ? BranchingModTime.Original : BranchingModTime.Same;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Snapshot:
				{
					VaultRequestSnapshot r = NewRequest<VaultRequestSnapshot>( ( (ChangeSetItem_Snapshot)item ).RepositoryPath );
					r.SnapshotPath = ( (ChangeSetItem_Snapshot)item ).SnapshotPath;
					r.ObjVerID = ( (ChangeSetItem_Snapshot)item ).ObjVerID;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Undelete:
					txRequests.Add( Plain( NewRequest<VaultRequestUndelete>( ( (ChangeSetItem_Undelete)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.Rollback:
				{
					VaultRequestRollback r = NewRequest<VaultRequestRollback>( ( (ChangeSetItem_Rollback)item ).RepositoryPath );
					r.RollbackToObjVerID = ( (ChangeSetItem_Rollback)item ).ObjVerID;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.Obliterate:
				{
					ChangeSetItem_Obliterate obl = (ChangeSetItem_Obliterate)item;
					VaultRequestObliterate r = NewRequest<VaultRequestObliterate>( obl.RepositoryPath );
					r.ObjID = obl.ItemID;
					r.DeletionID = obl.Version;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				case ChangeSetItemType.ChangeFileProperties:
					txRequests.Add( Plain( NewRequest<VaultRequestChangeProperty>( ( (ChangeSetItem_ChangeFileProperties)item ).RepositoryPath ), item ) );
					break;
				case ChangeSetItemType.ChangeExtProperties:
				{
					ChangeSetItem_ChangeExtProperties ext = (ChangeSetItem_ChangeExtProperties)item;
					VaultRequestChangeExtProperty r = NewRequest<VaultRequestChangeExtProperty>( ext.RepositoryItemPath );
					r.Comment = strComment;
					r.NameValuePairs = ext.NameValuePairs;
					txRequests.Add( Plain( r, item ) );
					break;
				}
				default:
					throw new InvalidOperationException( "A " + item.TypeString + " change cannot be committed." );
			}
		}

		private static T NewRequest<T>( string strItemPath ) where T : VaultRequestItem, new()
		{
			T r = new T();
			r.ItemPath = strItemPath;
			return r;
		}

		private static TxRequest Plain( VaultRequestItem request, ChangeSetItem item )
		{
			TxRequest r = new TxRequest();
			r.Request = request;
			r.Item = item;
			return r;
		}

		/// <summary>
		/// A request that sends a file: the delta from strBaseline (nothing when null) to
		/// strDiskFile, with the file's CRC, length and time.
		/// </summary>
		private static TxRequest FileRequest( VaultRequestItem request, string strRepPath, string strDiskFile, string strBaseline, string strComment, string strTempFolder, ChangeSetItem item )
		{
			TxRequest r = Plain( request, item );
			r.DiskFile = strDiskFile;
			r.DeltaFile = Path.Combine( strTempFolder, "delta" + Guid.NewGuid().ToString( "N" ) );
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			using ( FileStream fsTarget = new FileStream( strDiskFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite ) )
			using ( FileStream fsDelta = new FileStream( r.DeltaFile, FileMode.Create, FileAccess.ReadWrite ) )
			using ( FileStream fsSource = ( strBaseline != null ) ? new FileStream( strBaseline, FileMode.Open, FileAccess.Read ) : null )
			{
				if ( fsSource != null )
				{
					dif.SetSource( fsSource );
				}
				else
				{
					dif.SetSource();
				}
				dif.SetTarget( fsTarget );
				dif.SetDelta( fsDelta );
				if ( dif.Create() == false )
				{
					throw new IOException( "No delta could be made for " + strDiskFile + "." );
				}
			}
			FileInfo fi = new FileInfo( strDiskFile );
			uint nCRC = new FileCRC32().GetCRC( strDiskFile );
			long nDeltaLength = new FileInfo( r.DeltaFile ).Length;
			VaultDateTime dt = new VaultDateTime( fi.LastWriteTime, VaultDateTime.LocalKind );
			request.ItemPath = strRepPath;
			if ( request is VaultRequestCheckIn )
			{
				VaultRequestCheckIn ci = (VaultRequestCheckIn)request;
				ci.Comment = strComment;
				ci.FileCRC = nCRC;
				ci.FileLength = fi.Length;
				ci.FileDeltaLength = nDeltaLength;
				ci.TimeStamp = dt;
			}
			else
			{
				VaultRequestAddFile af = (VaultRequestAddFile)request;
				af.Comment = strComment;
				af.FileCRC = nCRC;
				af.FileLength = fi.Length;
				af.FileDeltaLength = nDeltaLength;
				af.TimeStamp = dt;
			}
			return r;
		}

		/// <summary>
		/// Adds a local folder with its files and subfolders (not the client's own backup folder).
		/// </summary>
		private void AddDiskFolder( string strDiskFolder, string strRepPath, string strComment, string strTempFolder, ChangeSetItem item, List<TxRequest> txRequests )
		{
			txRequests.Add( Plain( NewRequest<VaultRequestAddFolder>( strRepPath ), item ) );
			foreach ( string strFile in Directory.GetFiles( strDiskFolder ) )
			{
				txRequests.Add( FileRequest( new VaultRequestAddFile(), RepositoryPath.Combine( strRepPath, Path.GetFileName( strFile ) ), strFile, null, strComment, strTempFolder, item ) );
			}
			foreach ( string strSub in Directory.GetDirectories( strDiskFolder ) )
			{
				if ( string.Compare( Path.GetFileName( strSub ), WorkingFolder.BackupFolderName, StringComparison.OrdinalIgnoreCase ) != 0 )
				{
					AddDiskFolder( strSub, RepositoryPath.Combine( strRepPath, Path.GetFileName( strSub ) ), strComment, strTempFolder, item, txRequests );
				}
			}
		}
	}
}
