/*
 * A single-row ListBox listing projects by Name with ID as the value. On the first request it
 * binds the active projects, plus an inactive one if its ID is the one set through SelectedValue,
 * and can prepend an "(All)" or "(All Projects)" entry. SelectedValues turns the selection into an
 * int array, where null means all projects.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using MantisLib;
using AlleNo;

namespace GarroLix
{
	[DefaultProperty("Text"), 
	ToolboxData("<{0}:ProjectDropDownList runat=server></{0}:ProjectDropDownList>")]
	public class ProjectDropDownList : ListBox
	{
		#region Data Members
		private MantisProjectColl mProjects = new MantisProjectColl();
		private string text;
		private Page _parentPage;
		private string _pid = "0";
		private bool _bAddAllItem;
		private bool _bIsAllProjects;
		private bool _bIsQuery;
		#endregion
		#region Properties
		[Category("Appearance"), DefaultValue(""), Bindable(true)]
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// The setter also records the value in _pid, so an inactive project with that ID is still
		/// listed. This only has an effect if it is set before OnLoad.
		/// </summary>
		public override string SelectedValue
		{
			get { return base.SelectedValue; }
			set 
			{
				_pid = value;
				base.SelectedValue = value; 
			}
		}

		public bool IsAllProjects
		{
			get { return _bIsAllProjects; }
			set { _bIsAllProjects = value; }
		}
		/// <summary>
		/// Parses every selected item's value as an int, so an item with a non-numeric value
		/// throws. For example, selecting items 3 and 7 gives {3, 7}, selecting only "(All)" (-1)
		/// gives null, and selecting nothing gives an empty array.
		/// </summary>
		public int[] SelectedValues
		{
			get
			{
				System.Collections.ArrayList selectedArray = new System.Collections.ArrayList();
				foreach( ListItem item in Items )
				{
					if( item.Selected )
					{
						selectedArray.Add( int.Parse( item.Value ) );
					}
				}

				if( 1==selectedArray.Count && -1 == (int)selectedArray[0] )
					return null;

				if( selectedArray != null )
					return ( (int[])selectedArray.ToArray( typeof(int) ) );
				else
					return null;
			}
		}

		public bool IsQuery
		{
			get
			{ return _bIsQuery; }
			set
			{ _bIsQuery = value; }
		}
		public bool AddAllItem
		{
			get
			{ return _bAddAllItem;}
			set
			{ _bAddAllItem = value; }
		}
		public System.Web.UI.Page ParentPage
		{
			get{ return _parentPage; }
			set{ _parentPage = value; }
		}
		#endregion

		public ProjectDropDownList()
		{
			// Rows = 1 makes the ListBox render as a one-line drop-down, and OnInit checks this to
			// pick the CSS class.
			this.Rows = 1;
			this.ViewState["Project_List"] = mProjects;
			this.DataTextField = "Name";
			this.DataValueField = "ID";			
		}
		protected override void OnInit(EventArgs e)
		{ 
			// Uses listcontrol when the browser reports "ie" or when Rows is not 1. Any other
			// browser, or an exception while reading the browser, falls back to listcontrol_fixed.
			if( Rows == 1 )
			{
				try
				{
					string brwr;
					//Must make the available projects list grow dynamically, so it appearance is fixed in FireFox
					brwr =Page.Request.Browser.Browser;
					if( null != brwr && "ie"==brwr.ToLower() )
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
			base.OnInit (e);
		}

		/// <summary>
		/// Filling mProjects happens on every load, but it is only bound to the list on the first
		/// request. On postbacks the items come from view state.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			MantisProjectColl projects =null;
			Helpers.ListProjects( Page, out projects );
			foreach( MantisProject prj in projects )
			{
				// Skips inactive projects unless their ID equals _pid. The default "0" means no
				// inactive project is kept unless SelectedValue was set.
				if( !prj.Active )
				{
					if( prj.ID.ToString() != _pid )
						continue;
				}
				mProjects.Add( prj );
			}
			
			base.OnLoad (e);
			
			if( !Page.IsPostBack && null != mProjects )
			{
				mProjects.Sort();
				this.DataSource = mProjects;
				this.DataBind();

				// IsQuery takes precedence over AddAllItem. Query mode inserts "(All)" with value
				// -1, which SelectedValues maps to null. Otherwise "(All Projects)" is inserted
				// with value 0. In both cases IsAllProjects preselects the inserted item.
				if( _bIsQuery )
				{
					ListItem AllItem = new ListItem( "(All)", (-1).ToString() );
					Items.Insert( 0, AllItem );

					if( _bIsAllProjects )
						AllItem.Selected = true;
				}
				else if( _bAddAllItem )
				{
					ListItem AllItem = new ListItem( "(All Projects)", 0.ToString() );
					Items.Insert( 0, AllItem );

					if( _bIsAllProjects )
						AllItem.Selected = true;
				}
			}
			
		}
	}
}
