using System;
using System.Drawing;
using System.Windows.Forms;
using MantisLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Content of the Goto dialog: an item number or keywords, and a Go button. Go fills
	/// GotoItemType with ItemID (ItemID set) or FilterQuery (QueryFilter set) and raises
	/// NotifyGotoButtonClicked.
	/// </summary>
	public class GotoControl : UserControl
	{
		/// <summary>
		/// Raised by Go once the entry is valid.
		/// </summary>
		public delegate void GotoButtonClicked();
		public event GotoButtonClicked NotifyGotoButtonClicked;

		private Label labelFind;
		private TextBox textBoxFind;
		private RadioButton radioButtonItemID;
		private RadioButton radioButtonKeyword;
		private Button buttonGo;

		private int _nProjectID = 0;
		private int _nItemID = -1;
		private QueryActionType _gotoItemType = QueryActionType.None;
		private MantisItemQueryFilter _queryFilter = null;

		public GotoControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The project a keyword search is limited to (0: all projects).
		/// </summary>
		public int ProjectID
		{
			get { return _nProjectID; }
			set { _nProjectID = value; }
		}

		/// <summary>
		/// ItemID for an item number, FilterQuery for keywords, None before Go.
		/// </summary>
		public QueryActionType GotoItemType
		{
			get { return _gotoItemType; }
		}

		/// <summary>
		/// The item number entered (-1 unless GotoItemType is ItemID).
		/// </summary>
		public int ItemID
		{
			get { return _nItemID; }
		}

		/// <summary>
		/// The keyword search (null unless GotoItemType is FilterQuery).
		/// </summary>
		public MantisItemQueryFilter QueryFilter
		{
			get { return _queryFilter; }
		}

		/// <summary>
		/// Reads the entry. An item number must be a positive integer; keywords search all text
		/// areas of the project's items, sorted by priority and then item number. False (nothing
		/// changed) for an empty or invalid entry.
		/// </summary>
		internal bool ReadEntry(string strFind, bool bItemID)
		{
			strFind = (strFind == null) ? String.Empty : strFind.Trim();
			if (strFind.Length == 0)
			{
				return false;
			}

			if (bItemID)
			{
				int nItemID;
				if (!Int32.TryParse(strFind, out nItemID) || nItemID <= 0)
				{
					return false;
				}
				_nItemID = nItemID;
				_queryFilter = null;
				_gotoItemType = QueryActionType.ItemID;
			}
			else
			{
				MantisItemQueryFilter qf = new MantisItemQueryFilter();
				qf.KeywordAreas = 15;
				qf.Keywords = strFind;
				if (_nProjectID != 0)
				{
					qf.ProjectLevelFilterID = _nProjectID;
				}
				qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort("Priority", false), new MantisItemQuerySort("Item ID", true) };
				_nItemID = -1;
				_queryFilter = qf;
				_gotoItemType = QueryActionType.FilterQuery;
			}
			return true;
		}

		private void Go()
		{
			if (!ReadEntry(textBoxFind.Text, radioButtonItemID.Checked))
			{
				MessageBox.Show(this, radioButtonItemID.Checked ? "Enter an item number." : "Enter the keywords to search for.", Brander.CompanyWithProductName);
				textBoxFind.Focus();
				return;
			}
			if (NotifyGotoButtonClicked != null)
			{
				NotifyGotoButtonClicked();
			}
		}

		private void buttonGo_Click(object sender, EventArgs e)
		{
			Go();
		}

		private void textBoxFind_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				e.Handled = true;
				Go();
			}
		}

		private void InitializeComponent()
		{
			this.labelFind = new Label();
			this.textBoxFind = new TextBox();
			this.radioButtonItemID = new RadioButton();
			this.radioButtonKeyword = new RadioButton();
			this.buttonGo = new Button();
			this.SuspendLayout();
			// 
			// labelFind
			// 
			this.labelFind.AutoSize = true;
			this.labelFind.Location = new Point(8, 11);
			this.labelFind.Name = "labelFind";
			this.labelFind.Text = "&Find:";
			// 
			// textBoxFind
			// 
			this.textBoxFind.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxFind.Location = new Point(48, 8);
			this.textBoxFind.Name = "textBoxFind";
			this.textBoxFind.Size = new Size(264, 20);
			this.textBoxFind.TabIndex = 0;
			this.textBoxFind.KeyDown += new KeyEventHandler(this.textBoxFind_KeyDown);
			// 
			// radioButtonItemID
			// 
			this.radioButtonItemID.AutoSize = true;
			this.radioButtonItemID.Checked = true;
			this.radioButtonItemID.Location = new Point(48, 36);
			this.radioButtonItemID.Name = "radioButtonItemID";
			this.radioButtonItemID.TabIndex = 1;
			this.radioButtonItemID.TabStop = true;
			this.radioButtonItemID.Text = "&Item number";
			// 
			// radioButtonKeyword
			// 
			this.radioButtonKeyword.AutoSize = true;
			this.radioButtonKeyword.Location = new Point(160, 36);
			this.radioButtonKeyword.Name = "radioButtonKeyword";
			this.radioButtonKeyword.TabIndex = 2;
			this.radioButtonKeyword.Text = "&Keywords";
			// 
			// buttonGo
			// 
			this.buttonGo.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.buttonGo.Location = new Point(320, 6);
			this.buttonGo.Name = "buttonGo";
			this.buttonGo.Size = new Size(56, 23);
			this.buttonGo.TabIndex = 3;
			this.buttonGo.Text = "&Go";
			this.buttonGo.Click += new EventHandler(this.buttonGo_Click);
			// 
			// GotoControl
			// 
			this.Controls.Add(this.labelFind);
			this.Controls.Add(this.textBoxFind);
			this.Controls.Add(this.radioButtonItemID);
			this.Controls.Add(this.radioButtonKeyword);
			this.Controls.Add(this.buttonGo);
			this.Name = "GotoControl";
			this.Size = new Size(383, 94);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
