/*
 * Wraps one SourceSafe version entry as a history entry for the bridge. Each property reads
 * through the Version accessor, which throws ObjectDisposedException after Dispose. Dispose
 * releases the COM version through VSStoSOSDatabase.Release only once and then clears the field,
 * so repeated calls do nothing.
 */
using System;
using SourceSafe2005TypeLib;

namespace ClassicService
{
	/// <summary>
	/// The bridge's history entry over a SourceSafe version.
	/// </summary>
	public class VSStoSOSVersion : IVSStoSOSVersion
	{
		private IVSSVersion _version;

		public VSStoSOSVersion(IVSSVersion version)
		{
			_version = version;
		}

		private IVSSVersion Version
		{
			get
			{
				if (_version == null)
				{
					throw new ObjectDisposedException("VSStoSOSVersion");
				}
				return _version;
			}
		}

		public string Action
		{
			get { return Version.Action; }
		}

		public string Comment
		{
			get { return Version.Comment; }
		}

		public DateTime Date
		{
			get { return Version.Date; }
		}

		public string Label
		{
			get { return Version.Label; }
		}

		/// <summary>
		/// A label entry's comment is the label's comment; other entries have none.
		/// </summary>
		public string LabelComment
		{
			get { return string.IsNullOrEmpty(Version.Label) ? string.Empty : Version.Comment; }
		}

		public string Username
		{
			get { return Version.Username; }
		}

		public int VersionNumber
		{
			get { return Version.VersionNumber; }
		}

		public string VersionSpec
		{
			get
			{
				// The item is needed only for its Spec, so it is released in finally, even when
				// reading Spec throws.
				VSSItem item = Version.VSSItem;
				try
				{
					return item.Spec;
				}
				finally
				{
					VSStoSOSDatabase.Release(item);
				}
			}
		}

		public IVSStoSOSItem GetVSSItem()
		{
			// Unlike VersionSpec, this method does not release the item; it is handed to the
			// returned VSStoSOSItem.
			return new VSStoSOSItem(Version.VSSItem);
		}

		public void Dispose()
		{
			if (_version != null)
			{
				VSStoSOSDatabase.Release(_version);
				_version = null;
			}
		}
	}
}
