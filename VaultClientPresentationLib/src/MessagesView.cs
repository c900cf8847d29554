using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientUILib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The messages pane: every progress message the client emits (MessageEvent), one line each,
	/// errors and warnings in their colours.
	/// </summary>
	public class MessagesView : UserControl
	{
		private GUIClientInstance _gci;
		private MessagesTextBox _textBox = new MessagesTextBox();

		/// <summary>
		/// Raised (on the view's thread) after a message was added.
		/// </summary>
		public event EventHandler NewMessage;

		/// <summary>
		/// A view of gci's messages.
		/// </summary>
		public MessagesView(GUIClientInstance gci)
		{
			_gci = gci;
			_textBox.Dock = DockStyle.Fill;
			Controls.Add(_textBox);
			_gci.EventEngine.addListener(this, typeof(MessageEvent));
		}

		private void HandleEvent(MessageEvent e)
		{
			_textBox.Write(e.Message);
			if (NewMessage != null)
			{
				NewMessage(this, EventArgs.Empty);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && _gci != null && _gci.EventEngine != null)
			{
				_gci.EventEngine.removeListener(this, typeof(MessageEvent));
				_gci = null;
			}
			base.Dispose(disposing);
		}
	}
}
