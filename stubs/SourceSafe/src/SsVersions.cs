// Stand-in for the SourceSafe automation versions collection (IVSSVersions): an item's history.
using System.Collections;
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// An item's history, newest entry first.
	/// </summary>
	internal class SsVersions : IVSSVersions
	{
		private readonly ArrayList _alVersions = new ArrayList();

		public void Add(SsVersion version)
		{
			_alVersions.Add(version);
		}

		public int Count
		{
			get { return _alVersions.Count; }
		}

		/// <summary>
		/// The entry at a 1-based position (1 is the newest).
		/// </summary>
		public VSSVersion this[object sItem]
		{
			get { return (VSSVersion)_alVersions[System.Convert.ToInt32(sItem) - 1]; }
		}

		public IEnumerator GetEnumerator()
		{
			return _alVersions.GetEnumerator();
		}
	}
}
