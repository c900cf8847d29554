using System;
using System.Collections;
using System.Collections.Generic;

namespace VaultClientUILib
{
	/// <summary>
	/// The items of a VsTabStrip in tab order; adding or removing one adds or removes its tab.
	/// </summary>
	public class VsTabStripItemCollection : IEnumerable
	{
		private VsTabStrip _owner;

		internal VsTabStripItemCollection(VsTabStrip owner)
		{
			_owner = owner;
		}

		/// <summary>
		/// The number of items.
		/// </summary>
		public int Count
		{
			get { return ToList().Count; }
		}

		/// <summary>
		/// The item at a tab position.
		/// </summary>
		public VsTabStripItem this[int nIndex]
		{
			get { return ToList()[nIndex]; }
		}

		/// <summary>
		/// Adds item as the last tab.
		/// </summary>
		public void Add(VsTabStripItem item)
		{
			_owner.TabPages.Add(item);
		}

		/// <summary>
		/// Removes item's tab; an item not in the strip is ignored.
		/// </summary>
		public void Remove(VsTabStripItem item)
		{
			_owner.TabPages.Remove(item);
		}

		/// <summary>
		/// True when item is one of the strip's tabs.
		/// </summary>
		public bool Contains(VsTabStripItem item)
		{
			return _owner.TabPages.Contains(item);
		}

		/// <summary>
		/// Enumerates a copy, so tabs may be added or removed while enumerating.
		/// </summary>
		public IEnumerator GetEnumerator()
		{
			return ToList().GetEnumerator();
		}

		private List<VsTabStripItem> ToList()
		{
			List<VsTabStripItem> items = new List<VsTabStripItem>();
			foreach (object page in _owner.TabPages)
			{
				VsTabStripItem item = page as VsTabStripItem;
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}
	}
}
