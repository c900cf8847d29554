using System;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lets the user pick a repository folder (or file) from the repository tree.
	/// </summary>
	public class FormDiffRepItem : FormDialogBase_Sizeable
	{
		/// <summary>What may be picked.</summary>
		public enum DiffRepType
		{
			File,
			Folder
		}

		private DiffRepType _type;
		private RepositoryExplorer _explorer;
		private Label labelPrompt;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The picker of a type item in gci's repository, starting at strStartPath, titled
		/// strTitle, with the text strPrompt above the tree.
		/// </summary>
		public FormDiffRepItem(GUIClientInstance gci, DiffRepType type, string strStartPath, string strTitle, string strPrompt)
		{
			_type = type;
			labelPrompt = new Label();
			_explorer = new RepositoryExplorer(gci.ClientInstance);
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelPrompt.SetBounds(12, 9, 460, 20);
			labelPrompt.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			labelPrompt.Text = strPrompt;
			_explorer.SetBounds(12, 32, 460, 300);
			_explorer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_explorer.ShowFilesPart = (type == DiffRepType.File);
			_explorer.ContextMenuVisible = false;
			_explorer.SelectionStateChanged += new EventHandler(explorer_SelectionStateChanged);
			buttonOK.SetBounds(316, 342, 75, 23);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.SetBounds(397, 342, 75, 23);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(484, 377);
			Controls.AddRange(new Control[] { labelPrompt, _explorer, buttonOK, buttonCancel });
			Text = strTitle;
			ResumeLayout(false);
			_explorer.Populate();
			if (!string.IsNullOrEmpty(strStartPath))
			{
				_explorer.SelectFolder(strStartPath);
			}
			explorer_SelectionStateChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The repository path picked: the selected file's for a file, else the selected folder's;
		/// null when nothing fitting is selected.
		/// </summary>
		public string SelectedItemPath
		{
			get
			{
				if (_type == DiffRepType.File)
				{
					VaultClientFile[] files = _explorer.GetRepositoryExplorerSelection().SelectedFiles;
					return (files != null && files.Length > 0) ? files[0].FullPath : null;
				}
				VaultClientFolder folder = _explorer.GetSelectedFolder();
				return (folder != null) ? folder.FullPath : null;
			}
		}

		private void explorer_SelectionStateChanged(object sender, EventArgs e)
		{
			buttonOK.Enabled = (SelectedItemPath != null);
		}
	}
}
