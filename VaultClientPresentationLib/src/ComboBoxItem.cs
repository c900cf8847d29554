using System;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// A combo box entry: the text shown and the value it stands for (Tag).
	/// </summary>
	public class ComboBoxItem
	{
		private string _strText;
		private object _tag;

		/// <summary>An entry showing strText for the value tag.</summary>
		public ComboBoxItem(string strText, object tag)
		{
			_strText = strText;
			_tag = tag;
		}

		/// <summary>The text shown.</summary>
		public string Text
		{
			get { return _strText; }
		}

		/// <summary>The value.</summary>
		public object Tag
		{
			get { return _tag; }
		}

		/// <summary>The text shown, which the combo box displays.</summary>
		public override string ToString()
		{
			return _strText;
		}

		/// <summary>
		/// Selects the first entry of the combo box whose value equals value; returns false and
		/// leaves the selection alone when there is none.
		/// </summary>
		public static bool SelectByValue(ComboBox combo, object value)
		{
			for (int i = 0; i < combo.Items.Count; i++)
			{
				ComboBoxItem item = combo.Items[i] as ComboBoxItem;
				// A stored number selects the entry whose enum value it is (options keep enums as numbers).
				if (item != null && (object.Equals(item.Tag, value)
					|| (item.Tag is Enum && value is int && Convert.ToInt32(item.Tag) == (int)value)))
				{
					combo.SelectedIndex = i;
					return true;
				}
			}
			return false;
		}
	}
}
