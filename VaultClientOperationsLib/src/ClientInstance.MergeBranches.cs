using System;
using System.Collections.Generic;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Merge branches: the origin's transactions that can be merged into a target, their
	/// details, and the merge marker that records a merge.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// Lists the transactions of the origin folder of mbhqr that can be merged into its
		/// destination (mbhqr.RepID of 0 or less means the active repository): at most nRowLimit
		/// rows (-1: none), oldest first as the server gives them. nGenesisVersion gets the origin's
		/// first version, arMergeMarkers the merge markers between the two folders, arLabels the
		/// origin's labels when mbhqr.IncludeLabels.
		/// </summary>
		public VaultTxHistoryItem[] BeginMergeBranchesHistoryQuery( VaultMergeBranchesHistoryQueryRequest mbhqr, long nRowLimit, out long nGenesisVersion,
			out MergeMarker[] arMergeMarkers, out VaultLabelItemX[] arLabels )
		{
			if ( mbhqr.RepID <= 0 )
			{
				mbhqr.RepID = _nActiveRepositoryID;
			}
			long nVersionRows, nLabelRows;
			string strVersionToken, strLabelToken;
			CheckStatus( _connection.Service.BeginMergeBranchesHistoryQuery( mbhqr, nRowLimit, out nVersionRows, out strVersionToken, out nGenesisVersion,
				out nLabelRows, out strLabelToken, out arMergeMarkers ), "BeginMergeBranchesHistoryQuery" );
			if ( arMergeMarkers == null )
			{
				arMergeMarkers = new MergeMarker[0];
			}

			VaultTxHistoryItem[] items = new VaultTxHistoryItem[0];
			if ( !string.IsNullOrEmpty( strVersionToken ) )
			{
				try
				{
					if ( nVersionRows > 0 )
					{
						CheckStatus( _connection.GetVersionHistoryQueryItems( strVersionToken, 0, (int)nVersionRows - 1, ref items ), "GetVersionHistoryQueryItems" );
					}
				}
				finally
				{
					_connection.EndVersionHistoryQuery( strVersionToken );
				}
			}

			arLabels = new VaultLabelItemX[0];
			if ( !string.IsNullOrEmpty( strLabelToken ) )
			{
				try
				{
					if ( nLabelRows > 0 )
					{
						CheckStatus( _connection.GetLabelQueryItems( strLabelToken, 1, 0, nLabelRows - 1, out arLabels ), "GetLabelQueryItems" );
					}
				}
				finally
				{
					_connection.EndLabelQuery( strLabelToken );
				}
			}
			return ( items != null ) ? items : new VaultTxHistoryItem[0];
		}

		/// <summary>One transaction of the active repository: its author, comment and items.</summary>
		public VaultTxDetail GetTxDetail( long nTxID )
		{
			int nUserID;
			string strLogin, strComment;
			VaultTxDetailHistoryItem[] items;
			CheckStatus( _connection.Service.GetTxItemDetail( _nActiveRepositoryID, nTxID, out nUserID, out strLogin, out strComment, out items ), "GetTxItemDetail" );
			VaultTxDetail detail = new VaultTxDetail();
			detail.TxID = nTxID;
			detail.UserID = nUserID;
			detail.UserLogin = ( strLogin != null ) ? strLogin : string.Empty;
			detail.Comment = strComment;
			detail.Items = ( items != null ) ? items : new VaultTxDetailHistoryItem[0];
			return detail;
		}

		/// <summary>
		/// Records that versions nStartVersion..nEndVersion of the origin folder (nSrcObjID at
		/// strSrcItemPath) were merged into the target (nTgtObjID at strTgtItemPath); returns the
		/// new marker's ID.
		/// </summary>
		public int SaveMergeMarker( long nSrcObjID, string strSrcItemPath, long nTgtObjID, string strTgtItemPath, long nStartVersion, long nEndVersion )
		{
			int nMarkerID;
			CheckStatus( _connection.Service.SaveMergeMarker( _nActiveRepositoryID, nSrcObjID, strSrcItemPath, nTgtObjID, strTgtItemPath, nStartVersion, nEndVersion, out nMarkerID ), "SaveMergeMarker" );
			return nMarkerID;
		}
	}
}
