/*
 * Frames the source-control pages and keeps the chosen repository id, folder path and a
 * first-visit flag in session, plus a per-user cookie for the repository. OnInit resolves the
 * repository from the query string, or on a first visit from the cookie. It checks the result
 * against the dropdown, then shows or hides the tree and links. Dropdown and tree changes update
 * session state and redirect to Default.aspx. Pages raise feedback messages, which land in the
 * feedback panel.
 */
namespace VaultService.VaultWeb
{
	using System;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;

	using VaultWebLib;
	
	public class VaultWebMaster : MasterPage
	{
		/// <summary>
		/// Prefix of the per-user cookie name; the logged-in user's id is appended, so user 7 gives
		/// "sgvault_rep7".
		/// </summary>
		public const string REP_COOKIE = "sgvault_rep";

		protected System.Web.UI.WebControls.HyperLink HyperLinkShelvesets;
		protected System.Web.UI.UpdatePanel UpdatePanel1;
		protected System.Web.UI.WebControls.Panel PanelFeedback;
		protected System.Web.UI.WebControls.Label feedbackmessage;
		protected System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolderOnVaultWeb;
		protected VaultWebLib.RepositoryDropdown Reps;
		protected System.Web.UI.WebControls.Literal LiteralTitle;
		public WebRepository WebRepository1;
		protected System.Web.UI.WebControls.HyperLink HyperLinkCheckins;
		protected System.Web.UI.WebControls.Label LabelNoRepository;

		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Localizable(true)]
		public System.Int32 RepID {
			get {
				// An unset session value yields -1, meaning no repository is chosen. The setter
				// also writes the cookie, so the choice outlasts the session.
				object o = Session["RepID"];
				if(o != null) {
					return (int)o;
				}
				return -1;
			}
			set {
				SetRepCookie(value);
				Session["RepID"] = value;
			}
		}

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.DefaultValue("")]
		public System.Boolean FirstLoad {
			get {
				// An unset flag counts as true, so a new session is a first load until OnInit
				// finds a valid repository.
				object o = Session["FirstLoad"];
				if(o == null) {
					return true;
				}
				else {
					return (bool)o;
				}
			}
			set {
				Session["FirstLoad"] = value;
			}
		}
		[System.ComponentModel.Bindable(true)]
		[System.ComponentModel.Localizable(true)]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.DefaultValue("")]
		public string SelectedRepPath {
			get {
				object o = Session["SelectedRepPath"];
				if(o != null) {
					return (string)o;
				}
				return "$";
			}
			set {
				Session["SelectedRepPath"] = value;
				if(Page is VaultWebLib.VaultPage) {
			    ((VaultWebLib.VaultPage)Page).TitleInfo= value;
			    }
			}
		}

		public VaultServiceBase.VaultRepository CurrentRepository {
			get {
				return WebRepository1.CurrentRepository;
			}
		}


        public void SetRepCookie(int repID) {
            int currentUser = VaultWebLib.Helpers.LoggedInUserID();

            HttpCookie cookieRep = new HttpCookie(REP_COOKIE + currentUser.ToString());
            // A DateTime.MaxValue expiry makes the cookie persistent rather than ending with the
            // browser session.
            cookieRep.Expires = DateTime.MaxValue;
            cookieRep.Values["ID"] = repID.ToString();
            Response.AppendCookie(cookieRep);
        }

		public int GetRepCookie() {
            int currentUser = VaultWebLib.Helpers.LoggedInUserID();

			HttpCookie cookieRep = Request.Cookies[REP_COOKIE + currentUser.ToString()];
			// A missing cookie or an unparsable ID value both yield -1.
			if(cookieRep != null) {
				try {
					string strRepID = cookieRep.Values["ID"];
					return Int32.Parse(strRepID);
				}
				catch(Exception) {
					cookieRep.Expires = DateTime.Now.AddDays(-1);
				}
			}
			return -1;
		}
		public string GetRecentURL() {
			// RecentCheckinsGrid reads these repid and days values, so the link shows seven days
			// of check-ins.
			return "RecentCheckins.aspx?repid=" + RepID + "&days=7";
		}
		public string GetShelvesetsURL() {
			return "Shelvesets.aspx?repid=" + RepID;
		}

		private void FigureOutFileAndRepID() {
			string strFile = Request.QueryString["File"];

			string sRepID = string.Empty;
			string sItemID = string.Empty;
			int iRepID = 0;

			// A repid query value is applied first; a File value naming a repository overrides it
			// below.
			if(Request.QueryString["repid"] != null) {
				RepID = Int32.Parse(Request.QueryString["repid"]);
			}
			// A File value such as "3$/a/b.txt" carries the repository id before the first "$".
			// Here sRepID becomes "3", sItemID becomes "$/a/b.txt", and the session path is set to
			// that item's folder. A value that starts with "$" or has none changes nothing. A
			// non-numeric id throws before any assignment and is ignored.
			if(strFile != null) {
				if(!strFile.StartsWith("$")) {
					int ipos = strFile.IndexOf("$");
					if(ipos < 0) {
						return;
					}
					sRepID = strFile.Substring(0,ipos);
					sItemID = strFile.Substring(ipos);

					if(!sRepID.Equals(string.Empty)) {
						try {
							iRepID = Int32.Parse(sRepID);
							Reps.SelectedValue = iRepID.ToString();
							SelectedRepPath = VaultLib.RepositoryPath.GetFolder(sItemID);
							RepID = iRepID;
						}
						catch {
						}

					}
				}
			}
		}

		protected void Page_Load(object sender, System.EventArgs e)
		{
			LiteralTitle.Text = Page.Title;

            // On the shelvesets page its own link is disabled and nothing else is done; the
            // check-ins page likewise disables its own link.
            if (Page is Shelvesets) {
                HyperLinkShelvesets.Enabled = false;
                return;
            }
			
            if (Page is RecentCheckins) {
                HyperLinkCheckins.Enabled = false;
            }

		}

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Handlers are attached during init, before postback change events are raised, so
            // dropdown and tree changes reach the methods below.
            Reps.NotifySelectedRepositoryChanged += new EventHandler(Reps_NotifySelectedRepositoryChanged);
            WebRepository1.NotifySelectionChanged += new EventHandler(WebRepository1_NotifySelectionChanged);
            if (Page is VaultWebLib.VaultPage)
            {
                ((VaultWebLib.VaultPage)Page).NotifyShowFeedbackMessage += new VaultWebLib.VaultPage.OnShowFeedbackMessage(VaultWebMaster_NotifyShowFeedbackMessage);
            }


            ((VaultSite)Master).SelectedLink = "scc";
            LiteralTitle.Text = Page.Title;

            // Query-string values are read before the cookie, so the cookie acts only as a
            // fallback.
            FigureOutFileAndRepID();

            // The cookie is consulted only when neither session nor query string gave a repository
            // and no valid one has been found yet this session.
            if (RepID < 0 && FirstLoad == true)
            {
                int repid = GetRepCookie();

                if (repid > 0)
                {
                    Reps.SelectedValue = repid.ToString();
                    RepID = int.Parse(Reps.SelectedValue);
                }
            }
            // The id must also appear among the dropdown's items. For example, an id of 5 with no
            // item "5" falls to the else branch and is reset to -1.
            if (RepID > 0 && Reps.Items.FindByValue(RepID.ToString()) != null)
            {
                FirstLoad = false;

                WebRepository1.Visible = true;
                HyperLinkCheckins.Enabled = true;

                LabelNoRepository.Visible = false;
                this.HyperLinkCheckins.NavigateUrl = this.GetRecentURL();

                HyperLinkShelvesets.Enabled = true;
                this.HyperLinkShelvesets.NavigateUrl = this.GetShelvesetsURL();

                // On the first render, the dropdown is synced to RepID and the tree's selection is
                // set; postbacks leave both as they are.
                if (!Page.IsPostBack)
                {
                    Reps.SelectedValue = RepID.ToString();
                }

                if (!Page.IsPostBack)
                {
                    string sPathSupplied = Request.QueryString["path"];

                    // A path in the query string takes priority over the session path and also
                    // replaces it.
                    if (sPathSupplied != null && sPathSupplied.Length > 0)
                    {
                        // the folder to show (NormalizeFolder drops a trailing "/", so GetFolder would give its parent)
                        WebRepository1.SelectedPath = SelectedRepPath = VaultLib.RepositoryPath.NormalizeFolder(sPathSupplied);
                    }
                    else
                    {
                        WebRepository1.SelectedPath = SelectedRepPath;
                    }
                }
            }
            else
            {
                RepID = -1; // none, or one the user no longer has (deleted): no page reads its tree
                WebRepository1.Visible = false;
                HyperLinkCheckins.Enabled = false;
                LabelNoRepository.Visible = true;
            }
        }

        private void WebRepository1_NotifySelectionChanged(object sender, EventArgs e) {
            SelectedRepPath = ((RepositoryTree)sender).SelectedPath;
            // Response.Redirect ends the response here, so the title line below is only reached on
            // ShowFolder.
            if (!(Page is ShowFolder)) {
                Response.Redirect("Default.aspx?repid=" + RepID + "&path=" + HttpUtility.UrlEncode(SelectedRepPath));
            }
            Page.Title = SelectedRepPath + " - " + Page.Title;
        }
        private void Reps_NotifySelectedRepositoryChanged(object sender, EventArgs e) {
            string sRepID = ((RepositoryDropdown)sender).SelectedValue;

            if (sRepID != null)
            {
                // Changing repository always restarts at the new repository's root "$/" via
                // Default.aspx.
                RepID = Int32.Parse(sRepID);

                if (RepID > 0)
                {
                    WebRepository1.Visible = true;
                }

                Response.Redirect("Default.aspx?repid=" + RepID + "&path=$/");
            }
        }
        private void VaultWebMaster_NotifyShowFeedbackMessage(string message, FeedbackMessageType type) {
            WriteFeedbackMessage(message, type);
        }
        public String GetFeedBackClass(FeedbackMessageType type)
        {
            // Any other type falls back to the warning style.
            switch (type)
            {
                case FeedbackMessageType.Success:
                    return "successmessage";
                case FeedbackMessageType.Warning:
                    return "warningmessage";
                case FeedbackMessageType.Error:
                    return "errormessage";
                default:
                    return "warningmessage";
            }
        }
        /// <summary>
        /// Writes a small message in the message area
        /// </summary>
        protected void WriteFeedbackMessage(string message, FeedbackMessageType type)
        {
            // Messages show only on VaultPage pages; an empty message hides the panel instead of
            // showing an empty box.
            if (Page is VaultPage)
            {
                if (message == String.Empty)
                {
                    PanelFeedback.Visible = false;
                }
                else
                {
                    PanelFeedback.CssClass = GetFeedBackClass(type);
                    feedbackmessage.Text = message;
                    PanelFeedback.Visible = true;
                }
            }
        }

    }

}
