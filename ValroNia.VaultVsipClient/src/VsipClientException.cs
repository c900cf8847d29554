/*
 * Internal exception type, derived from ApplicationException, that carries a message.
 */
using System;
using System.Security.Cryptography;

namespace ValroNia.VaultVsipClient
{
	internal class VsipClientException : System.ApplicationException
	{
		public VsipClientException(string message) 
			:base(message)
		{
		}

		/// <summary>
		/// Protected, so only subclasses create one without a message.
		/// </summary>
		protected VsipClientException()
		{
		}
	}
}
