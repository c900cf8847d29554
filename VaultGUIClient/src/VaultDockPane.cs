using System.Windows.Forms;

namespace VaultGUIClient
{
	/// <summary>
	/// A pane window of the main window (such as the work item browser). With HideOnClose,
	/// closing it by the user only hides it, so it keeps its state for the next showing.
	/// </summary>
	public class VaultDockPane : Form
	{
		private bool _bHideOnClose = false;

		/// <summary>
		/// True when the user's close hides the pane instead of closing it.
		/// </summary>
		public bool HideOnClose
		{
			get { return _bHideOnClose; }
			set { _bHideOnClose = value; }
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (_bHideOnClose && e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}
