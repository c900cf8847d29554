/*
 * A single-row list box of time log entry types, fetched on every load through
 * Helpers.ListTimeLogEntryTypeVals and bound by Label and ID only on the first request. It picks
 * its CSS class by browser like the milestone list box, and in query mode it prepends a selected
 * "(Ignore)" item with value -1.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;

using MantisLib;
using AlleNo;

namespace GarroLix
{
	[DefaultProperty("DefaultText"), ToolboxData("<{0}:TimeLogEntryTypeListBox runat=server></{0}:TimeLogEntryTypeListBox>")]
	public class TimeLogEntryTypeListBox : System.Web.UI.WebControls.ListBox
	{
		#region Fields
    private List<MantisTimeLogType> mtlt = new List<MantisTimeLogType>();
		private string _strDefaultText = string.Empty;
		private bool _bIsQuery = false;
		#endregion


		#region Properties
		[
        Bindable(true),
		Category("Appearance"),
		DefaultValue("")
		]
		public string DefaultText
		{
			get { return _strDefaultText; }
			set { _strDefaultText = value; }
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
            if (al.Count == 1 && (int)al[0] == -1)
            {
                return null;
            }
            // A lone -1 selection gives null; otherwise each selected value is parsed as an
            // integer, so a non-numeric value throws.
            if (al != null) { return (int[])al.ToArray(typeof(int)); }
            return null;
        }
    }


		public bool IsQuery 
		{ 
			get { return _bIsQuery; }
			set { _bIsQuery = value; } 
		}
		#endregion


		public TimeLogEntryTypeListBox()
		{
			Rows = 1;
			this.ViewState["time_log_types"] = mtlt;
			this.DataTextField = "Label";
			this.DataValueField = "ID";
		}


		protected override void OnInit(EventArgs e)
		{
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
			// The list is fetched on postbacks too, though only the first request binds it.
			AlleNo.Helpers.ListTimeLogEntryTypeVals(this.Page, out mtlt);
			if(!this.Page.IsPostBack) 
			{
				this.DataSource = mtlt;
				try
				{
					this.DataBind();
				}
				catch 
				{
					if (!_bIsQuery)
					{
						ListItem liNone = new ListItem("", (-1).ToString());
						this.Items.Insert(0, liNone);
						liNone.Selected = true;
					}
				}
				// In query mode the "(Ignore)" item is added whether or not binding succeeded.
				if (_bIsQuery)
				{
					ListItem liIgnore = new ListItem("(Ignore)", (-1).ToString());
					this.Items.Insert(0, liIgnore);
					liIgnore.Selected = true;
				}
			}
			base.OnLoad (e);
		}	
	}
}
