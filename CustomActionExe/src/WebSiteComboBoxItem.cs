/*
 * Pairs display text with a tag for ComboBox items. ToString supplies the text the box shows.
 */
using System.Windows.Forms;

namespace CustomActionExe
{
    public class WebSiteComboBoxItem
    {
        private string _text;
        private object _tag;

        public WebSiteComboBoxItem(string text, object tag)
        {
            _text = text;
            _tag = tag;
        }

        public override string ToString()
        {
            return _text;
        }

        public object Tag
        {
            get { return _tag; }
        }

        /// <summary>
        /// Unboxes each tag and val as int, so a cast throws for other items or types. The first
        /// match is selected, and no match leaves the selection unchanged.
        /// </summary>
        public static void SelectByValue(ComboBox control, object val)
        {
            // find the item by the specified value and set it to the selected item
            for (int i = 0; i < control.Items.Count; ++i)
            {
                if ((int)((WebSiteComboBoxItem)control.Items[i]).Tag == (int)val)
                {
                    control.SelectedIndex = i;
                    break;
                }
            }
        }
    }
}
