/*
 * Provides a single-row user list box bound on first load to the users AlleNo.Helpers returns, for
 * all projects or only the current one, with Login as text and ID as value. Unless inactive users
 * are shown, only active users plus the user set through SelectedValue are kept. If that user is
 * still missing, it is fetched on its own, added, and the list is re-sorted. After binding, a
 * default entry with value 0 is added and, for queries, an "(Ignore)" entry with value -1.
 * SelectedValue, SelectDefault, IsQuery and the other flags are read only in OnLoad, so they must
 * be set before it runs.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;
using System.Web.UI.HtmlControls;

namespace GarroLix
{
	[DefaultProperty("DefaultText"), 
    ToolboxData("<{0}:UserDropDownList runat=server></{0}:UserDropDownList>")]
	public class UserDropDownList : ListBox
	{
        string _strDefaultText = "(none)";
        MantisLib.MantisUserColl mUsers = new MantisLib.MantisUserColl();
        public UserDropDownList()
		{
            this.Rows = 1;
            ViewState["User_List"] = mUsers;
            this.DataTextField = "Login";
            this.DataValueField = "ID";
		}		

        [Bindable(true), Category("Appearance"), DefaultValue("")]
        public string DefaultText
        {
            get
            {
                return _strDefaultText;
            }
            set
            {
                _strDefaultText = value;
            }
        }

        public override string SelectedValue
        {
            get
            {
                return base.SelectedValue;
            }
            // "0", empty or null select the default entry: only the flag is set and the base value
            // is left alone. Any other value must parse as an int, or int.Parse throws; the parsed
            // ID is kept for OnLoad and also passed to the base list.
            set
            {
                if (value == "0" || value == string.Empty || value == null)
                    _bSelectDefault = true;
                else
                {
                    _nUserID = int.Parse(value);
                    base.SelectedValue = value;
                }

            }
   
        }

        private Page _parentPage;
        public Page ParentPage
        {
            get
            {
                return _parentPage;
            }
            set
            {
                _parentPage = value;
            }
        }

         private int _nPid;
         private bool  _bSelectDefault;
         private bool _bShowInactive;
         private bool _bIsQuery;
         private bool _bAllProjects;
         private int  _nUserID;

        public bool SelectDefault
        {
            get
            {
                return _bSelectDefault;
            }
            set
            {
                _bSelectDefault = value;
            }
        }

        public bool ShowInActiveUsers
        {
            get
            {
                return _bShowInactive;
            }
            set
            {
                _bShowInactive = value;
            }
        }
        public bool AllProjects
        {
            get
            {
                return _bAllProjects;
            }
            set
            {
                _bAllProjects = value;
            }
        }
        public bool IsQuery
        {
            get
            {
                return _bIsQuery;
            }
            set
            {
                _bIsQuery = value;
            }
        }
        public int ProjectID
        {
            get
            {
                return _nPid;
            }
            set
            {
                _nPid = value;
            }
        }

        /// <summary>
        /// Same rule as the type list: a lone -1 selection gives null, and otherwise all selected
        /// IDs are returned, possibly as an empty array.
        /// </summary>
        public int[] SelectedValues
        {
            get
            {
                ArrayList list = new ArrayList();

                foreach (ListItem li in this.Items)
                {
                    if (li.Selected)
                        list.Add(int.Parse(li.Value));
                }
                if (list.Count == 1 && (int)list[0] == -1)
                    return null;
                if (list != null)
                    return (int[])list.ToArray(typeof(int));

                return null;
            }
        }
        protected override void OnInit(EventArgs e)
        {
            if (this.Rows == 1)
            {
                try
                {
                    string s = Page.Request.Browser.Browser;
                    if (s != null && s.ToLower() == "ie")
                    {
                        this.CssClass = "listcontrol";
                    }
                    else
                    {
                        this.CssClass = "listcontrol_fixed";

                    }

                }
                catch
                {
                    this.CssClass = "listcontrol_fixed";
                }
            }
            else
            {
                this.CssClass = "listcontrol";
            }
            base.OnInit(e);
        }
        protected override void OnLoad(EventArgs e)
        {
            if (this.Page != null)
            {

                // Runs on every request; AllProjects chooses AdminListUsers over ListUsers.
                if (_bAllProjects)
                    AlleNo.Helpers.AdminListUsers(this.Page, out mUsers);
                else
                    AlleNo.Helpers.ListUsers(this.Page, out mUsers);

                if (!this.Page.IsPostBack)
                {
                    if (mUsers != null)
                    {
                        bool found = false;
                        MantisUserColl users2 = new MantisUserColl();
                        if (!_bShowInactive)
                        {
                            foreach (MantisUser u in mUsers)
                            {
                                // The user already chosen through SelectedValue is kept even when
                                // inactive, so that value still has an entry to select.
                                if (u.Active || u.ID == _nUserID)
                                    users2.Add(u);
                            }
                        }
                        else
                            users2 = mUsers;
                        // Example: if _nUserID is 7 and no user with ID 7 is listed, GetUserInfo
                        // loads that user, who is appended and the list sorted, so ID 7 can be
                        // selected after binding.
                        if (_nUserID > 0)
                        {
                            foreach (MantisUser u in users2)
                            {
                                if (u.ID == _nUserID)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (!found)
                            {
                                MantisUser u = null;
                                AlleNo.Helpers.GetUserInfo(this.Page, _nUserID, true, out u);
                                users2.Add(u);
                                users2.Sort();
                            }
                        }

                        this.DataSource = users2;
                        this.DataBind();
                    }
                    // The default entry is added only when DefaultText is non-empty (it starts as
                    // "(none)"). It goes at the end and is skipped if binding already produced a
                    // value of 0.
                    if (_strDefaultText != string.Empty)
                    {
                        if (this.Items.FindByValue(0.ToString()) == null)
                        {
                            ListItem l = new ListItem(_strDefaultText, 0.ToString());
                            this.Items.Add(l);
                        }
                        // Set by SelectDefault, or by setting SelectedValue to "0", empty or null;
                        // this selects the value-0 entry.
                        if (_bSelectDefault)
                        {
                            ListItem l = this.Items.FindByValue(0.ToString());
                            l.Selected = true;
                        }
                        if (_bIsQuery)
                        {
                            // "(Ignore)" goes first and is selected only when nothing else was
                            // selected; this block runs only when DefaultText is non-empty.
                            ListItem l = new ListItem("(Ignore)", (-1).ToString());
                            bool bNoneSelected = this.SelectedIndex < 0;
                            this.Items.Insert(0, l);
                            if (bNoneSelected)
                                l.Selected = true;
                        }
                    }
                }

            
                // base.OnLoad is called only when Page is not null.
                base.OnLoad(e);
            }
        }
    }
}
