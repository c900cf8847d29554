/*
 * ApplicationException subtype carrying a message and, optionally, the exception it wraps as
 * inner.
 */
using System;

namespace VaultServiceBase
{
	public class VaultServerAuthException : ApplicationException
	{

		public VaultServerAuthException(string strMsg) : base(strMsg)
		{
		}


		public VaultServerAuthException(string strMsg, System.Exception e) : base(strMsg, e)
		{
		}

	}
}
