/*
 * A priority ListBox whose items come from AlleNo.Helpers.ListItemPriorities, showing Label and
 * storing ID as each value. Priorities are fetched on every load but bound only on the first
 * request; on postback the ListBox keeps its items itself. With IsQuery set, an "(Ignore)" entry
 * of -1 is put first and selected, and SelectedValues reports it as null. IsQuery therefore has to
 * be set before OnLoad, e.g. in markup.
 */
using System;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GarroLix
{
    [ToolboxData("<{0}:PriorityListBox runat=server></{0}:PriorityListBox>"),DefaultProperty("Text")]
    public class PriorityListBox : ListBox
    {
        private MantisLib.MantisPriorityColl mps = new global::MantisLib.MantisPriorityColl();

        private string text;
        private bool _bIsQuery = false;

        [Bindable(true),Category("Appearance"),DefaultValue("")]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
            }
        }

        // gets selected priority IDs
        public int[] SelectedValues
        {
            get
            {
                System.Collections.ArrayList idarray = new System.Collections.ArrayList();
                foreach (ListItem li in Items)
                    if (li.Selected)
                        idarray.Add(int.Parse(li.Value));

                // if they chose ignore from the query string - return null
                if (idarray.Count == 1 && (int)idarray[0] == -1)
                {
                    return null;
                }

                if (idarray != null)
                {
                    return (int[])idarray.ToArray(typeof(int));
                }

                return null;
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

        public PriorityListBox()
        {
            // One row by default. A Rows value set in markup is applied after this and decides the
            // CSS branch in OnInit.
            Rows = 1;
            ViewState["priorities"] = mps;
            DataTextField = "Label";
            DataValueField = "ID";
        }

        protected override void OnInit(EventArgs e)
        {
            // Single-row lists get "listcontrol" when the browser name is "ie" and
            // "listcontrol_fixed" otherwise, including when the browser lookup throws. Multi-row
            // lists always get "listcontrol".
            if (Rows == 1)
            {
                try
                {
                    string bName = Page.Request.Browser.Browser;
                    if (bName != null && bName.ToLower() == "ie")
                        CssClass = "listcontrol";
                    else
                        CssClass = "listcontrol_fixed";
                }
                catch
                {
                    CssClass = "listcontrol_fixed";
                }
            }
            else
                CssClass = "listcontrol";

            base.OnInit(e);
        }

        protected override void OnLoad(EventArgs e)
        {
            AlleNo.Helpers.ListItemPriorities(Page,out mps);
            // Binding only when not a postback keeps the user's posted selection from being reset.
            if (!Page.IsPostBack)
            {
                this.DataSource = mps;

                // A failed bind is not critical - we just eat it
                try
                {
                    this.DataBind();
                }
                catch
                {
                    // If binding fails in non-query mode, a blank -1 entry is put first and
                    // selected so the list still has a value.
                    if (!_bIsQuery)
                    {
                        ListItem li2 = new ListItem(string.Empty, (-1).ToString());
                        Items.Insert(0, li2);
                        li2.Selected = true;
                    }
                }
                // In query mode "(Ignore)" is inserted at index 0 after binding, so it sits above
                // all priorities and starts selected.
                if (_bIsQuery)
                {
                    ListItem li = new ListItem("(Ignore)", (-1).ToString());
                    Items.Insert(0, li);
                    li.Selected = true;
                }
            }
            base.OnLoad(e);
        }
    }
}
