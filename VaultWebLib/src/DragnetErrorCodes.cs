using System;

namespace VaultWebLib
{
	/// <summary>
	/// Status codes of the work item tracking web service calls (RemoteDragnetService), as the
	/// project pages test them.
	/// </summary>
	public class DragnetErrorCodes
	{
		/// <summary>The call succeeded.</summary>
		public const int DRAGNET_SUCCESS = 0;
	}
}
