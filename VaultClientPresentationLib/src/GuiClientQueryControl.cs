/*
 * Edits a saved query inside a tabbed GUI client: the constructor keeps the saved query, tab
 * manager, client instance and tree node, and in Edit mode loads the saved filter. Running a query
 * opens its results in a new tab. Saving a new query prompts for a name and creates it once, then
 * switches to Edit so later saves modify it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MantisLib;


namespace VaultClientPresentationLib
{
	public class GuiClientQueryControl : QueryControl
	{
		#region Public Methods
		public GuiClientQueryControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// InitializeComponent runs before the fields are set and Init is called; in New mode, or
		/// with no saved query, QueryFilter is not loaded from _sq.
		/// </summary>
		public GuiClientQueryControl(SavedQuery sq, int pid,
			FormMode mode, TabManager tabMgr,GUIClientInstance gci, FortressTreeNode node,IWin32Window owner) : base(pid, mode)
		{
			InitializeComponent();
			_sq = sq;
			_gci = gci;
			_tabMgr = tabMgr;
			_mode = mode;
			_node = node;
			Init(pid,gci);
			_dialogOwner	= owner;
			if(mode == FormMode.Edit)
				if(_sq != null)
					QueryFilter = _sq.QueryFilter;
			GroupBoxChanged += new QueryControl.NotifyGroupBoxChanged(GuiClientQueryControl_GroupBoxChanged);
		}

		private void GuiClientQueryControl_GroupBoxChanged()
		{
			
		}
		public override int RunQuery(MantisItemQueryFilter qf,bool bSendDetails)
		{
			GUIClientQueryResults cqr = new GUIClientQueryResults(_gci,qf,_tabMgr,_node,QueryActionType.None);			
			// The tab's document string is built from the node and the current time in Results
			// mode.
			_tabMgr.ShowTab("Query Results",cqr,TabDocumentString.GetDocumentString(_node,DateTime.Now.ToString(),FormMode.Results));
			return 0;
		}

		public override int SaveQuery()
		{
			_tabMgr.Save();
			return 0;
		}
		#endregion

		#region Private Members
		private SavedQuery _sq;
		private TabManager _tabMgr;
		private GUIClientInstance _gci;
		private FormMode _mode;
		private FortressTreeNode _node;
		private IWin32Window _dialogOwner;
		private IContainer components;
		#endregion

		public bool SaveQuery(ref SavedQuery query)
		{
			try
			{
				if(_mode == FormMode.New)
				{
					FormQueryControlPrompt f = new FormQueryControlPrompt(QueryPromptType.SaveQueryName);
					if(f.ShowDialog() == DialogResult.OK)
					{
						// On success the ref argument receives _sq carrying the current filter.
						if(_gci.SaveDragnetQuery(f.Input,QueryFilter,ref _sq))
						{
							query = _sq;
							query.QueryFilter = QueryFilter;
							// Switching to Edit makes later saves call ModifyDragnetQuery instead
							// of prompting for a name again.
							_mode = FormMode.Edit;
							return true;
						}
						else
							f.Dispose();
					}
					// Reached when the prompt is cancelled or the save fails.
					return false;
				}
				else
				{
					_sq.QueryFilter = QueryFilter;
					query = _sq;
					return _gci.ModifyDragnetQuery(_sq);
				}
			}
			catch(Exception x)
			{
				// Any exception is shown to the user against the dialog owner and reported as
				// false.
				_gci.ShowIssueTrackingCommandException(x,_dialogOwner);
				return false;
			}
		}

		#region Private Members

		#region Event Handlers
		private void buttonRunQuery_Click(object sender, EventArgs e)
		{
			RunQuery();
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			_tabMgr.Save();
		}
		#endregion

		#region Private Methods
		internal void RunQuery()
		{
			RunQuery(QueryFilter,false);
		}
		#endregion

		#endregion

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "GuiClientQueryControl";
			this.Size = new Size(1035, 844);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
