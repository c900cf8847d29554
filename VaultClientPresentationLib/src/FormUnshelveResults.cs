/*
 * Builds a sizeable dialog entirely in code, with a three-column details list and one Close
 * button, and fills the list from an input Hashtable. The constructor lays out the controls, reads
 * the shelveset name and the result array from the table, and sorts a copy of the results with the
 * nested comparer before adding one row per result.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Lists what an unshelve did to each item; problems are listed first, in red.
	/// </summary>
	public class FormUnshelveResults : FormDialogBase_Sizeable
	{
		/// <summary>The keys of the input table.</summary>
		public enum Properties
		{
			/// <summary>The results (UnshelveResult[]).</summary>
			Results,
			/// <summary>The shelveset's name (string).</summary>
			ShelvesetName
		}

		private ListView listViewResults;
		private Button buttonClose;

		/// <summary>
		/// The list of the results in inputParams.
		/// </summary>
		public FormUnshelveResults(Hashtable inputParams)
		{
			listViewResults = new ListView();
			buttonClose = new Button();
			SuspendLayout();
			listViewResults.SetBounds(12, 12, 560, 300);
			listViewResults.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listViewResults.View = View.Details;
			listViewResults.FullRowSelect = true;
			listViewResults.Columns.Add("Item", 180, HorizontalAlignment.Left);
			listViewResults.Columns.Add("Result", 220, HorizontalAlignment.Left);
			listViewResults.Columns.Add("Local path", 160, HorizontalAlignment.Left);
			buttonClose.SetBounds(497, 322, 75, 23);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.Text = "Close";
			buttonClose.DialogResult = DialogResult.OK;
			// Close is both the accept and the cancel button, so Enter and Esc both end the dialog
			// with DialogResult.OK.
			AcceptButton = CancelButton = buttonClose;
			ClientSize = new Size(584, 357);
			Controls.AddRange(new Control[] { listViewResults, buttonClose });
			ResumeLayout(false);

			// A null table, a missing entry or a non-string value all give null, and the title
			// then has no suffix.
			string strName = (inputParams != null) ? inputParams[Properties.ShelvesetName] as string : null;
			Text = "Unshelve Results" + (string.IsNullOrEmpty(strName) ? string.Empty : ": " + strName);
			UnshelveResult[] arResults = (inputParams != null) ? inputParams[Properties.Results] as UnshelveResult[] : null;
			if (arResults != null)
			{
				// The results are sorted in a copy, so the caller's array keeps its original
				// order.
				ArrayList sorted = new ArrayList(arResults);
				sorted.Sort(new ErrorsFirst());
				foreach (UnshelveResult r in sorted)
				{
					ListViewItem item = new ListViewItem(new string[] { r.Name, r.Message, r.LocalPath });
					if (r.IsError)
					{
						item.ForeColor = Color.Red;
					}
					listViewResults.Items.Add(item);
				}
			}
		}

		private class ErrorsFirst : IComparer
		{
			public int Compare(object x, object y)
			{
				UnshelveResult a = (UnshelveResult)x;
				UnshelveResult b = (UnshelveResult)y;
				if (a.IsError != b.IsError)
				{
					return a.IsError ? -1 : 1;
				}
				// Names compare ordinally and ignore case, so "b" and "B" tie. ArrayList.Sort is
				// not stable, so tied rows may appear in either order.
				return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
			}
		}
	}
}
