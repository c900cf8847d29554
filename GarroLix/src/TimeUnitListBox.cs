/*
 * A ListBox of time units from AlleNo.Helpers.ListTimeUnitVals, showing Label and storing ID as
 * each value. Units are fetched on every load but bound only on the first request, so postbacks
 * keep their items and selection. With IsQuery set, an "(Ignore)" entry of -1 is put first and
 * selected, and SelectedValues then reports null. IsQuery must be set before OnLoad runs.
 */
using System;
using System.Collections.Generic;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;

namespace GarroLix
{
    [DefaultProperty("DefaultText"), ToolboxData("<{0}:TimeUnitListBox runat=server></{0}:TimeUnitListBox>")]
    public class TimeUnitListBox : ListBox
    {
        private List<MantisLib.MantisTimeUnit> mtu = new List<MantisLib.MantisTimeUnit>();

        private string _strDefaultText = string.Empty;
        private bool _bIsQuery = false;

        [DefaultValue(""), Category("Appearance"), Bindable(true)]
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

        // gets selected time unit IDs or IDS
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

        public TimeUnitListBox()
        {
            // Rows starts at 1; a markup value set later decides which CSS branch OnInit takes.
            Rows = 1;
            ViewState["time_units"] = mtu;
            DataTextField = "Label";
            DataValueField = "ID";
        }

        protected override void OnInit(EventArgs e)
        {
            // With one row, the CSS class depends on whether the browser name is "ie", and any
            // exception while reading it falls back to "listcontrol_fixed". Multi-row lists always
            // use "listcontrol".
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
            AlleNo.Helpers.ListTimeUnitVals(Page, out mtu);
            // Skipping the bind on postback preserves the user's posted choice.
            if (!Page.IsPostBack)
            {
                this.DataSource = mtu;

                // We eat it if we cant add this guy.. its not a big deal
                try
                {
                    this.DataBind();
                }
                catch
                {
                    // A failed bind outside query mode leaves a blank -1 entry at the top,
                    // selected, so the list still posts a value.
                    if (!_bIsQuery)
                    {
                        ListItem li2 = new ListItem(string.Empty, (-1).ToString());
                        Items.Insert(0, li2);
                        li2.Selected = true;
                    }
                }

                // Query mode inserts "(Ignore)" at index 0 after binding, above every time unit,
                // and selects it.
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
