/*
 * Checks the per-repository login and offline settings. These are written to an XML file in the
 * user's local data folder, so the tests read that real file. Each test uses fresh GUIDs, so its
 * entries are its own.
 */
using System;
using System.IO;
using ValroNia.VaultVsipClient;
using Xunit;

namespace VaultVsipClient.Tests
{
	public class RepositorySettingsTests
	{
		private static string SettingsText()
		{
			// This is the file RepositorySettings writes; it is read whole so its raw text can be
			// searched.
			return File.ReadAllText(Path.Combine(Path.Combine(VaultLib.Misc.GetUserFolderInLocalDataDir(), "VsipSccClient"), "VsipClientProjectSettings.xml"));
		}

		[Fact]
		public void AutoLoginIsSavedWithAnEncryptedPasswordAndCanBeRemoved()
		{
			Guid repGuid = Guid.NewGuid();

			RepositorySettings.SetAutoLogin(repGuid, "alice", "s3cret-pw", true);

			string username, password;
			bool ssl;
			Assert.True(RepositorySettings.AutoLogin(repGuid, out username, out password, out ssl));
			Assert.Equal("alice", username);
			Assert.Equal("s3cret-pw", password);
			Assert.True(ssl);
			Assert.Contains(repGuid.ToString(), SettingsText());
			// The password comes back intact, yet its plain text is absent from the file.
			Assert.DoesNotContain("s3cret-pw", SettingsText());

			RepositorySettings.RemoveAutoLogin(repGuid);
			Assert.False(RepositorySettings.AutoLogin(repGuid, out username, out password, out ssl));
			Assert.Null(password);
		}

		[Fact]
		public void OfflineIsKeptPerRepositoryUntilALoginIsSaved()
		{
			Guid repGuid = Guid.NewGuid(), other = Guid.NewGuid();

			RepositorySettings.SaveOfflineSetting(repGuid, true);
			Assert.True(RepositorySettings.IsOffline(repGuid));
			Assert.False(RepositorySettings.IsOffline(other));
			Assert.False(RepositorySettings.AutoLogin(repGuid));

			// Saving a login name clears the repository's offline flag.
			RepositorySettings.SaveLoginNameAndSSL(repGuid, "bob", false);
			Assert.False(RepositorySettings.IsOffline(repGuid));
		}
	}
}
