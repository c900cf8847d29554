/*
 * Provides a list box of item types that binds itself to the collection AlleNo.Helpers.ListTypes
 * returns, with Label as text and ID as value. Binding happens only on the first request; on
 * postbacks the items are restored from view state. In query mode an "(Ignore)" entry with value
 * -1 is placed first and selected, and SelectedValues treats a lone -1 selection as no selection.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections;
using System.Web.UI.HtmlControls;

namespace GarroLix
{
	[DefaultProperty("Text"),
    ToolboxData("<{0}:TypeListBox runat=server></{0}:TypeListBox>")]
	public class TypeListBox : ListBox
	{
        private MantisLib.MantisItemTypeColl mTypes = new MantisLib.MantisItemTypeColl();
        string _strDefaultText = string.Empty;
        public TypeListBox()
		{
            this.Rows = 1;
            ViewState["types"] = mTypes;
            this.DataTextField = "Label";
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


        /// <summary>
        /// Parses every selected value as an int. Returns null when the only selection is the -1
        /// placeholder, and otherwise all selected IDs, which is an empty array when nothing is
        /// selected.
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
        private bool _bIsQuery;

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

        protected override void OnInit(EventArgs e)
        {
            // Single-row lists get a CSS class chosen by browser: "listcontrol" for IE, and
            // "listcontrol_fixed" for other browsers or when the browser can't be read. Multi-row
            // lists always use "listcontrol".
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
            
            // Runs on every request, postbacks included, before base.OnLoad, even though the list
            // is bound only on the first request.
            AlleNo.Helpers.ListTypes(this.Page, out mTypes);

            if (!this.Page.IsPostBack)
            {
                this.DataSource = mTypes;
                try
                {
                    this.DataBind();
                }
                catch
                {
                    // If binding throws and this is not a query list, a blank entry with value -1
                    // is inserted and selected in place of the types.
                    if (!_bIsQuery)
                    {
                        ListItem l = new ListItem("", (-1).ToString());
                        this.Items.Insert(0, l);
                        l.Selected = true;
                    }
                }

                // Inserted at index 0 after binding, so "(Ignore)" sits above the types and is the
                // preselected choice.
                if (_bIsQuery)
                {
                    ListItem l = new ListItem("(Ignore)", (-1).ToString());
                    this.Items.Insert(0, l);
                    l.Selected = true;
                }
            

            }
            base.OnLoad(e);
        }
    }

}
