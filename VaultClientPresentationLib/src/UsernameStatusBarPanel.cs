/*
 * Shows the login of the client's current connection in a 150-pixel sunken status bar panel,
 * refreshed on every connection state change event it registers for in the constructor and
 * unregisters from on dispose.
 */
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The status bar panel showing the logged-in user (ViewControlType
	/// ClientUsernameStatusBarView); empty while not connected.
	/// </summary>
	public class UsernameStatusBarPanel : StatusBarPanel
	{
		private GUIClientInstance _gci;

		public UsernameStatusBarPanel(GUIClientInstance gci)
		{
			_gci = gci;
			Width = 150;
			BorderStyle = StatusBarPanelBorderStyle.Sunken;
			_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
		}

		private void HandleEvent(ConnectionStateChangedEvent e)
		{
			// Connected and LoggedIn both count as connected; any other state, or a missing
			// connection object, blanks the text.
			bool bConnected = (e.NewState == ConnectionStateType.Connected || e.NewState == ConnectionStateType.LoggedIn);
			Text = (bConnected && _gci.ClientInstance.Connection != null) ? _gci.ClientInstance.Connection.UserLogin : string.Empty;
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
