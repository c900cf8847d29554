using System.Collections;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Several progress messages at once; each element of Messages is a ProgressMessage.
	/// </summary>
	public class BulkMessageEvent : BaseEvent
	{
		public ArrayList Messages;

		public BulkMessageEvent( ArrayList messages )
		{
			Messages = ( messages != null ) ? messages : new ArrayList();
		}
	}
}
