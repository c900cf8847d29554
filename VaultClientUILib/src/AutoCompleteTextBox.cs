/*
 * A TextBox that, once its window handle exists, asks the Windows shell to attach file-system
 * autocompletion to the underlying edit control. Both Behavior properties are read only in
 * OnHandleCreated, so changing them after the handle exists does nothing until the handle is
 * recreated.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientUILib
{
	public class AutoCompleteTextBox : TextBox
	{
		private System.ComponentModel.Container components = null;

		[System.Runtime.InteropServices.DllImport ("SHLWAPI", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]
		private static extern Int32 SHAutoComplete (IntPtr hwndEdit, SHAutoCompleteFlags dwFlags);

		[Flags]
		private enum SHAutoCompleteFlags : uint
		{
			Default					= 0x0000000,
			FileSystem				= 0x0000001,
			UrlAll					= ( UrlHistory | UrlMRU ),
			UrlHistory				= 0x0000002,
			UrlMRU					= 0x0000004,
			UseTab					= 0x0000008,
			FileSysOnly				= 0x0000010,
			FileSysDirsOnly			= 0x0000020,
			AutoSuggestForceOn		= 0x10000000,
			AutoSuggestForceOff		= 0x20000000,
			AutoAppendForceOn		= 0x40000000,
			AutoAppendForceOff		= 0x80000000
		}

		private bool _bAutoCompleteFileSystem = true;
		private bool _bAutoCompleteFileSystemDirectories = false;

		public AutoCompleteTextBox()
		{
			InitializeComponent();
		}

		[
			Browsable(true),
			DefaultValue(true),
			Description("Gets or sets whether or not autocomplete the file system."),
			Category("Behavior")
		]
		public bool AutoCompleteFileSystem
		{
			set
			{
				_bAutoCompleteFileSystem = value;
			}

			get
			{
				return _bAutoCompleteFileSystem;
			}
		}

		[
			Browsable(true),
			DefaultValue(false),
			Description("Gets or sets whether or not autocomplete for the file system only displays directories."),
			Category("Behavior")
		]
		public bool AutoCompleteFileSystemDirectories
		{
			set
			{
				_bAutoCompleteFileSystemDirectories = value;
			}

			get
			{
				return _bAutoCompleteFileSystemDirectories;
			}
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			// With both properties false no shell call is made, and the box acts as a plain
			// TextBox.
			if ( _bAutoCompleteFileSystem || _bAutoCompleteFileSystemDirectories )
			{
				// Any exception from OLE setup or the shell call is swallowed, so the control is
				// still created, just without suggestions.
				try
				{
					// SHAutoComplete needs OLE to be initialized in this thread.
					Application.OleRequired();
					// Suggestions are forced on whatever the user's shell settings say.
					SHAutoCompleteFlags dwFlags = SHAutoCompleteFlags.AutoSuggestForceOn;
					if ( _bAutoCompleteFileSystemDirectories )
					{
						// FileSysDirsOnly is paired with FileSystem so that only directories are
						// offered; this branch wins when both properties are true.
						dwFlags |= SHAutoCompleteFlags.FileSystem | SHAutoCompleteFlags.FileSysDirsOnly;
					}
					else if ( _bAutoCompleteFileSystem )
					{
						dwFlags |= SHAutoCompleteFlags.FileSystem;
					}
					SHAutoComplete (Handle, dwFlags);
				}
				catch
				{
				}
			}
			// The base handler runs after autocompletion is attached, so HandleCreated subscribers
			// see the configured window.
			base.OnHandleCreated (e);
		}

		protected override void Dispose(bool disposing)
		{
			if ( disposing )
			{
				if ( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
