/*
 * Checks the log manager shared through TestLog, and the namespace change list. The log test
 * starts the manager's writer thread, logs one suppressed and one allowed message, and polls the
 * log file until the allowed one appears. It always sets the exit flag so that the thread ends.
 * The namespace test records a rename and then moves of one folder, and checks how each later path
 * is rewritten.
 */
using System;
using System.IO;
using System.Threading;
using VaultServiceBase;
using Xunit;

namespace VaultServiceBase.Tests
{
	public class LogAndNamespaceTests
	{
		[Fact]
		public void ForcedInformationLevel_WritesErrorsAndWarnings_ButNotTraces()
		{
			VaultLogManager mgr = TestLog.Manager;
			Assert.True(mgr.CanLoggerWriteThisType(VaultLogEntryType.VLE_Error));
			Assert.True(mgr.CanLoggerWriteThisType(VaultLogEntryType.Warning));
			Assert.False(mgr.CanLoggerWriteThisType(VaultLogEntryType.Verbose));
			Assert.False(mgr.CanLoggerWriteThisType(VaultLogEntryType.Informational));

			string strError = "error-" + Guid.NewGuid();
			string strTrace = "trace-" + Guid.NewGuid();
			// A background thread does the writing, so it must be running before messages are
			// logged, and the file can only be read after waiting.
			mgr.StartLogManagerThread();
			try
			{
				mgr.LogMessage(VaultLogEntryType.Trace, strTrace);
				mgr.LogMessage(VaultLogEntryType.ERROR, strError);
				string strLog = string.Empty;
				// The loop waits 100 ms per round for at most 50 rounds, about five seconds, and
				// stops as soon as the error text appears. The file may not exist yet in the first
				// rounds, so a missing file counts as empty text.
				for (int i = 0; i < 50 && !strLog.Contains(strError); i++)
				{
					Thread.Sleep(100);
					strLog = File.Exists(TestLog.LogFile) ? File.ReadAllText(TestLog.LogFile) : string.Empty;
				}
				Assert.Contains(strError, strLog);
				// Trace lies below the forced level, so its unique text never reaches the file.
				Assert.DoesNotContain(strTrace, strLog);
				// A header line is written before any entry, so the file starts with it.
				Assert.StartsWith("# DorlaRen Vault Server", strLog);
			}
			finally
			{
				// Setting the exit flag in finally ends the writer thread even when an assertion
				// above fails.
				mgr.SetExitFlag();
			}
		}

		[Fact]
		public void NamespaceChangeList_FollowsRenamesAndMoves_AndRejectsTheRoot()
		{
			// Makes sure TestLog's manager is built before the change list is used.
			Assert.NotNull(TestLog.Manager);
			VaultNamespaceChangeList changes = new VaultNamespaceChangeList();

			Assert.True(changes.AddChange("$/a", "$/b"));
			// A descendant path keeps its tail under the new prefix, so $/a/c/d becomes $/b/c/d.
			Assert.Equal("$/b/c/d", changes.GetNewPath("$/a/c/d"));

			// $/a again, now into another folder: a move keeps the earlier leaf name.
			Assert.True(changes.AddChange("$/a", "$/x/q"));
			// Lookup ignores case, so $/A/c still finds the change recorded for $/a.
			Assert.Equal("$/x/b/c", changes.GetNewPath("$/A/c"));

			// Same parent as the original: a rename keeps the current folder.
			Assert.True(changes.AddChange("$/a", "$/z"));
			Assert.Equal("$/x/z", changes.GetNewPath("$/a"));

			Assert.False(changes.AddChange("$/", "$/y"));
			Assert.False(changes.AddChange("$/a", "$/bad|name"));
			// The three accepted changes all concern $/a and fold into one entry. The root and a
			// name containing a bar are refused and add nothing.
			Assert.Equal(1, changes.Count);
		}
	}
}
