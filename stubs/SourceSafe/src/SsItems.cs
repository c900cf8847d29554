// Stand-in for the SourceSafe automation items collection (IVSSItems): a project's children or a file's links.
using System.Collections;
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// A list of items, reachable by 1-based index or by name.
	/// </summary>
	internal class SsItems : IVSSItems
	{
		private readonly ArrayList _alItems = new ArrayList();

		public void Add(VSSItem item)
		{
			_alItems.Add(item);
		}

		public int Count
		{
			get { return _alItems.Count; }
		}

		public VSSItem this[object sItem]
		{
			get
			{
				if (sItem is int)
				{
					return (VSSItem)_alItems[(int)sItem - 1];
				}
				foreach (VSSItem item in _alItems)
				{
					if (string.Compare(item.Name, sItem as string, true) == 0)
					{
						return item;
					}
				}
				throw SsError.Raise(SsError.NOT_FOUND, "Item not found: " + sItem);
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _alItems.GetEnumerator();
		}
	}
}
