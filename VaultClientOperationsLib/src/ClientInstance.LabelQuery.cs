using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Label queries on an item of the active repository (the labels to choose from when diffing
	/// or archiving against a label).
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The result set of a label query holding the labels of the queried item itself.</summary>
		public const int LABEL_QUERY_RESULTSET_MAIN = 1;

		/// <summary>
		/// Opens a label query on the item strItemPath (nObjID) of the active repository, on
		/// labelled files and folders: bGetRecursive also the labels below it, bGetInherited those
		/// applied above it; nRowLimit caps the rows (-1: none). nRowsRetrieved counts the item's
		/// own labels, nRowsRetrievedRecursive those below. Close it with EndLabelQuery.
		/// </summary>
		public void BeginLabelQuery( string strItemPath, long nObjID, bool bGetRecursive, bool bGetInherited, long nRowLimit,
			out long nRowsRetrieved, out long nRowsRetrievedRecursive, out string strQryToken )
		{
			ushort nFlags = (ushort)( (int)VaultObjectType.VAULT_OBJ_FILE | (int)VaultObjectType.VAULT_OBJ_FOLDER );
			CheckStatus( _connection.BeginLabelQuery( _nActiveRepositoryID, strItemPath, nObjID, bGetRecursive, bGetInherited, nFlags, nRowLimit,
				out nRowsRetrieved, out nRowsRetrievedRecursive, out strQryToken ), "BeginLabelQuery" );
		}

		/// <summary>Rows nBegin..nEnd of the item's own labels of an open label query.</summary>
		public void GetLabelQueryItems_Main( string strQryToken, long nBegin, long nEnd, out VaultLabelItemX[] items )
		{
			CheckStatus( _connection.GetLabelQueryItems( strQryToken, LABEL_QUERY_RESULTSET_MAIN, nBegin, nEnd, out items ), "GetLabelQueryItems" );
			if ( items == null )
			{
				items = new VaultLabelItemX[0];
			}
		}
	}
}
