using System;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// The main window's history commands: History (the history filter dialog, then the history
	/// explorer window), running a history favorite and editing the favorites.
	/// </summary>
	public partial class GUIClientInstance
	{
		/// <summary>
		/// QueryType of the favorites this client saves: queries of items (not of versions).
		/// </summary>
		private const byte HistoryFavoriteItemQuery = 0;

		#region main window commands

		/// <summary>
		/// History of the selected item: the history filter dialog (unless the options turn it off
		/// for files or folders and Shift is not down), then the results in a history explorer window.
		/// </summary>
		public void History(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			VaultHistoryQueryRequest hqr = MakeHistoryQuery(selection);
			if (hqr == null)
			{
				return;
			}
			hqr.Recursive = hqr.IsFolder && _clientInstance.UserOptions.GetBool("QueryRecursively");

			UserOptions opts = _clientInstance.UserOptions;
			string strShowKey = hqr.IsFolder ? "ShowHistoryFilterFolder" : "ShowHistoryFilterFile";
			if (!opts.HasOption(strShowKey))
			{
				// an option never set shows the dialog (its check box reads the option)
				opts.SetBool(strShowKey, true);
			}
			if (opts.GetBool(strShowKey) || ParentWindowReportsShiftKeyIsDown())
			{
				hqr = ShowHistoryFilter(hqr, null);
			}
			if (hqr != null)
			{
				ShowHistoryExplorer(hqr);
			}
		}

		/// <summary>
		/// Runs the history favorite hf (its filters and sort order) on the selected item and shows
		/// the results in a history explorer window.
		/// </summary>
		public void HistoryFavoriteQuery(RepositoryExplorer.RepositoryExplorerSelection selection, VaultHistoryFavorite hf)
		{
			VaultHistoryQueryRequest target = MakeHistoryQuery(selection);
			if (target == null || hf == null || hf.QueryRequest == null)
			{
				return;
			}
			VaultHistoryQueryRequest hqr = CopyHistoryQuery(hf.QueryRequest);
			hqr.RepID = target.RepID;
			hqr.TopID = target.TopID;
			hqr.TopName = target.TopName;
			hqr.IsFolder = target.IsFolder;
			hqr.Recursive = target.IsFolder && hf.QueryRequest.Recursive;
			if (!target.IsFolder)
			{
				// name filters apply to the items of a folder only
				hqr.SubstringType = VaultEnums.FilterRestrictions.ANY;
				hqr.Substrings = null;
			}
			ShowHistoryExplorer(hqr);
		}

		/// <summary>
		/// Edits the list of history favorites (change the query, rename, delete).
		/// </summary>
		public void EditHistoryFavorites()
		{
			if (_clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return;
			}
			using (FormHistoryFavorites form = new FormHistoryFavorites(this))
			{
				ShowModalDialog(form);
			}
		}

		#endregion

		#region the query

		/// <summary>
		/// The history filter dialog over owner (the dialog owner when null), filled from hqr.
		/// Returns the query to run, or null when the user cancels or asks for the favorites list
		/// (which is then shown). Add to Favorites saves the query as a favorite and runs it.
		/// </summary>
		internal VaultHistoryQueryRequest ShowHistoryFilter(VaultHistoryQueryRequest hqr, IWin32Window owner)
		{
			using (HistoryFilter dlg = new HistoryFilter(this, HistoryDialogMode.HistoryQuery, GetHistoryFilterUsers(owner)))
			{
				dlg.FormData = hqr;
				DialogResult result = ShowModalDialog(dlg, owner);
				if (result == DialogResult.Retry)
				{
					EditHistoryFavorites();
					return null;
				}
				if (result != DialogResult.OK)
				{
					return null;
				}
				VaultHistoryQueryRequest ret = dlg.FormData;
				if (dlg.Mode == HistoryDialogMode.AddFavorite)
				{
					VaultHistoryFavorite fav = new VaultHistoryFavorite(0, dlg.FavoriteName, HistoryFavoriteItemQuery);
					fav.QueryRequest = MakeFavoriteQuery(ret);
					try
					{
						_clientInstance.AddHistoryFavorite(fav);
					}
					catch (Exception e)
					{
						ShowCommandException(e, owner);
					}
				}
				return ret;
			}
		}

		/// <summary>
		/// The server's users for the history filter's user list (logins with the IDs the server
		/// filters by); null, after reporting why over owner, when the server does not list them.
		/// </summary>
		internal VaultUser[] GetHistoryFilterUsers(IWin32Window owner)
		{
			try
			{
				return _clientInstance.GetUserList();
			}
			catch (Exception e)
			{
				ShowCommandException(e, owner);
				return null;
			}
		}

		/// <summary>
		/// Runs hqr on the server (begin, read the rows in pieces of the option HistoryFetchRows,
		/// end) and returns its rows, at most the option HistoryMaxRows. Throws
		/// VaultClientException when the server refuses the query.
		/// </summary>
		internal VaultHistoryItem[] RunHistoryQuery(VaultHistoryQueryRequest hqr)
		{
			VaultConnection conn = _clientInstance.Connection;
			int nRows = 0;
			int nFetch = _clientInstance.UserOptions.GetInt("HistoryFetchRows");
			string strToken = null;
			CheckHistoryStatus(conn.BeginHistoryQuery(MakeServerQuery(hqr), _clientInstance.UserOptions.GetInt("HistoryMaxRows"), ref nRows, ref strToken), "BeginHistoryQuery");
			try
			{
				VaultHistoryItem[] items = new VaultHistoryItem[nRows];
				for (int nStart = 0; nStart < nRows; nStart += nFetch)
				{
					VaultHistoryItem[] part = null;
					CheckHistoryStatus(conn.GetHistoryQueryItems(strToken, nStart, Math.Min(nStart + nFetch, nRows) - 1, ref part), "GetHistoryQueryItems");
					part.CopyTo(items, nStart);
				}
				return items;
			}
			finally
			{
				conn.EndHistoryQuery(strToken);
			}
		}

		/// <summary>
		/// Runs hqr and shows its rows in a new history explorer window owned by the main window;
		/// a failed query is reported and no window opens.
		/// </summary>
		private void ShowHistoryExplorer(VaultHistoryQueryRequest hqr)
		{
			VaultHistoryItem[] items;
			SetBusy();
			SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Working"));
			try
			{
				items = RunHistoryQuery(hqr);
			}
			catch (Exception e)
			{
				ShowCommandException(e);
				return;
			}
			finally
			{
				SetUnBusy();
				SetStatus(VaultClientOperationsLib.Resources.StatusBarMessages.GetString("Ready"));
			}
			FormHistoryExplorer form = new FormHistoryExplorer(this, hqr, items);
			form.Owner = _dialogOwner as Form;
			form.Show();
		}

		/// <summary>
		/// The query of the selection's first file, or of its folder; null when nothing is
		/// selected or no repository is active.
		/// </summary>
		private VaultHistoryQueryRequest MakeHistoryQuery(RepositoryExplorer.RepositoryExplorerSelection selection)
		{
			if (selection == null || _clientInstance == null || !_clientInstance.HasActiveRepository)
			{
				return null;
			}
			VaultClientTreeObject obj = null;
			if (selection.SelectionState == RepositoryExplorer.SelectionStateType.File && selection.SelectedFiles.Length > 0)
			{
				obj = selection.SelectedFiles[0];
			}
			else if (selection.SelectedFolder != null)
			{
				obj = selection.SelectedFolder;
			}
			if (obj == null)
			{
				return null;
			}
			VaultHistoryQueryRequest hqr = new VaultHistoryQueryRequest();
			hqr.RepID = _clientInstance.ActiveRepositoryID;
			hqr.TopID = obj.ID;
			hqr.TopName = obj.FullPath;
			hqr.IsFolder = (obj is VaultClientFolder);
			return hqr;
		}

		private static void CheckHistoryStatus(int nStatus, string strCall)
		{
			if (nStatus != 0)
			{
				throw new VaultClientException(strCall + ": " + VaultConnection.GetSoapExceptionMessage(nStatus), nStatus);
			}
		}

		#endregion

		#region query copies

		/// <summary>
		/// The query as sent to the server: a copy without the dates its date filter does not use
		/// (AnyTime and InThePast use none, Before only BeginDate, After only EndDate) and without
		/// label names and dates when it has no label filter.
		/// </summary>
		public static VaultHistoryQueryRequest MakeServerQuery(VaultHistoryQueryRequest hqr)
		{
			VaultHistoryQueryRequest req = CopyHistoryQuery(hqr);
			int nDates = req.DateFilterType;
			if (nDates != VaultEnums.HQRDateRestrictions.Before && nDates != VaultEnums.HQRDateRestrictions.Between)
			{
				req.BeginDate = null;
			}
			if (nDates != VaultEnums.HQRDateRestrictions.After && nDates != VaultEnums.HQRDateRestrictions.Between)
			{
				req.EndDate = null;
			}
			if (req.LabelFilterType == (int)LabelFilterType.None)
			{
				req.LabelBeginName = req.LabelEndName = null;
				req.LabelBeginDate = req.LabelEndDate = null;
			}
			return req;
		}

		/// <summary>
		/// The query as a favorite stores it: a copy whose missing dates are the earliest date the
		/// server's database holds (it stores every date of a favorite) and whose missing users,
		/// names and actions are empty lists (it walks each list).
		/// </summary>
		internal static VaultHistoryQueryRequest MakeFavoriteQuery(VaultHistoryQueryRequest hqr)
		{
			VaultHistoryQueryRequest req = CopyHistoryQuery(hqr);
			req.BeginDate = (req.BeginDate != null) ? req.BeginDate : VaultDateTime.MinSQLValue;
			req.EndDate = (req.EndDate != null) ? req.EndDate : VaultDateTime.MinSQLValue;
			req.LabelBeginDate = (req.LabelBeginDate != null) ? req.LabelBeginDate : VaultDateTime.MinSQLValue;
			req.LabelEndDate = (req.LabelEndDate != null) ? req.LabelEndDate : VaultDateTime.MinSQLValue;
			req.Users = (req.Users != null) ? req.Users : new VaultUser[0];
			req.Substrings = (req.Substrings != null) ? req.Substrings : new string[0];
			req.Actions = (req.Actions != null) ? req.Actions : new long[0];
			return req;
		}

		private static VaultHistoryQueryRequest CopyHistoryQuery(VaultHistoryQueryRequest hqr)
		{
			VaultHistoryQueryRequest req = new VaultHistoryQueryRequest();
			req.RepID = hqr.RepID;
			req.TopID = hqr.TopID;
			req.TopName = hqr.TopName;
			req.Type = hqr.Type;
			req.IsFolder = hqr.IsFolder;
			req.Recursive = hqr.Recursive;
			req.DateFilterType = hqr.DateFilterType;
			req.DateFilterMask = hqr.DateFilterMask;
			req.BeginDate = hqr.BeginDate;
			req.EndDate = hqr.EndDate;
			req.IncludePastDays = hqr.IncludePastDays;
			req.SubstringType = hqr.SubstringType;
			req.Substrings = hqr.Substrings;
			req.CommentFilter = hqr.CommentFilter;
			req.CommentSubstring = hqr.CommentSubstring;
			req.LabelFilterType = hqr.LabelFilterType;
			req.LabelBeginName = hqr.LabelBeginName;
			req.LabelBeginDate = hqr.LabelBeginDate;
			req.LabelEndName = hqr.LabelEndName;
			req.LabelEndDate = hqr.LabelEndDate;
			req.Users = hqr.Users;
			req.Actions = hqr.Actions;
			req.Sorts = hqr.Sorts;
			return req;
		}

		#endregion
	}
}
