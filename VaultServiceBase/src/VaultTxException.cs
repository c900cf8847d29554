using System;

namespace VaultServiceBase
{
	/// <summary>
	/// A transaction failed with a server error code.
	/// </summary>
	public class VaultTxException : ApplicationException
	{
		protected int _nErrorCode;

		public VaultTxException(int nErrorCode) : base(string.Format("Transaction failed with error {0}.", nErrorCode))
		{
			_nErrorCode = nErrorCode;
		}

		public int ErrorCode
		{
			get { return _nErrorCode; }
		}
	}
}
