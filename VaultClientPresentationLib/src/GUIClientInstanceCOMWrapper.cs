namespace VaultClientPresentationLib
{
	/// <summary>
	/// The GUI client instance as hosted by an IDE through COM; its dialogs hide the controls that
	/// the IDE's own options cover.
	/// </summary>
	public class GUIClientInstanceCOMWrapper : GUIClientInstance
	{
		/// <summary>Whether the host is a .NET IDE (the dialogs hide the IDE-only controls).</summary>
		public bool _bInsideDotNet = false;
	}
}
