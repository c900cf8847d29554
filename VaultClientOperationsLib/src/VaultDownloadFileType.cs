namespace VaultClientOperationsLib
{
	/// <summary>
	/// Kinds of data a client keeps in its cache files (the tree is the base kind).
	/// </summary>
	public enum VaultDownloadFileType
	{
		VaultDownloadFileBaseType = PluginRepositoryConnection.TREE_TYPE
	}
}
