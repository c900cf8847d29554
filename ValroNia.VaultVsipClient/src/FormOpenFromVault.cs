using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Opens a solution stored in the repository: the user picks a repository folder, one of
	/// its solution files and the local folder to work in. OK makes that local folder the
	/// folder's working folder and gets the latest version of the folder and everything below
	/// it; once the dialog has closed, the solution is opened from there.
	/// </summary>
	internal class FormOpenFromVault : FormReposFolderBrowser
	{
		private const string SOLUTION_EXTENSION = ".sln";

		private Label labelSolutions;
		private ListBox listBoxSolutions;
		private Label labelLocalFolder;
		private TextBox textBoxLocalFolder;
		private Button buttonBrowse;
		private string _strSolutionPath;

		public FormOpenFromVault()
		{
			InitializeComponent();
			this.Text = "Open from " + Brander.ShortProductName;
			this.labelPrompt.Text = "Select the repository folder that holds the solution:";
			UpdateOK();
		}

		/// <summary>
		/// The chosen solution file's name; null when none is chosen.
		/// </summary>
		public string SolutionFileName
		{
			get { return listBoxSolutions == null ? null : (string)listBoxSolutions.SelectedItem; }
		}

		/// <summary>
		/// The local folder the solution is got into.
		/// </summary>
		public string LocalFolder
		{
			get { return textBoxLocalFolder == null ? string.Empty : textBoxLocalFolder.Text.Trim(); }
		}

		/// <summary>
		/// A folder may be chosen when it holds a solution file; OK also needs a solution chosen
		/// and a full local path.
		/// </summary>
		protected override bool IsAcceptable(VaultClientFolder folder)
		{
			if (listBoxSolutions == null || listBoxSolutions.Items.Count == 0 || SolutionFileName == null)
				return false;
			string strLocal = LocalFolder;
			return strLocal.Length > 0 && Path.IsPathRooted(strLocal);
		}

		private void treeViewFolders_AfterSelectFolder(object sender, TreeViewEventArgs e)
		{
			listBoxSolutions.Items.Clear();
			VaultClientFolder folder = SelectedRepositoryFolder;
			if (folder != null)
			{
				if (folder.Files != null)
				{
					foreach (VaultClientFile file in folder.Files)
					{
						if (string.Compare(Path.GetExtension(file.Name), SOLUTION_EXTENSION, StringComparison.OrdinalIgnoreCase) == 0)
							listBoxSolutions.Items.Add(file.Name);
					}
				}
				if (listBoxSolutions.Items.Count > 0)
					listBoxSolutions.SelectedIndex = 0;
				// The folder's working folder (set or inherited) is offered as the local folder.
				string strWorkingFolder = Vault.Instance.CI.TreeCache.GetBestWorkingFolder(folder.FullPath);
				if (!Misc.stringIsBlank(strWorkingFolder))
					textBoxLocalFolder.Text = strWorkingFolder;
			}
			UpdateOK();
		}

		private void listBoxSolutions_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateOK();
		}

		private void textBoxLocalFolder_TextChanged(object sender, EventArgs e)
		{
			UpdateOK();
		}

		private void buttonBrowse_Click(object sender, EventArgs e)
		{
			using (FolderBrowserDialog dlg = new FolderBrowserDialog())
			{
				dlg.Description = "Select the local folder for the solution:";
				dlg.ShowNewFolderButton = true;
				if (Directory.Exists(LocalFolder))
					dlg.SelectedPath = LocalFolder;
				if (dlg.ShowDialog(this) == DialogResult.OK)
					textBoxLocalFolder.Text = dlg.SelectedPath;
			}
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK && !GetSolution())
				e.Cancel = true;
			base.OnFormClosing(e);
		}

		/// <summary>
		/// The solution is opened after the dialog is gone, from the shell's idle time.
		/// </summary>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			if (this.DialogResult == DialogResult.OK && _strSolutionPath != null)
			{
				UIThreadTask.Schedule(new UIThreadTask(new UIThreadTask.ParameterizedTaskDelegate(OpenSolutionFile), _strSolutionPath));
			}
		}

		private static void OpenSolutionFile(object state)
		{
			string strSolutionPath = (string)state;
			IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
			if (solution == null)
				throw new VsipClientException("The solution service is not available.");
			Logger.Log.WriteLine("VSIP IDE", "Opening solution: {0}", strSolutionPath);
			ErrorHandler.ThrowOnFailure(solution.OpenSolutionFile(0, strSolutionPath));
		}

		/// <summary>
		/// Sets the working folder and gets the folder's files; false when that did not give the
		/// solution file, so that the user may choose again.
		/// </summary>
		private bool GetSolution()
		{
			VaultClientFolder folder = SelectedRepositoryFolder;
			string strSolution = SolutionFileName;
			string strLocal = LocalFolder;
			if (folder == null || strSolution == null || strLocal.Length == 0)
				return false;

			try
			{
				ClientInstance ci = Vault.Instance.CI;
				string strCurrent = ci.TreeCache.GetBestWorkingFolder(folder.FullPath);
				if (!FilePathUtil.AreEqual(strCurrent, strLocal))
				{
					if (!Vault.Instance.SetWorkingFolder(folder.FullPath, strLocal))
						return false;
				}
				if (!Directory.Exists(strLocal))
					Directory.CreateDirectory(strLocal);

				using (new WaitCursor())
				{
					Logger.Log.WriteLine("VSIP IDE", "Getting {0} to {1} to open {2}", folder.FullPath, strLocal, strSolution);
					VaultGetResponse[] gets = ci.Get(folder, true, true,
						(MakeWritableType)ci.UserOptions.GetInt(OptionKeys.MakeWritable),
						(SetFileTimeType)ci.UserOptions.GetInt(OptionKeys.FileTime),
						(MergeType)ci.UserOptions.GetInt(OptionKeys.Merge),
						null);
					foreach (VaultGetResponse get in gets)
					{
						if (get.Response.Status != DPSBase.StatusCode.OK
							&& get.Response.Status != DPSBase.StatusCode.INTERNAL_FILE_NOT_CHANGED)
						{
							throw new VsipClientVaultException(get.Response.Status);
						}
					}
				}

				string strSolutionPath = Path.Combine(strLocal, strSolution);
				if (!File.Exists(strSolutionPath))
				{
					MessageBox.Show(this, string.Format("{0} was not got from the repository.", strSolutionPath), this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				_strSolutionPath = strSolutionPath;
				return true;
			}
			catch (Exception ex)
			{
				Logger.Log.WriteLine_Urgent(ex);
				Vault.Instance.GCI.ShowCommandException(ex, this);
				return false;
			}
		}

		private void InitializeComponent()
		{
			this.labelSolutions = new Label();
			this.listBoxSolutions = new ListBox();
			this.labelLocalFolder = new Label();
			this.textBoxLocalFolder = new TextBox();
			this.buttonBrowse = new Button();
			this.SuspendLayout();
			// The browser's tree stays as tall as it was; the new controls go below it.
			this.ClientSize = new Size(this.ClientSize.Width + 60, this.ClientSize.Height + 130);
			this.treeViewFolders.Height -= 130;
			this.treeViewFolders.AfterSelect += new TreeViewEventHandler(this.treeViewFolders_AfterSelectFolder);
			int nTop = this.treeViewFolders.Bottom + 8;
			int nRight = this.treeViewFolders.Right;
			// 
			// labelSolutions
			// 
			this.labelSolutions.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelSolutions.Location = new Point(12, nTop);
			this.labelSolutions.Name = "labelSolutions";
			this.labelSolutions.Size = new Size(200, 16);
			this.labelSolutions.Text = "&Solution:";
			// 
			// listBoxSolutions
			// 
			this.listBoxSolutions.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.listBoxSolutions.IntegralHeight = false;
			this.listBoxSolutions.Location = new Point(12, nTop + 18);
			this.listBoxSolutions.Name = "listBoxSolutions";
			this.listBoxSolutions.Size = new Size(nRight - 12, 56);
			this.listBoxSolutions.SelectedIndexChanged += new EventHandler(this.listBoxSolutions_SelectedIndexChanged);
			// 
			// labelLocalFolder
			// 
			this.labelLocalFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelLocalFolder.Location = new Point(12, nTop + 84);
			this.labelLocalFolder.Name = "labelLocalFolder";
			this.labelLocalFolder.Size = new Size(200, 16);
			this.labelLocalFolder.Text = "&Local folder:";
			// 
			// textBoxLocalFolder
			// 
			this.textBoxLocalFolder.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxLocalFolder.Location = new Point(12, nTop + 102);
			this.textBoxLocalFolder.Name = "textBoxLocalFolder";
			this.textBoxLocalFolder.Size = new Size(nRight - 12 - 34, 20);
			this.textBoxLocalFolder.TextChanged += new EventHandler(this.textBoxLocalFolder_TextChanged);
			// 
			// buttonBrowse
			// 
			this.buttonBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonBrowse.Location = new Point(nRight - 28, nTop + 101);
			this.buttonBrowse.Name = "buttonBrowse";
			this.buttonBrowse.Size = new Size(28, 22);
			this.buttonBrowse.Text = "...";
			this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
			// 
			// FormOpenFromVault
			// 
			this.Controls.Add(this.labelSolutions);
			this.Controls.Add(this.listBoxSolutions);
			this.Controls.Add(this.labelLocalFolder);
			this.Controls.Add(this.textBoxLocalFolder);
			this.Controls.Add(this.buttonBrowse);
			this.Name = "FormOpenFromVault";
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
