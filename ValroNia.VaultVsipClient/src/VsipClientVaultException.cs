/*
 * Carries a Vault web service status code as an exception whose message VaultConnection looks up
 * from that code.
 */
using System;


using VaultClientNetLib;

namespace ValroNia.VaultVsipClient
{
  // Thrown when the Vault web service throws an exception.
  internal class VsipClientVaultException : VsipClientException
  {
    readonly int _statusCode;

    public int StatusCode
    {
      get { return _statusCode; }
    }

    public VsipClientVaultException(int statusCode)
      : base(VaultConnection.GetSoapExceptionMessage(statusCode))
    {
      _statusCode = statusCode;
    }

    public static string GetErrorMessage(Exception e)
    {
      int status = VaultConnection.GetSoapExceptionStatusCodeInt(e);
      // A status of -1 means none was found, so the exception's own message is kept.
      return status == -1 ? e.Message : VaultConnection.GetSoapExceptionMessage(status);
    }
  }
}
