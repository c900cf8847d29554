/*
 * A notifications view that follows the add-in's busy state, showing a wait cursor and taking no
 * input while busy.
 */
using System.Windows.Forms;

using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;

namespace ValroNia.VaultVsipClient
{
	class VsipClientNotificationsView : NotificationsView
	{
		public VsipClientNotificationsView(GUIClientInstance gci)
			: base(gci, false)
		{
			VaultVsipClient.Instance.VsipBusyStateChangedEvent += new VaultVsipClient.VsipBusyStateChangedEventDelegate(BusyStateChanged);
		}

		private void BusyStateChanged(bool busy)
		{
			// Busy events can still arrive after the view is disposed.
			if (this.IsDisposed)
				return;

			if (busy)
			{
				this.Cursor = Cursors.WaitCursor;
				this.Enabled = false;
			}
			else
			{
				this.Cursor = Cursors.Default;
				this.Enabled = true;
			}

		}
	}


}
