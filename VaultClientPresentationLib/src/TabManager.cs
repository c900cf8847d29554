using System;
using System.Windows.Forms;
using MantisLib;
using VaultClientUILib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The pages (queries, query results) of the work item browser on its tab strip: each page
	/// has a key (TabDocumentString), and showing a key that is open selects its page again.
	/// </summary>
	public class TabManager
	{
		/// <summary>
		/// Raised when a query of the project nProjectID was saved, so the tree lists it.
		/// </summary>
		public delegate void SavedQueryRefreshNeeded(int nProjectID);
		public event SavedQueryRefreshNeeded NotifySavedQueryRefreshNeeded;
		/// <summary>Raised when result rows were checked for the commit (check-in mode).</summary>
		public event ItemIDAddNeeded NotifyItemIDRefreshNeeded;
		/// <summary>Raised when a result row was unchecked (check-in mode).</summary>
		public event ItemIDRemoveNeeded NotifyItemIDRemoved;
		/// <summary>Raised when a link to an item was clicked on a page.</summary>
		public event LinkNotationLinkClicked NotifyLinkNotationLinkClicked;
		/// <summary>Raised when a tag was clicked on a page, with the query for it.</summary>
		public event TagLinkClicked NotifyTagLinkClicked;
		/// <summary>Raised around work of a page that takes a while.</summary>
		public event SetBusyState NotifySetBusyState;
		public event SetUnBusyState NotifySetUnBusyState;

		private VsTabStrip _tabStrip;
		private GUIClientInstance _gci;
		private bool _bFromCheckinDialog;
		private IWin32Window _owner;
		/// <summary>The pages (their controls) holding changes not saved yet.</summary>
		private System.Collections.Generic.Dictionary<Control, bool> _dirty = new System.Collections.Generic.Dictionary<Control, bool>();

		public TabManager(VsTabStrip tabStrip, GUIClientInstance gci, bool bFromCheckinDialog, IWin32Window owner)
		{
			_tabStrip = tabStrip;
			_gci = gci;
			_bFromCheckinDialog = bFromCheckinDialog;
			_owner = owner;
		}

		/// <summary>The client instance the pages work through.</summary>
		public GUIClientInstance GCI
		{
			get { return _gci; }
			set { _gci = value; }
		}

		/// <summary>The tab strip holding the pages.</summary>
		public VsTabStrip TabStrip
		{
			get { return _tabStrip; }
		}

		/// <summary>
		/// Shows ctl on a page titled strTitle under the key strDocument.
		/// </summary>
		public void ShowTab(string strTitle, Control ctl, string strDocument)
		{
			ShowTab(strTitle, null, ctl, strDocument);
		}

		/// <summary>
		/// Shows ctl on a page titled strTitle (with the project's name when given) under the key
		/// strDocument. When a page with that key is open it is selected and ctl is disposed.
		/// </summary>
		public void ShowTab(string strTitle, string strProjectName, Control ctl, string strDocument)
		{
			VsTabStripItem item = FindTab(strDocument);
			if (item != null)
			{
				_tabStrip.SelectedItem = item;
				if (ctl != null && !item.Controls.Contains(ctl))
				{
					ctl.Dispose();
				}
				return;
			}

			string strText = String.IsNullOrEmpty(strProjectName) ? strTitle : string.Format("{0} ({1})", strTitle, strProjectName);
			item = new VsTabStripItem(strText);
			item.Tag = strDocument;
			if (_gci != null && _gci.Connection != null)
			{
				item.ServerOriginURL = _gci.Connection.DragnetURLBase;
			}
			ctl.Dock = DockStyle.Fill;
			QueryResults qr = ctl as QueryResults;
			if (qr != null && _bFromCheckinDialog)
			{
				qr.CheckBoxes = true;
				qr.ItemCheckedChanged += new QueryResults.ItemCheckedChangedHandler(results_ItemCheckedChanged);
			}
			if (ctl is QueryControl)
			{
				((QueryControl)ctl).QueryChanged += delegate { _dirty[ctl] = true; };
			}
			else if (ctl is AddEditItemControl2)
			{
				((AddEditItemControl2)ctl).DirtyChanged += delegate { _dirty[ctl] = ((AddEditItemControl2)ctl).IsDirty; };
			}
			item.Controls.Add(ctl);
			_tabStrip.Items.Add(item);
			_tabStrip.SelectedItem = item;
		}

		/// <summary>
		/// The open page with the key strDocument (compared without case), or null.
		/// </summary>
		public VsTabStripItem FindTab(string strDocument)
		{
			foreach (VsTabStripItem item in _tabStrip.Items)
			{
				if (String.Compare(item.Tag as string, strDocument, true) == 0)
				{
					return item;
				}
			}
			return null;
		}

		private static Control PageControl(VsTabStripItem item)
		{
			return (item != null && item.Controls.Count > 0) ? item.Controls[0] : null;
		}

		/// <summary>
		/// Opens the page of the stored item nItemID (NotifyLinkNotationLinkClicked); false when
		/// nothing opens it.
		/// </summary>
		public bool GotoItem(int nItemID)
		{
			if (NotifyLinkNotationLinkClicked == null)
				return false;
			NotifyLinkNotationLinkClicked(nItemID);
			return true;
		}

		/// <summary>
		/// Saves the query of the selected page; false when there is none or it was not saved.
		/// </summary>
		public bool Save()
		{
			return Save(_tabStrip.SelectedItem);
		}

		/// <summary>
		/// Saves the query of every page; false when one of them was not saved.
		/// </summary>
		public bool SaveAll()
		{
			bool bRet = true;
			foreach (VsTabStripItem item in _tabStrip.Items)
			{
				Control ctl = PageControl(item);
				if ((ctl is GuiClientQueryControl || ctl is AddEditItemControl2) && IsDirty(ctl) && !Save(item))
				{
					bRet = false;
				}
			}
			return bRet;
		}

		private bool Save(VsTabStripItem item)
		{
			AddEditItemControl2 ic = PageControl(item) as AddEditItemControl2;
			if (ic != null)
			{
				if (!ic.Save())
				{
					return false;
				}
				return true;
			}
			GuiClientQueryControl qc = PageControl(item) as GuiClientQueryControl;
			if (qc == null)
			{
				return false;
			}
			SavedQuery sq = null;
			if (!qc.SaveQuery(ref sq))
			{
				return false;
			}
			_dirty.Remove(qc);
			if (sq != null && !String.IsNullOrEmpty(sq.Name))
			{
				item.Text = sq.Name;
			}
			if (NotifySavedQueryRefreshNeeded != null)
			{
				NotifySavedQueryRefreshNeeded(qc.ProjectID);
			}
			return true;
		}

		/// <summary>
		/// Runs the query of the selected page again (results) or runs the query being edited.
		/// </summary>
		public void RefreshQuery()
		{
			Control ctl = PageControl(_tabStrip.SelectedItem);
			if (ctl == null)
				return;
			SetBusy(true);
			try
			{
				if (ctl is QueryResults)
				{
					// a saved query's page runs the query as it is saved now (it may have been edited since the page opened)
					GUIClientQueryResults gqr = ctl as GUIClientQueryResults;
					FortressNodeTag tag = (gqr != null && gqr.QueryType == QueryActionType.SavedQuery && gqr.Node != null) ? gqr.Node.Tag as FortressNodeTag : null;
					if (tag != null)
					{
						SavedQuery sq = null;
						try
						{
							_gci.GetDragnetSavedQuery(tag.QID, ref sq);
							if (sq != null)
							{
								gqr.QueryFilter = tag.QueryFilter = sq.QueryFilter;
							}
						}
						catch (Exception e)
						{
							// the page keeps the filter it has; the failure is shown
							_gci.ShowIssueTrackingCommandException(e, _owner);
						}
					}
					((QueryResults)ctl).ReloadItems();
				}
				else if (ctl is GuiClientQueryControl)
				{
					((GuiClientQueryControl)ctl).RunQuery();
				}
			}
			finally
			{
				SetBusy(false);
			}
		}

		private void SetBusy(bool bBusy)
		{
			if (bBusy && NotifySetBusyState != null)
			{
				NotifySetBusyState();
			}
			else if (!bBusy && NotifySetUnBusyState != null)
			{
				NotifySetUnBusyState();
			}
		}

		/// <summary>
		/// Closes the selected page.
		/// </summary>
		public void CloseTab()
		{
			VsTabStripItem item = _tabStrip.SelectedItem;
			if (item == null)
				return;
			Control ctl = PageControl(item);
			if (ctl != null)
			{
				_dirty.Remove(ctl);
			}
			_tabStrip.Items.Remove(item);
			item.Dispose();
		}

		/// <summary>Selects the next page (after the last: the first).</summary>
		public void GotoNextTab()
		{
			MoveSelection(1);
		}

		/// <summary>Selects the previous page (before the first: the last).</summary>
		public void GotoPrevTab()
		{
			MoveSelection(-1);
		}

		private bool IsDirty(Control ctl)
		{
			bool bDirty;
			return ctl != null && _dirty.TryGetValue(ctl, out bDirty) && bDirty;
		}

		/// <summary>
		/// True when the work may go on: no page holds unsaved changes, or the user saved them
		/// all (Yes) or chose to leave them (No); false on Cancel or when a save failed.
		/// </summary>
		public bool CheckForUnsavedItems()
		{
			bool bAny = false;
			foreach (VsTabStripItem item in _tabStrip.Items)
			{
				if (IsDirty(PageControl(item)))
				{
					bAny = true;
					break;
				}
			}
			if (!bAny)
			{
				return true;
			}
			switch (MessageBox.Show(_owner, "Some work item pages have changes that are not saved. Save them now?", VaultLib.Brander.CompanyWithProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
			{
				case DialogResult.Yes:
					return SaveAll();
				case DialogResult.No:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Unchecks the rows of every results page.
		/// </summary>
		public void ClearAllCheckBoxes()
		{
			foreach (VsTabStripItem item in _tabStrip.Items)
			{
				QueryResults qr = PageControl(item) as QueryResults;
				if (qr != null && qr.CheckBoxes)
				{
					qr.SetAllChecked(false);
				}
			}
		}

		/// <summary>
		/// Checks (check-in mode) or selects every row of the selected results page.
		/// </summary>
		public void SelectAllResultItems()
		{
			QueryResults qr = PageControl(_tabStrip.SelectedItem) as QueryResults;
			if (qr == null)
				return;
			if (qr.CheckBoxes)
			{
				qr.SetAllChecked(true);
			}
			else
			{
				qr.SelectAll();
			}
		}

		private void results_ItemCheckedChanged(MantisItemExpanded item, bool bChecked)
		{
			if (bChecked)
			{
				if (NotifyItemIDRefreshNeeded != null)
				{
					NotifyItemIDRefreshNeeded(new System.Collections.Generic.List<MantisItemExpanded>(new MantisItemExpanded[] { item }));
				}
			}
			else if (NotifyItemIDRemoved != null)
			{
				NotifyItemIDRemoved(item.ID);
			}
		}

		private void MoveSelection(int nStep)
		{
			int nCount = _tabStrip.Items.Count;
			if (nCount == 0)
				return;
			int nIndex = _tabStrip.SelectedIndex;
			nIndex = ((nIndex < 0 ? 0 : nIndex + nStep) + nCount) % nCount;
			_tabStrip.SelectedIndex = nIndex;
		}
	}
}
