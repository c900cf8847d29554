/*
 * Builds each row of a Repeater as a panel holding one ValueCheckBox, fills that box from the
 * row's data item when the panel is data-bound, and ticks it if the item's ID is in the array
 * passed to the constructor. InstantiateIn wires two handlers: the panel's DataBinding handler
 * fills the box, and the box's CheckedChanged handler passes the change to any CheckClick
 * subscriber, with the box as sender.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using MantisLib;

namespace GarroLix
{
    class CheckboxRepeaterTemplate : ITemplate
    {
        /// <summary>
        /// IDs whose boxes start ticked; they are read on every data binding, so the array must be
        /// set before the repeater binds.
        /// </summary>
        public int[] _checkedValues;
        public event EventHandler CheckClick;
        public CheckboxRepeaterTemplate(int[] checkedValues)
            : base()
        {
            _checkedValues = checkedValues;
        }


        public void InstantiateIn(Control container)
        {
            Panel pnl = new Panel();
            pnl.ID = "valRepeater";

            ValueCheckBox cb = new ValueCheckBox();
            cb.ID = "cbval";
            cb.CheckedChanged += new EventHandler(cb_CheckedChanged);

            pnl.Controls.Add(cb);

            pnl.DataBinding += new EventHandler(Item_DataBinding);
            container.Controls.Add(pnl);
        }

      
        void cb_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox cb = (CheckBox)sender;

            if (CheckClick != null)
                CheckClick((ValueCheckBox)sender, e);
        }

        private void Item_DataBinding(object sender, EventArgs e)
        {

            Panel pnl = (Panel)sender;
            RepeaterItem container = (RepeaterItem)pnl.NamingContainer;

            // Every data item must expose an int ID; it becomes the box's Value and is matched
            // against _checkedValues.
            int id = (int)DataBinder.Eval(container.DataItem, "ID");

            string label = String.Empty;
            if (container.DataItem is MantisUser)
            {
                label = (string)DataBinder.Eval(container.DataItem, "LoginHtml");
            }
            else if (container.DataItem is MantisMilestone)
            {
                label = (string)DataBinder.Eval(container.DataItem, "NameHtml");
            }
            else
            {
                label = (string)DataBinder.Eval(container.DataItem, "LabelHtml");
            }

            ValueCheckBox cb = (ValueCheckBox)pnl.FindControl("cbval");

            cb.Text = label;
            cb.Value = id.ToString();
            cb.RealName = label;
            cb.Attributes["name"] = label.ToString();
            cb.ID = "cbval";
            // The box is only ever ticked here, never cleared; a match on any array entry ends the
            // search.
            foreach (int val in _checkedValues)
            {
                if (id == val)
                {
                    cb.Checked = true;
                    break;
                }
            }

            pnl.ID = "valRepeater";

        }
    }
}
