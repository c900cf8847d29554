using System;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// A check out was refused; Status is the server's status code.
	/// </summary>
	public class CheckOutFailedException : Exception
	{
		private int _nStatus;

		public CheckOutFailedException( string strMessage, int nStatus ) : base( strMessage )
		{
			_nStatus = nStatus;
		}

		public int Status
		{
			get { return _nStatus; }
		}
	}
}
