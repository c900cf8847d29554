namespace VaultClientOperationsLib
{
	/// <summary>
	/// A progress message that is just a text.
	/// </summary>
	public class ProgressMessageSimpleString : ProgressMessage
	{
		public ProgressMessageSimpleString( string strMessage, MessageLevel level ) : base( level, strMessage )
		{
		}

		public ProgressMessageSimpleString( string strMessage ) : base( MessageLevel.Normal, strMessage )
		{
		}
	}
}
