using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using FortressServiceInterfaces;
using MantisLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using ValroNia.DragnetVsipClient;
using ValroNia.FortressConnectionService;
using VaultClientNetLib;
using VaultClientPresentationLib;
using Xunit;

namespace DragnetVsipClient.Tests
{
	/// <summary>
	/// The work item explorer as the package opens it, against the server and the work item
	/// service under the web host (VAULT_E2E_URL, set by tests/run.sh as root). The shell isn't
	/// here: its window services are answered by name, and a timer answers each dialog.
	/// </summary>
	public class ExplorerTests
	{
		/// <summary>An interface of the shell whose calls answer gives (it may set out arguments).</summary>
		class Shell : RealProxy
		{
			readonly Func<string, object[], int> _answer;

			Shell(Type t, Func<string, object[], int> answer) : base(t) { _answer = answer; }

			public static T Of<T>(Func<string, object[], int> answer)
			{
				return (T)new Shell(typeof(T), answer).GetTransparentProxy();
			}

			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object[] args = call.Args;
				int hr = _answer(call.MethodName, args);
				return new ReturnMessage(hr, args, args.Length, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void ConnectOpensTheExplorerOverTheProjectsAndAForcedLogoutAsksFirst()
		{
			string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
			Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
			string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";

			// A project of the test's own, added as the admin site adds one (its proxy of the work item service) under a Vault login.
			string strProject = "Explorer " + Guid.NewGuid().ToString("N");
			VaultConnection conn = new VaultConnection();
			Assert.Equal(0, conn.Login(strURL, "admin", strPassword));
			VaultWebLib.DragnetService.DragnetWebService admin = new VaultWebLib.DragnetService.DragnetWebService();
			admin.Url = conn.DragnetServiceInstance.Url;
			admin.VaultAuthValue = conn.DragnetServiceInstance.VaultAuthValue;
			Assert.Equal(EnumFuncRetVal.SUCCESS, admin.AddProject(new MantisProject(0, strProject, string.Empty, true, false, false)));
			conn.Logout();

			using (Form mainWindow = new Form())
			{
				object hierarchy = null;
				bool bShown = false;
				EXPANDFLAGS? expanded = null;
				IVsUIHierarchyWindow hierWin = Shell.Of<IVsUIHierarchyWindow>((name, args) =>
				{
					if (name == "Init")
						hierarchy = args[0];
					else if (name == "GetItemState")
						args[3] = 0u;	// collapsed
					else if (name == "ExpandItem")
						expanded = (EXPANDFLAGS)args[2];
					return 0;
				});
				IVsWindowFrame frame = Shell.Of<IVsWindowFrame>((name, args) => { if (name == "GetProperty") args[1] = hierWin; bShown |= (name == "Show"); return 0; });
				IVsUIShell shell = Shell.Of<IVsUIShell>((name, args) =>
				{
					if (name == "GetDialogOwnerHwnd")
						args[0] = mainWindow.Handle;
					else if (name == "CreateToolWindow")
						args[9] = frame;
					return 0;
				});

				// The package as the shell loads it, with the connection service's package beside it.
				ValroNia.DragnetVsipClient.DragnetVsipClient pkg = new ValroNia.DragnetVsipClient.DragnetVsipClient();
				((IServiceContainer)pkg).AddService(typeof(SVsUIShell), shell);
				((IServiceContainer)pkg).AddService(typeof(SFortressService), new ConnectionService(null));
				typeof(ValroNia.DragnetVsipClient.DragnetVsipClient).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pkg, null);
				MenuCommand connect = ((OleMenuCommandService)pkg.GetSvc(typeof(IMenuCommandService))).FindCommand(new CommandID(GuidList.guidDragnetVsipClientCmdSet, (int)VsipCustomConstants.cmdIConnect));

				List<string> shown = new List<string>();
				HashSet<Form> seen = new HashSet<Form>();
				using (Timer timer = new Timer())
				{
					timer.Interval = 100;
					timer.Tick += delegate
					{
						foreach (Form f in Application.OpenForms)
						{
							if (!f.Visible || !seen.Add(f))
								continue;
							FormConnect fc = f as FormConnect;
							if (fc != null && shown.Count == 0)
							{
								fc.URL = strURL;
								fc.Username = "admin";
								fc.Password = strPassword;
								fc.DialogResult = DialogResult.OK;
							}
							else
							{
								// Anything else is answered No (a second login: cancelled).
								f.DialogResult = DialogResult.No;
							}
							shown.Add(f.Text);
							return;
						}
					};
					timer.Start();
					connect.Invoke();

					DragnetHierarchy hier = Assert.IsType<DragnetHierarchy>(hierarchy);
					Assert.True(bShown);
					Assert.True(Vault.Instance.IsConnectedToServer, string.Join("\n", shown));
					DragnetNode node = hier.root.FirstChild;
					while (node != null && node.Caption != strProject)
						node = node.NextSibling;
					Assert.NotNull(node);

					// A shown project node isn't hidden, and a double-click expands it.
					object hidden;
					Assert.Equal(0, hier.GetProperty(node.ID, (int)__VSHPROPID.VSHPROPID_IsHiddenItem, out hidden));
					Assert.Equal(false, hidden);
					Guid cmds = VSConstants.GUID_VsUIHierarchyWindowCmds;
					Assert.Equal(0, hier.ExecCommand(node.ID, ref cmds, (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick, 0, IntPtr.Zero, IntPtr.Zero));
					Assert.Equal(EXPANDFLAGS.EXPF_ExpandFolder, expanded);

					// A forced logout asks first; No keeps the connection.
					int nBefore = shown.Count;
					Assert.False(Vault.Instance.LogOut(true));
					Assert.Equal(nBefore + 1, shown.Count);
					Assert.True(Vault.Instance.IsConnectedToServer);
				}
				Vault.Instance.CI.Logout();
			}
		}

		/// <summary>A saved query's results, reloaded when shown again or refreshed after the query was edited, follow the query as it now stands.</summary>
		[Fact]
		public void SavedQueryResultsShownAgainFollowTheEditedQuery()
		{
			using (Form mainWindow = new Form())
			{
				ValroNia.DragnetVsipClient.DragnetVsipClient pkg = new ValroNia.DragnetVsipClient.DragnetVsipClient();
				((IServiceContainer)pkg).AddService(typeof(SVsUIShell), Shell.Of<IVsUIShell>((name, args) => { args[0] = mainWindow.Handle; return 0; }));
				((IServiceContainer)pkg).AddService(typeof(SFortressService), new ConnectionService(null));
				typeof(ValroNia.DragnetVsipClient.DragnetVsipClient).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pkg, null);
				GUIClientInstance gci = (GUIClientInstance)Vault.Instance.GCI;
				Assert.Equal(0, gci.ClientInstance.Login(Environment.GetEnvironmentVariable("VAULT_E2E_URL"), "admin", Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin"));
				try
				{
					MantisItem mi = new MantisItem();
					mi.ProjectID = 1;
					mi.Description = "vsip edited query item";
					mi.Version = "vsip edited " + DateTime.Now.Ticks;
					Assert.True(gci.AddItem(ref mi));
					MantisItemQueryFilter qf = new MantisItemQueryFilter();
					qf.Version = mi.Version + " before";
					SavedQuery sq = null;
					Assert.True(gci.SaveDragnetQuery(mi.Version, qf, ref sq));
					DragnetMgrNode root = new DragnetMgrNode();
					DragnetRecentFolder folder = new DragnetRecentFolder(root, root.ID, 1);
					root.AddChild(folder);
					DragnetActionQueryNode node = folder.AddQueryNode(sq);
					// The shell's document table, looked up once for every pane, isn't reached here (ThreadHelper needs WPF).
					typeof(QueryResultsPane).GetField("rdt", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, Shell.Of<IVsRunningDocumentTable>((name, args) => 0));
					QueryResultsPane pane = new QueryResultsPane(pkg, pkg, node, sq.QueryFilter, new MantisItemExpanded[0], QueryActionType.SavedQuery);
					qf.Version = mi.Version;
					sq.QueryFilter = qf;
					Assert.Equal(0, node.ModifyQuery(sq));

					Assert.Equal(0, pane.OnShow(1));
					Assert.Equal(new int[] { mi.ID }, ((VsipQueryResults)pane.Window).Items.Select(i => i.ID));
				}
				finally
				{
					gci.ClientInstance.Logout();
				}
			}
		}
	}
}
