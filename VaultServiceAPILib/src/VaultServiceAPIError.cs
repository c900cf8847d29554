using System;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Status codes the service layer returns when a call fails outside the business logic.
	/// They sit above the database and API codes so a client can tell them apart.
	/// </summary>
	public class VaultServiceAPIError
	{
		/// <summary>An exception the call did not expect was caught.</summary>
		public const int SERVER_INTERNAL_ERROR = 9000;
		/// <summary>The application itself reported a failure (for example an unavailable resource).</summary>
		public const int SERVER_APP_ERROR = 9001;
		/// <summary>The session's worker thread is still busy with an earlier request.</summary>
		public const int WORKER_THREAD_INUSE = 9002;
	}
}
