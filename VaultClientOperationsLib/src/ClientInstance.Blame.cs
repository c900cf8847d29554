using System;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Blame and line history of a file of the active repository: for its lines, the version
	/// and user that last changed them.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// For each line of version nEndVersion (-1: the latest) of the file strPath, the version
		/// from nStartVersion on that last changed it (0: older than nStartVersion, which counts
		/// only when it is not the first version) and its user, as runs of lines in line order.
		/// Throws VaultClientException when the server refuses (e.g. strPath is a folder).
		/// </summary>
		public VaultBlameNode[] Blame( string strPath, long nStartVersion, long nEndVersion )
		{
			VaultBlameNode[] blames = null;
			CheckStatus( _connection.Blame( _nActiveRepositoryID, strPath, nStartVersion, nEndVersion, ref blames ), "Blame" );
			return ( blames != null ) ? blames : new VaultBlameNode[0];
		}

		/// <summary>
		/// Line history of the lines nStartLine..nEndLine (0-based, inclusive) of version nVersion
		/// of the file strPath: the runs of those lines with the version and user that last
		/// changed them, in line order.
		/// </summary>
		public VaultBlameNode[] BlameRegion( string strPath, long nVersion, int nStartLine, int nEndLine )
		{
			VaultBlameRegionResponse response = null;
			CheckStatus( _connection.BlameRegion( _nActiveRepositoryID, strPath, nVersion, nStartLine, nEndLine, ref response ), "BlameRegion" );
			return ( response != null && response.Nodes != null ) ? response.Nodes : new VaultBlameNode[0];
		}
	}
}
