namespace VaultClientPresentationLib
{
	/// <summary>
	/// A view the client docks in its main window.
	/// </summary>
	public interface IViewControl
	{
		/// <summary>Which view this is.</summary>
		ViewControlType GetControlType();
	}
}
