/*
 * Tests undo check-out and edit through GUIClientInstance against a local HTTP listener that
 * answers SOAP calls. The constructor starts the listener on a free loopback port, with a
 * background thread that replies to every request. LoginWithEditedFile logs in, sets an in-memory
 * one-file tree and writes a local edit. Each test then sets user options, runs the command and
 * answers any dialog from a timer.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using Xunit;

namespace VaultClientPresentationLib.Tests
{
	public class UndoCheckOutTests : IDisposable
	{
		readonly HttpListener _listener = new HttpListener();
		readonly string _strBase;
		readonly string _strTemp = Path.Combine(Path.GetTempPath(), "undoco-" + Guid.NewGuid().ToString("N"));

		public UndoCheckOutTests()
		{
			// Binding port 0 lets the system pick a free port. The probe is stopped so that the
			// HTTP listener can take that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			_strBase = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/VaultService";
			probe.Stop();
			// HttpListener prefixes must end in a slash. The client is given _strBase as its
			// server URL.
			_listener.Prefixes.Add(_strBase + "/");
			_listener.Start();
			// A background thread does not keep the test process alive.
			Thread t = new Thread(Serve);
			t.IsBackground = true;
			t.Start();
		}

		public void Dispose()
		{
			// Closing the listener makes GetContext throw, which ends Serve's loop.
			_listener.Close();
			Directory.Delete(_strTemp, true);
		}

		/// <summary>Answers Login with a token, UndoCheckOut with one successful item, anything else with 0.</summary>
		void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = _listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				// SOAPAction arrives quoted. The method name is the part after the last slash, so
				// an action ending in "/UndoCheckOut" gives "UndoCheckOut".
				string strAction = ctx.Request.Headers["SOAPAction"].Trim('"');
				string strName = strAction.Substring(strAction.LastIndexOf('/') + 1);
				string strExtra = (strName == "Login") ? "<strAuthToken>tok</strAuthToken>"
					: (strName == "UndoCheckOut") ? "<requests><VaultRequestUndoCheckOut><ItemPath>$/a.txt</ItemPath><Response><Status>0</Status></Response></VaultRequestUndoCheckOut></requests>" : "";
				byte[] buf = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
					+ strName + "Response xmlns=\"http://www.dorlaren.com/schemas/vault\"><" + strName + "Result>0</" + strName + "Result>" + strExtra + "</" + strName + "Response></soap:Body></soap:Envelope>");
				ctx.Response.ContentType = "text/xml; charset=utf-8";
				ctx.Response.OutputStream.Write(buf, 0, buf.Length);
				ctx.Response.Close();
			}
		}

		/// <summary>Logs in to the stand-in server with $/a.txt edited in its working folder strLocal.</summary>
		GUIClientInstance LoginWithEditedFile(out VaultClientFile f, out string strLocal)
		{
			// The tree is assigned to the cache by hand, so no tree is fetched from the server.
			// a.txt has ID 5 and ObjVerID 1.
			GUIClientInstance gci = new GUIClientInstance();
			gci.Init(null, VaultConnection.AccessLevelType.Normal);
			ClientInstance ci = gci.ClientInstance;
			ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Normal, Path.Combine(_strTemp, "cache"));
			Assert.Equal(0, ci.Login(_strBase, "joe", "pw"));
			ci.SetActiveRepositoryID(1, "joe", "guid-1", false, false);
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.ObjVerID = 1;
			f.Parent = root;
			root.Files.Add(f);
			ci.TreeCache.Repository.Root = root;
			strLocal = Path.Combine(_strTemp, "wf");
			Directory.CreateDirectory(strLocal);
			// The working folder for $ holds a.txt with "my edit", so a test can tell whether the
			// local copy was left, replaced or deleted.
			ci.TreeCache.SetWorkingFolder("$", strLocal);
			File.WriteAllText(Path.Combine(strLocal, "a.txt"), "my edit");
			return gci;
		}

		[Fact]
		public void UndoCheckOutTreatsTheLocalCopyAsTheOptionsDialogSavedIt()
		{
			VaultClientFile f;
			string strLocal;
			GUIClientInstance gci = LoginWithEditedFile(out f, out strLocal);
			// The names and values the options dialog saves (FormOptions.FormData.cs).
			gci.ClientInstance.UserOptions.SetString("UndoLocalCopy", ((int)LocalCopyType.Delete).ToString());
			gci.ClientInstance.UserOptions.SetString("ShowUndoCheckOutFile", "False");

			RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
			selection.SelectedFiles = new VaultClientFile[] { f };
			Assert.True(gci.UndoCheckOut(selection));
			Assert.False(File.Exists(Path.Combine(strLocal, "a.txt")));
		}

		[Fact]
		public void UndoCheckOutAsksWhatToDoWithTheLocalCopyWhenTheOptionsShowItsDialog()
		{
			VaultClientFile f;
			string strLocal;
			GUIClientInstance gci = LoginWithEditedFile(out f, out strLocal);
			gci.ClientInstance.UserOptions.SetString("ShowUndoCheckOutFile", "True");
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			// Picks the first open form with a combo box that can select Leave, then accepts it,
			// so the edit must remain.
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					foreach (Control c in form.Controls)
					{
						if (c is ComboBox && ComboBoxItem.SelectByValue((ComboBox)c, LocalCopyType.Leave))
						{
							form.DialogResult = DialogResult.OK;
							return;
						}
					}
				}
			};
			timer.Start();
			RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
			selection.SelectedFiles = new VaultClientFile[] { f };
			Assert.True(gci.UndoCheckOut(selection));
			timer.Stop();
			Assert.Equal("my edit", File.ReadAllText(Path.Combine(strLocal, "a.txt")));
		}

		[Fact]
		public void EditOfABinaryFileWarnsUntilTheWarningIsTurnedOff()
		{
			VaultClientFile f;
			string strLocal;
			GUIClientInstance gci = LoginWithEditedFile(out f, out strLocal);
			// The edit dialog is off and the custom editor command does nothing, so the warning is
			// the only dialog.
			gci.ClientInstance.UserOptions.SetString("ShowEdit", "False");
			gci.ClientInstance.UserOptions.SetString("CustomEditor", "/bin/true");
			int nWarnings = 0;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					// Counts each warning, checks its "don't show again" box and cancels it. Edit
					// then returns false, and WarnEditBinaryFile becomes false.
					if (form is WarningDialog)
					{
						nWarnings++;
						foreach (Control c in form.Controls)
						{
							if (c is CheckBox)
								((CheckBox)c).Checked = true;
						}
						form.DialogResult = DialogResult.Cancel;
						return;
					}
				}
			};
			timer.Start();
			RepositoryExplorer.RepositoryExplorerSelection selection = new RepositoryExplorer.RepositoryExplorerSelection();
			selection.SelectedFiles = new VaultClientFile[] { f };
			// a.txt is not mergeable: the warning shows, its "don't show again" turns the option off
			Assert.False(gci.Edit(selection));
			timer.Stop();
			Assert.Equal(1, nWarnings);
			Assert.False(gci.ClientInstance.UserOptions.GetBool("WarnEditBinaryFile"));
		}

		[Fact]
		public void UndoCheckOutLeavesNothingPending()
		{
			// Uses ClientInstance directly, with no dialogs, and queues a Modified item for file 5
			// before the undo.
			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders(VaultConnection.AccessLevelType.Normal, Path.Combine(_strTemp, "cache"));
			Assert.Equal(0, ci.Login(_strBase, "joe", "pw"));
			ci.SetActiveRepositoryID(1, "joe", "guid-1", false, false);
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 5;
			f.Parent = root;
			root.Files.Add(f);
			ci.TreeCache.Repository.Root = root;
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add(new ChangeSetItem_Modified(VaultLib.VaultDateTime.Now, null, null, 5, 1, Path.Combine(_strTemp, "a.txt"), "$/a.txt"));
			ci.InternalChangeSet_Append(items);
			// Undoing with Leave must clear the pending item for that file.
			Assert.True(ci.UndoCheckOut(new VaultClientFile[] { f }, LocalCopyType.Leave));
			Assert.Empty(ci.InternalChangeSet_GetItems(true));
		}
	}
}
