/*
 * Wraps the Windows Forms FolderNameEditor folder browser as a dialog that shows the file system
 * from My Computer with a text box, and keeps the chosen directory in Path after an OK result or
 * null otherwise.
 */
using System.IO;
using System.Security;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace VaultPresentationLib {
	/// <summary> 
	///	public class FolderDialog
	/// </summary>
	public class FolderDialog : FolderNameEditor
	{
		private FolderNameEditor.FolderBrowser	_fb = new FolderNameEditor.FolderBrowser();
		private string							_path;

		public string Description
		{
			get
			{
				return _fb.Description;
			}
			set
			{
				_fb.Description = value;
			}
		}

		public string Path
		{
			get
			{
				return _path;
			}
		}

		public DialogResult ShowDialog()
		{
			// The base editor gets to set up the browser first; the style and start location set
			// after it override whatever it chose.
			this.InitializeDialog(_fb);

			_fb.Style			= FolderNameEditor.FolderBrowserStyles.RestrictToFilesystem |
								  FolderNameEditor.FolderBrowserStyles.ShowTextBox;

			_fb.StartLocation	= FolderNameEditor.FolderBrowserFolder.MyComputer;

			DialogResult	dr	= _fb.ShowDialog();

			// Path reflects only the latest ShowDialog call: the chosen directory on OK, null
			// after cancel or any other result.
			if(dr == DialogResult.OK)
			{
				_path			= _fb.DirectoryPath;
			}
			else
			{
				_path			= null;
			}

			return dr;
		}
	}
}
