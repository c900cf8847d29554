/*
 * Builds tokens in the described form and checks that VaultAuth accepts a matching token, rejects
 * a GUID paired with another GUID's hash, and refuses a missing or empty token.
 */
using System;
using Xunit;

namespace VaultService.Tests
{
	/// <summary>The SOAP header's token check: a session GUID followed by the Base64 MD5 of its UTF-16 text.</summary>
	public class VaultAuthTests
	{
		private static string MakeToken(Guid guid)
		{
			// ToString gives the 36-character hyphenated form, which is why the other test cuts
			// the hash at offset 36.
			string strGuid = guid.ToString();
			byte[] hash = new VaultLib.VaultMD5CryptoServiceProvider().ComputeHash(System.Text.Encoding.Unicode.GetBytes(strGuid));
			return strGuid + Convert.ToBase64String(hash);
		}

		[Fact]
		public void TokenWithItsOwnHashPasses()
		{
			Guid guid = Guid.NewGuid();
			VaultAuth va = new VaultAuth(MakeToken(guid));
			Assert.True(va.CheckAuthTokenHash());
			Guid gOut = Guid.Empty;
			Assert.True(va.GetGuid(ref gOut));
			Assert.Equal(guid, gOut);
		}

		[Fact]
		public void TokenWithAnotherSessionsHashFails()
		{
			string strOther = MakeToken(Guid.NewGuid());
			// A fresh GUID followed by another token's hash is well formed but mismatched.
			string strToken = Guid.NewGuid().ToString() + strOther.Substring(36);
			Assert.False(VaultAuth.CheckAuthTokenHash(strToken));
		}

		[Fact]
		public void MissingTokenIsRefused()
		{
			// With no token at all the check throws instead of returning false, while an empty
			// token only makes GetGuid return false.
			Assert.Throws<VaultServiceBase.VaultServerAuthException>(() => new VaultAuth().CheckAuthTokenHash());
			Guid gOut = Guid.Empty;
			Assert.False(new VaultAuth("").GetGuid(ref gOut));
		}
	}
}
