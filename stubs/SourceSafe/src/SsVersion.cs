// Stand-in for the SourceSafe automation version object (VSSVersion): one history entry of an item.
using System;
using SourceSafe2005TypeLib;

namespace SourceSafe
{
	/// <summary>
	/// A history entry; its VSSItem is the item as it was at that version.
	/// </summary>
	internal class SsVersion : VSSVersion
	{
		private readonly SsItem _item;
		private readonly SsStore.Version _version;

		public SsVersion(SsItem item, SsStore.Version version)
		{
			_item = item;
			_version = version;
		}

		public string Username
		{
			get { return _version.User; }
		}

		public int VersionNumber
		{
			get { return _version.Number; }
		}

		public string Action
		{
			get { return _version.Action; }
		}

		public DateTime Date
		{
			get { return _version.Date; }
		}

		public string Comment
		{
			get { return _version.Comment; }
		}

		public string Label
		{
			get { return _version.Label; }
		}

		public VSSItem VSSItem
		{
			get { return _item.AtVersion(_version.Number); }
		}
	}
}
