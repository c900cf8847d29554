using System;
using System.IO;
using VaultShadowFolder;
using Xunit;

/// <summary>
/// The admin's Shadow Folders page asks for the service's login when TestServerConnection answers false.
/// </summary>
public class TestServerConnectionTests
{
	[Fact]
	public void AnEmptyStoredLoginAnswersFalseInsteadOfThrowing()
	{
		// App.config: the security token, a login with an empty password, the cache below VSF_TEST_CACHE
		string strCache = Path.Combine(Path.GetTempPath(), "vsf-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("VSF_TEST_CACHE", strCache);
		try
		{
			Assert.False(new VaultShadowFolderService().TestServerConnection(new Guid("0b6f0c1e-5d2a-4c3b-9e8f-7a6d5c4b3a21")));
		}
		finally
		{
			if (Directory.Exists(strCache))
				Directory.Delete(strCache, true);
		}
	}
}
