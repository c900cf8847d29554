using System;
using System.Security.Cryptography;
using System.Text;

namespace VaultClientOperationsLib.IntegrationComponents
{
	/// <summary>
	/// A connection of the client to an outside work item tracker, configured by the user's
	/// options. Its secrets are kept encrypted for the current user (EncryptString).
	/// </summary>
	public abstract class VaultIntegrationComponent
	{
		/// <summary>The tracker's name, for messages.</summary>
		public abstract string Name { get; }

		/// <summary>True when the user turned the integration on.</summary>
		public abstract bool Enabled { get; }

		/// <summary>str encrypted for the current user (base64 of the DPAPI-protected UTF-8 text).</summary>
		public static string EncryptString( string str )
		{
			byte[] data = ProtectedData.Protect( Encoding.UTF8.GetBytes( ( str != null ) ? str : string.Empty ), null, DataProtectionScope.CurrentUser );
			return Convert.ToBase64String( data );
		}

		/// <summary>What EncryptString encrypted; empty when strEncrypted is empty or cannot be read back.</summary>
		public static string DecryptString( string strEncrypted )
		{
			if ( string.IsNullOrEmpty( strEncrypted ) )
			{
				return string.Empty;
			}
			try
			{
				return Encoding.UTF8.GetString( ProtectedData.Unprotect( Convert.FromBase64String( strEncrypted ), null, DataProtectionScope.CurrentUser ) );
			}
			catch ( Exception )
			{
				return string.Empty;
			}
		}
	}
}
