namespace VaultClientPresentationLib
{
	/// <summary>
	/// Raised by the work item browser (BrowseForFotressItems.NotifyEnableDisableMenuItems) when
	/// its commands become usable (bEnable: a project is selected) or not.
	/// </summary>
	public delegate void EnableDisableMenuItems(bool bEnable);
}
