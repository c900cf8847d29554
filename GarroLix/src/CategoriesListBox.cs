/*
 * Shows a list box of categories that fills itself in OnLoad from one of three
 * Helpers.ListCategories sources. The source depends on IsExternal and ProjectID, so both must be
 * set before OnLoad runs. Binding, the default entry with value 0 and the selection happen only on
 * first load; on postback the data is fetched into mCats again but Items keeps its posted state.
 * The SelectedValue setter does not select anything itself: it records the wanted ID, or the
 * default flag for "0", for OnLoad to apply.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;
using AlleNo;

namespace GarroLix
{
	[
		ToolboxData("<{0}:CategoriesListBox runat=server></{0}:CategoriesListBox>"), 
		DefaultProperty("DefaultText")
	]
	public class CategoriesListBox : ListBox
	{
		private string _strDefaultText = "(none)";
		private Page _parentPage;

		/// <summary>
		/// The constructor puts this empty collection into ViewState; OnLoad then points the field
		/// at the collection returned through the out parameter.
		/// </summary>
		MantisCategoryColl mCats = new MantisCategoryColl();

		private int _nPid;
		private bool _bSelectDefault=false;
		private bool _bIsExternal=false;
        private int _nCatID;
        private bool _bIsQuery = false;

		[
		Bindable(true), 
		Category("Appearance"), 
		DefaultValue("")
		]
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

        public bool IsExternal
        {
            get { return _bIsExternal; }
            set { _bIsExternal = value; }
        }

		/// <summary>
		/// Every selected item's value is parsed as an int, so all item values must be numeric;
		/// e.g. items 3 and 7 selected give {3, 7}, while only the -1 "(Ignore)" item selected
		/// gives null.
		/// </summary>
		public int[] SelectedValues
		{
			get
			{
				ArrayList mi = new ArrayList();
				foreach(ListItem l in this.Items)
				{
					if( l.Selected)
					{
						mi.Add(int.Parse(l.Value));
					}
				}

				if (mi.Count == 1 && (int)mi[0] == -1)
				{
					//no real categories selected
					return null;
				}

				if (mi != null)
				{
					return (int[])(mi.ToArray (typeof(int)));;
				}
				else
				{
					return null;
				}
			}
		}

        public bool IsQuery
        {
            get { return _bIsQuery; }
            set { _bIsQuery = value; }
        }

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

		public bool SelectDefault
		{
			get{return _bSelectDefault;}
			set{_bSelectDefault = value;}
		}

		public int ProjectID
		{
			get{return _nPid;}
			set{_nPid = value;}
		}

		public override string SelectedValue 
		{
			get 
			{
				return base.SelectedValue;
			}
			set 
			{
                // A non-numeric value makes int.Parse throw; null or empty leaves the last
                // recorded ID in place.
                if (!string.IsNullOrEmpty(value))
                {
                    _nCatID = int.Parse(value);
                }

				if (value == "0")
				{
					_bSelectDefault = true;
				}
			}
		}

		public CategoriesListBox()
		{
			Rows = 1;
			ViewState["catlist"] = mCats;
			DataTextField = "label";
			DataValueField = "ID";
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
		}

		protected override void OnLoad(EventArgs e)
		{
	
			if (Enabled)
			{
				if(_bIsExternal)
				{
                    AlleNo.Helpers.ListCategories(Page, AlleNo.Helpers.GetExternalUserID(), out mCats);
				}
				else
				{
					// A positive ProjectID lists that project's categories from the session; zero
					// or a negative value falls back to the page-based overload.
					if (_nPid > 0)
					{
                        Helpers.ListCategories(this.Page.Session, _nPid, out mCats);
					}
					else
					{
                        Helpers.ListCategories(this.Page, out mCats);
					}
				}

				if (!Page.IsPostBack)
				{
					DataSource = mCats;
					DataBind();

					if (_strDefaultText != string.Empty)
					{
						// The default entry is appended after the bound categories, and only when
						// no bound category already has value 0.
						if (Items.FindByValue(0.ToString()) == null)
						{
							ListItem l = new ListItem(_strDefaultText, 0.ToString());
							Items.Add(l);
						}

						if(_bSelectDefault)
						{
							// FindByValue finds an item here because the block above made sure an
							// item with value 0 exists.
							ListItem st = Items.FindByValue(0.ToString());
							st.Selected = true;
						}
					}


                    if (_bIsQuery)
                    {
                        ListItem l = new ListItem("(Ignore)", (-1).ToString());
                        Items.Insert(0, l);
                        // In single mode the earlier selection, such as the default entry, is
                        // cleared so only (Ignore) stays selected; in multiple mode it is added to
                        // whatever is already selected.
                        if (SelectionMode == ListSelectionMode.Single)
                        {
                            ClearSelection();
                        }
                        l.Selected = true;
                    }
                    else
                    {
                        // select the correct one
                        foreach (ListItem l in Items)
                        {
                            // _nCatID stays 0 unless SelectedValue was set, so with no ID given
                            // the loop selects the default entry whose value is 0.
                            if (l.Value == _nCatID.ToString())
                            {
                                if (SelectionMode == ListSelectionMode.Single)
                                {
                                    ClearSelection();
                                }
                                l.Selected = true;
                            }
                        }
                    }
			
				}
			}

			base.OnLoad (e);

		}
	}
}
