using System;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The status bar panel showing whether the connection to the server is encrypted (ViewControlType
	/// ClientSecurityStatusBarView): "SSL" for an https server address; empty while not connected.
	/// </summary>
	public class SecurityStatusBarPanel : StatusBarPanel
	{
		private GUIClientInstance _gci;

		public SecurityStatusBarPanel(GUIClientInstance gci)
		{
			_gci = gci;
			AutoSize = StatusBarPanelAutoSize.Contents;
			BorderStyle = StatusBarPanelBorderStyle.Sunken;
			_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
		}

		private void HandleEvent(ConnectionStateChangedEvent e)
		{
			string strURL = (_gci.ClientInstance.Connection != null) ? _gci.ClientInstance.Connection.URLBase : null;
			bool bConnected = (e.NewState == ConnectionStateType.Connected || e.NewState == ConnectionStateType.LoggedIn);
			if (!bConnected || strURL == null)
			{
				Text = string.Empty;
			}
			else
			{
				Text = strURL.StartsWith("https:", StringComparison.OrdinalIgnoreCase) ? "SSL" : "Not Secure";
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.removeListener(this, typeof(ConnectionStateChangedEvent));
				_gci = null;
			}
			base.Dispose(disposing);
		}
	}
}
