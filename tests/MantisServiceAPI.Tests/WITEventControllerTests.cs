using MantisServiceAPI;
using VaultLib;
using Xunit;

[Collection("ServiceLog")]
public class WITEventControllerTests
{
	private readonly ServiceLog _log;

	public WITEventControllerTests(ServiceLog log)
	{
		_log = log;
	}

	[Fact]
	public void QueuedEventsDrainAndPluginLookupsStopAfterTenFailures()
	{
		VaultServiceBase.VaultPluginEventController ctl = WITEventController.GetInstance();
		Assert.Same(ctl, WITEventController.GetInstance());
		try
		{
			// No ConnectString: every plugin lookup fails; after ten failures the controller logs
			// that it stops looking, which it can only do once the earlier events left the queue.
			for (int i = 0; i < 11; i++)
			{
				ctl.EnqueueEvent(new VaultTriggerEvent(VaultTriggerEventType.AddWorkItem, 1, "admin"));
			}
			string strLog = _log.WaitFor("Disabling Vault plugin lookups");

			Assert.Contains("GetActivePlugins failed", strLog);
			Assert.Contains("Disabling Vault plugin lookups", strLog);
		}
		finally
		{
			ctl.SetShutdownControllerFlag(true);
		}
	}
}
