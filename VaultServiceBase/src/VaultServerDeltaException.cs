/*
 * ApplicationException subtype whose constructors hand a message, and optionally an inner
 * exception, to the base.
 */
using System;

namespace VaultServiceBase
{
	public class VaultServerDeltaException : ApplicationException
	{
		public VaultServerDeltaException(string strMsg) : base(strMsg)
		{
		}


		public VaultServerDeltaException(string strMsg, System.Exception e) : base(strMsg, e)
		{
		}
	}
}
