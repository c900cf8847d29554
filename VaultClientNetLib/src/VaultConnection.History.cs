using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// Queries whose results stay on the server and are read in pages: a history query (of
	/// items), a version history query (of an item's transactions) and a label query. Each
	/// Begin gives the row count and a token; Get reads rows nStart..nEnd; End closes it.
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>Opens a history query (at most nRowLimit rows).</summary>
		public int BeginHistoryQuery( VaultHistoryQueryRequest request, int nRowLimit, ref int nRowsRetrieved, ref string strQryToken )
		{
			return Svc.BeginHistoryQuery( request, nRowLimit, ref nRowsRetrieved, ref strQryToken );
		}

		/// <summary>Rows nStart..nEnd of an open history query.</summary>
		public int GetHistoryQueryItems( string strQryToken, int nStart, int nEnd, ref VaultHistoryItem[] items )
		{
			return Svc.GetHistoryQueryItems( strQryToken, nStart, nEnd, ref items );
		}

		/// <summary>Closes a history query.</summary>
		public int EndHistoryQuery( string strQryToken )
		{
			return Svc.EndHistoryQuery( strQryToken );
		}

		/// <summary>Opens a version history query of an item from nStartVersion (request names the item and filters).</summary>
		public int BeginVersionHistoryQuery( int nRepID, int nRowLimit, long nStartVersion, VaultHistoryQueryRequest request, ref int nRowsRetrieved, ref string strQryToken )
		{
			return Svc.BeginVersionHistoryQuery( nRepID, nRowLimit, nStartVersion, request, ref nRowsRetrieved, ref strQryToken );
		}

		/// <summary>Rows nStart..nEnd of an open version history query.</summary>
		public int GetVersionHistoryQueryItems( string strQryToken, int nStart, int nEnd, ref VaultTxHistoryItem[] items )
		{
			return Svc.GetVersionHistoryQueryItems( strQryToken, nStart, nEnd, ref items );
		}

		/// <summary>Closes a version history query.</summary>
		public int EndVersionHistoryQuery( string strQryToken )
		{
			return Svc.EndVersionHistoryQuery( strQryToken );
		}

		/// <summary>
		/// Opens a label query on the item strItemPath (nObjID): bGetRecursive also the labels
		/// below it, bGetInherited those applied above it; nObjTypeFlags the kinds of labelled
		/// objects (bits of VaultObjectType). Result set 1 holds the item's labels, 2 those below.
		/// </summary>
		public int BeginLabelQuery( int nRepID, string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited, ushort nObjTypeFlags, long nRowLimit,
			out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken )
		{
			return Svc.BeginLabelQuery( nRepID, strItemPath, nObjID, bGetRecursive, bGetInherited, nObjTypeFlags, nRowLimit, out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken );
		}
	}
}
