/*
 * Exception type carrying a message and, optionally, the underlying exception that caused it.
 */
using System;

namespace VaultServiceBase
{
	public class NoLoginInfoException : Exception
	{
		public NoLoginInfoException(string message) : base(message)
		{
		}

		public NoLoginInfoException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
