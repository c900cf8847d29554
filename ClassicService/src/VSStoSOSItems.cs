using System;
using System.Collections;

namespace ClassicService
{
	/// <summary>
	/// A list of bridge items (a project's children, a file's links), enumerated as IVSStoSOSItem.
	/// </summary>
	public class VSStoSOSItems : IEnumerable, IDisposable
	{
		private readonly ArrayList _alItems = new ArrayList();

		public void Add(IVSStoSOSItem item)
		{
			_alItems.Add(item);
		}

		public int Count
		{
			get { return _alItems.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _alItems.GetEnumerator();
		}

		/// <summary>
		/// Releases every item of the list.
		/// </summary>
		public void Dispose()
		{
			foreach (IVSStoSOSItem item in _alItems)
			{
				item.Dispose();
			}
			_alItems.Clear();
		}
	}
}
