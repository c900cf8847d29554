/*
 * Shows the client's connection state as text in a fixed 100-pixel sunken status bar cell. The
 * constructor registers the panel with the client instance's event engine for connection state
 * changes. HandleEvent maps each new state to text through StateText, and Dispose removes the
 * registration.
 */
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The status bar panel showing the client's connection state (ViewControlType
	/// ClientConnectedStatusBarView); it follows ConnectionStateChangedEvent.
	/// </summary>
	public class ConnectedStateStatusBarPanel : StatusBarPanel
	{
		private GUIClientInstance _gci;

		public ConnectedStateStatusBarPanel(GUIClientInstance gci)
		{
			_gci = gci;
			Width = 100;
			AutoSize = StatusBarPanelAutoSize.None;
			BorderStyle = StatusBarPanelBorderStyle.Sunken;
			// Starts with the disconnected text until the first state change arrives.
			Text = StateText(ConnectionStateType.Disconnected);
			_gci.EventEngine.addListener(this, typeof(ConnectionStateChangedEvent));
		}

		/// <summary>
		/// What the panel shows for state.
		/// </summary>
		private static string StateText(ConnectionStateType state)
		{
			switch (state)
			{
				// LoggedIn shows the same text as Connected, and Disconnected or any unlisted
				// state falls through to Not Connected.
				case ConnectionStateType.Connected:
				case ConnectionStateType.LoggedIn:
					return "Connected";
				case ConnectionStateType.AttemptingConnect:
					return "Connecting...";
				case ConnectionStateType.Error:
					return "Connection Error";
				default:
					return "Not Connected";
			}
		}

		private void HandleEvent(ConnectionStateChangedEvent e)
		{
			Text = StateText(e.NewState);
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
