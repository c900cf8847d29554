using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// A cloud (facet) of a query: the values of one item field with their item counts.
	/// </summary>
	[Serializable]
	public class Cloud : List<CloudItem>
	{
		/// <summary>
		/// Number of values in the cloud.
		/// </summary>
		public int NumCloudItems
		{
			get { return Count; }
		}

		/// <summary>
		/// The values in pages of nPerPage by popularity: the first page holds the values with the
		/// most items; each page is in alphabetical order.
		/// </summary>
		public CloudItem[][] PagedBy(int nPerPage)
		{
			return PagedBy(nPerPage, false);
		}

		/// <summary>
		/// The values in pages of nPerPage (all in one page when nPerPage is not positive), by
		/// popularity or, when bAlphabetical, alphabetically throughout; each page is in
		/// alphabetical order. There is always at least one page.
		/// </summary>
		public CloudItem[][] PagedBy(int nPerPage, bool bAlphabetical)
		{
			List<CloudItem> items = new List<CloudItem>(this);
			Comparison<CloudItem> byName = delegate(CloudItem a, CloudItem b) { return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase); };
			if (bAlphabetical)
				items.Sort(byName);
			else
				items.Sort(delegate(CloudItem a, CloudItem b) { int n = b.Count.CompareTo(a.Count); return n != 0 ? n : byName(a, b); });

			if (nPerPage <= 0)
				nPerPage = Math.Max(items.Count, 1);
			int nPages = Math.Max((items.Count + nPerPage - 1) / nPerPage, 1);
			CloudItem[][] pages = new CloudItem[nPages][];
			for (int i = 0; i < nPages; i++)
			{
				List<CloudItem> page = items.GetRange(i * nPerPage, Math.Min(nPerPage, items.Count - i * nPerPage));
				page.Sort(byName);
				pages[i] = page.ToArray();
			}
			return pages;
		}
	}
}
