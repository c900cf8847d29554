using System.Security.Cryptography.X509Certificates;
using VaultLib;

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

		/// <summary>
		/// The server's version information into vsv (the server sends the base type's fields).
		/// </summary>
		public void GetServerVersionInfo( ref VaultServiceVersion vsv )
		{
			VaultServiceVersionBase vsvBase = vsv;
			Svc.GetVersionInfo( ref vsvBase );
			VaultServiceVersion full = vsvBase as VaultServiceVersion;
			if ( full != null )
			{
				vsv = full;
			}
			else if ( vsvBase != null && vsv != null )
			{
				foreach ( System.Reflection.FieldInfo fi in typeof( VaultServiceVersionBase ).GetFields() )
				{
					fi.SetValue( vsv, fi.GetValue( vsvBase ) );
				}
				foreach ( System.Reflection.PropertyInfo pi in typeof( VaultServiceVersionBase ).GetProperties() )
				{
					if ( pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0 )
					{
						pi.SetValue( vsv, pi.GetValue( vsvBase, null ), null );
					}
				}
			}
		}

		/// <summary>
		/// The serial numbers installed on the server (the server's status is returned).
		/// </summary>
		public int ListSerialNumbers( ref string[] serials )
		{
			return Svc.ListSerialNums( ref serials );
		}
	}
}
