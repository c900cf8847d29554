namespace VaultClientPresentationLib
{
	/// <summary>
	/// The argument of a GUIClientThreadCommandType.Shelve command: the rows of the change set
	/// view to shelve and the IDE's open documents (GUIClientInstance.ShelveChangeSetView).
	/// </summary>
	public class ShelveCommand
	{
		private ChangeSetViewItem[] _items;
		private ShelvesetItemIDEInfo[] _ideInfos;

		/// <summary>Shelving items, with the IDE's open documents ideInfos (may be empty).</summary>
		public ShelveCommand(ChangeSetViewItem[] items, ShelvesetItemIDEInfo[] ideInfos)
		{
			_items = items;
			_ideInfos = ideInfos;
		}

		/// <summary>The rows to shelve.</summary>
		public ChangeSetViewItem[] Items
		{
			get { return _items; }
		}

		/// <summary>The IDE's open documents and their caret lines.</summary>
		public ShelvesetItemIDEInfo[] IDEInfos
		{
			get { return _ideInfos; }
		}
	}
}
