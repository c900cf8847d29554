namespace VaultClientPresentationLib
{
	/// <summary>
	/// The GUI client instance as hosted by a web-site editor: the repository dialogs work on the
	/// site's folder and changes are committed at once.
	/// </summary>
	public class GUIClientInstanceDWWrapper : GUIClientInstance
	{
	}
}
