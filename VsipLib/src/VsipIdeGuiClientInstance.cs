/*
 * Runs the GUI client inside an IDE host: Init sets IDE mode and gives the base initialization a
 * wrapped owner window for dialogs, and AutoRefresh surrounds the base refresh with begin and end
 * events.
 */
using System;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using System.Windows.Forms;
using static VaultLib.SimpleLogger;

namespace VsipLib
{
	#region VsipIdeGuiClientInstance
	public class VsipIdeGuiClientInstance : GUIClientInstance
	{
		public Win32Window _dialogOwner;
		
		/// <summary>
		/// Hides the base Init by declaring it with new.
		/// </summary>
		public new void Init(IntPtr dialogOwnerHandle, VaultConnection.AccessLevelType accessLevel)
		{
			_isVsipIDE = true;
			try
			{
				_dialogOwner = new Win32Window(dialogOwnerHandle);
			}
			catch (Exception x)
			{
				Log.WriteLine_Urgent("Error setting dialog parent handle in VsipIdeGuiClientInstance.Init()");
				Log.WriteLine_Urgent(x);
				_dialogOwner = null;
			}
			
			// Runs even when wrapping failed, and then passes a null owner.
			base.Init(_dialogOwner, accessLevel);
		}

		public new void ApplyServerSettings()
		{
			base.ApplyServerSettings();
		}

		public delegate void VsipAutoRefreshBeginEventDelegate();
		public event VsipAutoRefreshBeginEventDelegate VsipAutoRefreshBeginEvent;

		public delegate void VsipAutoRefreshEndEventDelegate();
		public event VsipAutoRefreshEndEventDelegate VsipAutoRefreshEndEvent;

		public override void AutoRefresh()
		{
			// A busy or disconnected instance skips the refresh and raises neither event.
			if (!IsBusy)
			{
				// auto-refresh can get called when the vault connection has been severed.
				// don't attempt to do any operations if we don't have a valid connection.
				if (_clientInstance.Connection.Connected)
				{
					try
					{
						if (VsipAutoRefreshBeginEvent != null) { VsipAutoRefreshBeginEvent(); }
						base.AutoRefresh();
					}
					finally
					{
						// Sits in finally, so it follows every Begin attempt even when a Begin
						// handler or base.AutoRefresh throws.
						if (VsipAutoRefreshEndEvent != null) { VsipAutoRefreshEndEvent(); }
					}
				}
			}
		}
		
		public bool Busy
		{
			get { return this.IsBusy; }
		}
	}
	#endregion
}
