using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Shows a shelveset: its name, date, creator and comment, its changes and the bugs it names,
	/// and lets the user compare its files with their baselines or working copies, and choose
	/// whether it is deleted after it is unshelved (for the user's own shelvesets).
	/// </summary>
	public class FormShelvesetDetails : FormDialogBase
	{
		/// <summary>The keys of the table the dialog is made from.</summary>
		public enum Properties
		{
			/// <summary>string: the shelveset's name.</summary>
			ShelvesetName,
			/// <summary>string: when it was shelved.</summary>
			ShelvesetDate,
			/// <summary>string: who shelved it.</summary>
			ShelvesetCreator,
			/// <summary>string: its comment.</summary>
			Comment,
			/// <summary>ChangeSetItemColl: its changes.</summary>
			ChangeItems,
			/// <summary>int[]: the bugs it names.</summary>
			Bugs,
			/// <summary>GUIClientInstance: the client (for the diffs and the auto-delete choice).</summary>
			GuiClientInstance,
			/// <summary>bool: show the bug list (the repository has a bug URL).</summary>
			EnableBugTable,
			/// <summary>bool: the user's choice to delete shelvesets after unshelving (UnshelveAutoDelete).</summary>
			AutoDeletePref,
			/// <summary>bool: the choice may be changed (the user's own shelveset).</summary>
			EnableAutoDelete,
			/// <summary>ShelvesetDetails: the shelveset.</summary>
			ShelvesetDetails,
			/// <summary>ShelvesetItem[]: its items.</summary>
			ShelvesetItems,
			/// <summary>long: its ID.</summary>
			SsId
		}

		private GUIClientInstance _gci;
		private ShelvesetDetails _ssDetails;
		private ShelvesetItem[] _items;

		private Label labelInfo;
		private TextBox textBoxComment;
		private ListView listViewItems;
		private ListView listViewBugs;
		private CheckBox checkBoxAutoDelete;
		private Button buttonDiffBaseline;
		private Button buttonDiffWorking;
		private Button buttonClose;

		public FormShelvesetDetails(Hashtable properties)
		{
			_gci = properties[Properties.GuiClientInstance] as GUIClientInstance;
			_ssDetails = properties[Properties.ShelvesetDetails] as ShelvesetDetails;
			_items = properties[Properties.ShelvesetItems] as ShelvesetItem[];

			labelInfo = new Label();
			labelInfo.SetBounds(12, 9, 560, 36);
			labelInfo.Text = string.Format("Shelveset: {0}{3}Shelved {1} by {2}", properties[Properties.ShelvesetName],
				properties[Properties.ShelvesetDate], properties[Properties.ShelvesetCreator], Environment.NewLine);

			textBoxComment = new TextBox();
			textBoxComment.Multiline = true;
			textBoxComment.ReadOnly = true;
			textBoxComment.ScrollBars = ScrollBars.Vertical;
			textBoxComment.SetBounds(12, 48, 560, 50);
			textBoxComment.Text = properties[Properties.Comment] as string;

			listViewItems = new ListView();
			listViewItems.View = View.Details;
			listViewItems.FullRowSelect = true;
			listViewItems.HideSelection = false;
			listViewItems.SetBounds(12, 106, 560, 180);
			listViewItems.Columns.Add("Item", 300, HorizontalAlignment.Left);
			listViewItems.Columns.Add("Change", 120, HorizontalAlignment.Left);
			listViewItems.Columns.Add("Details", 130, HorizontalAlignment.Left);
			ChangeSetItemColl changes = properties[Properties.ChangeItems] as ChangeSetItemColl;
			if (changes != null)
			{
				foreach (ChangeSetItem csi in changes)
				{
					ListViewItem row = new ListViewItem(new string[] { csi.DisplayRepositoryPath, csi.TypeString, csi.Properties });
					row.Tag = FindItem(csi.DisplayRepositoryPath);
					listViewItems.Items.Add(row);
				}
			}

			listViewBugs = new ListView();
			listViewBugs.View = View.List;
			listViewBugs.SetBounds(12, 294, 560, 50);
			int[] bugs = properties[Properties.Bugs] as int[];
			if (bugs != null)
			{
				foreach (int nBug in bugs)
				{
					listViewBugs.Items.Add(nBug.ToString());
				}
			}
			listViewBugs.Enabled = (properties[Properties.EnableBugTable] is bool) && (bool)properties[Properties.EnableBugTable];

			checkBoxAutoDelete = new CheckBox();
			checkBoxAutoDelete.Text = "Delete the shelveset after it is unshelved";
			checkBoxAutoDelete.SetBounds(12, 352, 400, 20);
			checkBoxAutoDelete.Enabled = (properties[Properties.EnableAutoDelete] is bool) && (bool)properties[Properties.EnableAutoDelete];
			checkBoxAutoDelete.Checked = checkBoxAutoDelete.Enabled && (properties[Properties.AutoDeletePref] is bool) && (bool)properties[Properties.AutoDeletePref];

			buttonDiffBaseline = new Button();
			buttonDiffBaseline.Text = "Diff with Baseline";
			buttonDiffBaseline.SetBounds(12, 380, 130, 25);
			buttonDiffBaseline.Click += new EventHandler(buttonDiffBaseline_Click);

			buttonDiffWorking = new Button();
			buttonDiffWorking.Text = "Diff with Working Copy";
			buttonDiffWorking.SetBounds(148, 380, 150, 25);
			buttonDiffWorking.Click += new EventHandler(buttonDiffWorking_Click);

			buttonClose = new Button();
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.OK;
			buttonClose.SetBounds(497, 380, 75, 25);
			buttonClose.Click += new EventHandler(buttonClose_Click);

			Text = "Shelveset Details";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(584, 417);
			AcceptButton = buttonClose;
			CancelButton = buttonClose;
			Controls.AddRange(new Control[] { labelInfo, textBoxComment, listViewItems, listViewBugs, checkBoxAutoDelete,
				buttonDiffBaseline, buttonDiffWorking, buttonClose });
			buttonDiffBaseline.Enabled = buttonDiffWorking.Enabled = (_gci != null && _ssDetails != null);
		}

		/// <summary>True when the shelveset is to be deleted after it is unshelved.</summary>
		public bool AutoDelete
		{
			get { return checkBoxAutoDelete.Checked; }
		}

		/// <summary>The shelveset item at strRepPath; null when none.</summary>
		private ShelvesetItem FindItem(string strRepPath)
		{
			if (_items != null)
			{
				foreach (ShelvesetItem si in _items)
				{
					if (string.Compare(si.RepositoryPath, strRepPath, true) == 0)
					{
						return si;
					}
				}
			}
			return null;
		}

		/// <summary>The items of the selected rows; null (all items) when none is selected.</summary>
		private ShelvesetItem[] SelectedItems
		{
			get
			{
				ArrayList list = new ArrayList();
				foreach (ListViewItem row in listViewItems.SelectedItems)
				{
					if (row.Tag != null)
					{
						list.Add(row.Tag);
					}
				}
				return (list.Count > 0) ? (ShelvesetItem[])list.ToArray(typeof(ShelvesetItem)) : null;
			}
		}

		private void buttonDiffBaseline_Click(object sender, EventArgs e)
		{
			_gci.DiffShelvesets(_ssDetails, SelectedItems, DiffShelvedAgainstType.Baseline);
		}

		private void buttonDiffWorking_Click(object sender, EventArgs e)
		{
			_gci.DiffShelvesets(_ssDetails, SelectedItems, DiffShelvedAgainstType.WorkingFolder);
		}

		/// <summary>Keeps a changed auto-delete choice as the user's option.</summary>
		private void buttonClose_Click(object sender, EventArgs e)
		{
			if (checkBoxAutoDelete.Enabled && _gci != null && _gci.ClientInstance != null && _gci.ClientInstance.UserOptions != null
				&& _gci.ClientInstance.UserOptions.GetBool("UnshelveAutoDelete") != checkBoxAutoDelete.Checked)
			{
				UserOptionsCollection col = new UserOptionsCollection();
				col.SetOption("UnshelveAutoDelete", checkBoxAutoDelete.Checked.ToString());
				try
				{
					_gci.ClientInstance.UserOptions.SaveOnlyTheseOptions(col);
				}
				catch (Exception ex)
				{
					_gci.ShowCommandException(ex, this);
				}
			}
			Close();
		}
	}
}
