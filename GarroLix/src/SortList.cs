/*
 * Shows a drop-down of sort column names in alphabetical order, with the Custom1 and Custom2
 * entries renamed to labels kept in application state. OnLoad takes the column list from the page
 * cache and fills the cache from MantisItemBase.GetSortColumns on a miss. It binds only on first
 * load, so postbacks keep their items, and then selects a non-empty DefaultValue.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using MantisLib;


namespace GarroLix
{
    [
		DefaultProperty("DefaultValue"),
		ToolboxData("<{0}:SortList runat=server></{0}:SortList>")
	]
    public class SortList : DropDownList
    {

        string _strDefaultValue = string.Empty;

        StringCollection mCols = new StringCollection();

        string _strDefaultText = string.Empty;

        MantisCustomLabel c1;
        MantisCustomLabel c2;


        [
		DefaultValue(""),
		Bindable(true),
		Category("Appearance")
		]
        public string DefaultValue
        {
            get
            {
                return _strDefaultValue;
            }
            set
            {
                _strDefaultValue = value;
            }
        }

        public SortList()
        {
            // This ViewState entry holds the empty collection made at construction; OnLoad then
            // points the field at the cached list.
            ViewState["it_columns"] = mCols;
            CssClass = "listcontrol";
        }

        protected override void OnLoad(EventArgs e)
        {
            mCols = (StringCollection)Page.Cache["it_columns"];

            if (mCols == null)
            {
                // A null result is not cached, so the next request calls GetSortColumns again.
                mCols = MantisItemBase.GetSortColumns();
                if (mCols != null)
                {
                    Page.Cache["it_columns"] = mCols;
                }
            }

            if (!Page.IsPostBack)
            {
                // The list is copied into an ArrayList so that sorting does not reorder the cached
                // collection that other requests share.
                ArrayList mc = new ArrayList(mCols);
                mc.Sort();
                DataSource = mc;
                DataBind();

                // Items are looked up by text, so the renaming has to follow DataBind; when the
                // application label is missing, the raw column name stays.
                ListItem li = this.Items.FindByText("Custom1");
                if (li != null)
                {
                    c1 = (MantisCustomLabel)Page.Application["custom1"];
                    if (c1 != null)
                    {
                        li.Text = c1.Label;
                    }
                }

                li = Items.FindByText("Custom2");
                if (li != null)
                {
                    c2 = (MantisCustomLabel)Page.Application["custom2"];
                    if (c2 != null)
                    {
                        li.Text = c2.Label;
                    }
                }

                if (_strDefaultValue != string.Empty)
                {
                    // The default must match a bound item value, because setting SelectedValue to
                    // a value that is not in the list throws.
                    this.SelectedValue = _strDefaultValue;
                }
            }

            base.OnLoad(e);
        }
    }
}
