using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The work items a query found, one row each (ID, type, status, priority, assignee,
	/// milestone, description, last modified). ReloadItems runs the query again; double-clicking
	/// a row is left to the host (ItemDoubleClicked).
	/// </summary>
	public abstract class QueryResults : UserControl
	{
		private const int COL_ID = 0;
		private static readonly string[] _columnNames = new string[] { "ID", "Type", "Status", "Priority", "Assignee", "Milestone", "Description", "Last Modified" };
		private static readonly int[] _columnWidths = new int[] { 50, 80, 80, 70, 100, 90, 300, 120 };

		private GUIClientInstance _gci;
		private MantisItemQueryFilter _queryFilter;
		private QueryActionType _queryType;
		private MantisItemExpanded[] _items = new MantisItemExpanded[0];
		protected ListView listViewItems;

		protected QueryResults(GUIClientInstance gci, MantisItemQueryFilter qf, QueryActionType type)
		{
			_gci = gci;
			_queryFilter = qf;
			_queryType = type;
			InitializeResultsComponent();
		}

		/// <summary>
		/// The host's reaction to a double-clicked row: the item itemid of project projid.
		/// </summary>
		protected abstract void ItemDoubleClicked(int projid, int itemid);

		/// <summary>The client instance the query runs through.</summary>
		public GUIClientInstance GCI
		{
			get { return _gci; }
		}

		/// <summary>The query shown.</summary>
		public MantisItemQueryFilter QueryFilter
		{
			get { return _queryFilter; }
			set { _queryFilter = value; }
		}

		/// <summary>What the query stands for.</summary>
		public QueryActionType QueryType
		{
			get { return _queryType; }
		}

		/// <summary>
		/// The rows shown; setting them fills the list (null shows none).
		/// </summary>
		public MantisItemExpanded[] Items
		{
			get { return _items; }
			set
			{
				_items = (value != null) ? value : new MantisItemExpanded[0];
				listViewItems.BeginUpdate();
				try
				{
					listViewItems.Items.Clear();
					foreach (MantisItemExpanded item in _items)
					{
						ListViewItem lvi = new ListViewItem(new string[] {
							item.ID.ToString(), item.Type, item.Status, item.Priority, item.Assignee, item.Milestone, item.Description,
							MantisDate.IsEmptyDate(item.LastModified) ? String.Empty : item.LastModified.ToString() });
						lvi.Tag = item;
						listViewItems.Items.Add(lvi);
					}
				}
				finally
				{
					listViewItems.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Runs the query again and shows what it finds. A failure is shown and leaves the rows as
		/// they were; without a query or client instance nothing happens.
		/// </summary>
		public void ReloadItems()
		{
			if (_gci == null || _queryFilter == null)
				return;
			Cursor old = this.Cursor;
			this.Cursor = Cursors.WaitCursor;
			try
			{
				// the range of a recent list ends when it runs, not when it was opened
				if (_queryType == QueryActionType.RecentAdds || _queryType == QueryActionType.RecentUpdates || _queryType == QueryActionType.RecentComments)
					_queryFilter.DateTo = DateTime.Now;
				Items = _gci.QueryDragnetItems(_queryFilter, false);
			}
			catch (Exception e)
			{
				_gci.ShowIssueTrackingCommandException(e, this);
			}
			finally
			{
				this.Cursor = old;
			}
		}

		/// <summary>
		/// The items of the selected rows.
		/// </summary>
		public MantisItemExpanded[] SelectedItems
		{
			get
			{
				MantisItemExpanded[] sel = new MantisItemExpanded[listViewItems.SelectedItems.Count];
				for (int i = 0; i < sel.Length; i++)
				{
					sel[i] = (MantisItemExpanded)listViewItems.SelectedItems[i].Tag;
				}
				return sel;
			}
		}

		/// <summary>
		/// Selects every row.
		/// </summary>
		public void SelectAll()
		{
			foreach (ListViewItem lvi in listViewItems.Items)
			{
				lvi.Selected = true;
			}
		}

		/// <summary>
		/// Shows a check box on each row (picking items for a commit); ItemCheckedChanged
		/// reports the changes.
		/// </summary>
		public bool CheckBoxes
		{
			get { return listViewItems.CheckBoxes; }
			set { listViewItems.CheckBoxes = value; }
		}

		/// <summary>
		/// Checks or unchecks every row.
		/// </summary>
		public void SetAllChecked(bool bChecked)
		{
			foreach (ListViewItem lvi in listViewItems.Items)
			{
				lvi.Checked = bChecked;
			}
		}

		/// <summary>
		/// Raised when a row's check box changed (only with CheckBoxes).
		/// </summary>
		public delegate void ItemCheckedChangedHandler(MantisItemExpanded item, bool bChecked);
		public event ItemCheckedChangedHandler ItemCheckedChanged;

		private void listViewItems_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			MantisItemExpanded item = e.Item.Tag as MantisItemExpanded;
			if (item != null && ItemCheckedChanged != null)
			{
				ItemCheckedChanged(item, e.Item.Checked);
			}
		}

		/// <summary>
		/// The layout to keep: the column widths ("50,80,...").
		/// </summary>
		public string GetSettingString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (ColumnHeader col in listViewItems.Columns)
			{
				if (sb.Length > 0)
					sb.Append(',');
				sb.Append(col.Width);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Applies column widths from GetSettingString; entries that are not positive numbers are
		/// skipped.
		/// </summary>
		public void SetSettingString(string strSettings)
		{
			if (String.IsNullOrEmpty(strSettings))
				return;
			string[] widths = strSettings.Split(',');
			for (int i = 0; i < widths.Length && i < listViewItems.Columns.Count; i++)
			{
				int nWidth;
				if (Int32.TryParse(widths[i], out nWidth) && nWidth > 0)
				{
					listViewItems.Columns[i].Width = nWidth;
				}
			}
		}

		/// <summary>
		/// The column widths kept under the control's name are applied once it is shown.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			SetSettingString(VaultClientOperationsLib.LocalSettings.GetString(this.Name));
		}

		private void listViewItems_DoubleClick(object sender, EventArgs e)
		{
			if (listViewItems.SelectedItems.Count == 1)
			{
				MantisItemExpanded item = (MantisItemExpanded)listViewItems.SelectedItems[0].Tag;
				ItemDoubleClicked(item.ProjectID, item.ID);
			}
		}

		private void InitializeResultsComponent()
		{
			this.listViewItems = new ListView();
			this.SuspendLayout();
			for (int i = 0; i < _columnNames.Length; i++)
			{
				ColumnHeader col = new ColumnHeader();
				col.Text = _columnNames[i];
				col.Width = _columnWidths[i];
				this.listViewItems.Columns.Add(col);
			}
			this.listViewItems.Dock = DockStyle.Fill;
			this.listViewItems.FullRowSelect = true;
			this.listViewItems.HideSelection = false;
			this.listViewItems.Name = "listViewItems";
			this.listViewItems.View = View.Details;
			this.listViewItems.DoubleClick += new EventHandler(this.listViewItems_DoubleClick);
			this.listViewItems.ItemChecked += new ItemCheckedEventHandler(this.listViewItems_ItemChecked);
			this.Controls.Add(this.listViewItems);
			this.Name = "QueryResults";
			this.Size = new Size(600, 400);
			this.ResumeLayout(false);
		}
	}
}
