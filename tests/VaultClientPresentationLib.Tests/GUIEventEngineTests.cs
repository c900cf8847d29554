using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class GUIEventEngineTests
	{
		/// <summary>A window listening for message events on its own thread.</summary>
		private class ListenerForm : Form
		{
			public int Delivered;
			public int DeliveredOnThread;

			public void HandleEvent(MessageEvent e)
			{
				Delivered++;
				DeliveredOnThread = Thread.CurrentThread.ManagedThreadId;
			}
		}

		[Fact]
		public void EventForAWindowOfAnotherThreadIsDeliveredThereWithoutWaitingForTheTimeout()
		{
			ListenerForm form = null;
			int nUIThread = 0;
			ManualResetEvent shown = new ManualResetEvent(false);
			Thread ui = new Thread(delegate()
			{
				form = new ListenerForm();
				form.Shown += delegate { shown.Set(); };
				nUIThread = Thread.CurrentThread.ManagedThreadId;
				Application.Run(form);
			});
			ui.SetApartmentState(ApartmentState.STA);
			ui.Start();
			Assert.True(shown.WaitOne(20000));

			EventEngine core = new EventEngine();
			GUIEventEngine engine = new GUIEventEngine(core);
			engine.addListener(form, typeof(MessageEvent));
			Stopwatch sw = Stopwatch.StartNew();
			core.fireEvent(new MessageEvent(new ProgressMessage(ProgressMessage.MessageLevel.Information, "hello")));
			sw.Stop();

			form.Invoke(new MethodInvoker(form.Close));
			ui.Join(10000);
			Assert.Equal(1, form.Delivered);
			Assert.Equal(nUIThread, form.DeliveredOnThread);
			Assert.True(sw.ElapsedMilliseconds < BaseEvent.WAIT_TIMEOUT_MS, "fireEvent took " + sw.ElapsedMilliseconds + " ms");
		}
	}
}
