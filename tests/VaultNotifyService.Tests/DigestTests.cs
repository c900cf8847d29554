/*
 * Exercises the notify manager's daily email digest against an in-memory store. The constructor
 * seeds two users, of whom only user 5 has Digest set, one digest header for each, and two saved
 * items. Two tests start the manager's non-public digest loop on its own thread and poll the
 * store's call log for the clearing of digest 5, then shut the manager down. The other two call
 * SendEmailDigests directly, to check the merged HTML body and the logging of a failed clear.
 * xUnit builds a new instance for every test, so each test starts with a fresh store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Threading;
using VaultLib;
using VaultNotifyService;
using Xunit;

/// <summary>
/// The daily digest: collected messages go out once a day, after the configured time.
/// </summary>
public class DigestTests
{
	private readonly FakeNotifyStore _store = new FakeNotifyStore();

	public DigestTests()
	{
		EmailSettings es = new EmailSettings();
		es.UserID = 5;
		es.UserName = "Ann";
		es.EmailAddress = "ann@example.test";
		es.Digest = true;
		_store.EmailSettings.Add(es);
		EmailSettings es2 = new EmailSettings();
		es2.UserID = 6;
		es2.UserName = "Bob";
		es2.EmailAddress = "bob@example.test";
		// This second user keeps Digest unset, so the first test expects no mail to this user and
		// no ClearDigest 6.
		_store.EmailSettings.Add(es2);
		_store.Digests.Add(new EmailDigest(5, 2, VaultDateTime.Now, VaultDateTime.Now));
		_store.Digests.Add(new EmailDigest(6, 1, VaultDateTime.Now, VaultDateTime.Now));
		// GetDigestDetails hands these items to every user, so each digest recipient gets both of
		// them.
		_store.DigestItems.Add(new DigestItem("first body", "[Vault] first", "<p>first</p>", "ann", VaultDateTime.Now));
		_store.DigestItems.Add(new DigestItem("second body", "[Vault] second", "<p>second</p>", "ann", VaultDateTime.Now));
	}

	/// <summary>
	/// Runs the manager's digest thread until the digest's last-sent time is written or waitMs pass.
	/// </summary>
	private bool RunDigestThread(int nWaitMs)
	{
		VaultNotifyManager manager = new VaultNotifyManager(_store);
		// GetMethod returns null if the name or the binding flags stop matching, and Invoke would
		// then fail on the worker thread.
		MethodInfo mi = typeof(VaultNotifyManager).GetMethod("NotifyServiceSendEmailDigests", BindingFlags.Instance | BindingFlags.NonPublic);
		Thread t = new Thread(() => mi.Invoke(manager, null));
		t.Start();
		DateTime dtEnd = DateTime.Now.AddMilliseconds(nWaitMs);
		bool bSent = false;
		// The assignment inside the condition keeps the last poll's result. The loop ends at the
		// deadline or as soon as ClearDigest 5 appears, checking about every 20 ms.
		while (DateTime.Now < dtEnd && !(bSent = _store.Calls.Contains("ClearDigest 5")))
		{
			Thread.Sleep(20);
		}
		// The loop is expected to end once the manager shuts down. Join bounds that wait at 5 s
		// and fails the test if the thread is still alive.
		manager.ShutdownManager();
		Assert.True(t.Join(5000));
		return bSent;
	}

	/// <summary>
	/// Gives today's date at the given hour, with minutes and seconds zero, so Today(0) is today's
	/// midnight.
	/// </summary>
	private static VaultDateTime Today(int nHour)
	{
		DateTime dt = DateTime.Today.AddHours(nHour);
		return new VaultDateTime(dt.Year, dt.Month, dt.Day, dt.Hour, 0, 0);
	}

	[Fact]
	public void DigestsAreSentOnceTheSendTimeHasPassedSinceTheLastSending()
	{
		_store.DigestSendTime = Today(0);
		// Last sent yesterday and a send time of midnight today, so a send time has passed since
		// the last sending and a digest is due.
		_store.DigestLastSent = new VaultDateTime(DateTime.Today.AddDays(-1), VaultDateTime.LocalKind);

		Assert.True(RunDigestThread(5000));
		Assert.Contains("UpdateDigestLastSent", _store.Calls);
		// only the digest user gets mail, with both messages, and his digest is cleared
		Assert.Equal(new[] { "SendEmail \"Ann\" <ann@example.test>" }, _store.Calls.FindAll(c => c.StartsWith("SendEmail")));
		// SentBodies holds the subject, then a newline, then the body, so this checks the
		// subject's bracketed form on the first line.
		Assert.Matches("^\\[Email Digest Notification From .* - [^\\]\n]+\\]\n", _store.SentBodies[0]);
		Assert.Contains("first body", _store.SentBodies[0]);
		Assert.Contains("2.  [Vault] second", _store.SentBodies[0]);
		Assert.DoesNotContain("ClearDigest 6", _store.Calls);
	}

	[Fact]
	public void NothingIsSentWhenTodaysDigestWentOutAlready()
	{
		_store.DigestSendTime = Today(0);
		// Last sent a second ago, which is after today's midnight send time, so nothing is due.
		// The manager must not even read the digest headers.
		_store.DigestLastSent = new VaultDateTime(DateTime.Now.AddSeconds(-1), VaultDateTime.LocalKind);

		Assert.False(RunDigestThread(1500));
		Assert.DoesNotContain("UpdateDigestLastSent", _store.Calls);
		Assert.DoesNotContain("GetDigestHeaders", _store.Calls);
	}

	[Fact]
	public void TheHtmlDigestIsOneDocumentWithEveryMessage()
	{
		VaultNotifyManager manager = new VaultNotifyManager(_store);
		_store.EmailSettings[0].Html = true;
		// Each item's HTML becomes a whole html document, so the digest must merge them rather
		// than append them.
		_store.DigestItems.ForEach(di => di.BodyHtml = manager.ConstructLoginLogoutHtmlEmailBody("Vault", "ann", di.Subject, "now"));

		Assert.Equal(0, manager.SendEmailDigests());
		string strHtml = _store.SentBodies[0];
		// Joining every html and body tag in order must give exactly one opening and one closing
		// pair. Pasted whole documents would add more.
		Assert.Equal("<html><body></body></html>", string.Concat(Regex.Matches(strHtml, "</?(html|body)>").Cast<Match>().Select(m => m.Value)));
		Assert.Equal(2, Regex.Matches(strHtml, "Action: \\[Vault\\] ").Count);
		Assert.EndsWith("</html>", strHtml);
	}

	/// <summary>
	/// A logger that keeps each written message in Lines, so a test can assert on what was logged.
	/// </summary>
	private class LogLines : SimpleLogger
	{
		public readonly List<string> Lines = new List<string>();
		public LogLines() : base(null, true, false, false) { EnableClass("all"); }
		protected override void RealWriteLine(string strLogClass, string strMessage) { Lines.Add(strMessage); }
	}

	[Fact]
	public void AFailedClearingOfTheDigestIsLoggedAsSuch()
	{
		LogLines log = new LogLines();
		// SetInstance replaces the shared logger. The finally resets it even when the call throws,
		// so later tests do not write into this list.
		SimpleLogger.SetInstance(log);
		// The store's ClearDigest returns this non-zero status. The test expects SendEmailDigests
		// to return it, to still log the sending once, and to log the failed clearing with that
		// status.
		_store.ClearDigestStatus = 1101;
		try
		{
			Assert.Equal(1101, new VaultNotifyManager(_store).SendEmailDigests());
		}
		finally
		{
			SimpleLogger.SetInstance(null);
		}
		Assert.Single(log.Lines, l => l.StartsWith("Email digest sent"));
		Assert.Contains(log.Lines, l => l.StartsWith("Clearing the email digest sent to [Ann]") && l.EndsWith("failed with status 1101"));
	}
}
