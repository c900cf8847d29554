using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Net;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

using VaultLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using MantisLib;
using FortressServiceInterfaces;

using Constants = Microsoft.VisualStudio.Shell.Interop.Constants;

namespace ValroNia.VaultVsipClient
{
	class Vault
	{
		// concurrency
		private object _lockGCI = new object();

		// GCI state
		private VsipLib.VsipIdeGuiClientInstance _gci;
		private int _vaultRepositoryID;
		private Guid _vaultRepositoryGuid;
		private string _vaultHost = "";

		// repository connections
		private IFortressService fConnection;

		// events
		public delegate void LogInHandler();
		public static event LogInHandler LoginEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ev_Login += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ev_Login -= value;
			}
		}
		private static LogInHandler ev_Login;
		public static event VsipLib.SccDisconnectHandler LogoutEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ev_Logout += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ev_Logout -= value;
			}
		}
		private static VsipLib.SccDisconnectHandler ev_Logout;
		public static event VsipLib.SccInitHandler InitEvent
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				ev_Init += value;
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				ev_Init -= value;
			}
		}
		private static VsipLib.SccInitHandler ev_Init;

		// for holding long-lived objects between the main thread and a temporary thread
		AutoResetEvent _awaitForUITask;
		Exception _awaitUITaskException;
		AutoResetEvent _projectInfoRetrieved;
		Exception _getProjectInfoException;

		// the dialog that prompts the user to wait while we do something
		private FormWait _waitForm;
		private FormWait.ProgressState _progressState;

		// singleton pattern with lazy instantiation
		private static Vault _staticInstance;
		/// <summary>
		/// Lazy and not locked, so the first access should come from a single thread.
		/// </summary>
		public static Vault Instance
		{
			get
			{
				if (_staticInstance == null)
				{
					_staticInstance = new Vault();
				}
				return _staticInstance;
			}
		}

		public IFortressService FortressConnection
		{
			get
			{
				return fConnection;
			}
		}

		#region Private Methods

		// singleton pattern
		private Vault()
		{
		}

		/// <summary>
		/// Handles a repository disconnect while more than one connection is open. The user must
		/// either close the solution, which lets the logout go on, or cancel it. A cancel already
		/// set by an earlier handler is respected.
		/// </summary>
		private void fConnection_ForceLogoutEvent(VsipLib.ConnectionType type, ref bool canceled)
		{
			if (canceled == true)
			{
				return;
			}

			if (type == VsipLib.ConnectionType.Repository)
			{
				if (fConnection != null && fConnection.GetNumberOfConnections() > 1)
				{
					//
					// The only way we can be here is if the solution is open
					//
					DialogResult result = MessageBox.Show(
						"You must close your Solution before disconnecting. Continue?",
						Brander.CompanyWithProductName,
						MessageBoxButtons.YesNo);

					if (result == DialogResult.Yes)
					{
						uint closeopts = 1;
						IVsSolution soln = (IVsSolution)Microsoft.VisualStudio.Shell.Package.GetGlobalService(
							typeof(SVsSolution));
						ErrorHandler.ThrowOnFailure(soln.CloseSolutionElement(closeopts, null, 0));
						canceled = false;
						return;
					}
					else
					{
						canceled = true;
					}
				}
			}
		}

		#endregion Private Methods

		#region Public Members

		#region Status

		public bool IsConnectedToServer
		{
			get
			{
				bool bRet = false;

				// _lockGCI is taken again inside IsConnectedToServer; the lock is reentrant on the
				// same thread.
				lock (_lockGCI)
				{
					bRet = _gci != null && _gci.Connection != null && _gci.Connection.Connected;
				}

				return bRet;
			}
		}

		public bool IsLoggedIntoRepository
		{
			get
			{
				bool bRet = false;

				lock (_lockGCI)
				{
					if (IsConnectedToServer)
					{
						// if we are connected to the server, get the TopLevel.
						// if we can't get the top level, we aren't logged into a repository.
						bRet = (_gci.ClientInstance.Repository != null);
					}
				}

				return bRet;
			}
		}

		// added to provide a more precise definition of what the user is logged into.
		public bool IsLoggedInto(Guid repositoryGuid)
		{
			return IsLoggedIntoRepository && this.RepositoryGUID == repositoryGuid;
		}

		public string Host
		{
			get { return _vaultHost; }
		}

		public int RepositoryID
		{
			get { return _vaultRepositoryID; }
		}

		public Guid RepositoryGUID
		{
			get { return _vaultRepositoryGuid; }
		}

		public Repository Repository
		{
			get
			{
				Repository repository = null;
				if (IsLoggedIntoRepository)
				{
					repository = new Repository(
						_vaultRepositoryGuid,
						_vaultHost,
						_vaultRepositoryID);
				}

				return repository;
			}
		}

		/// <summary>
		/// Returns -1 when not logged in, so callers can tell that case apart from any real
		/// version.
		/// </summary>
		public long CurrentRootVersion
		{
			get
			{
				if (!IsLoggedIntoRepository)
				{
					return -1;
				}
				return CI.TreeCache.Repository.Root.Version;
			}
		}
		public long CurrentCheckoutListVersion
		{
			get
			{
				if (!IsLoggedIntoRepository)
				{
					return -1;
				}
				return CI.TreeCache.CheckOuts.Revision;
			}
		}
		#endregion // Status

		#region GCI

		public VsipLib.VsipIdeGuiClientInstance GCI
		{
			get
			{
				return _gci;
			}
		}

		public ClientInstance CI
		{
			get
			{
				if (_gci == null)
				{
					return null;
				}
				return _gci.ClientInstance;
			}
		}

		#endregion // GCI

		#region Connection and Log In

		/// <summary>
		/// Handlers are removed before being added, so calling this again does not register the
		/// auto-refresh handlers twice.
		/// </summary>
		public void SetUpConnection(IntPtr mainWindowHandle)
		{
			fConnection = Microsoft.VisualStudio.Shell.Package.GetGlobalService(
				typeof(SFortressService)) as IFortressService;
			if (fConnection == null)
			{
				throw new Exception(
					String.Format("Could not obtain {0} connection service.  Reinstall the {1} client.",
					Brander.ShortProductName,
					Brander.ProductName));
			}

			// Hook up VS Solution/IDE events
			fConnection.SccInitEvent += ev_Init;
			fConnection.SccDisconnectEvent += ev_Logout;
			fConnection.ForceLogoutEvent += new VsipLib.ForcedLogoutHandler(fConnection_ForceLogoutEvent);

			if (mainWindowHandle != IntPtr.Zero)
			{
				fConnection.GetGUIClientInstance(mainWindowHandle,
					VsipLib.ConnectionType.Server, ref _gci);

				if (_gci != null)
				{
					_gci.NotifySCCSessionTimeout +=
						new GUIClientInstance.SessionTimedOut(_gci_NotifySessionTimeout);
					this._gci.VsipAutoRefreshBeginEvent -= VaultVsipClient.Instance.AutoRefreshBegin;
					this._gci.VsipAutoRefreshEndEvent -= VaultVsipClient.Instance.AutoRefreshEnd;
					this._gci.VsipAutoRefreshBeginEvent += VaultVsipClient.Instance.AutoRefreshBegin;
					this._gci.VsipAutoRefreshEndEvent += VaultVsipClient.Instance.AutoRefreshEnd;
				}
			}
			else
			{
				Logger.Log.WriteLine("VSIP IDE", "Main Window is Null");
			}
		}

		/// <summary>
		/// On session timeout the repository connection is dropped. An open solution is reloaded
		/// only when its changes could be saved silently, so unsaved edits are not lost.
		/// </summary>
		private void _gci_NotifySessionTimeout()
		{
			if (this.fConnection != null)
			{
				this.fConnection.Disconnect(VsipLib.ConnectionType.Repository, false);
			}

			// Trigger a solution reload if we are in a solution and
			// The user could save changes
			if (Solution.Instance.Exists)
			{
				if (Solution.SilentSaveChanges())
				{
					Solution.Instance.Reload();
				}
			}
		}

		/// <summary>
		/// The UI login reuses an existing server connection when possible. The loop retries the
		/// connect dialog until it succeeds or the user cancels, which leaves the loop through the
		/// break with false.
		/// </summary>
		public bool LogIn(IntPtr mainWindowHandle)
		{
			bool bOk;

			if (fConnection == null)
			{
				SetUpConnection(mainWindowHandle);
			}

			if (IsLoggedIntoRepository)
			{
				return true;
			}

			try
			{
				if (IsConnectedToServer)
				{
					//
					// we are connected to the server but not logged into the repository.
					//
					_vaultHost = _gci.Connection.URLBase;
					bOk = ChooseRepository();
					if (bOk)
					{
						return bOk;
					}
				}

				do
				{
					try
					{
						string strErrorMessage = "";
						bool bSendRepInfo = false;
						// The same variables are deliberately reused for several ref arguments
						// whose values are not read here.
						bOk = _gci.ConnectToServer(
							ref strErrorMessage,
							true,
							ref strErrorMessage,
							ref strErrorMessage,
							ref bSendRepInfo,
							ref bSendRepInfo);
						break;
					}
					catch (Exception e)
					{
						_gci.ShowCommandException(e);
						bOk = false;
					}
				} while (!bOk);
				if (!bOk)
					return false;
			}
			catch (Exception e)
			{
				// initialize connection failed
				_gci.ShowCommandException(e);
				return false;
			}

			VsipUtility.Assert(IsConnectedToServer);
			_vaultHost = _gci.Connection.URLBase;
			fConnection.SetServerHost(_vaultHost);
			bOk = ChooseRepository();
			return bOk;
		}

		public bool ChooseRepository()
		{
			try
			{
				bool bOk = _gci.ChooseRepository(false);
				if (bOk)
				{
					_vaultRepositoryID = _gci.ClientInstance.ActiveRepositoryID;
					_vaultRepositoryGuid = new Guid(_gci.ClientInstance.ActiveUniqueRepID);
					if (ev_Login != null) ev_Login();
					return true;
				}
			}
			catch (Exception e)
			{
				_gci.ShowCommandException(e);
			}

			return false;
		}

		/// <summary>
		/// Reads the active repository back from the client after switching, so the cached ID and
		/// GUID match what the server accepted. The login event fires before the refresh.
		/// </summary>
		private int DoRepositoryLoginStuff(int repID, string username, string repGuidString)
		{
			CI.SetActiveRepositoryID(repID, username, repGuidString, true, true);
			_vaultHost = _gci.Connection.URLBase;
			_vaultRepositoryID = _gci.ClientInstance.ActiveRepositoryID;
			_vaultRepositoryGuid = new Guid(_gci.ClientInstance.ActiveUniqueRepID);
			_gci.ApplyServerSettings();
			if (ev_Login != null) ev_Login();
			CI.Refresh();
			return DPSBase.StatusCode.OK;
		}

		public int LogInRepositoryOnly(int repID, string repGuidString)
		{
			int iRes = DoRepositoryLoginStuff(
				repID,
				CI.Connection.UserLogin,
				repGuidString);

			return iRes;
		}

		/// <summary>
		/// Any existing server session is logged out first; a refusal surfaces as
		/// UserCanceledLogin. Proxy settings are always read from user-local scope, and the
		/// previous scope is restored afterward. Returns the server status code, or 1 when no
		/// client instance could be obtained.
		/// </summary>
		public int LogIn(
			string serverURL,
			int repID, string repGuidString,
			string userName, string password,
			IntPtr mainWindowHandle)
		{
			if (fConnection == null)
			{
				SetUpConnection(mainWindowHandle);
			}

			if (IsConnectedToServer)
			{
				//
				// Logout first
				//
				bool bOk = LogOut(true);
				if (!bOk)
				{
					throw new UserCanceledLogin();
				}
				SetUpConnection(mainWindowHandle);
			}
			if (_gci == null)
			{
				if (mainWindowHandle == IntPtr.Zero)
				{
					Logger.Log.WriteLine("VSIP IDE", "Main Window is Null on the second try");
					throw new Exception("There was an error logging in. Please try again.");
				}
				fConnection.GetGUIClientInstance(
					mainWindowHandle,
					VsipLib.ConnectionType.Server, ref _gci);
				if (_gci != null)
				{
					_gci.NotifySCCSessionTimeout +=
						new GUIClientInstance.SessionTimedOut(_gci_NotifySessionTimeout);
					this._gci.VsipAutoRefreshBeginEvent -= VaultVsipClient.Instance.AutoRefreshBegin;
					this._gci.VsipAutoRefreshEndEvent -= VaultVsipClient.Instance.AutoRefreshEnd;
					this._gci.VsipAutoRefreshBeginEvent += VaultVsipClient.Instance.AutoRefreshBegin;
					this._gci.VsipAutoRefreshEndEvent += VaultVsipClient.Instance.AutoRefreshEnd;
				}
			}

			if (_gci != null)
			{
				LocalSettingsCore.LocalSettingsScope prevOptionsScope =
					LocalSettingsCore.CurrentScope;
				if (prevOptionsScope != LocalSettingsCore.LocalSettingsScope.UserLocal)
				{
					LocalSettingsCore.Init(LocalSettingsCore.LocalSettingsScope.UserLocal);
				}
				int iProxySetting = VaultClientOperationsLib.LocalSettings.GetInt("ProxySetting");
				string strProxyManualServer = VaultClientOperationsLib.LocalSettings.GetString("ProxyManualServer");
				string strProxyManualPort = VaultClientOperationsLib.LocalSettings.GetString("ProxyManualPort");

				_gci.ClientInstance.Connection.ResetProxy(iProxySetting, strProxyManualServer, strProxyManualPort);

				if (prevOptionsScope != LocalSettingsCore.LocalSettingsScope.UserLocal)
				{
					LocalSettingsCore.Init(prevOptionsScope);
				}

				int status;
				// Proxy authentication failures get one retry with saved or prompted credentials.
				// Any failure on that retry, or any other exception, logs out and turns off
				// automatic login, so a bad saved login is not replayed.
				try
				{
					status = _gci.ClientInstance.Login(serverURL, userName, password);
				}
				catch (Exception e)
				{
					// this is needed to catch internal server errors so we can force logout.
					// right now this isnt coming through as a SOAP exception (invalid credentials)
					// it is coming through as the "HTTP 500 internal server error"

					if (VaultConnection.GetSoapExceptionStatusCodeInt(e) == DPSBase.StatusCode.ProxyAuthenticationFailed)
					{
						if (VaultClientOperationsLib.LocalSettings.GetBool("ProxyRemember"))
						{
							// use saved login
							string proxyDomain = VaultClientOperationsLib.LocalSettings.GetString("ProxyDomain");
							if (proxyDomain != null && proxyDomain != string.Empty)
							{
								_gci.ClientInstance.Connection.Proxy.Credentials = new NetworkCredential(
									VaultClientOperationsLib.LocalSettings.GetString("ProxyUsername"),
									VaultClientOperationsLib.LocalSettings.GetPasswordString("ProxyPassword"),
									proxyDomain);
							}
							else
							{
								_gci.ClientInstance.Connection.Proxy.Credentials = new NetworkCredential(
									VaultClientOperationsLib.LocalSettings.GetString("ProxyUsername"),
									VaultClientOperationsLib.LocalSettings.GetPasswordString("ProxyPassword"));
							}
						}
						else
						{
							// login not saved
							// prompt

							VaultClientPresentationLib.FormProxyAuth dlg = new VaultClientPresentationLib.FormProxyAuth();
							dlg.ProxyAddress = _gci.ClientInstance.Connection.Proxy.GetProxy(new Uri(serverURL)).Host;
							if (this._gci.ShowModalDialog(dlg, this._gci.DialogOwner) == DialogResult.OK)
							{
								if (dlg.Domain != null && dlg.Domain != string.Empty)
								{
									_gci.ClientInstance.Connection.Proxy.Credentials = new NetworkCredential(dlg.Username, dlg.Password, dlg.Domain);
								}
								else
								{
									_gci.ClientInstance.Connection.Proxy.Credentials = new NetworkCredential(dlg.Username, dlg.Password);
								}
							}
						}

						// do the login again
						try
						{
							status = _gci.ClientInstance.Login(serverURL, userName, password);
						}
						catch (Exception)
						{
							// clean up the failed login.
							_gci.ClientInstance.Logout();
							VaultClientOperationsLib.LocalSettings.SetBool("AutomaticLogin", false);
							VaultClientOperationsLib.LocalSettings.SetBool("ProxyRemember", false);
							throw;
						}
					}
					else
					{
						// if any other kind of exception happens we need to clean up the failed login
						_gci.ClientInstance.Logout();
						VaultClientOperationsLib.LocalSettings.SetBool("AutomaticLogin", false);
						throw;
					}
				}
				switch (status)
				{
					// Only OK and over-license sessions bind the repository; any other status is
					// returned without binding.
					case (DPSBase.StatusCode.OK):
					case (DPSBase.StatusCode.SERVER_LICENSE_OVER_CONNECTED):
						_vaultHost = _gci.Connection.URLBase;
						_gci.ExactServerString = _vaultHost;
						fConnection.SetServerHost(_vaultHost);
						DoRepositoryLoginStuff(repID, userName, repGuidString);
						return status;
					default:
						return status;
				}
			}
			return 1;
		}

		/// <summary>
		/// Returns true when nothing needed disconnecting. The connection field is cleared either
		/// way, so the next login runs SetUpConnection again. The force-logout handler is unhooked
		/// only after a successful disconnect.
		/// </summary>
		public bool LogOut(bool force)
		{
			if (!IsConnectedToServer)
			{
				if (fConnection != null)
				{
					// Unhook solution event
					fConnection.ForceLogoutEvent -= new VsipLib.ForcedLogoutHandler(fConnection_ForceLogoutEvent);
					fConnection = null;
				}
				return true;
			}

			if (fConnection != null)
			{
				bool bLogOutOk = fConnection.Disconnect(
					VsipLib.ConnectionType.Server, force);
				if (bLogOutOk)
				{
					fConnection.ForceLogoutEvent -= new VsipLib.ForcedLogoutHandler(fConnection_ForceLogoutEvent);
				}
				fConnection = null;
				return bLogOutOk;
			}

			return true;
		}

		#endregion // Connection and Log In	

		#region Client Operations

		/// <summary>
		/// Errors, including a non-OK status from any single file, are collected and shown only
		/// after the busy cursor is restored. The busy state is changed through the UI thread when
		/// called from elsewhere.
		/// </summary>
		public void GetLatest(
			VaultClientFile vaultFile,
			bool UIAvailable,
			bool updateBusyState)
		{
			Exception getException = null;
			try
			{
				// set cursor to busy
				if (updateBusyState)
				{
					if (VsipUtility.IsUIThread())
					{
						VaultVsipClient.Instance.GuiSetBusy();
					}
					else
					{
						UIThreadTask guiSetBusyTask = new UIThreadTask(
							new UIThreadTask.TaskDelegate(VaultVsipClient.Instance.GuiSetBusy));
						UIThreadTask.Schedule(guiSetBusyTask);
					}
				}

				// Arguments to Client.getFile()
				MakeWritableType makeWritable = (MakeWritableType)CI.UserOptions.GetInt(OptionKeys.MakeWritable);
				SetFileTimeType setFiletime = (SetFileTimeType)CI.UserOptions.GetInt(OptionKeys.FileTime);
				MergeType merge = (MergeType)CI.UserOptions.GetInt(OptionKeys.Merge);

				VaultClientPresentationLib.GuiOverwritePrompt overwritePrompt = null;
				if (UIAvailable)
				{
					overwritePrompt = new VaultClientPresentationLib.GuiOverwritePrompt(
						merge,
						new GuiPromptForOverwriteCallback(Instance.GCI.PromptForOverwrite));
				}

				VaultGetResponse[] gets = Instance.GCI.ClientInstance.Get(
					vaultFile,
					true,
					makeWritable,
					setFiletime,
					merge,
					overwritePrompt);

				foreach (VaultGetResponse get in gets)
				{
					if ((get.Response.Status != DPSBase.StatusCode.OK)
						&& (get.Response.Status != DPSBase.StatusCode.INTERNAL_FILE_NOT_CHANGED))
					{
						throw new VsipClientVaultException(get.Response.Status);
					}
				}

			}
			catch (Exception e)
			{
				getException = e;
			}
			finally
			{
				if (updateBusyState)
				{
					if (VsipUtility.IsUIThread())
					{
						VaultVsipClient.Instance.GuiSetUnBusy();
					}
					else
					{
						UIThreadTask guiSetUnBusyTask = new UIThreadTask(
							new UIThreadTask.TaskDelegate(VaultVsipClient.Instance.GuiSetUnBusy));
						UIThreadTask.Schedule(guiSetUnBusyTask);
					}
				}
			}

			if (getException != null)
			{
				Instance.GCI.ShowCommandException(getException);
			}
		}

		public void GetLatest(VaultClientFile vaultFile, bool UIAvailable)
		{
			GetLatest(vaultFile, UIAvailable, false);
		}

		/// <summary>
		/// Both lists must be parallel and of equal length. Missing repository folders are queued
		/// from the top down, because they are popped from a stack filled bottom-up. For example,
		/// for /a/b/c/f.txt with only /a present, /a/b is created before /a/b/c.
		/// </summary>
		public void AddFiles(List<string> fileDiskPaths, List<string> fileRepositoryPaths, bool forcePendAdds)
		{
			VsipUtility.Assert(fileDiskPaths.Count == fileRepositoryPaths.Count);
			VsipUtility.Assert(this.IsLoggedIntoRepository);

			try
			{
				// Adds are only pended when change sets are used or the caller forces it;
				// otherwise they are committed immediately.
				bool bRequirePendAdd = forcePendAdds || CI.UserOptions.GetBool(OptionKeys.UseChangeSets);
				VaultClientOperationsLib.ChangeSetItemColl csic = new VaultClientOperationsLib.ChangeSetItemColl();
				VaultDateTime vdt = new VaultDateTime(System.DateTime.Now, VaultDateTime.LocalKind);

				//
				// Create any repository folders that need to be created
				//
				for (int i = 0; i < fileDiskPaths.Count; ++i)
				{
					Stack<string> foldersNeedingCreation = null;

					string folder = RepositoryPath.GetFolder(fileRepositoryPaths[i]);
					while (CI.Repository.Root.FindFolderRecursive(folder) == null)
					{
						if (foldersNeedingCreation == null)
						{
							foldersNeedingCreation = new Stack<string>();
						}
						foldersNeedingCreation.Push(folder);
						folder = RepositoryPath.GetFolder(folder);
					}
					if (foldersNeedingCreation != null)
					{
						while (foldersNeedingCreation.Count > 0)
						{
							folder = foldersNeedingCreation.Pop();

							Logger.Log.WriteLine("VSIP IDE", string.Format("Vault Changeset folder create: {0}", folder));

							VaultClientOperationsLib.ChangeSetItem_CreateFolder csi_cf = new ChangeSetItem_CreateFolder(vdt, null, null, folder);
							csic.Add(csi_cf);
						}
					}

					//
					// Add this file as part of our ChangeSet
					//
					Logger.Log.WriteLine("VSIP IDE", string.Format("Vault Changeset file add: {0} : {1}", fileDiskPaths[i], fileRepositoryPaths[i]));

					VaultClientOperationsLib.ChangeSetItem_AddFile csi_af = new ChangeSetItem_AddFile(vdt, null, null, fileDiskPaths[i], fileRepositoryPaths[i]);
					csic.Add(csi_af);
				}

				//
				// Pend and commit the files
				// even if there's only one
				// since this is an ADD operation
				//

				if (bRequirePendAdd)
				{
					Logger.Log.WriteLine("VSIP IDE", "Pending adds.");
					AddToInternalChangeSetWithoutDuplicating(csic);
				}
				else
				{
					Logger.Log.WriteLine("VSIP IDE",
						string.Format("Committing {0} Changeset.", Brander.ShortProductName));
					CI.Commit(csic);
				}
			}
			catch (Exception e)
			{
				this.GCI.ShowCommandException(e);
			}
		}

		public bool ShowCheckinCommitDialog()
		{
			CommitTitleStyle style = CommitTitleStyle.Commit;
			System.Windows.Forms.Form form = null;
			if (Brander.IsVaultPro())
			{
				form = new FormCheckInCommitPro(style);
			}
			else
			{
				form = new FormCheckInCommit(style);
			}
			form.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			return PostShowCheckinForm(form, style);
		}

		public bool ShowCheckinCommitDialog(VaultClientOperationsLib.ChangeSetItemColl csis)
		{
			CommitTitleStyle style = CommitTitleStyle.Commit;
			System.Windows.Forms.Form form = null;
			if (Brander.IsVaultPro())
			{
				form = new FormCheckInCommitPro(csis, style);
			}
			else
			{
				form = new FormCheckInCommit(csis, style);
			}
			form.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			return PostShowCheckinForm(form, style);
		}

		public bool ShowCheckinCommitDialog(SolutionNodeSelection selection)
		{
			VsipUtility.AssertUIThread();

			List<string> checkInFilter = null;
			foreach (VSITEMSELECTION sel in selection.ExplicitNodeSelection)
			{
				if (!Solution.IsSolutionHierarchy(sel.pHier))
				{
					Project p = new Project(sel.pHier);
					string checkInFolder = p.GetNodeFolder(sel.itemid);
					if (!string.IsNullOrEmpty(checkInFolder))
					{
						if (checkInFilter == null)
							checkInFilter = new List<string>();
						checkInFilter.Add(checkInFolder);
					}
				}
			}
			CommitTitleStyle style = CommitTitleStyle.CheckIn;
			System.Windows.Forms.Form form = null;
			if (Brander.IsVaultPro())
			{
				form = new FormCheckInCommitPro(selection, new CheckInFilter(checkInFilter), style);
			}
			else
			{
				form = new FormCheckInCommit(selection, new CheckInFilter(checkInFilter), style);
			}
			form.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			return PostShowCheckinForm(form, style);
		}

		/// <summary>
		/// Shared by the three dialog overloads. A non-empty comment and its bug info are saved as
		/// pending even when the dialog is cancelled, so they come back next time. A commit happens
		/// only on OK.
		/// </summary>
		private bool PostShowCheckinForm(Form form, CommitTitleStyle titleStyle)
		{
			bool bCheckinOk = false;

			if (Brander.IsVaultPro())
			{
				// The cast matches the branch in the caller, which creates the Pro form only when
				// IsVaultPro is true. Both checks must stay in step.
				FormCheckInCommitPro checkInCommitForm = (FormCheckInCommitPro)form;

				//
				//Save any comments as pending
				//	
				if (!string.IsNullOrEmpty(checkInCommitForm.ChangesetComment))
				{
					Instance.CI.InternalChangeSet_SetComment(checkInCommitForm.ChangesetComment);
					CI.TreeCache.SetCommitDialogBugInfo(checkInCommitForm.BugListText, checkInCommitForm.MarkBugCompleted, checkInCommitForm.AddBugComment);
				}

				if (checkInCommitForm.DialogResult == DialogResult.OK)
				{
					// The Pro form passes RawComment and its item list. The standard form passes
					// ChangesetComment and a null list, which makes AsyncCommit_Real fall back to
					// bug IDs.
					bCheckinOk = Commit(
									checkInCommitForm.GetCheckedItems(),
									checkInCommitForm.KeepCheckedOut,
									checkInCommitForm.RawComment,
									checkInCommitForm.BugIDs,
									checkInCommitForm.MarkBugCompleted,
									checkInCommitForm.AddBugComment,
									checkInCommitForm.VaultProItems,
									titleStyle);
				}
			}

			else
			{
				FormCheckInCommit checkInCommitForm = (FormCheckInCommit)form;

				//
				//Save any comments as pending
				//
				if (!string.IsNullOrEmpty(checkInCommitForm.ChangesetComment))
				{
					Instance.CI.InternalChangeSet_SetComment(checkInCommitForm.ChangesetComment);
					CI.TreeCache.SetCommitDialogBugInfo(checkInCommitForm.BugListText, checkInCommitForm.MarkBugCompleted, checkInCommitForm.AddBugComment);
				}

				if (checkInCommitForm.DialogResult == DialogResult.OK)
				{
					bCheckinOk = Commit(
									checkInCommitForm.GetCheckedItems(),
									checkInCommitForm.KeepCheckedOut,
									checkInCommitForm.ChangesetComment,
									checkInCommitForm.BugIDs,
									checkInCommitForm.MarkBugCompleted,
									checkInCommitForm.AddBugComment,
									null,
									titleStyle);
				}

			}
			return bCheckinOk;
		}

		private bool Commit(List<ChangeSetItem> csis, bool keepCheckedOut,
			string strRawComment, List<int> bugIDs, bool markBugFixed,
			bool addBugComment, List<MantisItem> vaultProItems, CommitTitleStyle titleStyle)
		{
			// With no stored option the default is AskUser, so unchanged files are checked in.
			// Only DontCheckIn keeps them out.
			int checkInUnchanged = (int)CheckInUnchangedOptions.AskUser;
			if (CI.UserOptions.Options.HasOption(OptionKeys.CheckInUnchangedFiles))
				checkInUnchanged = CI.UserOptions.GetInt(OptionKeys.CheckInUnchangedFiles);
			// We may release file handles to the files we're about to checkin.
			// If so, we need to tell FileChangeManager to ignore the modified docs.
			ChangeSetItemColl checkInItems = new ChangeSetItemColl();
			ChangeSetItemColl updateAttributeItems = new ChangeSetItemColl();
			// Items are sorted into two lists: those sent to the server, and those that only need
			// their checkout released. An item is released only when it is unchanged, DontCheckIn
			// is set, and the user did not ask to keep it checked out. Otherwise it is dropped
			// from both lists and stays checked out.
			foreach (ChangeSetItem csi in csis)
			{
				if (csi.Type == ChangeSetItemType.Unmodified)
				{
					if (checkInUnchanged == (int)CheckInUnchangedOptions.DontCheckIn)
					{
						if (!keepCheckedOut)
						{
							updateAttributeItems.Add(csi);
						}
					}
					else
					{
						checkInItems.Add(csi);
					}
				}
				else if (csi.Type == ChangeSetItemType.Modified)
				{
					if (checkInUnchanged == (int)CheckInUnchangedOptions.DontCheckIn)
					{
						// Under DontCheckIn a Modified item is checked in only if its content
						// really differs. One that merely looks modified is treated like
						// Unmodified.
						if (GCI.IsModifiedItemReallyModified((ChangeSetItem_Modified)csi))
						{
							checkInItems.Add(csi);
						}
						else
						{
							if (!keepCheckedOut)
							{
								updateAttributeItems.Add(csi);
							}
						}
					}
					else
					{
						checkInItems.Add(csi);
					}
				}
				else
				{
					checkInItems.Add(csi);
				}
			}


			// this is ugly, but needed since we remove files from the list.
			String sFile;

			// since we don't check in unmodified we need to set that we aren't checked out
			// get all the Undo checkouts we need to do
			ArrayList modifiedChangeSetItems = new ArrayList();
			VaultClientFileColl foundUndoCheckOutItems = new VaultClientFileColl();

			// paths will have entries in them if we are not checking in unmodified files
			if (updateAttributeItems.Count > 0)
			{
				foreach (ChangeSetItem chgSetItem in updateAttributeItems)
				{
					if (chgSetItem is ChangeSetItem_Unmodified)
					{
						foundUndoCheckOutItems.Add(
							CI.TreeCache.Repository.Root.FindFileRecursive(
							((ChangeSetItem_Unmodified)chgSetItem).RepositoryPath));
					}
					else if (chgSetItem is ChangeSetItem_Modified)
					{
						modifiedChangeSetItems.Add(chgSetItem);
					}
				}

				// Cancel changes only works on modified items.
				if (modifiedChangeSetItems.Count > 0)
				{
					foreach (ChangeSetItem csItem in modifiedChangeSetItems)
					{
						// The file change manager is told about each file first, so the disk
						// writes made by the undo are not reported back as outside edits. The list
						// is cleared in the finally whatever the outcome.
						sFile = GetFileName(csItem);
						if (!Misc.stringIsBlank(sFile))
						{
							FileChangeManager.Instance.Add(sFile);
						}
					}
					try
					{
						Instance.GCI.UndoChangeSetItems(
							modifiedChangeSetItems,
							false, false);
					}
					finally
					{
						FileChangeManager.Instance.Clear();
					}
				}
			}

			string titleToShow;
			switch (titleStyle)
			{
				case CommitTitleStyle.CheckIn:
					titleToShow = "Check In";
					break;
				case CommitTitleStyle.Commit:
					titleToShow = "Commit";
					break;
				// Any other style falls back to the server's RequireCheckOut mode: "Commit" when
				// checkout is required, otherwise "Check In".
				default:
					{
						if (CI.UserOptions.GetBool(OptionKeys.RequireCheckOut))
						{
							titleToShow = "Commit";
						}
						else
						{
							titleToShow = "Check In";
						}
					}
					break;
			}

			// The work runs on a separate thread while a modal wait dialog keeps the UI
			// responsive. Success and any exception are read back from the form after ShowDialog
			// returns, because the thread cannot return a value.
			bool success;
			_waitForm = new FormWait(titleToShow);
			try
			{
				AsyncCommitState cs = new AsyncCommitState();
				cs.csis = csis;
				cs.keepCheckedOut = keepCheckedOut;
				cs.comment = strRawComment;
				cs.bugIDs = bugIDs;
				cs.markBugFixed = markBugFixed;
				cs.addBugComment = addBugComment;
				cs.foundUndoCheckOutItems = foundUndoCheckOutItems;
				cs.checkInItems = checkInItems;
				cs.vaultProItems = vaultProItems;

				Thread commitThread = new Thread(new ParameterizedThreadStart(this.AsyncCommit));
				VaultVsipClient.Instance.GuiSetBusy();

				commitThread.Start(cs);
				_waitForm.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			}
			finally
			{
				// Runs even if starting the thread or showing the dialog throws. The busy cursor
				// is always cleared and _waitForm is reset to null for the next operation.
				VaultVsipClient.Instance.GuiSetUnBusy();
				success = _waitForm.StateSuccess;
				if (_waitForm.StateException != null)
				{
					this.GCI.ShowCommandException(_waitForm.StateException);
				}
				_waitForm = null;
			}
			return success;
		}
		private class AsyncCommitState
		{
			public List<ChangeSetItem> csis;
			public bool keepCheckedOut;
			public string comment;
			public List<int> bugIDs;
			public bool markBugFixed;
			public bool addBugComment;
			public VaultClientFileColl foundUndoCheckOutItems;
			public ChangeSetItemColl checkInItems;
			public List<MantisItem> vaultProItems;
		}
		/// <summary>
		/// Wraps the real work so the wait form is always closed. That ends the ShowDialog that
		/// Commit is blocked on. Any exception is handed back through StateException, because it
		/// cannot cross threads.
		/// </summary>
		private void AsyncCommit(object stateObj)
		{
			try
			{
				AsyncCommit_Real(stateObj);
			}
			catch (Exception e)
			{
				_waitForm.StateSuccess = false;
				_waitForm.StateException = e;
			}
			finally
			{
				// Close must run on the thread that owns the form, so it is marshalled when called
				// from the worker.
				if (_waitForm.InvokeRequired)
					_waitForm.Invoke(new FormWait.CloseDelegate(_waitForm.Close));
				else
					_waitForm.Close();
			}
		}
		/// <summary>
		/// Runs on the worker thread started by Commit while the UI thread sits in
		/// _waitForm.ShowDialog. Every touch of the form's controls goes through Invoke.
		/// StateSuccess is written last, so it stays false if any step before it throws.
		/// </summary>
		private void AsyncCommit_Real(object stateObj)
		{
			AsyncCommitState threadState = (AsyncCommitState)stateObj;
			// The main dialog thread is waiting on _waitForm, so we can touch it with impunity.

			bool checkOk = false;
			VsipUtility.Assert(_waitForm != null);
			VsipUtility.Assert(IsLoggedIntoRepository);

			// encapsulate the vault commit with the dirty state handling
			Solution containingSolution = null;
			List<Project> affectedProjects = new List<Project>();
			List<string> possibleNewProject_diskPaths = new List<string>();
			foreach (ChangeSetItem s_csi in threadState.checkInItems)
			{
				String sFile = GetFileName(s_csi);
				if (!Misc.stringIsBlank(sFile))
				{
					if (Solution.IsSolutionFile(sFile))
						containingSolution = Solution.Instance;
					else
					{
						Project p = Project.GetByName(sFile);
						if (p == null)
							possibleNewProject_diskPaths.Add(sFile);
						else
							affectedProjects.Add(p);
					}
				}
			}

			if (containingSolution != null)
				FileChangeManager.Instance.Add(containingSolution);
			if (affectedProjects.Count > 0)
				foreach (Project p in affectedProjects)
					FileChangeManager.Instance.Add(p);
			if (possibleNewProject_diskPaths.Count > 0)
				foreach (string path in possibleNewProject_diskPaths)
					FileChangeManager.Instance.Add(path);

			// The progress bar counts one tick per item to check in plus one per undo-checkout.
			// For example, 5 items to check in and 2 to undo give a maximum of 7.
			int progressMax = threadState.checkInItems.Count
								+ threadState.foundUndoCheckOutItems.Count;

			_progressState = new FormWait.ProgressState(_waitForm, progressMax, 0, progressMax);

			try
			{
				// The form's handle is created inside ShowDialog on the UI thread, which may not
				// have run yet. Invoke needs a handle, so this polls every 100 ms until one
				// exists.
				while (!_waitForm.IsHandleCreated)
					Thread.Sleep(100);

				_waitForm.Invoke(new FormWait.SetProgressMessageDelegate(
					_waitForm.SetProgressMessage), "Uploading files...");

				// Error messages are queued for the whole undo, commit and bug update, so a worker
				// thread never raises dialogs. The queue is always ended in the finally below,
				// even when a step throws.
				Instance.GCI.BeginQueueingErrorMessages();
				if (threadState.foundUndoCheckOutItems.Count > 0)
				{
					CI.UndoCheckOut(
						(VaultClientFile[])threadState.foundUndoCheckOutItems.ToArray(typeof(VaultClientFile)),
						(LocalCopyType)CI.UserOptions.GetInt(OptionKeys.UndoLocalCopy));
					_waitForm.Invoke(new FormWait.UpdateProgressDelegate(
						_waitForm.IncrementProgress), threadState.foundUndoCheckOutItems.Count);
				}

				// Checkin the items with changes
				long repositoryRootVersion_postCommit = 0;
				// Progress events are subscribed only for the commit itself. They are unsubscribed
				// in a finally, so a failed commit does not leave the handlers attached.
				try
				{
					_progressState.SubscribeToProgressChangedEvents();

					checkOk = CI.Commit(
						threadState.checkInItems,
						threadState.keepCheckedOut,
						false,
						ref repositoryRootVersion_postCommit);
				}
				finally
				{
					_progressState.UnsubscribeFromProgressChangedEvents();
				}
				// Bug-tracker updates run only after a successful commit, because they need the
				// post-commit root version. A failure here still leaves the commit in place but
				// turns the result into a failure through the outer catch.
				if (checkOk)
				{
					// Do the bug stuff
					VaultClientOperationsLib.UpdateBugURLCommand updateBugCmd = null;
					// A non-null item list from the Pro form takes precedence; bug IDs are used
					// only when it is null. An empty list or zero IDs means no update is sent.
					if (threadState.vaultProItems != null)
					{
						if (threadState.vaultProItems.Count > 0)
						{
							updateBugCmd = new UpdateBugURLCommand(
								threadState.checkInItems, threadState.vaultProItems,
								threadState.comment, repositoryRootVersion_postCommit);
						}
					}
					else if (threadState.bugIDs != null)
					{
						if (threadState.bugIDs.Count > 0)
						{
							updateBugCmd = new UpdateBugURLCommand(
								threadState.checkInItems,
								threadState.bugIDs.ToArray(),
								threadState.markBugFixed,
								threadState.addBugComment,
								threadState.comment,
								repositoryRootVersion_postCommit);
						}
					}
					if (updateBugCmd != null)
					{
						CI.UpdateBugTracking((UpdateBugURLCommand)updateBugCmd);
					}
				}
			}
			finally
			{
				Instance.GCI.EndQueueingErrorMessages();
				FileChangeManager.Instance.Clear();
			}

			_waitForm.StateSuccess = checkOk;
		}


		public bool IsFilePendingAdd(string diskFilePath)
		{
			VaultClientOperationsLib.ChangeSetItem_AddFile addFileChangeSetItem;
			return IsFilePendingAdd(diskFilePath, out addFileChangeSetItem);
		}
		internal bool IsAnythingPendingInSolution()
		{
			try
			{
				if (this.IsLoggedIntoRepository)
				{
					VaultClientOperationsLib.ChangeSetItemColl csic = GetSolutionSpecificInternalChangeSet();
					if (csic != null && csic.Count > 0)
						return true;
				}
				return false;
			}
			catch (Exception ex)
			{
				Instance.GCI.ShowCommandException(ex);
				return false;
			}
		}
		/// <summary>
		/// True when any pending item's folder lies under the project's repository folder.
		/// </summary>
		internal bool IsAnythingPendingInProject(string diskfile)
		{
			try
			{
				if (!this.IsLoggedIntoRepository)
					return false;

				Project p = Project.GetByName(diskfile);
				if (p == null)
					return false;

				VaultClientOperationsLib.ChangeSetItemColl csic = this.GetSolutionSpecificInternalChangeSet();
				foreach (VaultClientOperationsLib.ChangeSetItem csi in csic)
				{
					ControlledProject cp = ControlledProject.Manager.Get(p.Hierarchy);
					if (cp != null)
					{
						string foldr1 = cp.GetRepositoryFolderPath(cp.DiskFolderPath);
						string foldr2 = Vault.GetRepositoryFolderPath(csi);
						if (foldr1 != null && foldr2 != null)
						{
							if (RepositoryPath.IsAncestorOf(foldr1, foldr2))
								return true;
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				Instance.GCI.ShowCommandException(ex);
				return false;
			}
		}

		public bool IsFilePendingAdd(string diskFilePath, out VaultClientOperationsLib.ChangeSetItem_AddFile addFileChangeSetItem)
		{
			addFileChangeSetItem = null;

			try
			{
				if (!IsLoggedIntoRepository)
				{
					return false;
				}

				VaultClientOperationsLib.ChangeSetItemColl csic = CI.InternalChangeSet_GetItems(false);
				foreach (VaultClientOperationsLib.ChangeSetItem csi in csic)
				{
					if (csi is VaultClientOperationsLib.ChangeSetItem_AddFile)
					{
						string diskFile = ((VaultClientOperationsLib.ChangeSetItem_AddFile)csi).DiskFile;
						if (VaultLib.FilePathUtil.AreEqual(diskFile, diskFilePath))
						{
							addFileChangeSetItem = ((VaultClientOperationsLib.ChangeSetItem_AddFile)csi);
							return true;
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				Instance.GCI.ShowCommandException(ex);
				return false;
			}
		}

		public bool IsFolderPendingCreate(string diskFolderPath)
		{
			VaultClientOperationsLib.ChangeSetItem_CreateFolder createFolderChangeSetItem;
			return IsFolderPendingCreate(diskFolderPath, out createFolderChangeSetItem);
		}

		public bool IsFolderPendingCreate(string diskFolderPath, out VaultClientOperationsLib.ChangeSetItem_CreateFolder createFolderChangeSetItem)
		{
			createFolderChangeSetItem = null;

			try
			{
				if (!IsLoggedIntoRepository)
				{
					return false;
				}

				//
				//Get the repository path for this disk folder path
				//
				string repFolderPath = _gci.ClientInstance.TreeCache.GetCorrespondingRepositoryPath(diskFolderPath);
				if (repFolderPath == null || repFolderPath.Length == 0)
				{
					return false;
				}
				repFolderPath = RepositoryPath.NormalizeFolder(repFolderPath);

				VaultClientOperationsLib.ChangeSetItemColl csic = GetSolutionSpecificInternalChangeSet();
				foreach (VaultClientOperationsLib.ChangeSetItem csi in csic)
				{
					if (csi is VaultClientOperationsLib.ChangeSetItem_CreateFolder)
					{
						string addedRepFolderPath = ((VaultClientOperationsLib.ChangeSetItem_CreateFolder)csi).RepositoryPath;
						if (VaultLib.FilePathUtil.AreEqual(addedRepFolderPath, repFolderPath))
						{
							createFolderChangeSetItem = ((VaultClientOperationsLib.ChangeSetItem_CreateFolder)csi);
							return true;
						}
					}
				}
				return false;
			}
			catch (Exception ex)
			{
				Instance.GCI.ShowCommandException(ex);
				return false;
			}
		}

		public ChangeSetItem_Modified GetPendingModification(string diskFilePath)
		{
			VsipUtility.Assert(IsLoggedIntoRepository);
			ChangeSetItemColl csic = GetSolutionSpecificInternalChangeSet();
			foreach (ChangeSetItem csi in csic)
			{
				if (csi is ChangeSetItem_Modified)
				{
					if (String.Compare(((ChangeSetItem_Modified)csi).DiskFile, diskFilePath, true) == 0)
					{
						return (ChangeSetItem_Modified)csi;
					}
				}
			}
			return null;
		}

		public bool IsFileControlledAndOnline(string filename)
		{
			VaultClientOperationsLib.VaultClientFile file;
			return IsFileControlledAndOnline(filename, out file);
		}

		/// <summary>
		/// Cheap checks run before tree-cache lookups. A directory, an offline or uncontrolled
		/// project, or a missing repository entry all give false and leave the file null.
		/// </summary>
		public bool IsFileControlledAndOnline(string filename, out VaultClientOperationsLib.VaultClientFile file)
		{
			file = null;
			if (String.IsNullOrEmpty(filename))
				return false;
			if (Directory.Exists(filename))
			{
				Logger.Log.WriteLine_Urgent("Directory {0} was passed to IsFileControlledAndOnline()", filename);
				return false;
			}

			if (!IsLoggedIntoRepository)
			{
				return false;
			}

			if (ControlledProject.Manager == null)
			{
				Logger.Log.WriteLine_Urgent("ControlledProject.Manager was null.\n{0}", new System.Diagnostics.StackTrace());
				return false;
			}
			if (!ControlledProject.Manager.IsFileInControlledProject(filename))
			{
				return false;
			}
			if (ControlledProject.Manager.AllProjectsOffline())
			{
				return false;
			}

			if (CI == null)
			{
				Logger.Log.WriteLine_Urgent("CI was null.\n{0}", new System.Diagnostics.StackTrace());
				return false;
			}
			if (CI.TreeCache == null)
			{
				Logger.Log.WriteLine_Urgent("CI.TreeCache was null.\n{0}", new System.Diagnostics.StackTrace());
				return false;
			}
			string reposFilePath = CI.TreeCache.GetCorrespondingRepositoryPath(filename);
			if (String.IsNullOrEmpty(reposFilePath))
				return false;
			if (CI.Repository == null)
			{
				Logger.Log.WriteLine_Urgent("CI.Repository was null.\n{0}", new System.Diagnostics.StackTrace());
				return false;
			}
			if (CI.Repository.Root == null)
			{
				Logger.Log.WriteLine_Urgent("CI.Repository.Root was null.\n{0}", new System.Diagnostics.StackTrace());
				return false;
			}

			file = CI.Repository.Root.FindFileRecursive(reposFilePath);
			if (file == null)
				return false;
			return true;
		}

		/// <summary>
		/// This method will return the associated VaultClientFile object with this file path
		/// </summary>
		public VaultClientOperationsLib.VaultClientFile GetVaultClientFileFromDiskFilePath(string filePath)
		{
			VaultClientOperationsLib.VaultClientFile file = null;

			string reposFilePath = CI.TreeCache.GetCorrespondingRepositoryPath(filePath);
			if (!String.IsNullOrEmpty(reposFilePath))
				file = CI.Repository.Root.FindFileRecursive(reposFilePath);

			return file;
		}

		public bool GetFileStatus(string filename, out VaultClientOperationsLib.WorkingFolderFileStatus fileStatus, out CheckoutStatus checkoutStatus,
			out VaultClientOperationsLib.VaultClientFile file)
		{
			VsipUtility.Assert(!Directory.Exists(filename), "Folder (" + filename + ") was passed to GetFileStatus.");
			file = null;
			try
			{
				if (!IsFileControlledAndOnline(filename, out file))
				{
					fileStatus = VaultClientOperationsLib.WorkingFolderFileStatus.NotControlled;
					checkoutStatus = new CheckoutStatus();
					return false;
				}

				if (_gci.ClientInstance.TreeCache == null)
				{
					fileStatus = VaultClientOperationsLib.WorkingFolderFileStatus.NotControlled;
					checkoutStatus = new CheckoutStatus();
					return false;
				}

				checkoutStatus = GetCheckoutStatus(file);

				VaultClientOperationsLib.WorkingFolder workingFolder = _gci.ClientInstance.GetWorkingFolder(file);
				fileStatus = workingFolder.GetStatus(file);
				return true;
			}
			catch (Exception ex)
			{
				this._gci.ShowCommandException(ex);
				fileStatus = VaultClientOperationsLib.WorkingFolderFileStatus.NotControlled;
				checkoutStatus = new CheckoutStatus();
				return false;
			}
		}

		/// <summary>
		/// A checkout by this user counts as "this machine" only when the first DNS label of the
		/// hostnames matches, case-insensitively, and the repository path matches. For example,
		/// "dev1.corp" matches "DEV1". Anything else is reported as another machine.
		/// </summary>
		public CheckoutStatus GetCheckoutStatus(VaultClientOperationsLib.VaultClientFile file)
		{
			CheckoutStatus checkoutStatus = new CheckoutStatus();

			VaultClientOperationsLib.VaultClientCheckOutList clcol = _gci.ClientInstance.TreeCache.CheckOuts;
			VaultClientOperationsLib.VaultClientCheckOutItem itm = clcol.FindByID(file.ID);
			if (null != itm)
			{
				if (file.ID == itm.FileID)
				{
					foreach (VaultClientOperationsLib.VaultClientCheckOutUser u in itm.CheckOutUsers)
					{
						if (string.Compare(u.Name, _gci.Connection.UserLogin, true) == 0)
						{
							bool bMachineNameMatch = false;
							if (u.Hostname != null && VaultConnection.MachineID != null)
							{
								string[] h1 = u.Hostname.Split('.');
								string[] h2 = VaultConnection.MachineID.Split('.');
								if (h1 != null && h2 != null)
									if (h1.Length >= 1 && h2.Length >= 1)
										if (h1[0].ToLower() == h2[0].ToLower())
											bMachineNameMatch = true;
							}
							if (bMachineNameMatch
								&& string.Compare(u.RepPath, file.FullPath, true) == 0)
							{
								checkoutStatus.IsCheckedOutByMeOnThisMachine = true;
							}
							else
							{
								checkoutStatus.IsCheckedOutByMeOnAnotherMachine = true;
								checkoutStatus.CheckedOutByMeOnMachineName = u.Hostname;
							}
							if (u.LockType == VaultClientFile.EXCLUSIVE_LOCK)
							{
								checkoutStatus.IsCheckedOutExclusivelyByMe = true;
							}
						}
						else
						{
							checkoutStatus.IsCheckedOutByAnyoneButMe = true;
							checkoutStatus.AddCheckoutUserName(u.Name);
							if (u.LockType == VaultClientFile.EXCLUSIVE_LOCK)
							{
								checkoutStatus.IsCheckedOutExclusivelyByAnyoneButMe = true;
								checkoutStatus.ExclusivelyCheckedOutByUser = u.Name;
							}
						}
					}
				}
			}
			return checkoutStatus;
		}

		#endregion // Client Operations

		#region Working folder mapping and conflicts
		// VERY IMPORTANT NOTE:
		// I purposely did not make method arguments required to be validly mapped in a working folder tree,
		// even though there are places in the code that handle further operations more gracefully if that is the case.
		// This is because it's very useful in the logic to get a directory of the List<> (e.g. csis) returned by
		// AddWithoutCommit() to analyze the contents of them without just hurtling through the add process.

		/// <summary>
		/// Will only prompt if this is a new project and we need to define a top level repostiory
		/// folder that will contain it.
		/// </summary>
		public void PromptForNewProjectReposPath(WorkingFolderTree workingFolderTree, IVsHierarchy uiThreadHierarchy)
		{
			ProjectNode projectNode = (ProjectNode)workingFolderTree.GetProjectFolderNode(uiThreadHierarchy);
			VsipUtility.Assert(projectNode != null);
			FormGetProjectReposPath formGetProjectReposPath = new FormGetProjectReposPath(workingFolderTree, projectNode);
			formGetProjectReposPath.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			projectNode.WorkingFolderReposPath = formGetProjectReposPath.AddToReposPath;
		}

		/// <returns>true if the ControlledSolutionOrProject was left controlled, false if it was unbound.</returns>
		public bool HandleBadWorkingFolder(ControlledSolutionOrProject csop)
		{
			// The dialog repeats until an option resolves the problem. Locating in the repository
			// can fail and show the dialog again. Choosing another repository rebinds the item and
			// saves the new binding.
			bool workingFolderProblemsNoLongerExist = false;
			bool projectWasLeftControlled = false;
			FormBadWorkingFolder formBadWorkingFolder = new FormBadWorkingFolder(csop);
			if (csop is ControlledProject && ControlledSolution.Exists)
			{
				formBadWorkingFolder.HideUnbind();
			}
			while (!workingFolderProblemsNoLongerExist)
			{
				formBadWorkingFolder.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
				switch (formBadWorkingFolder.OptionChosen)
				{
					case FormBadWorkingFolder.EOptionChosen.WorkOffline:
						RepositorySettings.SaveOfflineSetting(this.Repository.Guid, true);
						LogOut(false);
						projectWasLeftControlled = true;
						workingFolderProblemsNoLongerExist = true;
						break;

					case FormBadWorkingFolder.EOptionChosen.LocateInRepository:
						workingFolderProblemsNoLongerExist = MakeProjectFolderIntoWorkingFolder(csop);
						if (workingFolderProblemsNoLongerExist)
						{
							if (csop.Repository.Guid == this.Repository.Guid)
							{
								csop.GoLive();
							}
							else
							{
								// Bind to a different repository
								csop.Repository = this.Repository;
								csop.GoLive();
								csop.SaveBindingInfo();
							}
							projectWasLeftControlled = true;
						}
						break;

					case FormBadWorkingFolder.EOptionChosen.PermanentlyRemoveBinding:
						workingFolderProblemsNoLongerExist = true;
						projectWasLeftControlled = false;
						break;
				}
			}
			return projectWasLeftControlled;
		}

		/// <summary>
		/// Two modes.  In the first, we just need to browse for a directory anywhere in the repository and treat that as
		/// the working folder for the disk folder we already know about (usually a new solution with controlled projects already defined).
		/// In the second, either the project has no project file or it's in a subfolder of its own name, in which case we need to browse for
		/// a folder within the repository that has its own name and treat that as the working folder.
		/// </summary>
		public bool MakeProjectFolderIntoWorkingFolder(ControlledSolutionOrProject csop)
		{
			bool workingFolderProblemsNoLongerExist = false;
			if (csop is ControlledProject
				&& !((ControlledProject)csop).Project.HasProjectFile)
			{
				FormReposFolderBrowser folderBrowser = new FormReposFolderBrowser();
				folderBrowser.StartPosition = FormStartPosition.CenterParent;
				if (folderBrowser.ShowDialog(VaultVsipClient.GetCurrentParentWindow()) == DialogResult.OK && !String.IsNullOrEmpty(folderBrowser.SelectedRepositoryPath))
				{
					if (this.SetWorkingFolder(folderBrowser.SelectedRepositoryPath, csop.DiskFolderPath))
					{
						workingFolderProblemsNoLongerExist = true;
					}
				}
			}
			else
			{
				FormBrowseReposForProject formBrowse = new FormBrowseReposForProject(Path.GetFileName(csop.FilePath));
				if (formBrowse.ShowDialog(VaultVsipClient.GetCurrentParentWindow()) == DialogResult.OK)
				{
					if (this.SetWorkingFolder(formBrowse.SelectedRepositoryFolder.FullPath, Path.GetDirectoryName(csop.FilePath)))
					{
						workingFolderProblemsNoLongerExist = true;
					}
				}
			}
			if (workingFolderProblemsNoLongerExist)
			{
				// Find any disk items that exist under the working folder for this project, but have no status yet,
				// and just link to them, since most relevant checkin filters will have us add automatically in this scenario anyway--the
				// items will be right about to automatically become part of the project again...also, this obviates the user
				// having to go to each unknown item and manually link to it.
				List<UnknownFile> unknownFiles = new List<UnknownFile>();
				// Files with no working-folder status under the new mapping are linked to their
				// repository entries, so the user need not resolve each one by hand.
				string[] allProjectItems = Directory.GetFiles(csop.DiskFolderPath, "*.*", SearchOption.AllDirectories);
				foreach (string s in allProjectItems)
				{
					if (!String.IsNullOrEmpty(s))
					{
						string reposPath = this.CI.TreeCache.GetCorrespondingRepositoryPath(s);
						if (!String.IsNullOrEmpty(reposPath))
						{
							VaultClientOperationsLib.VaultClientFile file = CI.TreeCache.Repository.Root.FindFileRecursive(reposPath);
							if (file != null)
							{
								VaultClientOperationsLib.WorkingFolder localWorkingFolder = CI.GetWorkingFolder(file);
								if (localWorkingFolder != null)
								{
									VaultClientOperationsLib.WorkingFolderFileStatus status = localWorkingFolder.GetStatus(file);
									if (status == VaultClientOperationsLib.WorkingFolderFileStatus.NotManaged)
									{
										unknownFiles.Add(new UnknownFile(file, s, Path.GetDirectoryName(s)));
									}
								}
							}
						}
					}
				}
				if (unknownFiles.Count > 0)
					this.CI.ResolveUnknownFiles(unknownFiles.ToArray());
			}
			return workingFolderProblemsNoLongerExist;
		}

		public bool SetWorkingFolder(string repositoryPath, string diskPath)
		{
			VsipUtility.Assert(IsLoggedIntoRepository);
			VsipUtility.Assert(RepositoryPath.IsValid(repositoryPath), "Repository path " + repositoryPath + " is invalid.");

			//
			// Before setting a working folder,
			// check to see if one is already set
			// because this will cause an exception
			//
			string currentDiskPath = _gci.ClientInstance.TreeCache.GetWorkingFolder(repositoryPath);
			// Setting a working folder over an existing one throws, so a different mapping is
			// removed only after confirmation. The same path is simply set again.
			if (!Misc.stringIsBlank(currentDiskPath) && !FilePathUtil.AreEqual(currentDiskPath, diskPath))
			{
				//
				// Prompt for confirmation
				//
				DialogResult dlgRes = MessageBox.Show(VaultVsipClient.GetCurrentParentWindow(),
					repositoryPath + " already has a working folder set: " + currentDiskPath + ".\n\n  Do you want to continue and re-assign it to " + diskPath + "?",
					"Existing Working Folder Assignment",
					MessageBoxButtons.YesNo);

				if (dlgRes == DialogResult.No)
				{
					return false;
				}

				Logger.Log.WriteLine("VSIP IDE", "Removing existing working folder {0} : {1}",
					repositoryPath, currentDiskPath);

				_gci.ClientInstance.TreeCache.RemoveWorkingFolder(repositoryPath);
			}

			Logger.Log.WriteLine("VSIP IDE", "Setting working folder {0} : {1}",
				repositoryPath, diskPath);

			_gci.ClientInstance.TreeCache.SetWorkingFolder(repositoryPath, diskPath);
			return true;
		}
		#endregion // Working folder mapping and conflicts

		#region Add Solution Operations

		private class AsynchAddSolutionState
		{
			public WorkingFolderTree workingFolderTree;
			public string addSolutionToRepositoryPath;
			public SolutionNodeSelection selection;
		}

		/// <summary>
		/// Must be called on the UI thread while logged in, because the selection is built from the
		/// solution hierarchy here. If the working folder is not yet mapped, the user is asked to
		/// map the common ancestor. Declining destroys the new controlled solution and returns
		/// before any upload.
		/// </summary>
		public void AddSolution(WorkingFolderTree workingFolderTree)
		{
			VsipUtility.Assert(IsLoggedIntoRepository);
			AsynchAddSolutionState asyncState = new AsynchAddSolutionState();
			asyncState.workingFolderTree = workingFolderTree;
			asyncState.addSolutionToRepositoryPath = workingFolderTree.GetRepositoryPath(workingFolderTree.SolutionFolderNode);

			VsipUtility.AssertUIThread();
			asyncState.selection = new SolutionNodeSelection(Solution.Instance.Hierarchy);
			List<IVsHierarchy> nodesToAdd = asyncState.selection.RecursiveControllableProjectSelection;

			ControlledSolution newCS;
			newCS = ControlledSolution.Create(this.Repository);
			try
			{
				newCS.GoLive(false);
			}
			catch (ProjectWorkingFolderException)
			{
				bool found = Instance.SetWorkingFolder(
					workingFolderTree.GetCommonAncestorRepositoryPath(workingFolderTree.SolutionFolderNode),
					workingFolderTree.GetCommonAncestorDiskPath(workingFolderTree.SolutionFolderNode));
				if (!found)
				{
					ControlledSolution.Destroy();
					return;
				}
				newCS.GoLive();
			}
			// _waitForm must be assigned before the thread starts, because AsyncAddSolution and
			// AddWithoutCommit read it from the worker.
			_waitForm = new FormWait(string.Format("Adding solution {0} to {1}", Solution.Instance.Name, Brander.ShortProductName));
			try
			{
				VaultVsipClient.Instance.GuiSetBusy();
				Thread thr = new Thread(new ParameterizedThreadStart(AsyncAddSolution));
				thr.Start(asyncState);
				_waitForm.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
			}
			finally
			{
				_waitForm = null;
				VaultVsipClient.Instance.GuiSetUnBusy();
			}
		}

		/// <summary>
		/// Worker thread for AddSolution. Building the change set can fail; in that case every
		/// controlled project and the controlled solution are discarded, so no half-bound state
		/// remains. Any failure after that only closes the form and reports the error.
		/// </summary>
		private void AsyncAddSolution(object stateObj)
		{
			try
			{
				AsynchAddSolutionState state = (AsynchAddSolutionState)stateObj;
				List<ControlledProject> newProjects;
				VaultClientOperationsLib.ChangeSetItemColl csis;
				try
				{
					if (_waitForm != null)
					{
						// When change sets are used, the bar has twice the file count. The first
						// half is for pending items and the second for upload progress, starting
						// at the offset. For example, 10 files give 20 ticks, with the upload
						// starting at 10.
						int ticks = state.selection.RecursiveControllableFileSelectionForAdd.Count;
						int offset = 0;
						if (CI.UserOptions.GetBool(OptionKeys.UseChangeSets))
						{
							offset = ticks;
							ticks += offset;
						}
						while (!_waitForm.IsHandleCreated)
							Thread.Sleep(100);
						_progressState = new FormWait.ProgressState(_waitForm, ticks, offset, offset);
						if (CI.UserOptions.GetBool(OptionKeys.UseChangeSets))
							_waitForm.Invoke(new FormWait.SetProgressMessageDelegate(
								_waitForm.SetProgressMessage), "Beginning transaction...");
						else
							_waitForm.Invoke(new FormWait.SetProgressMessageDelegate(
								_waitForm.SetProgressMessage), "Pending changes...");
					}

					FilePathColl createdReposFolders = new FilePathColl();

					// Calculates the list of changeset items, and also determines which projects are new
					// in the process.
					csis = AddWithoutCommit(state.workingFolderTree, state.selection, out newProjects, ref createdReposFolders);

					// Add the solution file itself to the change set.
					string repositoryPath = RepositoryPath.Combine(state.addSolutionToRepositoryPath, Path.GetFileName(Solution.Instance.FilePath));
					VaultDateTime vdt = new VaultDateTime(System.DateTime.Now, VaultDateTime.LocalKind);
					ControlledSolution.Instance.DoFolderCreatesForNewFile(
						state.workingFolderTree,
						Solution.Instance.FilePath,
						csis,
						vdt,
						ref createdReposFolders);
					ChangeSetItem_AddFile csi_solution = new ChangeSetItem_AddFile(vdt, null, null, Solution.Instance.FilePath, repositoryPath);
					csis.Add(csi_solution);

					if (_waitForm != null)
					{
						_waitForm.Invoke(new FormWait.UpdateProgressDelegate(
							_waitForm.IncrementProgress), 1);
					}
				}
				catch
				{
					ControlledProject.Manager.Clear();
					if (ControlledSolution.Exists)
						ControlledSolution.Destroy();
					throw;
				}

				// Running documents are registered before bindings are saved and files are
				// uploaded, so the file changes this causes are not treated as outside edits. The
				// finally below clears them.
				AddAllRunningDocumentsFromFileChangeManager(null);
				try
				{
					// Saves the bindings on the UI thread while the dirty state UI is open.
					_awaitForUITask = new AutoResetEvent(false);
					_awaitUITaskException = null;
					_waitForm.Invoke(new FormWait.ExecuteUIThreadTaskDelegate(
						_waitForm.ExecuteUIThreadTask), new UIThreadTask(
						new UIThreadTask.ParameterizedTaskDelegate(SaveBindingsOnUIThread),
						new UIThreadTask.TaskCompleteDelegate(UIThreadTaskCompleted), newProjects));
					_awaitForUITask.WaitOne();
					if (_awaitUITaskException != null)
						throw _awaitUITaskException;

					// Uploads the files on this other Thread.
					if (CI.UserOptions.GetBool(OptionKeys.UseChangeSets))
					{
						try
						{
							if (_waitForm != null)
							{
								_waitForm.Invoke(new FormWait.SetProgressMessageDelegate(
									_waitForm.SetProgressMessage), "Uploading files...");
								_progressState.SubscribeToProgressChangedEvents();
							}
							CI.Commit(csis);
						}
						finally
						{
							_progressState.UnsubscribeFromProgressChangedEvents();
						}
					}
					else
					{
						CI.InternalChangeSet_Append(csis);
					}
				}
				finally
				{
					FileChangeManager.Instance.Clear();
				}

				if (_waitForm.InvokeRequired)
					_waitForm.Invoke(new FormWait.CloseDelegate(_waitForm.Close));
				else
					_waitForm.Close();
				// Node refresh is scheduled only after a successful add; the failure path skips
				// it.
				UIThreadTask.Schedule(new UIThreadTask(new UIThreadTask.TaskDelegate(SolutionNodeManager.RefreshAllNodes)));
			}
			catch (Exception e)
			{
				Logger.Log.WriteLine_Urgent(e);
				if (_waitForm.InvokeRequired)
					_waitForm.Invoke(new FormWait.CloseDelegate(_waitForm.Close));
				else
					_waitForm.Close();
				UIThreadTask.ShowCommandException(e);
			}
		}

		private static void AddAllRunningDocumentsFromFileChangeManager(object state)
		{
			if (state != null && (bool)state == true)
			{
				VsipUtility.AssertUIThread();
			}
			FileChangeManager.Instance.AddAllRunningDocuments();
		}

		private static void SaveBindingsOnUIThread(object state)
		{
			VsipUtility.AssertUIThread();
			List<ControlledProject> newProjects = (List<ControlledProject>)state;
			ControlledSolution.Instance.SaveBindingInfo();
			foreach (ControlledProject cp in newProjects)
				cp.SaveBindingInfo();
		}
		private void UIThreadTaskCompleted(object state, Exception ex)
		{
			if (ex != null)
				_awaitUITaskException = ex;
			_awaitForUITask.Set();
		}

		private class ProjectInfoState
		{
			public Project project;
			public bool hasProjectFile;
		}

		private static void GetProjectInfoOnUIThread(object stateObj)
		{
			ProjectInfoState state = (ProjectInfoState)stateObj;
			state.hasProjectFile = state.project.HasProjectFile;
		}
		private void GetProjectInfoDone(object state, Exception ex)
		{
			if (ex != null)
				_getProjectInfoException = ex;
			_projectInfoRetrieved.Set();
		}

		/// <summary>
		/// This is the core method for adding files (this includes solutions)--manipulating the selection---
		/// which is in terms of  hierarchies---to produce a list of changeset items.
		/// 
		/// NOTE: this method also sets up the ControlledProject list for newly added projects.  For new tagged solutions and/or
		///  ones that are brand new, this routine is the ONLY place that creates ControlledProject objects for the controlled
		///  projects.
		///  
		/// This is used by add solution, add files to source control and check-ins.  It just simply produces a list of items based on the selection
		/// and the working folder tree.  It does not pend those changes.  AND THIS IS FOR PROJECTS ONLY!!!
		/// 
		/// </summary>
		private VaultClientOperationsLib.ChangeSetItemColl AddWithoutCommit(WorkingFolderTree workingFolderTree,
			SolutionNodeSelection selection, out List<ControlledProject> newControlledProjects,
			ref FilePathColl diskFoldersKnownToExistInRepository)
		{
			//
			// Build the list needed for creating and uploading this project
			//
			VaultClientOperationsLib.ChangeSetItemColl csic = new VaultClientOperationsLib.ChangeSetItemColl();

			VaultDateTime vdt = new VaultDateTime(DateTime.Now, VaultDateTime.LocalKind);

			newControlledProjects = new List<ControlledProject>();

			//
			// Create new project entries in the VCS databases
			//
			foreach (IVsHierarchy vsh in selection.RecursiveControllableProjectSelection)
			{
				//
				// Ignore projects that are already controlled
				// because the project file may already exist
				//
				if (!ControlledProject.Manager.IsControlled(vsh))
				{
					Project p = Project.CreateWithUIThreadHierarchy(vsh);

					ControlledProject cp = ControlledProject.Manager.Create(p, workingFolderTree, this.Repository);
					// If a project cannot go live, this one and every project created earlier in
					// this call are decontrolled before rethrowing. No partial set of new
					// controlled projects survives.
					try
					{
						cp.GoLive(false);
					}
					catch (ProjectWorkingFolderException)
					{
						// Remove references to this controlled project and all others we added
						cp.DeControl();
						foreach (ControlledProject child in newControlledProjects)
							child.DeControl();
						throw;
					}
					newControlledProjects.Add(cp);

					// HasProjectFile is read on the UI thread. From the worker it is fetched
					// through the wait form and the worker blocks until GetProjectInfoDone
					// signals. That requires a visible _waitForm.
					bool flag;
					if (VsipUtility.IsUIThread())
					{
						flag = cp.Project.HasProjectFile;
					}
					else
					{
						VsipUtility.Assert(_waitForm != null && _waitForm.Visible, "No _waitform.");
						ProjectInfoState state = new ProjectInfoState();
						state.project = cp.Project;
						_projectInfoRetrieved = new AutoResetEvent(false);
						_getProjectInfoException = null;
						_waitForm.Invoke(new FormWait.ExecuteUIThreadTaskDelegate(
							_waitForm.ExecuteUIThreadTask),
							new UIThreadTask(new UIThreadTask.ParameterizedTaskDelegate(GetProjectInfoOnUIThread),
							new UIThreadTask.TaskCompleteDelegate(GetProjectInfoDone), state));
						_projectInfoRetrieved.WaitOne();
						if (_getProjectInfoException != null)
							throw _getProjectInfoException;
						flag = state.hasProjectFile;
					}
					if (flag)
					{
						cp.DoFolderCreatesForNewFile(workingFolderTree, cp.FilePath, csic, vdt, ref diskFoldersKnownToExistInRepository);
					}
				}
			}

			//
			// Find new folders to create
			//
			foreach (string strFilename in selection.RecursiveControllableFileSelectionForAdd)
			{
				// check for an empty name
				if (strFilename == string.Empty || strFilename == "")
					continue;

				if (String.Compare(strFilename, Solution.Instance.FilePath, true) == 0)
				{
					continue;
				}

				// Skip files that have disappeared (see #927)
				if (!File.Exists(strFilename))
				{
					continue;
				}

				// Skip files that are excluded
				if (Solution.Instance.IsFileExcluded(strFilename))
				{
					continue;
				}

				List<ControlledSolutionOrProject> controlledCsopCol = ControlledProject.Manager.GetControlledProjectsContainingFile(strFilename);
				if (controlledCsopCol != null && controlledCsopCol.Count > 0)
				{
					// When several controlled projects contain the file, the first one decides its
					// repository path.
					ControlledSolutionOrProject controlledCsop = controlledCsopCol[0];

					// Skip adding files that already exist (#307)
					if (!IsFileControlledAndOnline(strFilename))
					{
						//
						// When adding one file, the tree control
						// doesn't know about new folders, we need
						// to figure out of there are any creates that
						// need to occur.
						//
						string adddReposFilename = controlledCsop.DoFolderCreatesForNewFile(workingFolderTree, strFilename, csic, vdt, ref diskFoldersKnownToExistInRepository);

						VaultClientOperationsLib.ChangeSetItem_AddFile csi = new VaultClientOperationsLib.ChangeSetItem_AddFile(vdt, null, null, strFilename, adddReposFilename);

						// Folder creates for several files can produce the same add more than
						// once, so duplicates are filtered here.
						if (!csic.Contains(csi))
						{
							csic.Add(csi);
						}
					}
				}
				if (_waitForm != null)
				{
					_waitForm.Invoke(new FormWait.UpdateProgressDelegate(
						_waitForm.IncrementProgress), 1);
				}
			}
			return csic;
		}

		/// <summary>
		/// 
		/// Adding Entire solution/projects:
		/// add all folders under the selection recursively
		/// if a folder is NC, create it
		/// if a folder is C, skip that node
		/// if a file is C, skip that node
		/// if the file is NC, add it
		/// 
		/// we can assume the dependency checker tells us all files,
		/// so we can be smarter and programmatically know which folders do
		/// not need to be visited for this add operation.  This is because
		/// a file is essentially a leaf node (NC or C), and is required to have
		/// a containing folder.  So if any file in that latter branch is added, then 
		/// the branch must be NC and should just be created in its entirety.
		/// 
		/// return a list of new files to add
		/// 
		/// </summary>
		public VaultClientOperationsLib.ChangeSetItemColl AddWithoutCommit(SolutionNodeSelection selection, out List<ControlledProject> newControlledProjects)
		{
			VsipUtility.Assert(IsLoggedIntoRepository);
			FilePathColl dummy = new FilePathColl();
			return AddWithoutCommit(VaultVsipClient.Instance.SlnWorkingFolderTree, selection, out newControlledProjects, ref dummy);
		}
		#endregion // Add Solution Operations

		/// <summary>
		/// Queues up (does not commit) changeset items
		/// </summary>
		public void AddToInternalChangeSetWithoutDuplicating(VaultClientOperationsLib.ChangeSetItem csi)
		{
			VaultClientOperationsLib.ChangeSetItemColl localList = new ChangeSetItemColl(1);
			localList.Add(csi);
			AddToInternalChangeSetWithoutDuplicating(localList);
		}

		/// <summary>
		/// Queues up (does not commit) changeset items, but makes sure we
		/// don't double-add any items.
		/// </summary>
		public void AddToInternalChangeSetWithoutDuplicating(VaultClientOperationsLib.ChangeSetItemColl csic)
		{
			// Only items not already in this solution's pending change set are appended. Whether
			// two items count as equal follows ChangeSetItemColl.Contains. If nothing is new,
			// nothing is appended.
			VaultClientOperationsLib.ChangeSetItemColl repositoryChangeSet = GetSolutionSpecificInternalChangeSet();

			VaultClientOperationsLib.ChangeSetItemColl pendingVaultPendingAdds = new VaultClientOperationsLib.ChangeSetItemColl();
			foreach (VaultClientOperationsLib.ChangeSetItem csi in csic)
			{
				if (!repositoryChangeSet.Contains(csi))
				{
					pendingVaultPendingAdds.Add(csi);
				}
			}

			if (pendingVaultPendingAdds.Count > 0)
			{
				CI.InternalChangeSet_Append(pendingVaultPendingAdds);
			}
		}

		/// <summary>
		/// Only add, modified and unmodified items carry a disk file; for every other type this
		/// returns null.
		/// </summary>
		public static string GetFileName(VaultClientOperationsLib.ChangeSetItem item)
		{
			string file = null;

			if (item is VaultClientOperationsLib.ChangeSetItem_AddFile)
				file = ((VaultClientOperationsLib.ChangeSetItem_AddFile)item).DiskFile;
			else if (item is VaultClientOperationsLib.ChangeSetItem_Modified)
				file = ((VaultClientOperationsLib.ChangeSetItem_Modified)item).DiskFile;
			else if (item is VaultClientOperationsLib.ChangeSetItem_Unmodified)
				file = ((VaultClientOperationsLib.ChangeSetItem_Unmodified)item).DiskFile;

			return file;
		}

		public static string GetRepositoryFolderPath(VaultClientOperationsLib.ChangeSetItem item)
		{
			string repositoryPath = null;

			if (item is VaultClientOperationsLib.ChangeSetItem_AddFile)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_AddFile)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_Modified)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_Modified)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_Unmodified)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_Unmodified)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_CreateFolder)
				repositoryPath = ((VaultClientOperationsLib.ChangeSetItem_CreateFolder)item).RepositoryPath;
			else if (item is VaultClientOperationsLib.ChangeSetItem_DeleteFile)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_DeleteFile)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_AddFolder)
				repositoryPath = ((VaultClientOperationsLib.ChangeSetItem_AddFolder)item).RepositoryPath;
			else if (item is VaultClientOperationsLib.ChangeSetItem_DeleteFolder)
				repositoryPath = ((VaultClientOperationsLib.ChangeSetItem_DeleteFolder)item).RepositoryPath;
			else if (item is VaultClientOperationsLib.ChangeSetItem_Rollback)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_Rollback)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_ChangeFileProperties)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_ChangeFileProperties)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_ChangeExtProperties)
				repositoryPath = ((VaultClientOperationsLib.ChangeSetItem_ChangeExtProperties)item).RepositoryItemPath;
			else if (item is VaultClientOperationsLib.ChangeSetItem_CheckedOutMissing)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_CheckedOutMissing)item).RepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_Rename)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_Rename)item).OldRepositoryPath);
			else if (item is VaultClientOperationsLib.ChangeSetItem_Move)
				repositoryPath = RepositoryPath.GetFolder(((VaultClientOperationsLib.ChangeSetItem_Move)item).SourceReposPath);

			return repositoryPath;
		}

		public static bool IsItemLinkedFileInAnyProject(VaultClientOperationsLib.ChangeSetItem csiItem, bool bLockList)
		{
			String sFile = null;

			if (csiItem is VaultClientOperationsLib.ChangeSetItem_AddFile)
			{
				sFile = ((VaultClientOperationsLib.ChangeSetItem_AddFile)csiItem).DiskFile;
			}
			else if (csiItem is VaultClientOperationsLib.ChangeSetItem_Modified)
			{
				sFile = ((VaultClientOperationsLib.ChangeSetItem_Modified)csiItem).DiskFile;
			}
			else if (csiItem is VaultClientOperationsLib.ChangeSetItem_Unmodified)
			{
				sFile = ((VaultClientOperationsLib.ChangeSetItem_Unmodified)csiItem).DiskFile;
			}
			return Solution.Instance.IsFileNameLinkedFileInAnyProject(sFile, bLockList);
		}

		/// <summary>
		/// Tries three ways, in order: an existing server connection, the saved credentials, then
		/// prompting until success or cancel. Only a cancelled prompt or a null repository returns
		/// false. A user-cancelled forced logout during a silent login also returns false.
		/// </summary>
		public bool GuiLoginForRepository(Repository repository, bool cancelMeansOffline, IntPtr mainWindowHandle)
		{
			if (repository == null)
			{
				return false;
			}

			// get out early if we are already logged in.
			if (IsLoggedInto(repository.Guid))
			{
				return true;
			}

			//
			// Try connecting to the server even if we may not have logged in
			// previously, because we may still be connected to the server
			//
			if (fConnection == null)
			{
				SetUpConnection(mainWindowHandle);
			}

			//
			// Are we already connected to this server / repository?
			//
			if (IsConnectedToServer)
			{
				//
				// Use the host we connected to last, or the connection's host
				// if we don't know it, and compare it to the repository's server.
				//
				string connServer = !String.IsNullOrEmpty(this.Host) ? this.Host : fConnection.GetServerHost();

				// A host match allows switching repositories without logging in to the server
				// again. If that fails, the code falls through to a full login.
				if (Vault.ResolveHostNames(repository.Server, connServer))
				{
					int iRes = LogInRepositoryOnly(repository.Id, repository.Guid.ToString("D"));
					if (iRes == DPSBase.StatusCode.OK)
					{
						return true;
					}
					Logger.Log.WriteLine_Urgent("LogInRepositoryOnly failed with status code " + iRes);
				}
			}

			string username, password;
			bool useSSL;
			// do they have a login for this repository stored?
			bool savedLogin = RepositorySettings.AutoLogin(repository.Guid, out username, out password, out useSSL);
			// save off a copy of the saved login information
			bool savedLoginRemember = false;

			bool silentLoginSucceeded = false;
			if (savedLogin && password != null)
			{
				// if these variables are true we don't need to prompt for a username and password
				savedLoginRemember = true;

				// attempt to login
				try
				{
					string server = repository.Server;
					string hostString;
					if (server.StartsWith("https://", true, System.Globalization.CultureInfo.CurrentCulture))
					{
						hostString = server.Substring(8);
					}
					else
					{
						hostString = server.Substring(7);
					}
					if (useSSL)
						repository.Server = "https://" + hostString;
					else
						repository.Server = "http://" + hostString;

					int res = LogIn(
						repository.Server,
						repository.Id, repository.Guid.ToString("D"),
						username, password, mainWindowHandle);

					if (res == DPSBase.StatusCode.OK)
					{
						silentLoginSucceeded = true;
					}
					else if (res == DPSBase.StatusCode.SERVER_LICENSE_OVER_CONNECTED)
					{
						MessageBox.Show(VaultVsipClient.GetCurrentParentWindow(), VaultConnection.GetSoapExceptionMessage(res), Brander.CompanyWithProductName, MessageBoxButtons.OK);
						silentLoginSucceeded = true;
					}
					else
					{
						GCI.ShowCommandException(new Exception(VaultConnection.GetSoapExceptionMessage(res)), VaultVsipClient.GetCurrentParentWindow());
					}
				}
				catch (UserCanceledLogin)
				{
					return false;
				}
				catch (Exception e)
				{
					Logger.Log.WriteLine_Urgent(e, "Attempting to login.");
					GCI.ShowCommandException(new Exception(VsipClientVaultException.GetErrorMessage(e)), VaultVsipClient.GetCurrentParentWindow());
				}
			}
			// if we weren't logged in, prompt for username and password
			if (!silentLoginSucceeded)
			{
				using (FormExistingProjectLogin formProjectLogin = new FormExistingProjectLogin(repository.Server, username, cancelMeansOffline))
				{
					while (!silentLoginSucceeded)
					{
						if (formProjectLogin.ShowDialog(VaultVsipClient.GetCurrentParentWindow()) != DialogResult.OK)
						{
							return false;
						}

						try
						{
							repository.Server = formProjectLogin.ServerURL;
							int res = LogIn(repository.Server, repository.Id, repository.Guid.ToString("D"), formProjectLogin.Username, formProjectLogin.Password, mainWindowHandle);
							if (res == DPSBase.StatusCode.OK ||
								res == DPSBase.StatusCode.SERVER_LICENSE_OVER_CONNECTED)
							{
								if (formProjectLogin.RememberLogin)
								{
									// Save off the login information in case we need to store it in the ini later
									password = formProjectLogin.Password;
									savedLoginRemember = true;
								}
								useSSL = formProjectLogin.SSL;
								username = formProjectLogin.Username;
								silentLoginSucceeded = true;
							}
							if (res == DPSBase.StatusCode.SERVER_LICENSE_OVER_CONNECTED)
							{
								MessageBox.Show(VaultVsipClient.GetCurrentParentWindow(), VaultConnection.GetSoapExceptionMessage(res), Brander.CompanyWithProductName, MessageBoxButtons.OK);
							}
							else if (res != DPSBase.StatusCode.OK)
							{
								GCI.ShowCommandException(new Exception(VaultConnection.GetSoapExceptionMessage(res)), VaultVsipClient.GetCurrentParentWindow());
							}
						}
						catch (UserCanceledLogin)
						{
							;
							//
							// Loop back around
							//
						}
						catch (Exception e)
						{
							Logger.Log.WriteLine_Urgent(e, "Attempting to login.");
							GCI.ShowCommandException(new Exception(VsipClientVaultException.GetErrorMessage(e)), VaultVsipClient.GetCurrentParentWindow());
						}
					}
				}
			}
			// If the password stored in the ini is not for this login (or a password doesn't exist), then store the ini info
			// We don't save off the login username and password (arbitrary) like this from a connectToRepositoryCommand,
			// since we're implicitly logging into a repository as if opening a controlled project in VisualStudio.
			if (savedLoginRemember)
			{
				RepositorySettings.SetAutoLogin(repository.Guid, username, password, useSSL);
			}
			else
			{
				RepositorySettings.SaveLoginNameAndSSL(repository.Guid, username, useSSL);
			}
			return true;
		}

		/// <summary>
		/// Sees if host urls are equivalent even if their DNS names are different.
		/// </summary>
		public static bool ResolveHostNames(string strVaultHost, string strConnHost)
		{
			if (strVaultHost == null || strConnHost == null)
				return false;

			bool bRet = false;

			if (String.Compare(strVaultHost, strConnHost, true) == 0)
			{
				return true;
			}

			Uri uri1 = new Uri(strVaultHost);
			Uri uri2 = new Uri(strConnHost);
			if (String.Compare(uri1.Host, uri2.Host, true) == 0)
			{
				bRet = true;
			}
			else
			{
				// Need to take ours servers address and resolve it
				// We'll take only the first one.
				try
				{

					IPAddress[] add1 = Dns.GetHostAddresses(uri1.Host);
					IPAddress[] add2 = Dns.GetHostAddresses(uri2.Host);
					if (add1 != null && add2 != null)
					{
						if (System.Object.Equals(add1[0], add2[0]))
						{
							bRet = true;
						}
					}
				}
				catch
				{
					bRet = false;
				}
			}
			return bRet;
		}

		#endregion // Public Methods

		#region General Utilities
		private class UserCanceledLogin : Exception
		{
			public UserCanceledLogin()
			{
			}
		}

		/// <summary>
		/// Although ShowOptions is called by multiple client instances (Vault.cs, VaultToolsIdeGui.cs, etc)
		/// it is not in a utility area.  We need to make sure that any future changes are made to all methods.
		/// </summary>
		internal void ShowOptions()
		{
			try
			{
				if (_gci != null)
				{
					_gci.Options(VaultClientPresentationLib.FormOptions.OptionsOrigin.VsipWindow);
				}
			}
			catch (Exception e)
			{
				GCI.ShowCommandException(e);
			}
		}

		/// <summary>
		/// This method is needed since VS sometimes gets the current file state wrong of our solution when encountering
		/// checkout-checkin-switch-online scenarios.  This method is needed for both the solution and project scenarios.
		/// Normally if a thing has already been checked out and is then marked offline, then RequireCheckOut will cause it to
		/// be not recognized as renegade (therefore Read-Only) and the zero footprint readonly bit will not get updated, and when
		/// that status will be passed to the UI when previously viewing the thing, it fails to update as well since the engine
		/// doesn't think anything has been updated.  This is a maddening peculiarity with how VS works, where its render pipeline
		/// can get out of whack such that it needs to be refreshed by calling this method after handling non-OK file states.
		/// This method only fixes scenarios where the file had been previously checked out; it doesn't do anything about Add-on-the-fly
		/// when newly added after an online-mode switch.
		/// ALSO: this method only works lickety split when it is the very first thing the user has done after logging in.  If they
		/// then hit a different project or solution, it's less likely to treat the zero-footprint file state correctly.  Put another
		/// way, when they launch VS with the solution and a project both mapped, and then switch to online in the specific
		/// circumstances described, it will force a prompt where in other contexts it doesn't.  Also, it doesn't work on closed projects,
		/// only on ones opened in VS.
		/// </summary>
		internal static void ResolveOfflineActivity()
		{
			// Acts only on servers that require checkout. Solution and project files that changed
			// while offline are collected once each. After confirmation they are checked out with
			// an exclusive lock when either the server or the user requires one. Failed files are
			// listed, but OK and unchanged results are ignored.
			ClientInstance ci = Vault.Instance.CI;
			// Ignore this feature set if the server isn't in locked mode.
			if (!ci.UserOptions.GetBool(OptionKeys.RequireCheckOut))
				return;
			ci.Refresh();
			// Now, look to see if there were any renegades or we need to merge.  Get
			// all of the files under source control and do some analysis.
			Logger.Log.WriteLine("vsip ide", "Looking for files that were modified while offline and are now renegade/needs merge.");
			List<VaultClientFile> renegadeFiles = new List<VaultClientFile>();
			WorkingFolderFileStatus fileStatus;
			CheckoutStatus checkoutStatus;
			VaultClientFile file;
			if (ControlledSolution.Exists)
			{
				Instance.GetFileStatus(Solution.Instance.FilePath, out fileStatus, out checkoutStatus, out file);
				if (fileStatus == WorkingFolderFileStatus.NotLatestChanged || fileStatus == WorkingFolderFileStatus.NotLatestRenegade)
				{
					renegadeFiles.Add(file);
				}
			}
			List<ControlledProject> projects = ControlledProject.Manager.ControlledProjects;
			foreach (ControlledProject project in projects)
			{
				foreach (string str in project.Project.GetFiles(false))
				{
					Instance.GetFileStatus(str, out fileStatus, out checkoutStatus, out file);
					if (fileStatus == WorkingFolderFileStatus.NotLatestChanged || fileStatus == WorkingFolderFileStatus.NotLatestRenegade)
					{
						if (!renegadeFiles.Contains(file))
							renegadeFiles.Add(file);
					}
				}
			}
			if (renegadeFiles.Count == 0)
			{
				Logger.Log.WriteLine("vsip ide", "No renegade/needs merge files found.");
				return;
			}
			if (Logger.Log.Enabled)
			{
				Logger.Log.WriteLine("vsip ide", "Renegade/needs merge files found after going online:");
				try
				{
					Logger.Log.Indent();
					foreach (VaultClientFile vcf in renegadeFiles)
					{
						Logger.Log.WriteLine("vsip ide", vcf.FullPath);
					}
				}
				finally
				{
					Logger.Log.Unindent();
				}
			}
			int result = Microsoft.VisualStudio.Shell.VsShellUtilities.ShowMessageBox(
				(IServiceProvider)VaultVsipClient.Instance,
				"Do you want to check out the files you modified while you were offline?\n\nIf you're not sure, 'Yes' is recommended.",
				"Offline file modifications were detected.",
				OLEMSGICON.OLEMSGICON_QUERY,
				OLEMSGBUTTON.OLEMSGBUTTON_YESNO,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
			if (result != (int)DialogResult.Yes)
			{
				Logger.Log.WriteLine("vsip ide", "User chose not to check out renegade files.");
				return;
			}
			bool exclusiveLocksRequired = false;
			if (ci != null && ci.TreeCache != null)
			{
				exclusiveLocksRequired = ci.TreeCache.RepositoryOptions.ExclusiveLocksRequired;
			}
			bool checkOutLockType = exclusiveLocksRequired || ci.UserOptions.GetBool(OptionKeys.ExclusiveLocks);
			Logger.Log.WriteLine("vsip ide", "Checking out renegade/needs merge files.");
			byte lockType = checkOutLockType ? VaultClientFile.EXCLUSIVE_LOCK : VaultClientFile.NON_EXCLUSIVE_LOCK;
			VaultLib.VaultResponseItem[] results = ci.CheckOut(renegadeFiles.ToArray(), lockType, string.Empty);
			Dictionary<string, int> resultDict = new Dictionary<string, int>();
			for (int i = 0; i < results.Length; ++i)
			{
				VaultResponseItem vri = results[i];
				if (vri.Status != DPSBase.StatusCode.OK && vri.Status != DPSBase.StatusCode.INTERNAL_FILE_NOT_CHANGED)
					resultDict.Add(renegadeFiles[i].FullPath, vri.Status);
			}
			if (resultDict.Count > 0)
			{
				StringBuilder badFiles = new StringBuilder();
				foreach (KeyValuePair<string, int> pair in resultDict)
				{
					badFiles.Append(pair.Key);
					badFiles.Append(" : ");
					badFiles.AppendLine(VaultConnection.GetSoapExceptionMessage(pair.Value));
				}
				string badFilesMessage = badFiles.ToString();
				Logger.Log.WriteLine("vsip ide", "Failed to automatically check out:\n{0}", badFilesMessage);
				Microsoft.VisualStudio.Shell.VsShellUtilities.ShowMessageBox(
				(IServiceProvider)VaultVsipClient.Instance,
				badFilesMessage,
				"Some files could not be checked out.  See the output pane for details.",
				OLEMSGICON.OLEMSGICON_WARNING,
				OLEMSGBUTTON.OLEMSGBUTTON_OK,
				OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
			}
		}
		#endregion // General Utilities

		#region Solution Specific Internal Change Set
		/// <summary>
		/// Filters the client's pending change set down to items under this solution's working
		/// folders or linked into its projects. When the solution has no controlled nodes, the
		/// result is an empty collection, never null.
		/// </summary>
		public VaultClientOperationsLib.ChangeSetItemColl GetSolutionSpecificInternalChangeSet()
		{
			Logger.Log.WriteLine("VSIP IDE", "In Vault.GetSolutionSpecificInternalChangeSet()");
			Logger.Log.Indent();
			bool ourDirtyState = false;
			try
			{
				VaultClientOperationsLib.ChangeSetItemColl filteredItems = new VaultClientOperationsLib.ChangeSetItemColl();

				WorkingFolderTree wft = VaultVsipClient.Instance.SlnWorkingFolderTree;
				if (wft.HasControlledSolutionOrValidProjectNodes())
				{
					List<WorkingFolderTreeNode> deepestNodes = wft.GetDeepestCommonAncestors();
					List<string> ancestors = new List<string>(deepestNodes.Count);
					if (deepestNodes.Count > 0)
					{
						foreach (WorkingFolderTreeNode deepestNode in deepestNodes)
						{
							// A node with no valid working folder simply adds no ancestor path;
							// the remaining nodes are still used.
							try
							{
								ancestors.Add(wft.GetRepositoryPath(deepestNode));
							}
							catch (ProjectWorkingFolderException)
							{
							}
						}
					}

					VaultClientOperationsLib.ChangeSetItemColl internalChangeSet = CI.InternalChangeSet_GetItems(false);
					if (internalChangeSet.Count > 0)
					{
						String repositoryPath = null;
						// The linked-file project list is locked only while items are filtered.
						// The flag makes sure the finally unlocks it only if it was locked here.
						Solution.Instance.SetLockLinkedFileProjects(true);
						ourDirtyState = true;
						foreach (VaultClientOperationsLib.ChangeSetItem csi in internalChangeSet)
						{
							switch (csi.Type)
							{
								case VaultClientOperationsLib.ChangeSetItemType.AddFile:
								case VaultClientOperationsLib.ChangeSetItemType.AddFolder:
								case VaultClientOperationsLib.ChangeSetItemType.CheckedOutMissing:
								case VaultClientOperationsLib.ChangeSetItemType.ChangeExtProperties:
								case VaultClientOperationsLib.ChangeSetItemType.ChangeFileAttribute:
								case VaultClientOperationsLib.ChangeSetItemType.ChangeFileProperties:
								case VaultClientOperationsLib.ChangeSetItemType.Modified:
								case VaultClientOperationsLib.ChangeSetItemType.Rename:
								case VaultClientOperationsLib.ChangeSetItemType.Rollback:
								case VaultClientOperationsLib.ChangeSetItemType.Unmodified:
									repositoryPath = GetRepositoryFolderPath(csi);
									if (wft.SolutionContainsRepositoryPath(repositoryPath))
									{
										filteredItems.Add(csi);
									}
									else if (IsItemLinkedFileInAnyProject(csi, false))
									{
										filteredItems.Add(csi);
									}
									break;
								case VaultClientOperationsLib.ChangeSetItemType.CreateFolder:
									repositoryPath = GetRepositoryFolderPath(csi);
									if (wft.SolutionContainsRepositoryPath(repositoryPath))
									{
										filteredItems.Add(csi);
									}
									else if (ancestors.Count > 0)
									{
										foreach (string s in ancestors)
										{
											if (RepositoryPath.IsAncestorOf(repositoryPath, s))
											{
												filteredItems.Add(csi);
												break;
											}
										}
									}
									break;
								case VaultClientOperationsLib.ChangeSetItemType.Move:
									VaultClientOperationsLib.ChangeSetItem_Move mv = (VaultClientOperationsLib.ChangeSetItem_Move)csi;
									// A move is kept only when both its old path and its new owner
									// lie inside the solution.
									if (wft.SolutionContainsRepositoryPath(mv.OldRepositoryPath)
										&& wft.SolutionContainsRepositoryPath(mv.NewOwnerPath))
									{
										filteredItems.Add(csi);
									}
									break;
								default:
									// other known item types are not filtered into the solution's change set
									if (!Enum.IsDefined(typeof(VaultClientOperationsLib.ChangeSetItemType), csi.Type))
									{
										throw new ArgumentOutOfRangeException("Unknown ChangeSetItem type: " + csi.TypeString);
									}
									break;
							}
						}
					}
				}
				return filteredItems;
			}
			finally
			{
				if (ourDirtyState)
				{
					Solution.Instance.SetLockLinkedFileProjects(false);
				}
				Logger.Log.WriteLine("VSIP IDE", "Leaving Vault.GetSolutionSpecificInternalChangeSet()");
				Logger.Log.Unindent();
			}
		}
		#endregion // Solution Specific Internal Change Set
	}
}
