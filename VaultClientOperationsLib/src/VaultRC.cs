namespace VaultClientOperationsLib
{
	/// <summary>
	/// Status values of the responses the client gets from the server.
	/// </summary>
	public class VaultRC
	{
		/// <summary>
		/// Status of a response item (VaultResponseItem.Status).
		/// </summary>
		public sealed class ResponseStatus
		{
			/// <summary>The request succeeded.</summary>
			public const int Success = 0;
			/// <summary>A file the server made ready for download, which the client then fetched.</summary>
			public const int S_OK = ClientInstance.STATUS_READY_FOR_DOWNLOAD;
		}
	}
}
