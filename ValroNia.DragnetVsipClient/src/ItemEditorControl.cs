using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using MantisLib;
using VaultClientPresentationLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// The fields of one work item, with its project's choice lists (types, statuses,
	/// priorities, users, categories, milestones, platforms) from the client's tracker cache.
	/// GetItem gives the item to save; Display shows a stored item.
	/// </summary>
	public class ItemEditorControl : UserControl
	{
		private GUIClientInstance _gci;
		private int _nPid;
		private MantisItemFullDetail _detail;

		private TableLayoutPanel tableLayout;
		private TextBox textBoxDesc;
		private TextBox textBoxDetails;
		private TextBox textBoxVersion;
		private ComboBox comboBoxType;
		private ComboBox comboBoxStatus;
		private ComboBox comboBoxPriority;
		private ComboBox comboBoxAssignee;
		private ComboBox comboBoxCategory;
		private ComboBox comboBoxMilestone;
		private ComboBox comboBoxPlatform;
		private Button buttonSave;

		/// <summary>
		/// Raised by the Save button.
		/// </summary>
		public event EventHandler SaveClicked;

		/// <summary>
		/// detail null starts a new item in project pid; otherwise detail is shown for editing.
		/// </summary>
		public ItemEditorControl(GUIClientInstance gci, int pid, MantisItemFullDetail detail)
		{
			InitializeComponent();
			_gci = gci;
			_nPid = detail != null ? detail.ProjectID : pid;
			LoadChoices();
			if (detail != null)
				Display(detail);
		}

		private void InitializeComponent()
		{
			this.tableLayout = new TableLayoutPanel();
			this.textBoxDesc = new TextBox();
			this.textBoxDetails = new TextBox();
			this.textBoxVersion = new TextBox();
			this.comboBoxType = NewCombo();
			this.comboBoxStatus = NewCombo();
			this.comboBoxPriority = NewCombo();
			this.comboBoxAssignee = NewCombo();
			this.comboBoxCategory = NewCombo();
			this.comboBoxMilestone = NewCombo();
			this.comboBoxPlatform = NewCombo();
			this.buttonSave = new Button();
			this.SuspendLayout();

			this.textBoxDetails.Multiline = true;
			this.textBoxDetails.ScrollBars = ScrollBars.Vertical;
			this.textBoxDetails.Height = 160;
			this.buttonSave.Text = "&Save";
			this.buttonSave.Click += new EventHandler(this.buttonSave_Click);

			this.tableLayout.ColumnCount = 2;
			this.tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			this.tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tableLayout.Dock = DockStyle.Fill;
			this.tableLayout.AutoScroll = true;
			AddRow("Description:", this.textBoxDesc);
			AddRow("Type:", this.comboBoxType);
			AddRow("Status:", this.comboBoxStatus);
			AddRow("Priority:", this.comboBoxPriority);
			AddRow("Assignee:", this.comboBoxAssignee);
			AddRow("Category:", this.comboBoxCategory);
			AddRow("Milestone:", this.comboBoxMilestone);
			AddRow("Platform:", this.comboBoxPlatform);
			AddRow("Version:", this.textBoxVersion);
			AddRow("Details:", this.textBoxDetails);
			AddRow(String.Empty, this.buttonSave);
			this.buttonSave.Dock = DockStyle.None;

			this.Controls.Add(this.tableLayout);
			this.Name = "ItemEditorControl";
			this.Size = new Size(560, 480);
			this.ResumeLayout(false);
		}

		private static ComboBox NewCombo()
		{
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			return combo;
		}

		private void AddRow(string strLabel, Control control)
		{
			Label label = new Label();
			label.Text = strLabel;
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			control.Dock = DockStyle.Fill;
			int nRow = this.tableLayout.RowCount++;
			this.tableLayout.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			this.tableLayout.Controls.Add(label, 0, nRow);
			this.tableLayout.Controls.Add(control, 1, nRow);
		}

		/// <summary>
		/// Fills the boxes from the project's cached lists. Assignee, category, milestone and
		/// platform also offer "(None)" (ID 0). Without a cache the boxes stay empty and Display
		/// adds the item's own values.
		/// </summary>
		private void LoadChoices()
		{
			ComboBoxItem none = new ComboBoxItem("(None)", 0);
			comboBoxAssignee.Items.Add(none);
			comboBoxCategory.Items.Add(none);
			comboBoxMilestone.Items.Add(none);
			comboBoxPlatform.Items.Add(none);

			if (_gci == null)
				return;
			try
			{
				_gci.LoadAndUpdateDragnetCache(_nPid);
				Hashtable table = (Hashtable)_gci.DragnetCache[_nPid];
				if (table == null)
					return;

				foreach (MantisItemType t in (MantisItemType[])table["typevals"])
					comboBoxType.Items.Add(new ComboBoxItem(t.Label, t.ID));
				foreach (MantisStatus s in (MantisStatus[])table["statusvals"])
					comboBoxStatus.Items.Add(new ComboBoxItem(s.Label, s.ID));
				foreach (MantisPriority p in (MantisPriority[])table["priorityvals"])
					comboBoxPriority.Items.Add(new ComboBoxItem(p.Label, p.ID));
				foreach (MantisUser u in (MantisUser[])table["assigneevals"])
					comboBoxAssignee.Items.Add(new ComboBoxItem(u.Name, u.ID));
				foreach (MantisCategory c in (MantisCategory[])table["categoryvals"])
					comboBoxCategory.Items.Add(new ComboBoxItem(c.Label, c.ID));
				foreach (MantisMilestone m in (MantisMilestone[])table["milestonevals"])
					comboBoxMilestone.Items.Add(new ComboBoxItem(m.Name, m.ID));
				foreach (MantisPlatform p in (MantisPlatform[])table["platformvals"])
					comboBoxPlatform.Items.Add(new ComboBoxItem(p.Label, p.ID));
			}
			catch
			{
				// A missing list leaves its box as it is; the item's own values are added by
				// Display.
			}

			// A new item starts with the first entry of each list.
			foreach (ComboBox combo in new ComboBox[] { comboBoxType, comboBoxStatus, comboBoxPriority, comboBoxAssignee, comboBoxCategory, comboBoxMilestone, comboBoxPlatform })
			{
				if (combo.Items.Count > 0)
					combo.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Shows a stored item. A value missing from its list (not yet in the cache) is added
		/// under the item's own label and selected.
		/// </summary>
		public void Display(MantisItemFullDetail detail)
		{
			_detail = detail;
			_nPid = detail.ProjectID;
			textBoxDesc.Text = detail.Description;
			textBoxDetails.Text = detail.Details == null ? String.Empty : detail.Details.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
			textBoxVersion.Text = detail.Version;
			Select(comboBoxType, detail.Type, detail.TypeID);
			Select(comboBoxStatus, detail.Status, detail.StatusID);
			Select(comboBoxPriority, detail.Priority, detail.PriorityID);
			Select(comboBoxAssignee, detail.Assignee, detail.AssigneeID);
			Select(comboBoxCategory, detail.Category, detail.CategoryID);
			Select(comboBoxMilestone, detail.Milestone, detail.MilestoneID);
			Select(comboBoxPlatform, detail.Platform, detail.PlatformID);
		}

		private static void Select(ComboBox combo, string strLabel, int nID)
		{
			if (!ComboBoxItem.SelectByValue(combo, nID))
			{
				combo.Items.Add(new ComboBoxItem(strLabel, nID));
				ComboBoxItem.SelectByValue(combo, nID);
			}
		}

		private static int SelectedID(ComboBox combo)
		{
			ComboBoxItem item = combo.SelectedItem as ComboBoxItem;
			return item == null ? 0 : (int)item.Tag;
		}

		/// <summary>
		/// The item as entered: ID 0 for a new item; an edited item keeps its stored fields
		/// that the editor does not show (reporter, resolver, custom fields, due date, estimate).
		/// </summary>
		public MantisItem GetItem()
		{
			MantisItem item = new MantisItem();
			if (_detail != null)
			{
				item.ID = _detail.ID;
				item.ReporterID = _detail.ReporterID;
				item.ResolverID = _detail.ResolverID;
				item.Custom1 = _detail.Custom1;
				item.Custom2 = _detail.Custom2;
				item.DueDate = _detail.DueDate;
				item.TimeEstimateValue = _detail.TimeEstimateValue;
				item.TimeEstimateUnitID = _detail.TimeEstimateUnitID;
				item.Tags = _detail.Tags;
				item.Html = _detail.Html;
				item.ItemAccessType = _detail.ItemAccessType;
			}
			item.ProjectID = _nPid;
			item.Description = textBoxDesc.Text;
			item.Details = textBoxDetails.Text;
			item.Version = textBoxVersion.Text;
			item.TypeID = SelectedID(comboBoxType);
			item.StatusID = SelectedID(comboBoxStatus);
			item.PriorityID = SelectedID(comboBoxPriority);
			item.AssigneeID = SelectedID(comboBoxAssignee);
			item.CategoryID = SelectedID(comboBoxCategory);
			item.MilestoneID = SelectedID(comboBoxMilestone);
			item.PlatformID = SelectedID(comboBoxPlatform);
			return item;
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			if (textBoxDesc.Text.Trim().Length == 0)
			{
				MessageBox.Show(this, "Enter a description.", VaultLib.Brander.CompanyWithProductName);
				return;
			}
			if (SaveClicked != null)
				SaveClicked(this, EventArgs.Empty);
		}
	}
}
