/*
 * Lists the client's history favorites and keeps a prose label and the buttons in step with the
 * selected one. The list holds the VaultHistoryFavorite objects themselves, and the Format handler
 * shows their names. Edit and Rename build a new favorite with the same ID and QueryType. They
 * give it a query made by GUIClientInstance.MakeFavoriteQuery and pass it to SaveFavorite, which
 * sends it to the server and relists, reselecting the favorite by ID. Delete removes the favorite
 * by ID after a Yes and relists with the first item selected. Server failures are shown, and the
 * list is reloaded anyway.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The user's history favorites: each one's query in prose, and changing its query (in the
	/// history filter dialog), renaming or deleting it. Every change is saved on the server at once.
	/// </summary>
	public class FormHistoryFavorites : FormDialogBase_Sizeable
	{
		private GUIClientInstance _gci;

		private ListBox listBoxFavorites;
		private Label labelProse;
		private Button buttonEdit;
		private Button buttonRename;
		private Button buttonDelete;
		private Button buttonClose;

		/// <summary>
		/// The favorites of gci's client.
		/// </summary>
		public FormHistoryFavorites(GUIClientInstance gci)
		{
			_gci = gci;

			listBoxFavorites = new ListBox();
			listBoxFavorites.SetBounds(12, 12, 330, 220);
			listBoxFavorites.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			listBoxFavorites.DisplayMember = "Name";
			listBoxFavorites.FormattingEnabled = true;
			listBoxFavorites.Format += new ListControlConvertEventHandler(listBoxFavorites_Format);
			listBoxFavorites.SelectedIndexChanged += new EventHandler(listBoxFavorites_SelectedIndexChanged);
			// A double click runs the Edit handler, which returns when the selection has no query.
			listBoxFavorites.DoubleClick += new EventHandler(buttonEdit_Click);

			labelProse = new Label();
			labelProse.SetBounds(12, 240, 330, 48);
			labelProse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			buttonEdit = MakeButton("&Edit...", 12, new EventHandler(buttonEdit_Click));
			buttonRename = MakeButton("&Rename...", 44, new EventHandler(buttonRename_Click));
			buttonDelete = MakeButton("&Delete", 76, new EventHandler(buttonDelete_Click));
			// Close needs no click handler; its DialogResult closes the form, and it also serves
			// as CancelButton.
			buttonClose = MakeButton("Close", 265, null);
			buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			buttonClose.DialogResult = DialogResult.Cancel;

			SuspendLayout();
			Text = "History Favorites";
			ClientSize = new Size(440, 300);
			MinimumSize = new Size(360, 240);
			CancelButton = buttonClose;
			Controls.AddRange(new Control[] { listBoxFavorites, labelProse, buttonEdit, buttonRename, buttonDelete, buttonClose });
			ResumeLayout(false);

			// Passing 0 selects the first favorite, unless some favorite's ID is 0, in which case
			// that one is selected.
			LoadFavorites(0);
		}

		private Button MakeButton(string strText, int nTop, EventHandler handler)
		{
			Button button = new Button();
			button.Text = strText;
			// All buttons share the right-hand column at x 353; nTop places the row.
			button.SetBounds(353, nTop, 75, 23);
			button.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			if (handler != null)
			{
				button.Click += handler;
			}
			return button;
		}

		/// <summary>
		/// Lists the client's favorites and selects the one with ID nSelectID (else the first).
		/// </summary>
		private void LoadFavorites(int nSelectID)
		{
			listBoxFavorites.BeginUpdate();
			listBoxFavorites.Items.Clear();
			foreach (VaultHistoryFavorite fav in _gci.ClientInstance.HistoryFavorites)
			{
				// Items.Add returns the new item's index, which is used to select the favorite
				// whose ID matches.
				int nIndex = listBoxFavorites.Items.Add(fav);
				if (fav.ID == nSelectID)
				{
					listBoxFavorites.SelectedIndex = nIndex;
				}
			}
			// With no match the first item is selected. An empty list keeps index -1, and every
			// button except Close ends up disabled.
			if (listBoxFavorites.SelectedIndex < 0 && listBoxFavorites.Items.Count > 0)
			{
				listBoxFavorites.SelectedIndex = 0;
			}
			listBoxFavorites.EndUpdate();
			// Called directly so the label and buttons are updated even when the selected index
			// did not change, for example on an empty list.
			listBoxFavorites_SelectedIndexChanged(this, EventArgs.Empty);
		}

		private VaultHistoryFavorite SelectedFavorite
		{
			get { return listBoxFavorites.SelectedItem as VaultHistoryFavorite; }
		}

		/// <summary>
		/// Lists each favorite by its name (a field, which DisplayMember does not reach).
		/// </summary>
		private void listBoxFavorites_Format(object sender, ListControlConvertEventArgs e)
		{
			// e.ListItem is the favorite object added in LoadFavorites.
			e.Value = ((VaultHistoryFavorite)e.ListItem).Name;
		}

		private void listBoxFavorites_SelectedIndexChanged(object sender, EventArgs e)
		{
			VaultHistoryFavorite fav = SelectedFavorite;
			// A favorite without a QueryRequest shows no prose and can only be deleted, because
			// Edit and Rename both need its query.
			labelProse.Text = (fav != null && fav.QueryRequest != null) ? HistoryQueryProseBuilder.MakeProse(fav.QueryRequest, true, fav.QueryRequest.IsFolder) : string.Empty;
			buttonEdit.Enabled = buttonRename.Enabled = (fav != null && fav.QueryRequest != null);
			buttonDelete.Enabled = (fav != null);
		}

		/// <summary>
		/// Saves fav (changed) on the server and lists the favorites again; a failure is reported.
		/// </summary>
		private void SaveFavorite(VaultHistoryFavorite fav)
		{
			try
			{
				// Receives the new object built by the caller, which carries the original
				// favorite's ID.
				_gci.ClientInstance.ModifyHistoryFavorite(fav);
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			// Runs after a failure too, so the list always shows the favorites the client instance
			// now holds.
			LoadFavorites(fav.ID);
		}

		/// <summary>
		/// The favorite's query in the history filter dialog; OK saves the changed query.
		/// </summary>
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			VaultHistoryFavorite fav = SelectedFavorite;
			if (fav == null || fav.QueryRequest == null)
			{
				return;
			}
			using (HistoryFilter dlg = new HistoryFilter(_gci, HistoryDialogMode.EditFavorite, _gci.GetHistoryFilterUsers(this)))
			{
				dlg.FavoriteName = fav.Name;
				dlg.FormData = fav.QueryRequest;
				// Only OK saves. The dialog edits FormData, the new query is made from it, and the
				// name and QueryType are kept.
				if (_gci.ShowModalDialog(dlg, this) == DialogResult.OK)
				{
					// A new object is built, so the listed favorite itself is not changed before
					// the reload.
					VaultHistoryFavorite changed = new VaultHistoryFavorite(fav.ID, fav.Name, fav.QueryType);
					changed.QueryRequest = GUIClientInstance.MakeFavoriteQuery(dlg.FormData);
					SaveFavorite(changed);
				}
			}
		}

		private void buttonRename_Click(object sender, EventArgs e)
		{
			VaultHistoryFavorite fav = SelectedFavorite;
			if (fav == null || fav.QueryRequest == null)
			{
				return;
			}
			using (FormTextInput form = new FormTextInput("Rename Favorite", "New name of the history favorite:", true))
			{
				form.Input = fav.Name;
				// Nothing is saved for an unchanged name. The != comparison is ordinal and
				// case-sensitive, so a change of case alone is saved.
				if (_gci.ShowModalDialog(form, this) == DialogResult.OK && form.Input != fav.Name)
				{
					VaultHistoryFavorite changed = new VaultHistoryFavorite(fav.ID, form.Input, fav.QueryType);
					// The existing query goes through MakeFavoriteQuery, just as Edit's dialog
					// data does.
					changed.QueryRequest = GUIClientInstance.MakeFavoriteQuery(fav.QueryRequest);
					SaveFavorite(changed);
				}
			}
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			VaultHistoryFavorite fav = SelectedFavorite;
			// The question is asked only when a favorite is selected; any answer but Yes returns.
			if (fav == null || MessageBox.Show(this, String.Format("Delete the history favorite {0}?", fav.Name), Brander.CompanyWithProductName,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			try
			{
				// The server call takes an array of IDs; this one holds only the selected
				// favorite's ID.
				_gci.ClientInstance.DeleteHistoryFavorites(new int[] { fav.ID });
			}
			catch (Exception ex)
			{
				_gci.ShowCommandException(ex, this);
			}
			// Reloads with 0, since the deleted favorite's ID no longer exists; the first favorite
			// is selected.
			LoadFavorites(0);
		}
	}
}
