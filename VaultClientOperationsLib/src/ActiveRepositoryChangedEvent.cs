namespace VaultClientOperationsLib
{
	/// <summary>
	/// Another repository became the active one.
	/// </summary>
	public class ActiveRepositoryChangedEvent : BaseEvent
	{
		public string RepositoryName;

		public ActiveRepositoryChangedEvent( string strRepositoryName )
		{
			RepositoryName = strRepositoryName;
		}
	}
}
