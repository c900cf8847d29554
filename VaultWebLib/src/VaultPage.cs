/*
 * Base page for the admin pages. It reads request IDs through Helpers and keeps login info and a
 * per-page Hashtable in the session. It relays feedback messages to any listener and remembers the
 * last one for its CSS class. In OnPreInit it makes sure the session holds a login user, otherwise
 * it signs out and sends the browser to the login page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Security;
using System.Security.Principal;
using System.Security.Permissions;
using VaultServiceAPILib;
using VaultServiceSQL;
using VaultLib;
using VaultServiceBase;
using System.Web.Security;
using System.Collections;

namespace VaultWebLib {
	public class VaultPage : Page {
		public delegate void OnShowFeedbackMessage(string message, FeedbackMessageType type);

		public event OnShowFeedbackMessage NotifyShowFeedbackMessage;

		private string _feedbackMessage;

		public int PID {
			get {
				return Helpers.RequestedPID(this.Request);
			}
		}

		/// <summary>
		/// Writes the page without indenting: Mono's writer indents the text of a multi-line text
		/// box by its nesting (tabs after the line break that the browser drops), so every save of
		/// a form added those tabs to the value (a project's or milestone's description).
		/// </summary>
		protected override HtmlTextWriter CreateHtmlTextWriter(System.IO.TextWriter tw) {
			return new HtmlTextWriter(tw, String.Empty);
		}

		public VaultServiceBase.VaultLoginInfo LoginInfo {
			get {
				VaultServiceBase.VaultLoginInfo loginInfo = null;
				try {
					// Any failure reading or casting the session value is swallowed and yields
					// null.
					Object o = Session["LoginInfo"];
					if (o != null) {
						loginInfo = (VaultServiceBase.VaultLoginInfo)o;
					}
				} catch {
				}
				return loginInfo;
			}
			set {
				Session["LoginInfo"] = value;
			}
		}

		public int RepID {
			get {
				return Helpers.RequestedRepID(this.Request);
			}
		}

		public int LoggedInUserID {
			get {
				return Helpers.LoggedInUserID();
			}
		}

		public int RequestedUID{
			get {
				return Helpers.RequestedUID(this.Request); 
			}
		}

		public int GID {
			get {
				return Helpers.RequestedGID(this.Request);
			}
		}

		public string FeedbackMessage{
			get {
				return _feedbackMessage;
			}
		}

        public string TitleInfo
        {
            get
            {
                return _titleInfo;
            }
            set
            {
                _titleInfo = value;
            }
        }

		/// <summary>
		/// Listeners hear the message first; the type and text are then stored for FeedbackMessage
		/// and GetFeedbackClass.
		/// </summary>
		protected void ShowFeedbackMessage(FeedbackMessageType type, string message) {
			if(NotifyShowFeedbackMessage != null) {
				this.NotifyShowFeedbackMessage(message, type);
			}
			_feedbackType = type;
			_feedbackMessage = message; 
		}

		protected void ShowFeedbackMessage(FeedbackMessageType type, string strFmt, params object[] args) {
			ShowFeedbackMessage(type, string.Format(strFmt, args));
		}

		/// <summary>
		/// Only notifies listeners; FeedbackMessage and the CSS class keep their earlier values.
		/// </summary>
		public void ShowErrorMessage(string message) {
			if (NotifyShowFeedbackMessage != null) {
				this.NotifyShowFeedbackMessage(message, FeedbackMessageType.Error);
			}
		}

		public void ShowErrorMessage(string strFmt, params object[] args) {
			ShowErrorMessage(string.Format(strFmt, args));
		}

        private string _titleInfo = string.Empty;

		public Hashtable PageState {
			get {
				// Created on first use and held in the session, so it survives postbacks; controls
				// such as DeluxeMultiView share it, keyed by their IDs.
				if(Session[PageStateSessionKey] == null) {
					Session[PageStateSessionKey] = new Hashtable();
				}
				return (Hashtable)Session[PageStateSessionKey];
			}
		}

		protected virtual string PageStateSessionKey {
			get {
				// When DifferentPageKey is set, the value of that parameter is appended; for
				// example, /x/Edit.aspx with repid=3 gives /x/Edit.aspx3. A missing parameter
				// appends nothing.
				if(DifferentPageKey == null) {
					return this.Request.FilePath;
				}
				return this.Request.FilePath + this.Request.Params[DifferentPageKey];
			}
		}

		protected virtual string DifferentPageKey {
			get {
				return null;
			}
		}

		public virtual void WriteHTMLHeaderTags() {
		}

		/// <summary>
		/// Stays Warning until a message is shown, so GetFeedbackClass starts as warningmessage.
		/// </summary>
		FeedbackMessageType _feedbackType = FeedbackMessageType.Warning;

		public string GetFeedbackClass() {
			string css;
			switch(_feedbackType) {
				case FeedbackMessageType.Error:
					css = "errormessage";
					break;
				case FeedbackMessageType.Success:
					css = "successmessage";
					break;
				case FeedbackMessageType.Warning:
				default:
					css = "warningmessage";
					break;
			}
			return css;
		}

		public string Product() {
			return VaultLib.Brander.ProductName;
		}

		protected override void OnSaveStateComplete(EventArgs e)
		{
			// Logs the page's base type, which for a compiled page is its code-behind class.
			VaultLogManager.Instance.LogMessage(VaultLogEntryType.Timing, "WEB: Finshed loading " + Page.GetType().BaseType.Name);
			base.OnSaveStateComplete(e);
		}

		// Make sure the user account used to access the db is in the Vault session before we run the
		// pages.  
		protected override void OnPreInit(EventArgs e) {			
			try {
				// Login info is copied into the session only on a request whose session has none,
				// and the start log is written only then.
				if (this.LoginInfo == null) {
					this.LoginInfo = VaultServiceBase.VaultLoginInfo.Current;
					if (this.LoginInfo.LoginVaultUser == null) {
						throw new VaultServiceBase.NoLoginInfoException("Null LoginVaultUser");
					}
					VaultLogManager.Instance.LogMessage(VaultLogEntryType.Timing, "WEB: Started Loading " + Page.GetType().BaseType.Name);

				}
			}
			catch (VaultServiceBase.NoLoginInfoException)
			{
				FormsAuthentication.SignOut();
				FormsAuthentication.RedirectToLoginPage("message=The session has been dropped. You must re-authenticate. This is likely due to a reconfiguration of the server.");
				// RedirectToLoginPage does not end the response itself, so End stops the page
				// before base.OnPreInit runs.
				Response.End();
			}
			base.OnPreInit (e);
		}
	}
}
