using VaultClientOperationsLib;
using VaultLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// One row of the pending change set view: the pending change (ChangeSetItem) it shows, kept
	/// in the row's Tag.
	/// </summary>
	public class ChangeSetViewItem
	{
		private ChangeSetItem _item;

		/// <summary>A row for the pending change item.</summary>
		public ChangeSetViewItem(ChangeSetItem item)
		{
			_item = item;
		}

		/// <summary>The pending change the row shows.</summary>
		public ChangeSetItem ChangeSetItem
		{
			get { return _item; }
		}

		/// <summary>The texts of the row's columns: name, kind of change, folder, details.</summary>
		public string[] GetColumnTexts()
		{
			return new string[] { _item.DisplayName, _item.TypeString, RepositoryPath.GetFolder(_item.DisplayRepositoryPath), _item.Comment ?? string.Empty };
		}
	}
}
