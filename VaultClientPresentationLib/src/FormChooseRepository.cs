using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lets the user pick the repository to work in from those he may see.
	/// </summary>
	public class FormChooseRepository : FormDialogBase_Fixed
	{
		/// <summary>The keys of the input and output tables.</summary>
		public enum Properties
		{
			/// <summary>Input: the repositories offered (VaultRepositoryInfo[]).</summary>
			Repositories,
			/// <summary>Input: the unique id of the repository selected first (string; may be missing).</summary>
			UniqueRepID,
			/// <summary>Input: where the dialog opens (FormStartPosition; default centred on the owner).</summary>
			StartPosition,
			/// <summary>Output: the repository chosen (VaultRepositoryInfo).</summary>
			SelectedRepository
		}

		private ListBox listBoxRepositories;
		private Label labelPrompt;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>
		/// The dialog for the inputs in inputParams; the repositories are listed by name in
		/// alphabetical order.
		/// </summary>
		public FormChooseRepository(Hashtable inputParams)
		{
			InitializeComponent();
			VaultRepositoryInfo[] arRepositories = inputParams[Properties.Repositories] as VaultRepositoryInfo[];
			string strUniqueRepID = inputParams[Properties.UniqueRepID] as string;
			if (inputParams[Properties.StartPosition] != null)
			{
				StartPosition = (FormStartPosition)inputParams[Properties.StartPosition];
			}
			if (arRepositories != null)
			{
				ArrayList sorted = new ArrayList(arRepositories);
				sorted.Sort(new RepNameComparer());
				foreach (VaultRepositoryInfo rep in sorted)
				{
					int nIndex = listBoxRepositories.Items.Add(new ComboBoxItem(rep.RepName, rep));
					if (strUniqueRepID != null && rep.UniqueRepID == strUniqueRepID)
					{
						listBoxRepositories.SelectedIndex = nIndex;
					}
				}
			}
			if (listBoxRepositories.SelectedIndex < 0 && listBoxRepositories.Items.Count > 0)
			{
				listBoxRepositories.SelectedIndex = 0;
			}
			buttonOK.Enabled = (listBoxRepositories.SelectedIndex >= 0);
		}

		private void InitializeComponent()
		{
			labelPrompt = new Label();
			listBoxRepositories = new ListBox();
			buttonOK = new Button();
			buttonCancel = new Button();
			SuspendLayout();
			labelPrompt.Location = new Point(12, 9);
			labelPrompt.Size = new Size(300, 20);
			labelPrompt.Text = "Choose a repository:";
			listBoxRepositories.Location = new Point(12, 32);
			listBoxRepositories.Size = new Size(300, 160);
			listBoxRepositories.DoubleClick += new EventHandler(listBoxRepositories_DoubleClick);
			buttonOK.Location = new Point(156, 200);
			buttonOK.Text = "OK";
			buttonOK.DialogResult = DialogResult.OK;
			buttonCancel.Location = new Point(237, 200);
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			ClientSize = new Size(324, 235);
			Controls.AddRange(new Control[] { labelPrompt, listBoxRepositories, buttonOK, buttonCancel });
			Text = "Choose Repository";
			ResumeLayout(false);
		}

		private void listBoxRepositories_DoubleClick(object sender, EventArgs e)
		{
			if (listBoxRepositories.SelectedIndex >= 0)
			{
				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// SelectedRepository: the repository chosen, or null.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable results = new Hashtable();
			ComboBoxItem item = listBoxRepositories.SelectedItem as ComboBoxItem;
			results[Properties.SelectedRepository] = (item != null) ? item.Tag : null;
			return results;
		}

		private class RepNameComparer : IComparer
		{
			public int Compare(object x, object y)
			{
				return string.Compare(((VaultRepositoryInfo)x).RepName, ((VaultRepositoryInfo)y).RepName, true);
			}
		}
	}
}
