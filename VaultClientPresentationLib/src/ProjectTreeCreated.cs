namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by the work item browser (BrowseForFotressItems.NotifyProjectTreeCreated) once its
	/// project tree has been built.
	/// </summary>
	public delegate void ProjectTreeCreated();
}
