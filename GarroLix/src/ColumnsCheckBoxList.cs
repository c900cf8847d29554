/*
 * Shows the item columns as check boxes. Column names come from the page cache or, on a miss, from
 * MantisItemBase, and are then cached. On the first request, OnLoad binds the names, drops the ID
 * column, relabels the two custom columns from application state and adds Details for Query lists.
 * It then selects the values already passed in through CheckedValues.
 */
namespace GarroLix
{
	using System;
	using System.Collections;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using MantisLib;
	using AlleNo;

	/// <summary>
	/// Check box list of the item columns that can be shown.
	/// </summary>
	[DefaultProperty("DefaultValue"), ToolboxData("<{0}:ColumnsCheckBoxList runat=server></{0}:ColumnsCheckBoxList>")]
	public class ColumnsCheckBoxList : CheckBoxList
	{
		private StringCollection mCols = new StringCollection();
		private MantisCustomLabel c1;
		private MantisCustomLabel c2;

        private ArrayList _checkedValues = new ArrayList();
        [Bindable(true),
        Category("Appearance"),
        DefaultValue("")]
        public ArrayList CheckedValues
        {
            get 
            {
                // Rebuilds the stored list from the current selection, so reading this property
                // replaces whatever list was last assigned.
                _checkedValues.Clear();
                foreach (ListItem item in this.Items)
                {
                    if (item.Selected)
                        _checkedValues.Add(item.Value);
                }
                return _checkedValues;
            }
            set 
            { 
                _checkedValues = value;
				CheckValues();
            }
        }

		private CheckListType _checkType;
		public CheckListType CheckType
		{
			get{ return _checkType;}
			set { _checkType=value;}
		}
		
		public ColumnsCheckBoxList()
		{
			ViewState["it_columns"] = mCols;
			Font.Size = new FontUnit("12px");
			Width = new Unit("100%");
		}
		protected override void OnLoad(EventArgs e)
		{
			// A null cache entry followed by a null result from GetSortColumns leaves mCols null,
			// and a null result is never cached.
			mCols = (StringCollection)Page.Cache["it_columns"];
			if (mCols == null)
			{
				mCols = MantisItemBase.GetSortColumns();
				if (mCols!=null)
				{
					Page.Cache["it_columns"] = mCols;
				}
			}
			
			if (!Page.IsPostBack)
			{
				DataSource = mCols;
				DataBind();

				// Remove ID column from this list box
				ListItem li = Items.FindByValue("Item ID");
				if (li != null)
				{
					Items.Remove(li);
				}
				
				ListItem li1 = Items.FindByText("Custom1");
				if (li1 != null)
				{
					c1=(MantisCustomLabel)Page.Application["custom1"];
					if (c1!=null)
					{
						li1.Text=c1.Label;
					}
				}

				ListItem li2 = Items.FindByText("Custom2");
				if (li2 != null)
				{
					c2=(MantisCustomLabel)Page.Application["custom2"];
					if (c2!=null)
					{
						li2.Text=c2.Label;
					}
				}

				// CheckType is only read here, so it must be set before OnLoad runs on the first
				// request.
				switch(_checkType)
				{
					case CheckListType.Query:
						//All columns left as is plus Details.
						Items.Add("Details");
						break;
					case CheckListType.Recent:
						//we'll use default selections, so nothing to do.
						break;
					default:
						//do nothing.
						break;
				}
			
				// Runs after Details is added, so a checked "Details" value can be selected as
				// well.
				CheckValues();
			}

			base.OnLoad (e);
		}
        public void CheckValues() 
        {
            // This only ever sets Selected to true, so items not listed keep their current state.
            // For example, the values {"Status"} check Status and leave the other boxes as they
            // were.
            foreach(ListItem li in Items)
            {
                foreach (string strValue in _checkedValues)
				{
                    if (li.Value == strValue)
                        li.Selected = true;
				}
            }
        }
	}
}
