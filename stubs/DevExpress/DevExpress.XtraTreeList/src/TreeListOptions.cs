// Part of the stand-in for DevExpress.XtraTreeList (not served): the common base of the tree list's option bags;
// a change to any option re-lays out and repaints the owner.
using System;

namespace DevExpress.XtraTreeList
{
	/// <summary>
	/// Base of the option bags: tells the owner when an option changes.
	/// </summary>
	public abstract class TreeListOptions
	{
		private readonly Action _onChanged;

		internal TreeListOptions(Action onChanged)
		{
			_onChanged = onChanged;
		}

		/// <summary>Stores a new option value and tells the owner when it differs from the old one.</summary>
		protected void Set(ref bool bField, bool bValue)
		{
			if (bField != bValue)
			{
				bField = bValue;
				if (_onChanged != null)
				{
					_onChanged();
				}
			}
		}
	}
}
