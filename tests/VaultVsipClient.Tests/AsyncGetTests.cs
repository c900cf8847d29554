using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ValroNia.FortressConnectionService;
using ValroNia.VaultVsipClient;
using VaultClientOperationsLib;
using VsipLib;
using Xunit;

namespace VaultVsipClient.Tests
{
	/// <summary>The package's gets in the background (AsyncGet), on the shared client of the connection service.</summary>
	public class AsyncGetTests
	{
		/// <summary>A get scheduled while the get thread, its queue found empty, is stopping is still run.</summary>
		[Fact]
		public void AGetScheduledWhileTheGetThreadStopsIsStillRun()
		{
			FieldInfo fGci = typeof(Vault).GetField("_gci", BindingFlags.Instance | BindingFlags.NonPublic);
			object getThread = typeof(AsyncGet).GetField("_getThread", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			using (Form mainWindow = new Form())
			{
				VsipIdeGuiClientInstance gci = null;
				new ConnectionService(null).GetGUIClientInstance(mainWindow.Handle, ConnectionType.Server, ref gci);
				fGci.SetValue(Vault.Instance, gci);
				try
				{
					ManualResetEvent firstDone = new ManualResetEvent(false), go = new ManualResetEvent(false), secondDone = new ManualResetEvent(false);
					AsyncGet.Schedule(new AsyncGetRequest(new VaultClientFile[0], null, delegate { firstDone.Set(); go.WaitOne(); }));
					Assert.True(firstDone.WaitOne(10000));
					lock (getThread)
					{
						// the get thread finds its queue empty and waits for this lock to stop
						go.Set();
						Thread.Sleep(500);
						AsyncGet.Schedule(new AsyncGetRequest(new VaultClientFile[0], null, delegate { secondDone.Set(); }));
					}
					Assert.True(secondDone.WaitOne(10000));
				}
				finally
				{
					fGci.SetValue(Vault.Instance, null);
				}
			}
		}
	}
}
