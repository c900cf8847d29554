namespace VaultServiceBase
{
	/// <summary>
	/// States a repository can be in when repositories are listed.
	/// </summary>
	public enum RepositoryState
	{
		/// <summary>In normal use.</summary>
		Normal = 0
	}
}
