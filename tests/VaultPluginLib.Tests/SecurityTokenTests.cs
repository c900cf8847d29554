using System;
using System.Diagnostics;
using VaultPluginLib;
using Xunit;

namespace VaultPluginLib.Tests
{
  public class SecurityTokenTests
  {
    static readonly Guid ConfiguredToken = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");

    /// <summary>
    /// The token comes from the override: under Mono, once System.Web has set up its own
    /// configuration in the test domain, appSettings of the test assembly's config read empty.
    /// </summary>
    class PluginService : VaultPluginServiceBase
    {
      public override Guid SecurityToken
      {
        get { return ConfiguredToken; }
      }

      public int Check(Guid guidToken)
      {
        return DoSecurityTokenCheck(guidToken, "Check");
      }
    }

    [Fact]
    public void OwnToken_IsAccepted_AndOthersRefused()
    {
      PluginService svc = new PluginService();
      Assert.Equal(0, svc.Check(ConfiguredToken));
      Assert.Equal(1027, svc.Check(Guid.NewGuid()));
    }

    /// <summary>
    /// Reads the token from appSettings, which hold none here.
    /// </summary>
    class UnconfiguredService : VaultPluginServiceBase
    {
      public int Check(Guid guidToken)
      {
        return DoSecurityTokenCheck(guidToken, "Check");
      }
    }

    [Fact]
    public void WithoutAConfiguredToken_TheEmptyTokenIsRefused()
    {
      Assert.Equal(1027, new UnconfiguredService().Check(Guid.Empty));
    }

    [Fact]
    public void RepeatedBadTokens_SlowDownFromTheFifthOn_ButNotGoodTokens()
    {
      PluginService svc = new PluginService();
      Stopwatch sw = Stopwatch.StartNew();
      for (int i = 0; i < 4; i++)
      {
        Assert.Equal(1027, svc.Check(Guid.NewGuid()));
      }
      Assert.True(sw.ElapsedMilliseconds < 2000);

      sw.Restart();
      Assert.Equal(1027, svc.Check(Guid.NewGuid()));
      Assert.True(sw.ElapsedMilliseconds >= 4900);

      sw.Restart();
      Assert.Equal(0, svc.Check(ConfiguredToken));
      Assert.True(sw.ElapsedMilliseconds < 2000);
    }
  }
}
