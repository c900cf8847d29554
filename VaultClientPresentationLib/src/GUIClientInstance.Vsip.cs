using System;
using System.Collections;
using System.Windows.Forms;
using MantisLib;
using VaultLib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// What the Visual Studio integration (VsipLib and the packages over it) needs of the GUI client
	/// instance: logging in without choosing a repository, the server's user settings with the
	/// timed refresh they ask for, session timeouts, and the work item calls of its item windows.
	/// </summary>
	public partial class GUIClientInstance : IDisposable
	{
		#region Visual Studio integration

		/// <summary>
		/// The work item service's answer when the session is not (or no longer) logged in.
		/// </summary>
		private const int DragnetNotLoggedIn = 1004;

		/// <summary>
		/// True when this instance runs inside the Visual Studio integration (set by its Init).
		/// </summary>
		protected bool _isVsipIDE = false;

		private Timer _autoRefreshTimer = null;

		/// <summary>
		/// Called when the work item side of this instance first works after a login.
		/// </summary>
		public delegate void DragnetInstanceStarted();

		/// <summary>
		/// Fired once per login, when the server's work item service accepts the session.
		/// </summary>
		public event DragnetInstanceStarted NotifyDragnetInstanceStarted;

		/// <summary>
		/// Called when the server dropped the session of this instance.
		/// </summary>
		public delegate void SessionTimedOut();

		/// <summary>
		/// Fired when a work item call finds the session gone.
		/// </summary>
		public event SessionTimedOut NotifyITSessionTimeout;

		/// <summary>
		/// Fired when a source control call (the timed refresh) finds the session gone.
		/// </summary>
		public event SessionTimedOut NotifySCCSessionTimeout;

		/// <summary>
		/// True while a command of this instance runs (between SetBusy and its SetUnBusy).
		/// </summary>
		protected bool IsBusy
		{
			get { return _nBusyCount > 0; }
		}

		/// <summary>
		/// Logs in to the server (through the client instance) without choosing a repository.
		/// bShowDialog shows the connect dialog, started with strURL and strUsername; otherwise the
		/// last profile is used when it keeps its password. On return strURL and strUsername hold
		/// what was used, strErrorMessage why it failed (empty on success) and bCancelled whether
		/// the user cancelled. bChooseRepository also opens the repository (asking when needed).
		/// A login that throws is passed on to the caller, which shows it. Callers may pass one
		/// variable for several ref arguments, so they are read once and written at the end.
		/// </summary>
		public bool ConnectToServer(ref string strErrorMessage, bool bShowDialog, ref string strURL, ref string strUsername, ref bool bChooseRepository, ref bool bCancelled)
		{
			string strProfile = LocalSettings.GetString("LastProfileName");
			string strPassword = null;
			bool bWantRepository = bChooseRepository;
			string strLoginURL = strURL, strLoginUser = strUsername;
			strErrorMessage = string.Empty;
			bCancelled = false;

			if (bShowDialog)
			{
				Hashtable inputs = new Hashtable();
				Hashtable outputs = null;
				inputs[FormConnect.Properties.ServiceString] = ServiceString;
				inputs[FormConnect.Properties.ClientInstance] = _clientInstance;
				inputs[FormConnect.Properties.URL] = string.IsNullOrEmpty(strLoginURL) ? null : strLoginURL;
				inputs[FormConnect.Properties.Username] = string.IsNullOrEmpty(strLoginUser) ? null : strLoginUser;
				inputs[FormConnect.Properties.Profile] = strProfile;
				inputs[FormConnect.Properties.AutomaticLogin] = LocalSettings.GetBool("AutomaticLogin");
				inputs[FormConnect.Properties.IsIDE] = _isVsipIDE;
				if (_dialogOwner == null)
				{
					inputs[FormConnect.Properties.StartPosition] = FormStartPosition.CenterScreen;
				}
				if (InvokeDialog(typeof(FormConnect), inputs, out outputs) != DialogResult.OK)
				{
					bCancelled = true;
					return false;
				}
				strLoginURL = (string)outputs[FormConnect.Properties.URL];
				strLoginUser = (string)outputs[FormConnect.Properties.Username];
				strPassword = (string)outputs[FormConnect.Properties.Password];
				strProfile = (string)outputs[FormConnect.Properties.Profile];
				_exactServerString = (string)outputs[FormConnect.Properties.ExactServerString];
				LocalSettings.SetString("LastProfileName", strProfile ?? string.Empty);
				LocalSettings.SetBool("AutomaticLogin", (bool)outputs[FormConnect.Properties.AutomaticLogin]);
			}
			else
			{
				LoginProfiles.Profile profile = string.IsNullOrEmpty(strProfile) ? null : new LoginProfiles(_clientInstance).GetProfile(strProfile);
				if (profile == null || !profile.RememberPassword)
				{
					strErrorMessage = "No saved login to connect with.";
					return false;
				}
				strLoginURL = profile.Server;
				strLoginUser = profile.UserName;
				strPassword = profile.Password;
			}
			strURL = strLoginURL;
			strUsername = strLoginUser;

			int nStatus;
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				nStatus = _clientInstance.Login(strLoginURL, strLoginUser, strPassword);
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
			if (nStatus != 0)
			{
				_clientInstance.Logout();
				strErrorMessage = String.Format("The login to {0} failed (status {1}).", strLoginURL, nStatus);
				ShowMessageBox(strErrorMessage, Brander.CompanyWithProductName);
				return false;
			}
			if (string.IsNullOrEmpty(_exactServerString))
			{
				_exactServerString = strLoginURL;
			}

			if (CheckDragnetConnection(_dialogOwner, false))
			{
				if (NotifyDragnetInstanceStarted != null)
				{
					NotifyDragnetInstanceStarted();
				}
			}

			if (bWantRepository && !ChooseRepository(false, strProfile))
			{
				_clientInstance.Logout();
				strErrorMessage = "No repository was chosen.";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Applies the user's settings kept on the server (read anew): the views are told
		/// (UserOptionsChangedEvent), and the timed refresh runs every AutoRefreshInterval
		/// minutes when AutoRefresh is on, and stops otherwise.
		/// </summary>
		protected void ApplyServerSettings()
		{
			StopAutoRefresh();
			if (_clientInstance == null || !IsLoggedIn() || _clientInstance.UserOptions == null)
			{
				return;
			}
			try
			{
				_clientInstance.UserOptions.LoadFromServer();
			}
			catch (Exception e)
			{
				SimpleLogger.Log.WriteLine_Urgent(e);
			}
			ApplyCommitMode();
			FireEvent(new UserOptionsChangedEvent());
			if (_clientInstance.UserOptions.GetBool("AutoRefresh"))
			{
				int nMinutes = Math.Max(1, _clientInstance.UserOptions.GetInt("AutoRefreshInterval"));
				_autoRefreshTimer = new Timer();
				_autoRefreshTimer.Interval = nMinutes * 60 * 1000;
				_autoRefreshTimer.Tick += new EventHandler(AutoRefreshTimer_Tick);
				// a timer ticks on the thread that starts it: the worker thread runs no message loop, so the window's thread starts it
				Control owner = _dialogOwner as Control;
				if (owner != null && owner.InvokeRequired)
				{
					owner.Invoke(new MethodInvoker(_autoRefreshTimer.Start));
				}
				else
				{
					_autoRefreshTimer.Start();
				}
			}
		}

		private void AutoRefreshTimer_Tick(object sender, EventArgs e)
		{
			if (HasControllingThread)
			{
				// the worker thread runs the refresh, after the command it may be running
				ControllingThread.BeginCommand(new GUIClientThreadCommand(ControllingThread.MakeNewCommandID(), GUIClientThreadCommandType.Refresh, false));
				return;
			}
			AutoRefresh();
		}

		private void StopAutoRefresh()
		{
			if (_autoRefreshTimer != null)
			{
				_autoRefreshTimer.Stop();
				_autoRefreshTimer.Dispose();
				_autoRefreshTimer = null;
			}
		}

		/// <summary>
		/// The timed refresh: brings the active repository up to date when logged in with one and
		/// no command runs. A session the server dropped fires NotifySCCSessionTimeout; any other
		/// failure is logged (the next tick tries again).
		/// </summary>
		public virtual void AutoRefresh()
		{
			if (IsBusy || _clientInstance == null || !IsLoggedIn() || !_clientInstance.HasActiveRepository)
			{
				return;
			}
			try
			{
				Refresh();
			}
			catch (Exception e)
			{
				// The server's refusal comes as a fault carrying its status; the client's own
				// calls throw a VaultClientException.
				int nStatus = (e is VaultClientException) ? ((VaultClientException)e).StatusCode : VaultClientNetLib.VaultConnection.GetSoapExceptionStatusCodeInt(e);
				if (nStatus == VaultClientException.NotLoggedIn)
				{
					StopAutoRefresh();
					if (NotifySCCSessionTimeout != null)
					{
						NotifySCCSessionTimeout();
					}
				}
				else
				{
					SimpleLogger.Log.WriteLine_Urgent(e);
				}
			}
		}

		/// <summary>
		/// Ends this instance's work after its logout: stops the timed refresh and forgets the
		/// work item lists, so a later login starts afresh.
		/// </summary>
		public void Shutdown()
		{
			StopAutoRefresh();
			lock (_dragnetCache.SyncRoot)
			{
				_dragnetCache.Clear();
			}
		}

		/// <summary>
		/// A work item call answered nStatus: false (with the reason shown, or
		/// NotifyITSessionTimeout fired when the session is gone) unless it succeeded.
		/// </summary>
		private bool CheckDragnetResult(int nStatus, string strWhat)
		{
			if (nStatus == EnumFuncRetVal.SUCCESS)
			{
				return true;
			}
			if (nStatus == DragnetNotLoggedIn || nStatus == EnumFuncRetVal.AUTHTICKETINVALID)
			{
				if (NotifyITSessionTimeout != null)
				{
					NotifyITSessionTimeout();
					return false;
				}
			}
			ShowErrorMessage(string.Format("{0} failed (error {1}).", strWhat, nStatus), _dialogOwner);
			return false;
		}

		/// <summary>
		/// Runs the saved query nQueryID: query receives the saved query and items what it finds
		/// (query stays null when it could not be run; the reason is shown).
		/// </summary>
		public void RunSavedDragnetQuery(int nQueryID, bool bSendDetails, ref SavedQuery query, out MantisItemExpanded[] items)
		{
			items = null;
			try
			{
				CloudColl clouds;
				if (!CheckDragnetResult(Connection.DragnetServiceInstance.RunSavedQuery(nQueryID, bSendDetails, ref query, out items, out clouds), "Running the saved query"))
				{
					query = null;
					items = null;
					return;
				}
				if (items == null)
				{
					items = new MantisItemExpanded[0];
				}
			}
			catch (Exception e)
			{
				query = null;
				ShowIssueTrackingCommandException(e, _dialogOwner);
			}
		}

		/// <summary>
		/// Adds the new work item item; on success item is the stored one (with its new ID).
		/// False, with the reason shown, when the server refused it.
		/// </summary>
		public bool AddItem(ref MantisItem item)
		{
			try
			{
				MantisItem newItem = item;
				if (!CheckDragnetResult(Connection.DragnetServiceInstance.AddItem2(ref newItem), "Adding the item"))
				{
					return false;
				}
				if (newItem != null)
				{
					item = newItem;
				}
				return true;
			}
			catch (Exception e)
			{
				ShowIssueTrackingCommandException(e, _dialogOwner);
				return false;
			}
		}

		/// <summary>
		/// Saves the changed work item item. False, with the reason shown, when the server
		/// refused it.
		/// </summary>
		public bool ModifyItem(MantisItem item)
		{
			try
			{
				return CheckDragnetResult(Connection.DragnetServiceInstance.ModifyItem(item), "Saving the item");
			}
			catch (Exception e)
			{
				ShowIssueTrackingCommandException(e, _dialogOwner);
				return false;
			}
		}

		#endregion
	}
}
