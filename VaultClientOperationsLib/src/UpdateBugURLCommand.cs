using System;
using System.Collections.Generic;

using MantisLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a commit tells the work item tracker afterwards (ClientInstance.UpdateBugTracking):
	/// the committed items, the comment, the repository revision the commit made, and either
	/// the work items picked in the commit dialog (each gets the comment with the change set)
	/// or bug IDs typed in it (each gets the comment when AddComment, and is resolved when
	/// MarkFixed).
	/// </summary>
	public class UpdateBugURLCommand
	{
		private ChangeSetItemColl _items;
		private List<MantisItem> _workItems;
		private int[] _nBugIDs;
		private bool _bMarkFixed;
		private bool _bAddComment;
		private string _strComment;
		private long _nRevision;

		/// <summary>
		/// An update that adds strComment, with the change set of items (committed at revision
		/// nRevision), to each of workItems.
		/// </summary>
		public UpdateBugURLCommand( ChangeSetItemColl items, List<MantisItem> workItems, string strComment, long nRevision )
			: this( items, strComment, nRevision )
		{
			_workItems = ( workItems != null ) ? workItems : new List<MantisItem>();
			_nBugIDs = new int[0];
			_bAddComment = true;
		}

		/// <summary>
		/// An update of the bugs nBugIDs: with bAddComment each gets strComment with the change
		/// set of items (committed at revision nRevision); with bMarkFixed each is resolved.
		/// </summary>
		public UpdateBugURLCommand( ChangeSetItemColl items, int[] nBugIDs, bool bMarkFixed, bool bAddComment, string strComment, long nRevision )
			: this( items, strComment, nRevision )
		{
			_workItems = null;
			_nBugIDs = ( nBugIDs != null ) ? nBugIDs : new int[0];
			_bMarkFixed = bMarkFixed;
			_bAddComment = bAddComment;
		}

		private UpdateBugURLCommand( ChangeSetItemColl items, string strComment, long nRevision )
		{
			_items = ( items != null ) ? items : new ChangeSetItemColl();
			_strComment = ( strComment != null ) ? strComment : string.Empty;
			_nRevision = nRevision;
		}

		/// <summary>The committed items.</summary>
		public ChangeSetItemColl Items
		{
			get { return _items; }
		}

		/// <summary>The work items picked in the commit dialog; null for an update by bug IDs.</summary>
		public List<MantisItem> WorkItems
		{
			get { return _workItems; }
		}

		/// <summary>The bug IDs to update (empty for an update of work items).</summary>
		public int[] BugIDs
		{
			get { return _nBugIDs; }
		}

		/// <summary>Whether the bugs are resolved.</summary>
		public bool MarkFixed
		{
			get { return _bMarkFixed; }
		}

		/// <summary>Whether the comment is added to the bugs.</summary>
		public bool AddComment
		{
			get { return _bAddComment; }
		}

		/// <summary>The commit's comment.</summary>
		public string Comment
		{
			get { return _strComment; }
		}

		/// <summary>The repository revision (transaction) the commit made.</summary>
		public long Revision
		{
			get { return _nRevision; }
		}
	}
}
