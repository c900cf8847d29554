using System.Windows.Forms;
using System.Security.Cryptography;
using VaultClientOperationsLib;
using VaultLib;
using VaultClientUILib;
using VaultClientNetLib;

namespace VaultClientPresentationLib
{
	// Summary action type
	public enum SummaryActionType
	{
		/// <summary>
		/// The trailing comma after AtAGlance is legal and has no effect.
		/// </summary>
		None, 
		AtAGlance,
	}

	// View control types
	public enum ViewControlType
	{
		/// <summary>
		/// The transient and folder import/export explorers are separate types, so code that
		/// handles RepositoryExplorer does not cover them on its own.
		/// </summary>
		RepositoryExplorer,
		TransientRepositoryExplorer,
		FolderImportExportRepositoryExplorer,
		ChangeSetView,
		ChangeSetViewWithWorkItems,
		ConnectedStateStatusBarPanel,
		MessagesView,
		UsernameStatusBarPanel,
		SecurityStatusBarPanel,
		StatusSearchView,
		RepositorySearchView,
		EmailView,
		NotificationsView,
		FindInFilesResultsView,
		/// <summary>
		/// The status bar panels of the main window: user name, security level, connection state.
		/// </summary>
		ClientUsernameStatusBarView,
		ClientSecurityStatusBarView,
		ClientConnectedStatusBarView
	}

#pragma warning disable 1591
	/// <summary>
	/// Raised when a tag link is clicked, with the tag text and the query filter to run for it.
	/// </summary>
	public delegate void TagLinkClicked(MantisLib.MantisItemQueryFilter query, string strTag);
#pragma warning restore 1591
}
