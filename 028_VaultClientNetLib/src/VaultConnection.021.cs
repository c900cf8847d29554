using System.Security.Cryptography.X509Certificates;

namespace VaultClientNetLib
{
	public partial class VaultConnection
	{
		/// <summary>
		/// The text of one problem of a server certificate's chain, for the certificate prompt;
		/// empty when the chain element has no problem.
		/// </summary>
		public static string GetCertificateProblemMessage( X509ChainStatus status )
		{
			switch ( status.Status )
			{
				case X509ChainStatusFlags.NoError: return string.Empty;
				case X509ChainStatusFlags.NotTimeValid: return GetCertificateProblemMessage( unchecked((int)0x800B0101) );
				case X509ChainStatusFlags.Revoked: return GetCertificateProblemMessage( unchecked((int)0x800B010C) );
				case X509ChainStatusFlags.NotSignatureValid: return GetCertificateProblemMessage( unchecked((int)0x80096004) );
				case X509ChainStatusFlags.NotValidForUsage: return GetCertificateProblemMessage( unchecked((int)0x800B0110) );
				case X509ChainStatusFlags.UntrustedRoot:
				case X509ChainStatusFlags.PartialChain: return GetCertificateProblemMessage( unchecked((int)0x800B0109) );
				default: return status.StatusInformation;
			}
		}
	}
}
