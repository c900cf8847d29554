using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultClientNetLib;
using VaultClientPresentationLib;
using VaultLib;
using VaultClientOperationsLib;

using ValroNia.VaultVsipClient;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Visual Studio ToolWindowPane to contain the Pending Changes window
	/// </summary>

	[Guid("E2820346-F79E-47d4-8690-F7EAF8B0C0DD")]
	internal class PendingChangesPane : ToolWindowPane
	{
		private VsipClientChangeSetView	_changeSetView;
		private GUIClientInstance	_gci;

		public VsipClientChangeSetView ChangeSetView
		{
			get { return _changeSetView; }
		}

		private object		_lockCtrl	= new object();

		/// <summary>
		/// This returns true only on the call that actually creates the view. The second null check
		/// inside the lock stops two callers from both creating it and subscribing the double-click
		/// handler twice.
		/// </summary>
		private bool CreateToolWindoPaneControlsIfNeeded()
		{
			bool rc = false;

			if (_changeSetView == null)
			{
				lock (_lockCtrl)
				{
					if (_changeSetView == null)
					{
						_changeSetView = new VsipClientChangeSetView(null);
						_changeSetView.ChangeSetItemDoubleClicked += new EventHandler(_changeSetView_ChangeSetItemDoubleClicked);

						rc = true;
					}
				}
			}

			return rc;
		}

		//------------------//
		//*** Constructor ***//
		//------------------//
		public PendingChangesPane() : base(null)
		{
			Caption = string.Format("{0} Pending Changes", Brander.ShortProductName);
			BitmapResourceID = 501;
			if (Brander.IsVaultPro())
			{
				BitmapIndex = 0;
			}
			else
			{
				BitmapIndex = 1;
			}

			CreateToolWindoPaneControlsIfNeeded();

			// A pane created before the login attaches to the client once there is one.
			Vault.LoginEvent += Connect;
			Vault.InitEvent += Connect;
			Vault.LogoutEvent += Connect;
		}

		/// <summary>
		/// Occurs when pending changeset item has been double-clicked. Opens the file.
		/// </summary>
		private void _changeSetView_ChangeSetItemDoubleClicked(object sender, EventArgs e)
		{
			ChangeSetViewItem[] items = _changeSetView.GetSelectedChangeSetItems();
			// Only the first selected item is opened, even when several are selected. An empty
			// array would throw here, because only null is checked.
			if (items != null && items[0] != null)
			{
				bool success = ControlledProject.Manager.OpenFileInEditor(items[0].ChangeSetItem);
				if (!success)
				{
					MessageBox.Show("Unable to open the selected file in Visual Studio.  " +
						"The file may have been deleted or you have requested a file type that " +
						"can't be opened inside a Project.");
				}
			}
		}

		public void Connect()
		{
			this._gci = Vault.Instance.GCI;
			// When there is no active session, the view stays uninitialized and is not refreshed.
			// The next login, connection or logout calls Connect again.
			if (_gci == null || _changeSetView == null)
			{
				return;
			}

			_changeSetView.Initialize(this._gci);
			_changeSetView.Refresh();
		}

		//----------------------------//
		//*** ToolWindowPane Methods ***//
		//----------------------------//
		/// <summary>
		/// Implements the ToolWindowPane Initialize method
		/// </summary>
		protected override void Initialize()
		{
			Connect();
			base.Initialize();

			try
			{
				// The column layout is restored after Connect has initialized the view. A
				// NullReferenceException is ignored so that a missing setting only leaves the
				// default layout. Any other failure is logged, and the pane still opens.
				_changeSetView.SetSettingString(LocalSettings.GetString("VsipPendingChanges"));
			}
			catch (System.NullReferenceException)
			{
			}
			catch (System.Exception x)
			{
				Logger.Log.WriteLine_Urgent(x);
			}
		}

		/// <summary>
		/// Implements the ToolWindowPane Window method
		/// </summary>
		public override IWin32Window Window
		{
			// The shell hosts whatever this returns. After Dispose it is null.
			get { return _changeSetView; }
		}

		protected override void OnClose()
		{
			try
			{
				// Preserve the column visibility and width settings
				if (_changeSetView != null)
				{
					// This runs before base.OnClose, while the view still exists, so its layout
					// can be saved under the same key that Initialize reads.
					LocalSettings.SetString("VsipPendingChanges", _changeSetView.GetSettingString());
				}
			}
			catch (System.Exception x)
			{
				Logger.Log.WriteLine_Urgent(x);
			}

			base.OnClose ();
		}

		/// <summary>
		/// Cleans up the toolwindow contents if Dispose is called
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Vault.LoginEvent -= Connect;
				Vault.InitEvent -= Connect;
				Vault.LogoutEvent -= Connect;
				if (_changeSetView != null)
				{
					try
					{
						_changeSetView.Dispose();
					}
					catch (Exception)
					{
						// We are disposing, what can we really do about any
						// problems while we're trying to dispose?
					}
					// The field is cleared even when Dispose throws, so OnClose and later Dispose
					// calls skip the view.
					_changeSetView = null;
				}

				// Try to see if the Frame is available
				IVsWindowFrame fr = (IVsWindowFrame)Frame;
				if (fr != null)
				{
					//-- close the frame if it is available
					fr.CloseFrame(66048u);
				}
			}
			//-- pass it onto the base
			//-- to clean up the window.
			base.Dispose(disposing);
		}
	}
}
