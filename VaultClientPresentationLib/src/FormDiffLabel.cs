/*
 * Shows the labels of one repository item and hands back the one the user picks. On load,
 * QueryLabels pages the item's own and inherited labels from the client instance through a query
 * token. FillLabels then lists them, and each row's Tag keeps its VaultLabelItemX. A failed query
 * is shown to the user and leaves the list empty. OK is enabled only while exactly one row is
 * selected. OK, Enter or a double click stores that row's label in ActualLabel and closes with
 * DialogResult.OK. QueryLabels is static and needs no form instance.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lists the labels of a repository item (its own and those applied above it) and lets the user
	/// choose one (ActualLabel) to diff or archive against.
	/// </summary>
	public class FormDiffLabel : FormDialogBase
	{
		/// <summary>Labels fetched per request.</summary>
		private const long FETCH_ROWS = 1000;

		private GUIClientInstance _gci;
		private string _strRepPath;
		private long _nObjID;
		/// <summary>
		/// Stays null unless OK ran with one row selected, so a cancelled or closed dialog returns
		/// null.
		/// </summary>
		private VaultLabelItemX _actualLabel = null;

		private Label labelPath;
		private ListView listViewLabels;
		private Button buttonOK;
		private Button buttonCancel;

		public FormDiffLabel(GUIClientInstance gci, string strRepPath, long nObjID)
		{
			_gci = gci;
			_strRepPath = strRepPath;
			_nObjID = nObjID;

			labelPath = new Label();
			labelPath.Text = "Labels of " + strRepPath + ":";
			labelPath.SetBounds(12, 9, 500, 18);
			labelPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;

			listViewLabels = new ListView();
			listViewLabels.View = View.Details;
			listViewLabels.FullRowSelect = true;
			// Single selection keeps SelectedItems at one row at most, which the OK handler relies
			// on.
			listViewLabels.MultiSelect = false;
			listViewLabels.HideSelection = false;
			listViewLabels.SetBounds(12, 30, 500, 260);
			listViewLabels.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewLabels.Columns.Add("Label", 150, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("Date", 120, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("User", 80, HorizontalAlignment.Left);
			listViewLabels.Columns.Add("Path", 150, HorizontalAlignment.Left);
			listViewLabels.SelectedIndexChanged += new EventHandler(listViewLabels_SelectedIndexChanged);
			listViewLabels.DoubleClick += new EventHandler(listViewLabels_DoubleClick);

			buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.SetBounds(356, 300, 75, 23);
			buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonOK.Click += new EventHandler(buttonOK_Click);

			buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			// Cancel closes through DialogResult alone and never sets ActualLabel.
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(437, 300, 75, 23);
			buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			Text = "Choose Label";
			ClientSize = new Size(524, 335);
			MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			// Enter goes to buttonOK_Click, which does nothing unless exactly one row is selected.
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { labelPath, listViewLabels, buttonOK, buttonCancel });
			Load += new EventHandler(FormDiffLabel_Load);
		}

		/// <summary>The label chosen on OK; null when none was.</summary>
		public VaultLabelItemX ActualLabel
		{
			get { return _actualLabel; }
		}

		private void FormDiffLabel_Load(object sender, EventArgs e)
		{
			try
			{
				FillLabels(QueryLabels(_gci.ClientInstance, _strRepPath, _nObjID));
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			// Runs after the try so the OK button starts disabled even when the query failed and
			// the list is empty.
			listViewLabels_SelectedIndexChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The labels of the item strRepPath (nObjID), its own and inherited ones, fetched
		/// FETCH_ROWS at a time; the query is closed in any case.
		/// </summary>
		internal static ArrayList QueryLabels(ClientInstance ci, string strRepPath, long nObjID)
		{
			ArrayList labels = new ArrayList();
			long nRows, nRowsRecursive;
			string strToken;
			// Returns the row count nRows and the token that names this query for the page
			// requests. EndLabelQuery must release the token. nRowsRecursive is not used here.
			ci.BeginLabelQuery(strRepPath, nObjID, false, true, -1, out nRows, out nRowsRecursive, out strToken);
			try
			{
				for (long nBegin = 0; nBegin < nRows; nBegin += FETCH_ROWS)
				{
					VaultLabelItemX[] items;
					// Each request asks for an inclusive index range. With FETCH_ROWS 1000 and
					// nRows 2500 the pages are 0-999, 1000-1999 and 2000-2499; the last end is cut
					// by Math.Min.
					ci.GetLabelQueryItems_Main(strToken, nBegin, Math.Min(nRows, nBegin + FETCH_ROWS) - 1, out items);
					// An empty page stops the paging even when nRows promised more rows.
					if (items.Length == 0)
					{
						break;
					}
					labels.AddRange(items);
				}
			}
			finally
			{
				// Releases the token even when a page request throws; the exception then reaches
				// the caller, here the Load handler.
				ci.EndLabelQuery(strToken);
			}
			return labels;
		}

		private void FillLabels(ArrayList labels)
		{
			listViewLabels.BeginUpdate();
			listViewLabels.Items.Clear();
			foreach (VaultLabelItemX label in labels)
			{
				// The date column stays empty when LabelDate is null. The Tag keeps the whole
				// label object for buttonOK_Click.
				ListViewItem item = new ListViewItem(new string[] {
					label.Label,
					(label.LabelDate != null) ? label.LabelDate.ToString() : string.Empty,
					label.UserLogin,
					label.LabelPath });
				item.Tag = label;
				listViewLabels.Items.Add(item);
			}
			listViewLabels.EndUpdate();
		}

		private void listViewLabels_SelectedIndexChanged(object sender, EventArgs e)
		{
			buttonOK.Enabled = listViewLabels.SelectedItems.Count == 1;
		}

		private void listViewLabels_DoubleClick(object sender, EventArgs e)
		{
			// Double click takes the OK path, so it obeys the same single-selection check.
			buttonOK_Click(sender, e);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			// Guards Enter or a double click that arrives with no single row selected.
			if (listViewLabels.SelectedItems.Count != 1)
			{
				return;
			}
			_actualLabel = (VaultLabelItemX)listViewLabels.SelectedItems[0].Tag;
			DialogResult = DialogResult.OK;
			Close();
		}
	}
}
