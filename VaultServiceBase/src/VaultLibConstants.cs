namespace VaultServiceBase
{
	/// <summary>
	/// Result codes of the server's label, query and history calls (VaultService.asmx): VTE_OK on
	/// success, the others as returned to the client.
	/// </summary>
	public class VaultLibConstants
	{
		/// <summary>The call succeeded.</summary>
		public const int VTE_OK = 0;
		/// <summary>The server failed internally.</summary>
		public const int VTE_INTERNAL = VaultLib.VaultClientException.Internal;
		/// <summary>The query token or request is not valid.</summary>
		public const int VTE_QRY_INVALID = VaultLib.VaultClientException.InvalidRequest;
		/// <summary>The query gave no result to return.</summary>
		public const int VTE_XML_NO_RESULT_RETURNED = 1010;
	}
}
