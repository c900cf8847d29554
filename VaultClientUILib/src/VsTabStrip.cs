using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Tab strip of document pages (VsTabStripItem). It raises TabStripItemSelectionChanged when an
	/// item is added, removed or selected; during BeginInit/EndInit nothing is raised.
	/// </summary>
	public class VsTabStrip : TabControl, ISupportInitialize
	{
		private VsTabStripItemCollection _items;
		private int _nInitCount = 0;

		/// <summary>
		/// Whether the strip scrolls its tabs when they don't fit; the tab control already does, so the
		/// designer's setting is only kept.
		/// </summary>
		public bool AutoScroll { get; set; }

		/// <summary>
		/// Raised after an item was added, removed or selected.
		/// </summary>
		public event TabStripItemChangedHandler TabStripItemSelectionChanged;

		public VsTabStrip()
		{
			_items = new VsTabStripItemCollection(this);
		}

		/// <summary>
		/// The strip's items in tab order.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VsTabStripItemCollection Items
		{
			get { return _items; }
		}

		/// <summary>
		/// The item shown, or null; setting an item not in the strip is ignored.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public VsTabStripItem SelectedItem
		{
			get { return SelectedTab as VsTabStripItem; }
			set
			{
				if (value != null && TabPages.Contains(value))
				{
					SelectedTab = value;
				}
			}
		}

		public void BeginInit()
		{
			_nInitCount++;
		}

		public void EndInit()
		{
			if (_nInitCount > 0)
			{
				_nInitCount--;
			}
		}

		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			base.OnSelectedIndexChanged(e);
			OnTabStripItemChanged(new TabStripItemChangedEventArgs(SelectedItem, VsTabStripItemChangeTypes.SelectionChanged));
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control is VsTabStripItem)
			{
				OnTabStripItemChanged(new TabStripItemChangedEventArgs((VsTabStripItem)e.Control, VsTabStripItemChangeTypes.Added));
			}
		}

		protected override void OnControlRemoved(ControlEventArgs e)
		{
			base.OnControlRemoved(e);
			if (e.Control is VsTabStripItem)
			{
				OnTabStripItemChanged(new TabStripItemChangedEventArgs((VsTabStripItem)e.Control, VsTabStripItemChangeTypes.Removed));
			}
		}

		/// <summary>
		/// Raises TabStripItemSelectionChanged, except during BeginInit/EndInit.
		/// </summary>
		protected virtual void OnTabStripItemChanged(TabStripItemChangedEventArgs e)
		{
			if (_nInitCount == 0 && TabStripItemSelectionChanged != null)
			{
				TabStripItemSelectionChanged(e);
			}
		}
	}
}
