using System;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// One page of a VsTabStrip. It remembers the server its content came from; a page whose
	/// content no longer fits the connected server is marked not valid, which disables its controls.
	/// </summary>
	public class VsTabStripItem : TabPage
	{
		private bool _bIsValid = true;
		private string _strServerOriginURL = string.Empty;

		public VsTabStripItem()
		{
		}

		public VsTabStripItem(string strTitle) : base(strTitle)
		{
		}

		/// <summary>
		/// False while the page's content belongs to a server other than the connected one; the
		/// page's controls are disabled meanwhile.
		/// </summary>
		public bool IsValid
		{
			get { return _bIsValid; }
			set
			{
				_bIsValid = value;
				foreach (Control ctl in Controls)
				{
					ctl.Enabled = value;
				}
			}
		}

		/// <summary>
		/// The address of the server the page's content came from.
		/// </summary>
		public string ServerOriginURL
		{
			get { return _strServerOriginURL; }
			set { _strServerOriginURL = (value == null) ? string.Empty : value; }
		}
	}
}
