using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Folder export and import: what the export reads from the server's administration
	/// service (a folder's transactions, their details and deltas, its labels), and the import's
	/// transactions, dated and authored as the exported ones were.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The label query result set of the labels applied below the queried item.</summary>
		public const int LABEL_QUERY_RESULTSET_RECURSIVE = 2;

		private long _nLastCommitRevision = 0;

		/// <summary>Throws a VaultClientException for a server status other than success.</summary>
		private static void CheckStatus( int nStatus, string strCall )
		{
			if ( nStatus != 0 )
			{
				throw new VaultClientException( strCall + ": " + VaultConnection.GetSoapExceptionMessage( nStatus ), nStatus );
			}
		}

		/// <summary>
		/// Turns the server's pairs { object ID, transaction ID } into a table from object ID to
		/// transaction ID.
		/// </summary>
		public static HybridDictionary ToObjIDTxIDTable( string[][] arPairs )
		{
			HybridDictionary hd = new HybridDictionary();
			if ( arPairs != null )
			{
				foreach ( string[] pair in arPairs )
				{
					if ( pair != null && pair.Length >= 2 && pair[1] != null )
					{
						hd[Convert.ToInt64( pair[0] )] = Convert.ToInt64( pair[1] );
					}
				}
			}
			return hd;
		}

		/// <summary>The deleted items in the folder strPath of the active repository (bRecursive: and below it).</summary>
		public VaultDeletedObject[] ListDeletedObjects( string strPath, bool bRecursive )
		{
			VaultDeletedObject[] items = new VaultDeletedObject[0];
			CheckStatus( _connection.ListDeletedObjects( _nActiveRepositoryID, strPath, bRecursive, ref items ), "ListDeletedObjects" );
			return ( items != null ) ? items : new VaultDeletedObject[0];
		}

		/// <summary>
		/// The transactions up to nTxID that touched the folder nFolderObjID (bGetDeletedItems:
		/// with its deleted items): the objects in it, each transaction, and the table of branched
		/// objects to the transaction they were branched in.
		/// </summary>
		public void GetInfoForFolderExport( int nRepID, long nTxID, long nFolderObjID, bool bGetDeletedItems, out long[] arObjIDs,
			out VaultFolderExportTxInfo[] arTxInfo, out HybridDictionary hdBranchedObjIDsTxIDs )
		{
			string[][] arPairs;
			CheckStatus( _connection.AdminService.GetInfoForFolderExport( nRepID, nTxID, nFolderObjID, bGetDeletedItems, out arObjIDs, out arTxInfo, out arPairs ), "GetInfoForFolderExport" );
			hdBranchedObjIDsTxIDs = ToObjIDTxIDTable( arPairs );
		}

		/// <summary>
		/// The transactions up to nTxID of folders reached only through shares or branches
		/// (arFolderObjIDs), with their branched objects (see GetInfoForFolderExport).
		/// </summary>
		public void GetInfoForIndirectFoldersExport( int nRepID, long nTxID, long[] arFolderObjIDs, out VaultFolderExportTxInfo[] arTxInfo,
			out HybridDictionary hdBranchedObjIDsTxIDs )
		{
			string[][] arPairs;
			CheckStatus( _connection.AdminService.GetInfoForIndirectFoldersExport( nRepID, nTxID, arFolderObjIDs, out arTxInfo, out arPairs ), "GetInfoForIndirectFoldersExport" );
			hdBranchedObjIDsTxIDs = ToObjIDTxIDTable( arPairs );
		}

		/// <summary>The tree changes between two revisions, as a folder export needs them.</summary>
		public void GetRepositoryDeltaForFolderExport( int nRepID, long nBaseRevision, long nTargetRevision, out VaultRepositoryDelta delta )
		{
			CheckStatus( _connection.AdminService.GetRepositoryDeltaForFolderExport( nRepID, nBaseRevision, nTargetRevision, out delta ), "GetRepositoryDeltaForFolderExport" );
		}

		/// <summary>One transaction of the active repository: its author, comment and items.</summary>
		public VaultTxDetail GetTxDetailForFolderExport( long nTxID )
		{
			int nUserID;
			string strLogin, strComment;
			VaultTxDetailHistoryItem[] items;
			CheckStatus( _connection.AdminService.GetTxItemDetailForFolderExport( _nActiveRepositoryID, nTxID, out nUserID, out strLogin, out strComment, out items ), "GetTxItemDetailForFolderExport" );
			VaultTxDetail detail = new VaultTxDetail();
			detail.TxID = nTxID;
			detail.UserID = nUserID;
			detail.UserLogin = ( strLogin != null ) ? strLogin : string.Empty;
			detail.Comment = strComment;
			detail.Items = ( items != null ) ? items : new VaultTxDetailHistoryItem[0];
			return detail;
		}

		/// <summary>
		/// Opens a label query for a folder export on the item strItemPath (nObjID) of the active
		/// repository: bGetRecursive also the labels below it, bGetInherited those applied above
		/// it; bFiles / bFolders choose the kinds of labelled objects; nRowLimit caps the rows (-1:
		/// none). nRowsRetrieved counts the item's own labels, nRowsRetrievedRecursive those below.
		/// </summary>
		public void BeginLabelQueryForFolderExport( short nLabelTreeType, string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited,
			bool bFiles, bool bFolders, long nRowLimit, out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken )
		{
			ushort nFlags = (ushort)( ( bFiles ? (int)VaultObjectType.VAULT_OBJ_FILE : 0 ) | ( bFolders ? (int)VaultObjectType.VAULT_OBJ_FOLDER : 0 ) );
			CheckStatus( _connection.AdminService.BeginLabelQueryForFolderExport( _nActiveRepositoryID, nLabelTreeType, strItemPath, nObjID, bGetRecursive, bGetInherited,
				nFlags, nRowLimit, out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken ), "BeginLabelQueryForFolderExport" );
		}

		/// <summary>Rows nBegin..nEnd of the labels below the item of an open label query.</summary>
		public void GetLabelQueryItems_Recursive( string strQryToken, long nBegin, long nEnd, out VaultLabelItemX[] items )
		{
			CheckStatus( _connection.GetLabelQueryItems( strQryToken, LABEL_QUERY_RESULTSET_RECURSIVE, nBegin, nEnd, out items ), "GetLabelQueryItems" );
			if ( items == null )
			{
				items = new VaultLabelItemX[0];
			}
		}

		/// <summary>Closes a label query.</summary>
		public void EndLabelQuery( string strQryToken )
		{
			CheckStatus( _connection.EndLabelQuery( strQryToken ), "EndLabelQuery" );
		}

		/// <summary>
		/// Commits items with strComment (see Commit(items, comment)); nTxID gets the revision
		/// the commit made.
		/// </summary>
		public bool Commit( ChangeSetItemColl items, string strComment, ref long nTxID )
		{
			_nLastCommitRevision = 0;
			bool bRet = Commit( items, strComment );
			if ( bRet && _nLastCommitRevision != 0 )
			{
				nTxID = _nLastCommitRevision;
			}
			return bRet;
		}

		/// <summary>
		/// Commits the items of one imported transaction as it was made: dated dtBeginTx, in the
		/// name of the user nTxUserID, with strComment. An imported add sends the exported delta
		/// from its stream. nAffectedItems[0] gets the status of the first refused request (or of
		/// the transaction's start), nAffectedItems[1] that of its end; nEndTxID the revision made.
		/// Returns false (nothing committed) on any refusal. The tree is not refreshed: the import
		/// does it.
		/// </summary>
		public bool Commit_FolderImport( ChangeSetItemColl items, VaultDateTime dtBeginTx, int nTxUserID, string strComment, ref long nEndTxID, ref int[] nAffectedItems )
		{
			List<TxRequest> txRequests = new List<TxRequest>();
			string strTempFolder = Path.Combine( Path.GetTempPath(), "vaultimport-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( strTempFolder );
			try
			{
				foreach ( ChangeSetItem item in items )
				{
					if ( item is ChangeSetItem_AddFile_Import )
					{
						ChangeSetItem_AddFile_Import add = (ChangeSetItem_AddFile_Import)item;
						VaultRequestAddFile af = NewRequest<VaultRequestAddFile>( add.RepositoryPath );
						af.Comment = add.Comment;
						af.FileCRC = add.FileCRC;
						af.FileLength = add.FileLength;
						af.FileDeltaLength = add.DeltaLength;
						af.TimeStamp = add.Time;
						txRequests.Add( Plain( af, item ) );
					}
					else if ( item is ChangeSetItem_Modified && item is IChangeSetItemImportDelta )
					{
						// an imported check in: against the file's current version, with the exported delta
						ChangeSetItem_Modified mod = (ChangeSetItem_Modified)item;
						IChangeSetItemImportDelta imp = (IChangeSetItemImportDelta)item;
						VaultRequestCheckIn ci = NewRequest<VaultRequestCheckIn>( mod.RepositoryPath );
						ci.ID = mod.FileID;
						ci.ObjVerID = mod.FileObjVerID;
						ci.Comment = mod.Comment;
						ci.FileCRC = imp.FileCRC;
						ci.FileLength = imp.FileLength;
						ci.FileDeltaLength = imp.DeltaLength;
						ci.TimeStamp = mod.Time;
						txRequests.Add( Plain( ci, item ) );
					}
					else
					{
						AddRequests( item, strComment, strTempFolder, txRequests );
					}
				}
				return RunImportTransaction( txRequests, dtBeginTx, nTxUserID, strComment, ref nEndTxID, nAffectedItems );
			}
			finally
			{
				Directory.Delete( strTempFolder, true );
			}
		}

		/// <summary>
		/// Begins the import transaction, sends the deltas (from local files, or from the export
		/// stream of an imported add), and commits it; on any refusal the transaction is aborted.
		/// </summary>
		private bool RunImportTransaction( List<TxRequest> txRequests, VaultDateTime dtBeginTx, int nTxUserID, string strComment, ref long nEndTxID, int[] nStatus )
		{
			VaultRequestItem[] requests = new VaultRequestItem[txRequests.Count];
			for ( int i = 0; i < requests.Length; i++ )
			{
				requests[i] = txRequests[i].Request;
			}
			string strTxID;
			nStatus[0] = _connection.BeginTxImport( _nActiveRepositoryID, dtBeginTx, nTxUserID, strComment, ref requests, out strTxID );
			for ( int i = 0; i < requests.Length && nStatus[0] == 0; i++ )
			{
				txRequests[i].Item.Request = requests[i];
				nStatus[0] = ( requests[i] != null && requests[i].Response != null ) ? requests[i].Response.Status : -1;
			}
			for ( int i = 0; i < requests.Length && nStatus[0] == 0; i++ )
			{
				string strToken = ( requests[i].Response is VaultResponseAddFile ) ? ( (VaultResponseAddFile)requests[i].Response ).FileToken
					: ( requests[i].Response is VaultResponseCheckIn ) ? ( (VaultResponseCheckIn)requests[i].Response ).FileToken : null;
				IChangeSetItemImportDelta add = txRequests[i].Item as IChangeSetItemImportDelta;
				if ( strToken == null )
				{
					continue;
				}
				if ( add != null && add.DeltaStream != null )
				{
					add.DeltaStream.Seek( add.DeltaStreamPosition, SeekOrigin.Begin );
					_connection.UploadFile( strTxID, strToken, add.DeltaStream, add.DeltaLength );
				}
				else if ( txRequests[i].DeltaFile != null )
				{
					_connection.UploadFile( strTxID, strToken, txRequests[i].DeltaFile );
				}
			}
			if ( strTxID == null )
			{
				return false;
			}
			VaultDateTime dtBegin;
			long nNewRevision;
			VaultResponseItem[] responses;
			bool bOK = nStatus[0] == 0;
			nStatus[1] = _connection.EndTx( strTxID, bOK ? VaultTxAction.Commit : VaultTxAction.Abort, out dtBegin, out nNewRevision, out responses );
			if ( bOK && nStatus[1] == 0 )
			{
				nEndTxID = nNewRevision;
				return true;
			}
			return false;
		}
	}
}
