using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using MantisLib;
using VaultClientOperationsLib;
using VaultClientPresentationLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// The check in (or commit) dialog of the edition with work item tracking: in place of the
	/// bug IDs it holds the work item browser, in which the user picks the work items the commit
	/// updates. The change set comment names those items; the comment as typed goes to the items.
	/// </summary>
	internal class FormCheckInCommitPro : FormCheckInCommit
	{
		private const string WORK_ITEMS_PREFIX = "Work items: ";

		private BrowseForFotressItems browseForFortressItems;

		public FormCheckInCommitPro(CommitTitleStyle style)
			: base(style)
		{
			InitWorkItems();
		}

		public FormCheckInCommitPro(ChangeSetItemColl csis, CommitTitleStyle style)
			: base(csis, style)
		{
			InitWorkItems();
		}

		public FormCheckInCommitPro(SolutionNodeSelection selection, ICheckInFilter filter, CommitTitleStyle style)
			: base(selection, filter, style)
		{
			InitWorkItems();
		}

		/// <summary>
		/// Puts the work item browser where the bug tracking entries were.
		/// </summary>
		private void InitWorkItems()
		{
			this.SuspendLayout();
			this.browseForFortressItems = new BrowseForFotressItems(this, Vault.Instance.GCI, true);
			this.browseForFortressItems.Dock = DockStyle.Fill;
			this.browseForFortressItems.Name = "browseForFortressItems";
			int nGrow = 320 - this.panelBugTracking.Height;
			this.panelBugTracking.Controls.Clear();
			this.panelBugTracking.Controls.Add(this.browseForFortressItems);
			this.panelBugTracking.Height = 320;
			this.ClientSize = new System.Drawing.Size(this.ClientSize.Width + 200, this.ClientSize.Height + nGrow);
			this.Name = "FormCheckInCommitPro";
			this.ResumeLayout(true);

			// A pending comment kept from a cancelled dialog ends with the IDs of the items chosen
			// then; the items are chosen afresh, so that line goes.
			string strComment = this.textBoxComment.Text;
			int nLine = strComment.LastIndexOf(WORK_ITEMS_PREFIX, StringComparison.Ordinal);
			if (nLine == 0 || (nLine > 0 && strComment[nLine - 1] == '\n'))
				this.textBoxComment.Text = strComment.Substring(0, nLine).TrimEnd();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (Vault.Instance.GCI.CheckDragnetConnection(this, false) && browseForFortressItems.GetProjectCount() == 0)
			{
				browseForFortressItems.LoadFortressTree();
			}
		}

		/// <summary>
		/// The comment as the user typed it, which the chosen work items get.
		/// </summary>
		public string RawComment
		{
			get { return base.ChangesetComment; }
		}

		/// <summary>
		/// The comment the change set is committed with: the typed comment followed by the IDs of
		/// the chosen work items.
		/// </summary>
		public override string ChangesetComment
		{
			get
			{
				string strComment = RawComment;
				string strIDs = BugListText;
				if (strIDs.Length == 0)
					return strComment;
				return (strComment.Length > 0 ? strComment + Environment.NewLine : string.Empty) + WORK_ITEMS_PREFIX + strIDs;
			}
		}

		/// <summary>
		/// The IDs of the chosen work items ("3, 5, 12").
		/// </summary>
		public override string BugListText
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (int nID in browseForFortressItems.GetItemsToUpdateIDs())
				{
					if (sb.Length > 0)
						sb.Append(", ");
					sb.Append(nID);
				}
				return sb.ToString();
			}
		}

		public override List<int> BugIDs
		{
			get { return new List<int>(browseForFortressItems.GetItemsToUpdateIDs()); }
		}

		/// <summary>
		/// The chosen work items, as the commit's bug tracking update takes them.
		/// </summary>
		public List<MantisItem> VaultProItems
		{
			get
			{
				List<MantisItem> ret = new List<MantisItem>();
				foreach (MantisItemExpanded ix in browseForFortressItems.ItemsToUpdate)
				{
					MantisItem mi = new MantisItem();
					mi.ID = ix.ID;
					mi.ProjectID = ix.ProjectID;
					mi.TypeID = ix.TypeID;
					mi.StatusID = ix.StatusID;
					mi.PriorityID = ix.PriorityID;
					mi.PlatformID = ix.PlatformID;
					mi.CategoryID = ix.CategoryID;
					mi.MilestoneID = ix.MilestoneID;
					mi.AssigneeID = ix.AssigneeID;
					mi.ResolverID = ix.ResolverID;
					mi.ReporterID = ix.ReporterID;
					mi.ItemAccessType = ix.ItemAccessType;
					mi.Description = ix.Description;
					mi.Details = ix.Details;
					mi.Html = ix.Html;
					mi.Version = ix.Version;
					mi.Custom1 = ix.Custom1;
					mi.Custom2 = ix.Custom2;
					mi.DueDate = ix.DueDate;
					mi.Tags = ix.Tags;
					ret.Add(mi);
				}
				return ret;
			}
		}
	}
}
