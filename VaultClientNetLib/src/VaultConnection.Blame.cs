using VaultLib;

namespace VaultClientNetLib
{
	/// <summary>
	/// Blame (who last changed each line of a file) and line history (of a range of its lines).
	/// </summary>
	public partial class VaultConnection
	{
		/// <summary>
		/// For each line of version nEndVersion (-1: the latest) of the file strPath, the version
		/// from nStartVersion on that last changed it, as runs of lines in line order.
		/// </summary>
		public int Blame( int nRepID, string strPath, long nStartVersion, long nEndVersion, ref VaultBlameNode[] blames )
		{
			return Svc.Blame( nRepID, strPath, nStartVersion, nEndVersion, ref blames );
		}

		/// <summary>
		/// The runs of Blame over the lines nStartLine..nEndLine (0-based, inclusive) of version
		/// nVersion of the file strPath.
		/// </summary>
		public int BlameRegion( int nRepID, string strPath, long nVersion, int nStartLine, int nEndLine, ref VaultBlameRegionResponse response )
		{
			return Svc.BlameRegion( nRepID, strPath, nVersion, nStartLine, nEndLine, ref response );
		}
	}
}
