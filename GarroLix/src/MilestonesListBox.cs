/*
 * A single-row list box of milestones that reloads the milestone list on each load while enabled,
 * for ProjectID when it is above 0 and otherwise for all projects. On the first request it keeps
 * active milestones plus the assigned one (or all of them with ShowInActive), sorts them and binds
 * them by name and ID, and adds a default item with value 0. It then either prepends a selected
 * "(Ignore)" item of value -1 in query mode or selects the item matching AssignedMileID.
 * SelectedValue and AssignedMileID must be set before OnLoad of the first request to affect that
 * selection.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

using MantisLib;
using AlleNo;


namespace GarroLix
{
	[DefaultProperty("Text"), ToolboxData("<{0}:MilestonesListBox runat=server></{0}:MilestonesListBox>")]
	public class MilestonesListBox : System.Web.UI.WebControls.ListBox
	{
		#region Fields
		private Page _parentPage;
		private string _strDefaultText = "(none)";
		private MantisMilestoneColl mMiles = new MantisMilestoneColl();
    private bool _bSelectDefault = false;
    private bool _bShowInactive = false;
		private int _nPid = -1;
		private bool _bIsQuery = false;
		private int _nMileID = 0;
		#endregion


		#region Properties
		[
		Category("Appearance"),
		DefaultValue(""),
		Bindable(true)
		]
		public string DefaultText
		{
			get { return _strDefaultText; }
			set { _strDefaultText = value; }
		}


		public int AssignedMileID
		{
			get
			{ return _nMileID; }

			set { _nMileID = value; }
		}


    /// <summary>
    /// The setter stores the value as the milestone that OnLoad will select, and it does not select
    /// anything in the base list; a non-numeric value makes int.Parse throw.
    /// </summary>
    public override string SelectedValue
    {
      get { return base.SelectedValue; }
      set 
      {
        if (!String.IsNullOrEmpty(value))
        {
          _nMileID = int.Parse(value);
        }
        if (value == "0")
        {
          _bSelectDefault = true;
        }
      }
    }
		

		public int[] SelectedValues
    {
      get
      {
        ArrayList al = new ArrayList();
        foreach (ListItem li in this.Items)
        {
          if (li.Selected)
          {
            al.Add(int.Parse(li.Value));
          }
        }
        // A lone -1 means only "(Ignore)" is selected and yields null; selected values 3 and 5
        // give [3, 5], and nothing selected gives an empty array.
        if (al.Count == 1 && (int)al[0] == -1)
        {
          return null;
        }
        if (al != null) { return (int[])al.ToArray(typeof(int)); }
        return null;
      }
    }


		public bool IsQuery 
		{ 
			get { return _bIsQuery; }
			set { _bIsQuery = value; } 
		}


		public Page ParentPage 
		{ 
			get { return _parentPage; }
			set { _parentPage = value; } 
		}


    public bool SelectDefault 
    { 
      get { return _bSelectDefault; }
      set { _bSelectDefault = value; } 
    }


    public bool ShowInActive
    {
      get { return _bShowInactive; }
      set { _bShowInactive = value; }
    }


		public int ProjectID
		{
			get { return _nPid; }
			set { _nPid = value; }
		}
		#endregion


		public MilestonesListBox()
		{
			Rows = 1;
			this.ViewState["Milestone_List"] = mMiles;
			this.DataTextField = "name";
			this.DataValueField = "ID";
		}


		protected override void OnInit(EventArgs e)
		{
			// With one row the class depends on the browser name; any exception while reading it,
			// such as a missing request, falls back to the fixed class.
			if (Rows == 1)
			{
				try
				{
					string strBrowser = this.Page.Request.Browser.Browser;
					if ((strBrowser != null) && (strBrowser.ToLower() == "ie"))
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
			if (this.Enabled) 
			{
				if (_nPid > 0)
				{
					Helpers.ListMilestones(this.Page, _nPid, out mMiles);
				}
				else
				{
					Helpers.ListMilestones(this.Page, out mMiles);
				}

				if(!this.Page.IsPostBack) 
				{
					if (mMiles != null) 
					{
            MantisMilestoneColl mColl = new MantisMilestoneColl();
            if (!_bShowInactive)
            {
              foreach(MantisMilestone ms in mMiles)
              {
                // An inactive milestone is still kept when it is the assigned one, so the current
                // value remains listed.
                if ((ms.Active == true) || (ms.ID == _nMileID))
                {
                  mColl.Add(ms);
                }
              }
            }
            else
            {
              mColl = mMiles;
            }
						mColl.Sort();
						this.DataSource = mColl;
						this.DataBind();
					}
					// The default item is appended last with DefaultText, "(none)" unless set, and
					// only when no bound item already has value 0.
					if (this.Items.FindByValue(0.ToString()) == null)
					{
						ListItem liNone = new ListItem(_strDefaultText, 0.ToString());
						this.Items.Add(liNone);
					}
					if (_bIsQuery)
					{
						ListItem liIgnore = new ListItem("(Ignore)", (-1).ToString());
						this.Items.Insert(0, liIgnore);
						liIgnore.Selected = true;
					}
					else
					{
						foreach (ListItem li in this.Items)
						{
							if (li.Value == _nMileID.ToString())
							{
								li.Selected = true;
							}
						}
					}
				}
			}
			base.OnLoad (e);
		}	
	}
}
