using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MantisLib;
using VaultClientUILib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Work item page of the work item browser: a new item of a project (FormMode.Add) or a stored
	/// one (FormMode.Edit) with description, details, the choice fields of the project, version
	/// and, when editing, a comment to add, and its attachments. Save stores it through the work
	/// item service.
	/// </summary>
	public class AddEditItemControl2 : UserControl
	{
		private FormMode _mode;
		private int _nProjectID;
		private GUIClientInstance _gci;
		private MantisItemFullDetail _item;
		private bool _bDirty = false;
		private bool _bLoading = false;

		private TextBox textBoxDesc;
		private TextBox textBoxDetails;
		private TextBox textBoxVersion;
		private TextBox textBoxComment;
		private ComboBox comboBoxType;
		private ComboBox comboBoxStatus;
		private ComboBox comboBoxPriority;
		private ComboBox comboBoxAssignee;
		private ComboBox comboBoxCategory;
		private ComboBox comboBoxMilestone;
		private ComboBox comboBoxPlatform;
		private Button buttonSave;
		private Button buttonComments;
		private AttachmentControl attachmentControl;

		/// <summary>
		/// A new item of the project nProjectID.
		/// </summary>
		public AddEditItemControl2(FormMode mode, int nProjectID, GUIClientInstance gci)
			: this(mode, null, nProjectID, gci)
		{
		}

		/// <summary>
		/// The stored item (Edit) or a new one when item is null.
		/// </summary>
		public AddEditItemControl2(FormMode mode, MantisItemFullDetail item, int nProjectID, GUIClientInstance gci)
		{
			_mode = (item == null) ? FormMode.Add : mode;
			_nProjectID = nProjectID;
			_gci = gci;
			_item = item;
			InitializeComponent();

			_bLoading = true;
			try
			{
				LoadChoices();
				if (_item != null)
				{
					Display();
				}
				else
				{
					attachmentControl.Init(0, new MantisItemAttachmentColl());
				}
			}
			finally
			{
				_bLoading = false;
			}
			textBoxComment.Enabled = buttonComments.Enabled = (_mode == FormMode.Edit);
		}

		/// <summary>
		/// Raised when the page gets changes not saved yet, and again once they are saved.
		/// </summary>
		public event EventHandler DirtyChanged;

		/// <summary>True while the page holds changes not saved yet.</summary>
		public bool IsDirty
		{
			get { return _bDirty; }
		}

		/// <summary>The item shown (null for a new item not saved yet).</summary>
		public MantisItemFullDetail Item
		{
			get { return _item; }
		}

		private void SetDirty(bool bDirty)
		{
			if (_bDirty != bDirty)
			{
				_bDirty = bDirty;
				if (DirtyChanged != null)
				{
					DirtyChanged(this, EventArgs.Empty);
				}
			}
		}

		private void field_Changed(object sender, EventArgs e)
		{
			if (!_bLoading)
			{
				SetDirty(true);
			}
		}

		/// <summary>
		/// Fills the boxes from the project's cached lists; assignee, category, milestone and
		/// platform also offer "(None)" (ID 0). A new item starts with the first entry of each.
		/// </summary>
		private void LoadChoices()
		{
			ComboBoxItem none = new ComboBoxItem("(None)", 0);
			comboBoxAssignee.Items.Add(none);
			comboBoxCategory.Items.Add(none);
			comboBoxMilestone.Items.Add(none);
			comboBoxPlatform.Items.Add(none);

			Hashtable table = null;
			if (_gci != null && _gci.LoadAndUpdateDragnetCache(_nProjectID))
			{
				table = (Hashtable)_gci.DragnetCache[_nProjectID];
			}
			if (table != null)
			{
				foreach (MantisItemType t in (MantisItemType[])table[GUIClientInstance.DragnetCacheTypeValues])
					comboBoxType.Items.Add(new ComboBoxItem(t.Label, t.ID));
				foreach (MantisStatus s in (MantisStatus[])table[GUIClientInstance.DragnetCacheStatusValues])
					comboBoxStatus.Items.Add(new ComboBoxItem(s.Label, s.ID));
				foreach (MantisPriority p in (MantisPriority[])table[GUIClientInstance.DragnetCachePriorityValues])
					comboBoxPriority.Items.Add(new ComboBoxItem(p.Label, p.ID));
				foreach (MantisUser u in (MantisUser[])table[GUIClientInstance.DragnetCacheAssigneeValues])
					comboBoxAssignee.Items.Add(new ComboBoxItem(u.Name, u.ID));
				foreach (MantisCategory c in (MantisCategory[])table[GUIClientInstance.DragnetCacheCategoryValues])
					comboBoxCategory.Items.Add(new ComboBoxItem(c.Label, c.ID));
				foreach (MantisMilestone m in (MantisMilestone[])table[GUIClientInstance.DragnetCacheMilestoneValues])
					comboBoxMilestone.Items.Add(new ComboBoxItem(m.Name, m.ID));
				foreach (MantisPlatform p in (MantisPlatform[])table[GUIClientInstance.DragnetCachePlatformValues])
					comboBoxPlatform.Items.Add(new ComboBoxItem(p.Label, p.ID));
			}
			foreach (ComboBox combo in Combos())
			{
				if (combo.Items.Count > 0)
					combo.SelectedIndex = 0;
			}
		}

		private ComboBox[] Combos()
		{
			return new ComboBox[] { comboBoxType, comboBoxStatus, comboBoxPriority, comboBoxAssignee, comboBoxCategory, comboBoxMilestone, comboBoxPlatform };
		}

		/// <summary>
		/// Shows the stored item. A value missing from its list is added under the item's label.
		/// </summary>
		private void Display()
		{
			textBoxDesc.Text = _item.Description;
			textBoxDetails.Text = (_item.Details == null) ? String.Empty : _item.Details.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
			textBoxVersion.Text = _item.Version;
			textBoxComment.Text = String.Empty;
			Select(comboBoxType, _item.Type, _item.TypeID);
			Select(comboBoxStatus, _item.Status, _item.StatusID);
			Select(comboBoxPriority, _item.Priority, _item.PriorityID);
			Select(comboBoxAssignee, _item.Assignee, _item.AssigneeID);
			Select(comboBoxCategory, _item.Category, _item.CategoryID);
			Select(comboBoxMilestone, _item.Milestone, _item.MilestoneID);
			Select(comboBoxPlatform, _item.Platform, _item.PlatformID);
			// the control lists a copy: the rows it adds don't go out with the item
			MantisItemAttachmentColl atts = new MantisItemAttachmentColl();
			if (_item.Attachments != null)
				atts.AddRange(_item.Attachments);
			attachmentControl.Init(_item.MsgID, atts);
			attachmentControl.DeletedAttachments.Clear();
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
			return (item != null) ? (int)item.Tag : 0;
		}

		/// <summary>
		/// Stores the page: a new item is added (the page then edits it), a stored one is changed
		/// with the comment typed, if any; then the attachments added on the page are stored with it
		/// and the deleted ones removed. False, with the reason shown, when it was not stored (a
		/// file added that can't be read stores nothing).
		/// </summary>
		public bool Save()
		{
			if (_gci == null)
				return false;
			if (textBoxDesc.Text.Trim().Length == 0)
			{
				_gci.ShowMessageBox(this, "Enter a description.", Brander.CompanyWithProductName);
				return false;
			}
			try
			{
				int nStatus;
				int nItemID;
				int nMsgID;
				MantisItemAttachmentFullDetailColl added = attachmentControl.AddedAttachments;
				byte[][] arContents = new byte[added.Count][];
				for (int i = 0; i < added.Count; i++)
				{
					if (!attachmentControl.DeletedAttachments.Contains(added[i]))
						arContents[i] = File.ReadAllBytes(added[i].LocalPath);
				}
				if (_mode == FormMode.Add)
				{
					MantisItem mi = new MantisItem();
					mi.ProjectID = _nProjectID;
					mi.Description = textBoxDesc.Text.Trim();
					mi.Details = textBoxDetails.Text;
					mi.Version = textBoxVersion.Text;
					mi.TypeID = SelectedID(comboBoxType);
					mi.StatusID = SelectedID(comboBoxStatus);
					mi.PriorityID = SelectedID(comboBoxPriority);
					mi.AssigneeID = SelectedID(comboBoxAssignee);
					mi.CategoryID = SelectedID(comboBoxCategory);
					mi.MilestoneID = SelectedID(comboBoxMilestone);
					mi.PlatformID = SelectedID(comboBoxPlatform);
					nStatus = _gci.Connection.DragnetServiceInstance.AddItem2(ref mi);
					nItemID = (mi != null) ? mi.ID : 0;
					nMsgID = (mi != null) ? mi.MsgID : 0;
				}
				else
				{
					_item.Description = textBoxDesc.Text.Trim();
					_item.Details = textBoxDetails.Text;
					_item.Version = textBoxVersion.Text;
					_item.TypeID = SelectedID(comboBoxType);
					_item.StatusID = SelectedID(comboBoxStatus);
					_item.PriorityID = SelectedID(comboBoxPriority);
					_item.AssigneeID = SelectedID(comboBoxAssignee);
					_item.CategoryID = SelectedID(comboBoxCategory);
					_item.MilestoneID = SelectedID(comboBoxMilestone);
					_item.PlatformID = SelectedID(comboBoxPlatform);
					MantisItemComment comment = null;
					if (textBoxComment.Text.Trim().Length > 0)
					{
						comment = new MantisItemComment();
						comment.ID = _item.ID;
						comment.Content = textBoxComment.Text;
					}
					nStatus = _gci.Connection.DragnetServiceInstance.ModifyItemFromSCC(_item, comment);
					nItemID = _item.ID;
					nMsgID = _item.MsgID;
				}
				for (int i = 0; i < added.Count && nStatus == EnumFuncRetVal.SUCCESS; i++)
				{
					int nAttID;
					if (arContents[i] != null)
						nStatus = _gci.Connection.DragnetServiceInstance.AddAttachment(nMsgID, added[i].FileName, added[i].Description, arContents[i], out nAttID);
				}
				foreach (MantisItemAttachment att in attachmentControl.DeletedAttachments)
				{
					if (nStatus == EnumFuncRetVal.SUCCESS && !(att is MantisItemAttachmentFullDetail))
						nStatus = _gci.Connection.DragnetServiceInstance.DeleteAttachment(att.MsgID, att.AttID, nItemID);
				}
				if (nStatus != EnumFuncRetVal.SUCCESS)
				{
					throw new IssueTrackingException(string.Format("The item could not be saved (error {0}).", nStatus), nStatus);
				}

				// The page shows the item as stored, and edits it from now on.
				MantisItemFullDetail saved;
				if (_gci.Connection.DragnetServiceInstance.ListItemFullDetails(nItemID, out saved) == EnumFuncRetVal.SUCCESS && saved != null)
				{
					_item = saved;
					VsTabStripItem page = Parent as VsTabStripItem;
					if (page != null && _mode == FormMode.Add)
					{
						// the page now edits the stored item: Add Item opens a new page
						page.Text = string.Format("Item {1} - {0}", _item.Type, _item.ID);
						page.Tag = _item.ID.ToString();
					}
					_mode = FormMode.Edit;
					_bLoading = true;
					try
					{
						Display();
					}
					finally
					{
						_bLoading = false;
					}
					textBoxComment.Enabled = buttonComments.Enabled = true;
				}
				SetDirty(false);
				return true;
			}
			catch (Exception e)
			{
				_gci.ShowIssueTrackingCommandException(e, this);
				return false;
			}
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			Save();
		}

		private void buttonComments_Click(object sender, EventArgs e)
		{
			if (_item == null || _item.Comments == null)
				return;
			using (FormBugComments fc = new FormBugComments(_item.Comments.ToArray()))
			{
				fc.ShowDialog(this);
			}
		}

		private void attachmentControl_Changed()
		{
			SetDirty(true);
		}

		/// <summary>
		/// Writes the stored attachments atts into the folder strFolder under their names; the
		/// path of the last one, or null (with the reason shown) when one could not be fetched.
		/// </summary>
		private string GetAttachments(MantisItemAttachmentColl atts, string strFolder)
		{
			string strPath = null;
			try
			{
				foreach (MantisItemAttachment att in atts)
				{
					byte[] arContents;
					int nStatus = _gci.Connection.DragnetServiceInstance.GetAttachment(att.MsgID, att.AttID, out arContents);
					if (nStatus != EnumFuncRetVal.SUCCESS)
					{
						throw new IssueTrackingException(string.Format("The attachment {0} could not be fetched (error {1}).", att.FileName, nStatus), nStatus);
					}
					strPath = Path.Combine(strFolder, att.FileName);
					File.WriteAllBytes(strPath, arContents);
				}
				return strPath;
			}
			catch (Exception e)
			{
				_gci.ShowIssueTrackingCommandException(e, this);
				return null;
			}
		}

		/// <summary>
		/// Opens a copy of the one stored attachment selected (a double click asks even when none is).
		/// </summary>
		private void attachmentControl_NotifyViewButtonClicked(object sender, EventArgs e)
		{
			MantisItemAttachmentColl atts = attachmentControl.SelectedAttachments;
			if (atts.Count != 1 || atts[0] is MantisItemAttachmentFullDetail)
				return;
			string strPath = GetAttachments(atts, _gci.MakeTempPath());
			if (strPath != null)
				_gci.ViewLocalFile(strPath);
		}

		/// <summary>
		/// Saves the selected attachments into a folder the user picks.
		/// </summary>
		private void attachmentControl_NotifyGetButtonClicked(object sender, EventArgs e)
		{
			MantisItemAttachmentColl atts = attachmentControl.SelectedAttachments;
			ShellFolderBrowser dlg = new ShellFolderBrowser();
			if (atts.Count > 0 && dlg.ShowDialog())
				GetAttachments(atts, dlg.FolderPath);
		}

		private Label AddLabel(string strText, int x, int y)
		{
			Label l = new Label();
			l.AutoSize = true;
			l.Text = strText;
			l.Location = new Point(x, y + 3);
			this.Controls.Add(l);
			return l;
		}

		private ComboBox AddCombo(string strLabel, int x, int y)
		{
			AddLabel(strLabel, x, y);
			ComboBox combo = new ComboBox();
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
			combo.Location = new Point(x + 80, y);
			combo.Size = new Size(180, 21);
			combo.SelectedIndexChanged += new EventHandler(field_Changed);
			this.Controls.Add(combo);
			return combo;
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			AddLabel("Description:", 8, 8);
			this.textBoxDesc = new TextBox();
			this.textBoxDesc.Location = new Point(88, 8);
			this.textBoxDesc.Size = new Size(452, 20);
			this.textBoxDesc.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxDesc.TextChanged += new EventHandler(field_Changed);
			this.Controls.Add(this.textBoxDesc);

			this.comboBoxType = AddCombo("Type:", 8, 36);
			this.comboBoxStatus = AddCombo("Status:", 280, 36);
			this.comboBoxPriority = AddCombo("Priority:", 8, 64);
			this.comboBoxAssignee = AddCombo("Assignee:", 280, 64);
			this.comboBoxCategory = AddCombo("Category:", 8, 92);
			this.comboBoxMilestone = AddCombo("Milestone:", 280, 92);
			this.comboBoxPlatform = AddCombo("Platform:", 8, 120);

			AddLabel("Version:", 280, 120);
			this.textBoxVersion = new TextBox();
			this.textBoxVersion.Location = new Point(360, 120);
			this.textBoxVersion.Size = new Size(180, 20);
			this.textBoxVersion.TextChanged += new EventHandler(field_Changed);
			this.Controls.Add(this.textBoxVersion);

			AddLabel("Details:", 8, 150);
			this.textBoxDetails = new TextBox();
			this.textBoxDetails.Multiline = true;
			this.textBoxDetails.ScrollBars = ScrollBars.Vertical;
			this.textBoxDetails.Location = new Point(8, 170);
			this.textBoxDetails.Size = new Size(532, 160);
			this.textBoxDetails.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxDetails.TextChanged += new EventHandler(field_Changed);
			this.Controls.Add(this.textBoxDetails);

			AddLabel("Add comment:", 8, 338);
			this.textBoxComment = new TextBox();
			this.textBoxComment.Multiline = true;
			this.textBoxComment.ScrollBars = ScrollBars.Vertical;
			this.textBoxComment.Location = new Point(8, 358);
			this.textBoxComment.Size = new Size(532, 80);
			this.textBoxComment.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxComment.TextChanged += new EventHandler(field_Changed);
			this.Controls.Add(this.textBoxComment);

			AddLabel("Attachments:", 8, 446);
			this.attachmentControl = new AttachmentControl();
			this.attachmentControl.Gci = _gci;
			this.attachmentControl.Location = new Point(8, 466);
			this.attachmentControl.Size = new Size(532, 150);
			this.attachmentControl.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.attachmentControl.NotifyAttachmentsAdded += new AttachmentControl.AttachementsAddedEvent(attachmentControl_Changed);
			this.attachmentControl.NotifyAttachmentsDeleted += new AttachmentControl.AttachmentsDeletedEvent(attachmentControl_Changed);
			this.attachmentControl.NotifyViewButtonClicked += new EventHandler(attachmentControl_NotifyViewButtonClicked);
			this.attachmentControl.NotifyGetButtonClicked += new EventHandler(attachmentControl_NotifyGetButtonClicked);
			this.Controls.Add(this.attachmentControl);

			this.buttonSave = new Button();
			this.buttonSave.Text = "Save";
			this.buttonSave.Location = new Point(384, 624);
			this.buttonSave.Size = new Size(75, 23);
			this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
			this.Controls.Add(this.buttonSave);

			this.buttonComments = new Button();
			this.buttonComments.Text = "Comments...";
			this.buttonComments.Location = new Point(465, 624);
			this.buttonComments.Size = new Size(75, 23);
			this.buttonComments.Click += new EventHandler(this.buttonComments_Click);
			this.Controls.Add(this.buttonComments);

			this.AutoScroll = true;
			this.Name = "AddEditItemControl2";
			this.Size = new Size(552, 658);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
