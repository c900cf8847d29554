/*
 * Checks the options dialog in both directions. Options loaded into FormOptions through
 * SetFormData come back unchanged from FormData, choices made in its controls are saved as the
 * matching enum values, and its pages and tabs show their controls. The later tests cover the
 * network settings kept in LocalSettings. Each points XDG_CONFIG_HOME at a fresh directory, so the
 * user's own settings are left alone, and restores it afterwards. They check that a login, the
 * Options command used while logged out, and the requests sent to a local HttpListener all follow
 * those settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class FormOptionsTests
	{
		/// <summary>
		/// Exposes the protected SetFormData, so a test can load options into the dialog without
		/// showing it.
		/// </summary>
		private class OptionsForm : FormOptions
		{
			public OptionsForm(UserOptions uo) : base(null, uo)
			{
			}

			public void Load(UserOptions uo)
			{
				SetFormData(uo);
			}
		}

		[Fact]
		public void OptionsLoadedIntoTheDialogAreSavedBackAsStored()
		{
			UserOptions uo = new UserOptions(null);
			// Each option is stored in its text form, with enums as their integers, so the round
			// trip compares the same strings.
			uo.SetString("UndoLocalCopy", ((int)LocalCopyType.ReplaceAndTouch).ToString());
			uo.SetString("OverrideNativeEOL", "2");
			uo.SetString("MaximumSizeForCRCsUnits", "MB");
			uo.SetString("HistoryDiff", ((int)DiffAgainstType.ds_Contextual_Prev_Version).ToString());
			uo.SetString("LabelDiff", ((int)DiffAgainstType.ds_Contextual_Prev_Version).ToString());
			uo.SetString("WorkingDiff", ((int)DiffAgainstType.ds_LastCheckedIn).ToString());
			uo.SetString("NotifyAppRefresh", "300");
			uo.SetString("UseDefaultEditor", "False");

			using (OptionsForm form = new OptionsForm(uo))
			{
				form.Load(uo);
				UserOptionsCollection saved = form.FormData;

				Assert.Equal(((int)LocalCopyType.ReplaceAndTouch).ToString(), saved.GetOption("UndoLocalCopy"));
				Assert.Equal("2", saved.GetOption("OverrideNativeEOL"));
				Assert.Equal("MB", saved.GetOption("MaximumSizeForCRCsUnits"));
				Assert.Equal(((int)DiffAgainstType.ds_Contextual_Prev_Version).ToString(), saved.GetOption("HistoryDiff"));
				Assert.Equal(((int)DiffAgainstType.ds_Contextual_Prev_Version).ToString(), saved.GetOption("LabelDiff"));
				Assert.Equal(((int)DiffAgainstType.ds_LastCheckedIn).ToString(), saved.GetOption("WorkingDiff"));
				Assert.Equal("300", saved.GetOption("NotifyAppRefresh"));
				// No custom editor is named, so the default editor is saved whatever was stored.
				Assert.Equal("True", saved.GetOption("UseDefaultEditor"));
			}
		}

		[Fact]
		public void NotificationOptionsLeadsToTheSourceControlEventsPage()
		{
			using (OptionsForm form = new OptionsForm(new UserOptions(null)))
			{
				form.Show();
				TreeView tree = (TreeView)form.Controls.Find("treeViewOptions", true)[0];
				// The first child of the seventh top-level node is the notification page for
				// source control events, and selecting it must make that panel visible.
				tree.SelectedNode = tree.Nodes[6].Nodes[0];
				Assert.True(form.Controls.Find("panelNotificationSourceControlEvents", true)[0].Visible);
			}
		}

		[Fact]
		public void ANewUsersDialogShowsTheOptionsTheClientUses()
		{
			UserOptions uo = new UserOptions(null);
			using (OptionsForm form = new OptionsForm(uo))
			{
				form.Load(uo);
				UserOptionsCollection saved = form.FormData;
				// A new user's defaults must appear in the dialog exactly as the client reads
				// them, so saving without changes keeps what the client already uses.
				Assert.Equal(uo.GetBool(OptionKeys.UseChangeSets).ToString(), saved.GetOption(OptionKeys.UseChangeSets));
				Assert.Equal(uo.GetInt(OptionKeys.UndoLocalCopy).ToString(), saved.GetOption(OptionKeys.UndoLocalCopy));
				// the options the client reads that the dialog shows ticked, unticked or as a number
				foreach (string strName in new string[] { "ShowUndoCheckOutFile", "ShowCheckOutFile", "ShowGetLatestFile", "ShowHistoryDiffFile",
					"WarnCheckOutFolder", "ExclusiveLocks", "PromptForOverwrite", "FolderDiff", "AutoRefresh" })
				{
					Assert.True(uo.GetBool(strName).ToString() == saved.GetOption(strName), strName);
				}
				Assert.Equal(uo.GetInt("AutoRefreshInterval").ToString(), saved.GetOption("AutoRefreshInterval"));
				Assert.Equal(uo.GetInt("HistoryDiff").ToString(), saved.GetOption("HistoryDiff"));
			}
		}

		[Fact]
		public void TheLocalFilesChoicesAreSavedAsTheValuesTheirTextsName()
		{
			UserOptions uo = new UserOptions(null);
			using (OptionsForm form = new OptionsForm(uo))
			{
				form.Load(uo);
				Assert.Equal(uo.GetInt(OptionKeys.FileTime).ToString(), form.FormData.GetOption(OptionKeys.FileTime));
				// Pairs of combo box name and the item text to select. Each text must map to the
				// value it names, such as "Overwrite my local file" to MergeType.OverWrite.
				string[] choices = { "comboBoxMerge", "Overwrite my local file", "comboBoxFileTime", "Modification time",
					"comboBoxDeleteLocally", "Remove working copy" };
				for (int i = 0; i < choices.Length; i += 2)
				{
					((ComboBox)form.Controls.Find(choices[i], true)[0]).SelectedItem = choices[i + 1];
				}
				UserOptionsCollection saved = form.FormData;
				Assert.Equal(MergeType.OverWrite, (MergeType)int.Parse(saved.GetOption(OptionKeys.Merge)));
				Assert.Equal(SetFileTimeType.Modification, (SetFileTimeType)int.Parse(saved.GetOption(OptionKeys.FileTime)));
				Assert.Equal(PerformDeletionsType.RemoveWorkingCopy, (PerformDeletionsType)int.Parse(saved.GetOption("DeleteLocally")));
			}
		}

		[Fact]
		public void TheSourceControlEventsTabsShowAllTheirControls()
		{
			using (OptionsForm form = new OptionsForm(new UserOptions(null)))
			{
				form.Show();
				foreach (TabPage tab in ((TabControl)form.Controls.Find("tabNotifySCCEvents", true)[0]).TabPages)
				{
					foreach (Control c in tab.Controls)
					{
						// Every control must end within its tab's client height, otherwise its
						// lower part would be cut off.
						Assert.True(c.Bottom <= tab.ClientSize.Height, c.Name);
					}
				}
			}
		}

		[Fact]
		public void TheSavedCustomLocaleIsShownAgain()
		{
			UserOptions uo = new UserOptions(null);
			uo.SetString("UseDefaultLocale", "False");
			uo.SetString("CustomLocale", "de-DE");
			using (OptionsForm form = new OptionsForm(uo))
			{
				form.Show();
				// Showing the form without an explicit load still fills the fields from the
				// constructor's options, as the custom locale comes back.
				Assert.Equal("de-DE", form.FormData.GetOption("CustomLocale"));
			}
		}

		[Fact]
		public void TheLoginTakesTheProxyOfTheNetworkSettings()
		{
			string strOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string strDir = Path.Combine(Path.GetTempPath(), "proxy-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strDir);
			LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
			try
			{
				// Network Settings: no proxy
				LocalSettings.SetString("ProxySetting", "1");
				GUIClientInstance gci = new GUIClientInstance();
				gci.Init(null, VaultConnection.AccessLevelType.Normal);
				// Queues the failing login's error messages rather than showing them, so the call
				// can return.
				gci.BeginQueueingErrorMessages();
				// Port 1 on the loopback address is expected to refuse the connection, so the
				// login fails. By then the connection has already taken ProxySetting 1 and has no
				// proxy.
				Assert.False(gci.LoginAndChooseRepository("http://127.0.0.1:1/VaultService", "admin", "x", null));
				Assert.Null(gci.ClientInstance.Connection.Proxy);
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strOldConfigHome);
				LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
				Directory.Delete(strDir, true);
			}
		}

		[Fact]
		public void NotLoggedInToolsOptionsOpensAndSavesTheNetworkSettings()
		{
			string strOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string strDir = Path.Combine(Path.GetTempPath(), "options-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strDir);
			LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
			try
			{
				// Network Settings: a manual proxy, set back to none while not logged in
				LocalSettings.SetString("ProxySetting", "2");
				GUIClientInstance gci = new GUIClientInstance();
				gci.Init(null, VaultConnection.AccessLevelType.Normal);
				MenuItem item = new MenuItem("Options") { Tag = VaultGUIClientCommand.Options };
				// The menu item is matched to the command by its Tag. Options must be enabled even
				// though no one is logged in.
				gci.AreCommandsEnabled(new ContextMenu(new MenuItem[] { item }).MenuItems, new RepositoryExplorer.RepositoryExplorerSelection());
				Assert.True(item.Enabled);
				using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
				{
					timer.Interval = 100;
					// Finds the visible options dialog, chooses no proxy and clicks OK. The timer
					// is stopped first so a later tick cannot act on a closing dialog.
					timer.Tick += delegate
					{
						foreach (Form f in Application.OpenForms)
						{
							if (f is FormOptions && f.Visible)
							{
								timer.Stop();
								((RadioButton)f.Controls.Find("rbUseNoProxy", true)[0]).Checked = true;
								((Button)f.Controls.Find("buttonOK", true)[0]).PerformClick();
								return;
							}
						}
					};
					timer.Start();
					// Options blocks in the modal dialog until the timer's click closes it, and
					// returns true because OK was chosen.
					Assert.True(gci.Options(FormOptions.OptionsOrigin.fromVaultInstance));
				}
				// No proxy is saved as 1, replacing the manual setting 2.
				Assert.Equal(1, LocalSettings.GetInt("ProxySetting"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strOldConfigHome);
				LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
				Directory.Delete(strDir, true);
			}
		}

		[Fact]
		public void TheRequestsTakeTheNetworkSettings()
		{
			string strOldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			string strDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "network-" + Guid.NewGuid().ToString("N"))).FullName;
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strDir);
			LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
			// Binding to port 0 lets the system pick a free port; its number is read and the port
			// released so HttpListener can use it.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string strBase = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/VaultService";
			probe.Stop();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(strBase + "/");
			listener.Start();
			List<string> requests = new List<string>();
			// records each request's HTTP version, Expect header and body; each answers 0
			Thread t = new Thread(delegate()
			{
				try
				{
					// The loop runs until listener.Close in the finally block makes GetContext
					// throw; the empty catch then ends the thread.
					while (true)
					{
						HttpListenerContext ctx = listener.GetContext();
						// The method name is the last path segment of the quoted SOAPAction
						// header. The reply puts a Result of 0 and an auth token in elements named
						// after it, which the later Login call reads as success.
						string strName = ctx.Request.Headers["SOAPAction"].Trim('"').Substring(ctx.Request.Headers["SOAPAction"].Trim('"').LastIndexOf('/') + 1);
						lock (requests)
							requests.Add(ctx.Request.ProtocolVersion + " " + ctx.Request.Headers["Expect"] + " " + new StreamReader(ctx.Request.InputStream).ReadToEnd());
						byte[] buf = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
							+ strName + "Response xmlns=\"http://www.dorlaren.com/schemas/vault\"><" + strName + "Result>0</" + strName + "Result><strAuthToken>tok</strAuthToken></" + strName + "Response></soap:Body></soap:Envelope>");
						ctx.Response.ContentType = "text/xml; charset=utf-8";
						ctx.Response.ContentLength64 = buf.Length;
						ctx.Response.OutputStream.Write(buf, 0, buf.Length);
						ctx.Response.Close();
					}
				}
				catch (Exception)
				{
				}
			});
			// As a background thread it does not keep the test process alive.
			t.IsBackground = true;
			t.Start();
			try
			{
				// Network Settings: Expect: 100-continue, HTTP 1.1 and database deltas off
				LocalSettings.SetBool("ExpectContinue", false);
				LocalSettings.SetBool("UseHTTP11", false);
				LocalSettings.SetBool("RequestDBRepositoryDelta", false);
				GUIClientInstance gci = new GUIClientInstance();
				gci.Init(null, VaultConnection.AccessLevelType.Normal);
				System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
				timer.Interval = 200;
				// Cancels whichever form is open first, so the login stops at the repository
				// choice.
				timer.Tick += delegate { if (Application.OpenForms.Count > 0) Application.OpenForms[0].DialogResult = DialogResult.Cancel; };
				timer.Start();
				// no repository chosen: the login ends, the connection keeps the settings for the next
				Assert.False(gci.LoginAndChooseRepository(strBase, "joe", "pw", null));
				timer.Stop();
				// Login returns the 0 that the listener answers.
				Assert.Equal(0, gci.ClientInstance.Login(strBase, "joe", "pw"));
				long nRevision;
				VaultDateTime dtLastCheck;
				VaultRepositoryDelta delta;
				// GetRepositoryStructure sends bUseDBDeltaOnCacheMiss, and being the last call
				// here, its request is the last one recorded.
				gci.ClientInstance.Connection.GetRepositoryStructure(1, 0, -1, out nRevision, null, out dtLastCheck, out delta);
				lock (requests)
				{
					// ProtocolVersion 1.0 followed by an empty Expect header gives "1.0" and two
					// spaces. So HTTP 1.1 and Expect: 100-continue are off for every request, and
					// the last one asks for no database delta.
					Assert.All(requests, r => Assert.StartsWith("1.0  ", r));
					Assert.Contains("<bUseDBDeltaOnCacheMiss>false</bUseDBDeltaOnCacheMiss>", requests[requests.Count - 1]);
				}
			}
			finally
			{
				listener.Close();
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", strOldConfigHome);
				LocalSettings.Init(LocalSettingsCore.LocalSettingsScope.User);
				Directory.Delete(strDir, true);
			}
		}
	}
}
