using System;

namespace MantisLib
{
	/// <summary>
	/// An issue-tracking call that failed, with the code it returned.
	/// </summary>
	[Serializable]
	public class IssueTrackingException : ApplicationException
	{
		private int _nErrorCode;

		/// <summary>
		/// Creates the exception from the message and the code of the failed call.
		/// </summary>
		public IssueTrackingException(string strMessage, int nErrorCode) : base(strMessage)
		{
			_nErrorCode = nErrorCode;
		}

		/// <summary>
		/// The code the failed call returned.
		/// </summary>
		public int ErrorCode
		{
			get { return _nErrorCode; }
		}
	}
}
