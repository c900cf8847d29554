namespace VaultUI {
	using System;
	using System.Web;

	/// <summary>
	/// The browser cookie that remembers the item the user copied or cut in the web client, so a later
	/// paste (another request) knows what to copy or move: the user, repository, path and state.
	/// </summary>
	public class SelectionCookie {
		/// <summary>The cookie's name.</summary>
		public const string CookieName = "sgvault_selection";

		private string _strUser = String.Empty;
		private string _strSelectedPath = String.Empty;
		private int _nRepositoryID = -1;
		private SelectionState _state = SelectionState.None;

		/// <summary>The login that made the selection.</summary>
		public string User {
			get { return _strUser; }
			set { _strUser = value ?? String.Empty; }
		}

		/// <summary>The repository path of the selected item.</summary>
		public string SelectedPath {
			get { return _strSelectedPath; }
			set { _strSelectedPath = value ?? String.Empty; }
		}

		/// <summary>The repository of the selected item.</summary>
		public int RepositoryID {
			get { return _nRepositoryID; }
			set { _nRepositoryID = value; }
		}

		/// <summary>Whether the item was copied or cut.</summary>
		public SelectionState Selection {
			get { return _state; }
			set { _state = value; }
		}

		/// <summary>
		/// The selection the request's cookie holds; an empty selection (None) when there is none or it
		/// cannot be read.
		/// </summary>
		public static SelectionCookie GetSelectionCookie() {
			SelectionCookie sel = new SelectionCookie();
			HttpCookie cookie = HttpContext.Current.Request.Cookies[CookieName];
			if (cookie != null) {
				sel.Read(cookie);
			}
			return sel;
		}

		/// <summary>
		/// Reads the values of a cookie; a value that does not parse leaves the selection empty.
		/// </summary>
		public void Read(HttpCookie cookie) {
			int nRepID;
			int nState;
			if (Int32.TryParse(cookie.Values["RepID"], out nRepID) && Int32.TryParse(cookie.Values["State"], out nState)
				&& Enum.IsDefined(typeof(SelectionState), nState)) {
				User = cookie.Values["User"];
				SelectedPath = cookie.Values["Path"];
				RepositoryID = nRepID;
				Selection = (SelectionState)nState;
			}
		}

		/// <summary>
		/// The cookie that holds this selection (it lasts for the browser session).
		/// </summary>
		public HttpCookie ToCookie() {
			HttpCookie cookie = new HttpCookie(CookieName);
			cookie.Values["User"] = User;
			cookie.Values["Path"] = SelectedPath;
			cookie.Values["RepID"] = RepositoryID.ToString();
			cookie.Values["State"] = ((int)Selection).ToString();
			return cookie;
		}

		/// <summary>Sends the selection to the browser.</summary>
		public void Save() {
			HttpContext.Current.Response.AppendCookie(ToCookie());
		}

		/// <summary>Removes the selection from the browser (an expired cookie) and empties it.</summary>
		public void Delete() {
			HttpCookie cookie = new HttpCookie(CookieName);
			cookie.Expires = DateTime.Now.AddDays(-1);
			HttpContext.Current.Response.AppendCookie(cookie);
			Selection = SelectionState.None;
		}
	}
}
