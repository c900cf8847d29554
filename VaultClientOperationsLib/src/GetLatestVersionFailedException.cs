using System;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A get could not bring down the version asked for.
	/// </summary>
	public class GetLatestVersionFailedException : Exception
	{
		public GetLatestVersionFailedException( string strMessage ) : base( strMessage )
		{
		}

		public GetLatestVersionFailedException( string strMessage, Exception inner ) : base( strMessage, inner )
		{
		}
	}
}
