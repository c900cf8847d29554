using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work item browser window of the main window (View > Show Bugs). The window itself
	/// belongs to the program that shows it (the GUI client's work item pane), which hands it in
	/// through FortressBrowserCreator.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// Makes the work item browser window over the instance gci.
		/// </summary>
		public delegate Form CreateFortressBrowser(GUIClientInstance gci);

		private CreateFortressBrowser _fortressBrowserCreator = null;
		private Form _formFortressBrowser = null;

		/// <summary>
		/// Makes the window ShowFortressBrowser shows; set by the main window. While it is null,
		/// the client has no work item browser.
		/// </summary>
		public CreateFortressBrowser FortressBrowserCreator
		{
			get { return _fortressBrowserCreator; }
			set { _fortressBrowserCreator = value; }
		}

		/// <summary>
		/// Shows the work item browser, owned by owner (so it closes with owner). One window is
		/// made per instance; while it exists (open or hidden), it is shown again and activated.
		/// </summary>
		public void ShowFortressBrowser(Form owner)
		{
			if (_formFortressBrowser == null || _formFortressBrowser.IsDisposed)
			{
				if (_fortressBrowserCreator == null)
				{
					ShowMessageBox("The work item browser is not part of this program.", VaultLib.Brander.CompanyWithProductName);
					return;
				}
				Form formBrowser = _fortressBrowserCreator(this);
				formBrowser.Owner = owner;
				// Mono's WinForms does not close owned windows with their owner.
				owner.FormClosed += delegate { formBrowser.Dispose(); };
				_formFortressBrowser = formBrowser;
			}
			_formFortressBrowser.Show();
			_formFortressBrowser.Activate();
		}
	}
}
