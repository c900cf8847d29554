using System;
using System.Collections.Generic;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using ValroNia.FortressConnectionService;
using VaultClientPresentationLib;
using VaultLib;
using VsipLib;
using Xunit;

namespace VaultVsipClient.Tests
{
	/// <summary>
	/// The package's first login and its choice of a repository, as Vault.LogIn and
	/// Vault.ChooseRepository call the shared client of the connection service, against the server
	/// under the web host (VAULT_E2E_URL, set by tests/run.sh as root); a timer answers each
	/// dialog as the user would.
	/// </summary>
	public class FirstLoginTests
	{
		/// <summary>The admin service's Login and AddRepository, for a repository of the test's own.</summary>
		class AdminProxy : VaultClientNetLib.ClientService.VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader("VaultAuthValue")]
			[SoapDocumentMethod(NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
			public int AddRepository(string strRepName, bool bSecEnabled)
			{
				return (int)Invoke("AddRepository", new object[] { strRepName, bSecEnabled })[0];
			}
		}

		/// <summary>Runs command while a timer hands each new dialog to answer.</summary>
		static bool WithDialogs(Func<bool> command, Action<Form> answer)
		{
			HashSet<Form> seen = new HashSet<Form>();
			using (Timer timer = new Timer())
			{
				timer.Interval = 100;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
					{
						if (f.Visible && seen.Add(f))
						{
							answer(f);
							return;
						}
					}
				};
				timer.Start();
				return command();
			}
		}

		[Fact]
		public void FirstLoginWithOneVariableForTheRefArgumentsThenChoosingARepository()
		{
			string strURL = Environment.GetEnvironmentVariable("VAULT_E2E_URL");
			Assert.False(string.IsNullOrEmpty(strURL), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)");
			string strPassword = Environment.GetEnvironmentVariable("VAULT_ADMIN_PASSWORD") ?? "admin";

			using (Form mainWindow = new Form())
			{
				VsipIdeGuiClientInstance gci = null;
				new ConnectionService(null).GetGUIClientInstance(mainWindow.Handle, ConnectionType.Server, ref gci);

				// Vault.LogIn passes one string and one flag for all the ref arguments.
				string strErrorMessage = "";
				bool bSendRepInfo = false;
				string strShown = null;
				Assert.True(WithDialogs(() => gci.ConnectToServer(ref strErrorMessage, true, ref strErrorMessage, ref strErrorMessage, ref bSendRepInfo, ref bSendRepInfo),
					f =>
					{
						FormConnect fc = f as FormConnect;
						if (fc == null)
						{
							strShown = f.Text;
							f.Close();
							return;
						}
						fc.URL = strURL;
						fc.Username = "admin";
						fc.Password = strPassword;
						fc.DialogResult = DialogResult.OK;
					}), strShown);
				Assert.True(gci.Connection.Connected);
				Assert.Equal("admin", gci.Connection.UserLogin);

				string strRepName = "vsip" + DateTime.Now.Ticks;
				AdminProxy adm = new AdminProxy();
				adm.Url = gci.Connection.AdminService.Url;
				adm.CookieContainer = new System.Net.CookieContainer();
				string strToken = string.Empty;
				Assert.Equal(0, adm.Login(Environment.MachineName, false, "admin", strPassword, null, ref strToken));
				adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
				adm.VaultAuthValue.Token = strToken;
				Assert.Equal(0, adm.AddRepository(strRepName, false));
				VaultRepositoryInfo[] reps = null;
				gci.ClientInstance.ListRepositories(ref reps);
				VaultRepositoryInfo rep = Array.Find(reps, r => r.RepName == strRepName);

				// Vault.ChooseRepository: the client's choice, then the repository's guid from it.
				Assert.True(WithDialogs(() => gci.ChooseRepository(false), f =>
				{
					foreach (Control c in f.Controls)
					{
						ListBox list = c as ListBox;
						if (list != null)
							list.SelectedIndex = list.FindStringExact(strRepName);
					}
					f.DialogResult = DialogResult.OK;
				}));
				Assert.Equal(rep.RepID, gci.ClientInstance.ActiveRepositoryID);
				Assert.Equal(new Guid(rep.UniqueRepID), new Guid(gci.ClientInstance.ActiveUniqueRepID));
				gci.ClientInstance.Logout();
			}
		}

		/// <summary>After a logout the package subscribes to the init event again and connects anew: it is told of the new connection.</summary>
		[Fact]
		public void AnInitHandlerSubscribedAgainAfterALogoutIsNotifiedOfTheNextConnection()
		{
			using (Form mainWindow = new Form())
			{
				ConnectionService cs = new ConnectionService(null);
				VsipIdeGuiClientInstance gci = null;
				int nInits = 0;
				cs.SccInitEvent += delegate { nInits++; };
				cs.GetGUIClientInstance(mainWindow.Handle, ConnectionType.Server, ref gci);
				Assert.True(cs.Disconnect(ConnectionType.Server, false));
				cs.SccInitEvent += delegate { nInits++; };
				cs.GetGUIClientInstance(mainWindow.Handle, ConnectionType.Server, ref gci);
				Assert.Equal(2, nInits);
			}
		}
	}
}
