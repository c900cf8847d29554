/*
 * Holds the string constants that name the shadow folder settings, the associations section, its
 * element and attribute names, and the log file. Readers and writers of those settings all use
 * these same keys.
 */
namespace VaultShadowFolder
{
	public class VaultShadowFolderWebConfigElement
	{
		public const string Login = "shadowfolder_login";
		public const string Password = "shadowfolder_password";
		public const string ServerURL = "shadowfolder_vaultserver";
		public const string URL = "shadwofolder_url";
		public const string Registered = "shadwofolder_registered";
		public const string LocalCachePath = "shadowfolder_cachepath";

		public const string WorkingFolderAssociations = "WorkingFolderAssociations";
		public const string SecurityToken = "SecurityToken";

		public const string WorkingFolderAssociationsValue = "Shadow Folder Associations";
		public const string RepositoryAttributes = "rep";
		public const string SFAAttributes = "sfa";

		/// <summary>
		/// These values are the stored names themselves, so changing one stops settings saved under
		/// the old name from being found.
		/// </summary>
		public const string SFAXMLKeyAttribute = "assoc_key";
		public const string RepositoryPathAttribute = "reppath";
		public const string LocalPathAttribute = "localpath";
		public const string ReadOnlyAttribute = "readonly";

		public const string RepositoryIDAttribute = "repid";
		public const string SynchRepositoryAttribute = "synchepository";
		public const string FileDateOptionAttribute = "filedateoption";
		public const string InitialGetAttribute = "initialget";
		public const string WebPathAttribute = "webpath";

		public const string ShadowFolderLogFile = "shadowfolder.log";
	}
}
