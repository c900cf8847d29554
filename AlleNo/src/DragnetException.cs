/*
 * Exception that carries a numeric error code; the integer constructors take their message from
 * Helpers.GetErrorString.
 */
using System;

namespace AlleNo
{
	public sealed class DragnetException:System.ApplicationException
	{
		/// <summary>
		/// Stays 1 for the string-message constructors; only the integer constructors replace it.
		/// </summary>
		private int _nErrorCode = 1;

		public int ErrorCode { get {return _nErrorCode;} }
		public DragnetException(string str):base(str){}

		public DragnetException(int nErr):base(Helpers.GetErrorString(nErr))
		{
			_nErrorCode = nErr;
		}

		public DragnetException(string strMessage, Exception innerException) : base (strMessage, innerException) {}

		public DragnetException(int nErr, Exception innerException) : base(Helpers.GetErrorString(nErr), innerException)
		{
			_nErrorCode = nErr;
		}

	}
}
