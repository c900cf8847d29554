using System;
using System.Collections;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// An item's history, newest first, enumerated as IVSStoSOSVersion. SourceSafe's enumeration
	/// is read to its end at once, so no enumerator is left open in the database.
	/// </summary>
	public class VSStoSOSVersions : IEnumerable, IDisposable
	{
		private readonly ArrayList _alVersions = new ArrayList();

		public VSStoSOSVersions(IVSSVersions versions)
		{
			foreach (IVSSVersion version in versions)
			{
				_alVersions.Add(new VSStoSOSVersion(version));
			}
			VSStoSOSDatabase.Release(versions);
		}

		public int Count
		{
			get { return _alVersions.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return _alVersions.GetEnumerator();
		}

		/// <summary>
		/// Releases every entry.
		/// </summary>
		public void Dispose()
		{
			foreach (VSStoSOSVersion version in _alVersions)
			{
				version.Dispose();
			}
			_alVersions.Clear();
		}
	}
}
