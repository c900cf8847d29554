using System;
using System.IO;
using System.Xml;
using ValroNia.VaultVsipClient;
using Xunit;

namespace VaultVsipClient.Tests
{
	// The settings live in the user's own file; each test uses a repository of its own.
	public class RepositorySettingsTests
	{
		private static XmlElement StoredNode(Guid repGuid)
		{
			string strFile = Path.Combine(Path.Combine(VaultLib.Misc.GetUserFolderInLocalDataDir(), "VsipSccClient"), "VsipClientProjectSettings.xml");
			XmlDocument doc = new XmlDocument();
			doc.Load(strFile);
			return (XmlElement)doc.SelectSingleNode("/ProjectSettings/Repository[@ID='" + repGuid + "']");
		}

		[Fact]
		public void AutoLoginIsWrittenToTheFileWithAnEncryptedPasswordAndReadBack()
		{
			Guid repGuid = Guid.NewGuid();

			RepositorySettings.SetAutoLogin(repGuid, "ann", "s3cret", true);

			string strUser, strPassword;
			bool bSSL;
			Assert.True(RepositorySettings.AutoLogin(repGuid, out strUser, out strPassword, out bSSL));
			Assert.Equal("ann", strUser);
			Assert.Equal("s3cret", strPassword);
			Assert.True(bSSL);
			XmlElement node = StoredNode(repGuid);
			Assert.Equal("ann", node.GetAttribute("User"));
			Assert.Equal("1", node.GetAttribute("AutoLogin"));
			Assert.NotEqual("s3cret", node.GetAttribute("Pwd"));
		}

		[Fact]
		public void RemovingAutoLoginKeepsTheUserNameButDropsThePassword()
		{
			Guid repGuid = Guid.NewGuid();
			RepositorySettings.SetAutoLogin(repGuid, "bob", "pw", false);

			RepositorySettings.RemoveAutoLogin(repGuid);

			string strUser, strPassword;
			bool bSSL;
			Assert.False(RepositorySettings.AutoLogin(repGuid, out strUser, out strPassword, out bSSL));
			Assert.Null(strPassword);
			Assert.False(StoredNode(repGuid).HasAttribute("Pwd"));
		}

		[Fact]
		public void OfflineSettingIsKeptPerRepository()
		{
			Guid repGuid = Guid.NewGuid();

			RepositorySettings.SaveOfflineSetting(repGuid, true);

			Assert.True(RepositorySettings.IsOffline(repGuid));
			Assert.False(RepositorySettings.IsOffline(Guid.NewGuid()));
			Assert.False(RepositorySettings.AutoLogin(repGuid));
		}
	}
}
