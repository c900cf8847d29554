/*
 * Logs one Debug and one Warning entry through MantisServiceAPI.LogMessage into the shared
 * ServiceLog fixture. WaitFor then returns the log text once the warning appears. The text must
 * start with the header line and hold a timestamped warning line with host, address in
 * parentheses, and user, and it must hold no debug text.
 */
using System.Text.RegularExpressions;
using MantisLib;
using Xunit;
using API = MantisServiceAPI.MantisServiceAPI;

[Collection("ServiceLog")]
public class LogManagerTests
{
	private readonly ServiceLog _log;

	public LogManagerTests(ServiceLog log)
	{
		_log = log;
	}

	[Fact]
	public void WarningLevelWritesWarningsWithHeaderAndDropsDebug()
	{
		Assert.NotNull(_log.Manager);
		API.LogMessage(DNLogEntryType.Debug, "host", "10.0.0.1", "admin", "debug noise", 0);
		API.LogMessage(DNLogEntryType.Warning, "host", "10.0.0.1", "admin", "disk low", 0);

		string strLog = _log.WaitFor("disk low");

		Assert.StartsWith("# DorlaRen Vault Professional Server", strLog);
		Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} Warning host \(10\.0\.0\.1\) admin: disk low\r?$", RegexOptions.Multiline), strLog);
		Assert.DoesNotContain("debug noise", strLog);
		Assert.False(API.CanLoggerWriteThisType(DNLogEntryType.Debug));
	}
}
