using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Asks where the open solution goes in the repository: the repository folder to add it to
	/// and the name of the solution's folder below it, and, when the projects do not all lie
	/// below the solution's folder on disk, whether their folder layout on disk is kept. OK sets
	/// the working folders the add needs; it is refused while existing working folders clash
	/// with them.
	/// </summary>
	internal class FormAddSolutionToVault : FormReposFolderBrowser
	{
		private Label labelSolutionFolder;
		private TextBox textBoxSolutionFolder;
		private CheckBox checkBoxPreservePaths;
		private Label labelWarning;

		private readonly WorkingFolderTree _workingFolderTree;

		public FormAddSolutionToVault(WorkingFolderTree workingFolderTree)
		{
			_workingFolderTree = workingFolderTree;
			InitializeComponent();
			this.Text = "Add Solution to " + Brander.ShortProductName;
			this.labelPrompt.Text = "Select the repository folder to add the solution to:";
			this.textBoxSolutionFolder.Text = workingFolderTree.SolutionFolderNode.ReposPathPart;
			this.checkBoxPreservePaths.Enabled = workingFolderTree.PreservePathsMatters;
			this.checkBoxPreservePaths.Checked = workingFolderTree.PreservePathsMatters;
			this.labelWarning.Visible = workingFolderTree.WarnOnAdd;
			UpdateOK();
		}

		/// <summary>
		/// The working folder tree the add goes by, its working folders set for the chosen place.
		/// </summary>
		public WorkingFolderTree WorkingFolderTreeForAdd
		{
			get { return _workingFolderTree; }
		}

		/// <summary>
		/// The repository path the solution's folder gets.
		/// </summary>
		public string SolutionRepositoryPath
		{
			get { return SelectedRepositoryPath == null ? null : RepositoryPath.Combine(SelectedRepositoryPath, this.textBoxSolutionFolder.Text.Trim()); }
		}

		protected override bool IsAcceptable(VaultClientFolder folder)
		{
			return this.textBoxSolutionFolder != null && IsValidFolderName(this.textBoxSolutionFolder.Text.Trim());
		}

		private static bool IsValidFolderName(string strName)
		{
			if (strName.Length == 0 || strName == "." || strName == "..")
				return false;
			foreach (char c in strName)
			{
				if (!AllowedCharacters.IsAllowedFileOrFolderChar(c))
					return false;
			}
			return true;
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK && !SetWorkingFolders())
				e.Cancel = true;
			base.OnFormClosing(e);
		}

		/// <summary>
		/// Sets the working folders for the chosen place; false (after telling the user) when
		/// the user would rather choose again.
		/// </summary>
		private bool SetWorkingFolders()
		{
			string strParent = SelectedRepositoryPath;
			string strName = this.textBoxSolutionFolder.Text.Trim();
			if (strParent == null || !IsValidFolderName(strName))
				return false;

			string strSolutionPath = RepositoryPath.Combine(strParent, strName);
			if (Vault.Instance.CI.Repository.Root.FindFolderRecursive(strSolutionPath) != null)
			{
				if (MessageBox.Show(this, string.Format("{0} already exists in the repository. Add the solution to it anyway?", strSolutionPath),
					this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
					return false;
			}

			bool bPreserve = this.checkBoxPreservePaths.Enabled && this.checkBoxPreservePaths.Checked;
			Dictionary<string, string> badWorkingFolders;
			bool bSet;
			try
			{
				AddSolutionTreeNode solutionTree = _workingFolderTree.GetSolutionTree(bPreserve);
				bSet = _workingFolderTree.SetWorkingFoldersForAddSolution(strParent, strName, bPreserve, solutionTree, out badWorkingFolders);
			}
			catch (Exception ex)
			{
				Logger.Log.WriteLine_Urgent(ex);
				Vault.Instance.GCI.ShowCommandException(ex, this);
				return false;
			}
			if (!bSet)
			{
				StringBuilder sb = new StringBuilder("These working folders are in the way of the folders the solution needs:\n\n");
				foreach (KeyValuePair<string, string> pair in badWorkingFolders)
					sb.AppendFormat("{0}  ->  {1}\n", pair.Key, pair.Value);
				sb.Append("\nRemove them, or choose another repository folder.");
				MessageBox.Show(this, sb.ToString(), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
			return true;
		}

		private void textBoxSolutionFolder_TextChanged(object sender, EventArgs e)
		{
			UpdateOK();
		}

		private void InitializeComponent()
		{
			this.labelSolutionFolder = new Label();
			this.textBoxSolutionFolder = new TextBox();
			this.checkBoxPreservePaths = new CheckBox();
			this.labelWarning = new Label();
			this.SuspendLayout();
			// The browser's tree stays as tall as it was; the new controls go below it.
			this.ClientSize = new Size(this.ClientSize.Width + 60, this.ClientSize.Height + 100);
			this.treeViewFolders.Height -= 100;
			int nTop = this.treeViewFolders.Bottom + 8;
			// 
			// labelSolutionFolder
			// 
			this.labelSolutionFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelSolutionFolder.Location = new Point(12, nTop + 3);
			this.labelSolutionFolder.Name = "labelSolutionFolder";
			this.labelSolutionFolder.Size = new Size(130, 16);
			this.labelSolutionFolder.Text = "&Solution folder name:";
			// 
			// textBoxSolutionFolder
			// 
			this.textBoxSolutionFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxSolutionFolder.Location = new Point(146, nTop);
			this.textBoxSolutionFolder.Name = "textBoxSolutionFolder";
			this.textBoxSolutionFolder.Size = new Size(this.treeViewFolders.Right - 146, 20);
			this.textBoxSolutionFolder.TextChanged += new EventHandler(this.textBoxSolutionFolder_TextChanged);
			// 
			// checkBoxPreservePaths
			// 
			this.checkBoxPreservePaths.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.checkBoxPreservePaths.Location = new Point(12, nTop + 28);
			this.checkBoxPreservePaths.Name = "checkBoxPreservePaths";
			this.checkBoxPreservePaths.Size = new Size(400, 20);
			this.checkBoxPreservePaths.Text = "&Keep the folder layout of the projects as it is on disk";
			// 
			// labelWarning
			// 
			this.labelWarning.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelWarning.Location = new Point(12, nTop + 52);
			this.labelWarning.Name = "labelWarning";
			this.labelWarning.Size = new Size(this.treeViewFolders.Width, 32);
			this.labelWarning.Text = "Some projects are not in folders below the solution's folder on disk; their folders are added to the repository too.";
			// 
			// FormAddSolutionToVault
			// 
			this.Controls.Add(this.labelSolutionFolder);
			this.Controls.Add(this.textBoxSolutionFolder);
			this.Controls.Add(this.checkBoxPreservePaths);
			this.Controls.Add(this.labelWarning);
			this.Name = "FormAddSolutionToVault";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
