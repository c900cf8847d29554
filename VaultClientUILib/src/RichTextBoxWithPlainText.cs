using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Rich text box that, while OnlyAllowPlainText is set, pastes only the text of the clipboard,
	/// without fonts, colours or pictures.
	/// </summary>
	public class RichTextBoxWithPlainText : RichTextBox
	{
		private const int WM_PASTE = 0x0302;

		private bool _bOnlyAllowPlainText = false;

		/// <summary>
		/// True makes Ctrl+V, Shift+Insert and the paste command insert plain text only.
		/// </summary>
		[DefaultValue(false)]
		public bool OnlyAllowPlainText
		{
			get { return _bOnlyAllowPlainText; }
			set { _bOnlyAllowPlainText = value; }
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			if (_bOnlyAllowPlainText && (keyData == (Keys.Control | Keys.V) || keyData == (Keys.Shift | Keys.Insert)))
			{
				PastePlainText();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		protected override void WndProc(ref Message m)
		{
			if (_bOnlyAllowPlainText && m.Msg == WM_PASTE)
			{
				PastePlainText();
				return;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Replaces the selection with the clipboard's text; nothing happens when the clipboard
		/// holds no text or the box is read-only.
		/// </summary>
		private void PastePlainText()
		{
			if (!ReadOnly && Clipboard.ContainsText())
			{
				SelectedText = Clipboard.GetText();
			}
		}
	}
}
