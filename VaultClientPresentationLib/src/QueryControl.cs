using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using MantisLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Work item query editor: keywords and, for status, type, priority, assignee, category,
	/// milestone and platform, either "any" or a list of checked values (the project's choice
	/// lists from GUIClientInstance.DragnetCache). Running and saving are up to the host
	/// (RunQuery, SaveQuery).
	/// </summary>
	public abstract class QueryControl : UserControl
	{
		/// <summary>
		/// Raised when a criterion is switched between "any" and a list, which changes the layout.
		/// </summary>
		public delegate void NotifyGroupBoxChanged();
		public event NotifyGroupBoxChanged GroupBoxChanged;
		public event NotifyDragnetQueryChanged QueryChanged;

		/// <summary>
		/// One criterion: its group box, the "any" check box and the list of values.
		/// </summary>
		private class Criterion
		{
			public string Key;
			public GroupBox Group;
			public CheckBox Any;
			public CheckedListBox List;
		}

		private const int LIST_HEIGHT = 94;
		private const int KEYWORD_AREAS_ALL = 15;

		private int _nProjectID = 0;
		private FormMode _mode = FormMode.Add;
		private GUIClientInstance _gci = null;
		private MantisItemQueryFilter _loadedFilter = null;
		private bool _bLoading = false;

		private FlowLayoutPanel panelCriteria;
		private GroupBox groupBoxKeywords;
		private TextBox textBoxKeywords;
		private CheckBox checkBoxAllWords;
		private Button buttonRunQuery;
		private Button buttonSave;
		private Dictionary<string, Criterion> _criteria = new Dictionary<string, Criterion>();

		protected QueryControl()
		{
			InitializeQueryComponent();
		}

		protected QueryControl(int pid, FormMode mode) : this()
		{
			_nProjectID = pid;
			_mode = mode;
		}

		#region Public members
		/// <summary>
		/// The project the query is limited to (0: all).
		/// </summary>
		public int ProjectID
		{
			get { return _nProjectID; }
		}

		/// <summary>
		/// Runs qf; the host shows the results. Returns the status (0: done).
		/// </summary>
		public abstract int RunQuery(MantisItemQueryFilter qf, bool bSendDetails);

		/// <summary>
		/// Saves the query on screen. Returns the status (0: done).
		/// </summary>
		public abstract int SaveQuery();

		/// <summary>
		/// Loads the choice lists of the project pid through gci (a null gci or a failed load
		/// leaves the lists empty; a filter then still shows its own values) and applies the
		/// layout stored under the control's name.
		/// </summary>
		public void Init(int pid, GUIClientInstance gci)
		{
			_nProjectID = pid;
			_gci = gci;

			MantisItemQueryFilter qf = QueryFilter;
			_bLoading = true;
			try
			{
				Hashtable table = null;
				if (gci != null && gci.LoadAndUpdateDragnetCache(pid))
				{
					table = (Hashtable)gci.DragnetCache[pid];
				}
				if (table != null)
				{
					FillList("statusvals", table["statusvals"] as MantisStatus[], delegate (MantisStatus s) { return new ComboBoxItem(s.Label, s.ID); });
					FillList("typevals", table["typevals"] as MantisItemType[], delegate (MantisItemType t) { return new ComboBoxItem(t.Label, t.ID); });
					FillList("priorityvals", table["priorityvals"] as MantisPriority[], delegate (MantisPriority p) { return new ComboBoxItem(p.Label, p.ID); });
					FillList("assigneevals", table["assigneevals"] as MantisUser[], delegate (MantisUser u) { return new ComboBoxItem(u.Name, u.ID); });
					FillList("categoryvals", table["categoryvals"] as MantisCategory[], delegate (MantisCategory c) { return new ComboBoxItem(c.Label, c.ID); });
					FillList("milestonevals", table["milestonevals"] as MantisMilestone[], delegate (MantisMilestone m) { return new ComboBoxItem(m.Name, m.ID); });
					FillList("platformvals", table["platformvals"] as MantisPlatform[], delegate (MantisPlatform p) { return new ComboBoxItem(p.Label, p.ID); });
				}
			}
			finally
			{
				_bLoading = false;
			}
			SetSettingString(VaultClientOperationsLib.LocalSettings.GetString(this.Name));
			// The values checked before the lists were filled are checked again.
			if (_loadedFilter != null)
			{
				QueryFilter = qf;
			}
		}

		/// <summary>
		/// The query on screen. Criteria left at "any" are null; what the editor does not show
		/// (sorts, dates, tags, row limit, ...) comes from the filter last set. Setting it shows
		/// its values, adding those the lists lack.
		/// </summary>
		public MantisItemQueryFilter QueryFilter
		{
			get
			{
				MantisItemQueryFilter qf = new MantisItemQueryFilter();
				MantisItemQueryFilter old = _loadedFilter;
				if (old != null)
				{
					qf.Sorts = old.Sorts;
					qf.RowLimit = old.RowLimit;
					qf.DateItemAreas = old.DateItemAreas;
					qf.DateFrom = old.DateFrom;
					qf.DateTo = old.DateTo;
					qf.Version = old.Version;
					qf.CustomLabel1 = old.CustomLabel1;
					qf.CustomLabel2 = old.CustomLabel2;
					qf.ItemAccessType = old.ItemAccessType;
					qf.TimeEstimateMinFrom = old.TimeEstimateMinFrom;
					qf.TimeEstimateMinTo = old.TimeEstimateMinTo;
					qf.AnyTags = old.AnyTags;
					qf.AllTags = old.AllTags;
					qf.SearchItemsWithNoTags = old.SearchItemsWithNoTags;
					qf.Resolvers = old.Resolvers;
					qf.ResolverStrings = old.ResolverStrings;
					qf.Reporters = old.Reporters;
					qf.ReporterStrings = old.ReporterStrings;
					qf.CaseSensitiveKeywords = old.CaseSensitiveKeywords;
				}
				if (qf.Sorts == null)
				{
					qf.Sorts = new MantisItemQuerySort[] { new MantisItemQuerySort("Priority", false), new MantisItemQuerySort("Item ID", true) };
				}

				qf.ProjectLevelFilterID = _nProjectID;
				if (_nProjectID > 0)
				{
					qf.Projects = new int[] { _nProjectID };
				}

				string strKeywords = textBoxKeywords.Text.Trim();
				if (strKeywords.Length > 0)
				{
					qf.Keywords = strKeywords;
					qf.KeywordAreas = (old != null && old.KeywordAreas != 0) ? old.KeywordAreas : KEYWORD_AREAS_ALL;
					qf.AllInclusiveKeywords = checkBoxAllWords.Checked;
				}

				string[] labels;
				qf.Statuses = GetChecked("statusvals", out labels); qf.StatusStrings = labels;
				qf.Types = GetChecked("typevals", out labels); qf.TypeStrings = labels;
				qf.Priorities = GetChecked("priorityvals", out labels); qf.PriorityStrings = labels;
				qf.Assignees = GetChecked("assigneevals", out labels); qf.AssigneeStrings = labels;
				qf.Categories = GetChecked("categoryvals", out labels); qf.CategoryStrings = labels;
				qf.Milestones = GetChecked("milestonevals", out labels); qf.MilestoneStrings = labels;
				qf.Platforms = GetChecked("platformvals", out labels); qf.PlatformStrings = labels;
				return qf;
			}
			set
			{
				_loadedFilter = value;
				MantisItemQueryFilter qf = (value != null) ? value : new MantisItemQueryFilter();
				_bLoading = true;
				try
				{
					textBoxKeywords.Text = (qf.Keywords != null) ? qf.Keywords : String.Empty;
					checkBoxAllWords.Checked = qf.AllInclusiveKeywords;
					SetChecked("statusvals", qf.Statuses, qf.StatusStrings);
					SetChecked("typevals", qf.Types, qf.TypeStrings);
					SetChecked("priorityvals", qf.Priorities, qf.PriorityStrings);
					SetChecked("assigneevals", qf.Assignees, qf.AssigneeStrings);
					SetChecked("categoryvals", qf.Categories, qf.CategoryStrings);
					SetChecked("milestonevals", qf.Milestones, qf.MilestoneStrings);
					SetChecked("platformvals", qf.Platforms, qf.PlatformStrings);
				}
				finally
				{
					_bLoading = false;
				}
				OnGroupBoxChanged();
			}
		}

		/// <summary>
		/// The layout to keep for the next editor: the criteria shown as lists ("statusvals,typevals").
		/// </summary>
		public string GetSettingString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Criterion c in _criteria.Values)
			{
				if (!c.Any.Checked)
				{
					if (sb.Length > 0)
						sb.Append(',');
					sb.Append(c.Key);
				}
			}
			return sb.ToString();
		}

		/// <summary>
		/// Applies a layout from GetSettingString to a new query (an edited one shows its own).
		/// </summary>
		public void SetSettingString(string strSettings)
		{
			if (_mode == FormMode.Edit || _loadedFilter != null || String.IsNullOrEmpty(strSettings))
				return;
			List<string> shown = new List<string>(strSettings.Split(','));
			foreach (Criterion c in _criteria.Values)
			{
				c.Any.Checked = !shown.Contains(c.Key);
			}
		}
		#endregion

		#region Private methods
		private void FillList<T>(string strKey, T[] values, Converter<T, ComboBoxItem> toItem)
		{
			CheckedListBox list = _criteria[strKey].List;
			list.Items.Clear();
			if (values == null)
				return;
			foreach (T v in values)
			{
				list.Items.Add(toItem(v));
			}
		}

		/// <summary>
		/// The checked IDs and labels of a criterion; null for "any" or when nothing is checked.
		/// </summary>
		private int[] GetChecked(string strKey, out string[] labels)
		{
			labels = null;
			Criterion c = _criteria[strKey];
			if (c.Any.Checked || c.List.CheckedItems.Count == 0)
				return null;

			int[] ids = new int[c.List.CheckedItems.Count];
			labels = new string[ids.Length];
			for (int i = 0; i < ids.Length; i++)
			{
				ComboBoxItem item = (ComboBoxItem)c.List.CheckedItems[i];
				ids[i] = (int)item.Tag;
				labels[i] = item.Text;
			}
			return ids;
		}

		private void SetChecked(string strKey, int[] ids, string[] labels)
		{
			Criterion c = _criteria[strKey];
			for (int i = 0; i < c.List.Items.Count; i++)
			{
				c.List.SetItemChecked(i, false);
			}
			bool bAny = (ids == null || ids.Length == 0);
			c.Any.Checked = bAny;
			if (bAny)
				return;

			for (int n = 0; n < ids.Length; n++)
			{
				int index = IndexOf(c.List, ids[n]);
				if (index < 0)
				{
					// A value the project's lists lack (not loaded, or removed since) keeps the
					// label the filter was saved with.
					string strLabel = (labels != null && n < labels.Length && labels[n] != null) ? labels[n] : ids[n].ToString();
					index = c.List.Items.Add(new ComboBoxItem(strLabel, ids[n]));
				}
				c.List.SetItemChecked(index, true);
			}
		}

		private static int IndexOf(CheckedListBox list, int nID)
		{
			for (int i = 0; i < list.Items.Count; i++)
			{
				ComboBoxItem item = list.Items[i] as ComboBoxItem;
				if (item != null && object.Equals(item.Tag, nID))
					return i;
			}
			return -1;
		}

		private void OnQueryChanged()
		{
			if (!_bLoading && QueryChanged != null)
			{
				QueryChanged();
			}
		}

		private void OnGroupBoxChanged()
		{
			if (GroupBoxChanged != null)
			{
				GroupBoxChanged();
			}
		}

		private void any_CheckedChanged(object sender, EventArgs e)
		{
			Criterion c = (Criterion)((CheckBox)sender).Tag;
			c.List.Visible = !c.Any.Checked;
			c.Group.Height = c.Any.Checked ? 44 : 44 + LIST_HEIGHT;
			if (!_bLoading)
			{
				OnGroupBoxChanged();
				OnQueryChanged();
			}
		}

		private void buttonRunQuery_Click(object sender, EventArgs e)
		{
			RunQuery(QueryFilter, false);
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			SaveQuery();
		}

		private void AddCriterion(string strKey, string strTitle)
		{
			Criterion c = new Criterion();
			c.Key = strKey;
			c.Group = new GroupBox();
			c.Group.Text = strTitle;
			c.Group.Size = new Size(220, 44);
			c.Any = new CheckBox();
			c.Any.Text = "Any " + strTitle.ToLower();
			c.Any.Location = new Point(8, 18);
			c.Any.AutoSize = true;
			c.Any.Checked = true;
			c.Any.Tag = c;
			c.Any.CheckedChanged += new EventHandler(any_CheckedChanged);
			c.List = new CheckedListBox();
			c.List.CheckOnClick = true;
			c.List.IntegralHeight = false;
			c.List.Location = new Point(8, 40);
			c.List.Size = new Size(204, LIST_HEIGHT - 6);
			c.List.Visible = false;
			c.List.ItemCheck += delegate (object sender, ItemCheckEventArgs e) { OnQueryChanged(); };
			c.Group.Controls.Add(c.Any);
			c.Group.Controls.Add(c.List);
			_criteria.Add(strKey, c);
			panelCriteria.Controls.Add(c.Group);
		}

		private void InitializeQueryComponent()
		{
			this.panelCriteria = new FlowLayoutPanel();
			this.groupBoxKeywords = new GroupBox();
			this.textBoxKeywords = new TextBox();
			this.checkBoxAllWords = new CheckBox();
			this.buttonRunQuery = new Button();
			this.buttonSave = new Button();
			this.SuspendLayout();
			// 
			// groupBoxKeywords
			// 
			this.groupBoxKeywords.Text = "Keywords";
			this.groupBoxKeywords.Size = new Size(452, 70);
			this.textBoxKeywords.Location = new Point(8, 18);
			this.textBoxKeywords.Size = new Size(436, 20);
			this.textBoxKeywords.Name = "textBoxKeywords";
			this.textBoxKeywords.TextChanged += delegate (object sender, EventArgs e) { OnQueryChanged(); };
			this.checkBoxAllWords.Location = new Point(8, 44);
			this.checkBoxAllWords.AutoSize = true;
			this.checkBoxAllWords.Text = "Match all words";
			this.checkBoxAllWords.Name = "checkBoxAllWords";
			this.checkBoxAllWords.CheckedChanged += delegate (object sender, EventArgs e) { OnQueryChanged(); };
			this.groupBoxKeywords.Controls.Add(this.textBoxKeywords);
			this.groupBoxKeywords.Controls.Add(this.checkBoxAllWords);
			// 
			// panelCriteria
			// 
			this.panelCriteria.AutoScroll = true;
			this.panelCriteria.Dock = DockStyle.Fill;
			this.panelCriteria.Name = "panelCriteria";
			this.panelCriteria.Controls.Add(this.groupBoxKeywords);
			this.panelCriteria.SetFlowBreak(this.groupBoxKeywords, true);
			AddCriterion("statusvals", "Status");
			AddCriterion("typevals", "Type");
			AddCriterion("priorityvals", "Priority");
			AddCriterion("assigneevals", "Assignee");
			AddCriterion("categoryvals", "Category");
			AddCriterion("milestonevals", "Milestone");
			AddCriterion("platformvals", "Platform");
			// 
			// buttons
			// 
			Panel panelButtons = new Panel();
			panelButtons.Dock = DockStyle.Bottom;
			panelButtons.Height = 36;
			this.buttonRunQuery.Text = "Run Query";
			this.buttonRunQuery.Name = "buttonRunQuery";
			this.buttonRunQuery.Location = new Point(8, 6);
			this.buttonRunQuery.Size = new Size(88, 23);
			this.buttonRunQuery.Click += new EventHandler(this.buttonRunQuery_Click);
			this.buttonSave.Text = "Save";
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Location = new Point(104, 6);
			this.buttonSave.Size = new Size(88, 23);
			this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
			panelButtons.Controls.Add(this.buttonRunQuery);
			panelButtons.Controls.Add(this.buttonSave);
			// 
			// QueryControl
			// 
			this.Controls.Add(this.panelCriteria);
			this.Controls.Add(panelButtons);
			this.Name = "QueryControl";
			this.Size = new Size(480, 520);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
