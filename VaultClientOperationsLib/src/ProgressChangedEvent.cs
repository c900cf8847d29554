namespace VaultClientOperationsLib
{
	/// <summary>
	/// How far the running operation has got, 0 to 100.
	/// </summary>
	public class ProgressChangedEvent : BaseEvent
	{
		public int ProgressPercent;

		public ProgressChangedEvent( int nProgressPercent )
		{
			ProgressPercent = nProgressPercent;
		}
	}
}
