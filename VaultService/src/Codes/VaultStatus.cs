namespace VaultService
{
	/// <summary>
	/// Result codes of the shelved-file download and plugin calls of VaultService.asmx.
	/// </summary>
	public enum VaultStatus
	{
		/// <summary>The call succeeded.</summary>
		V_OK = 0,
		/// <summary>A failure with no more specific reason.</summary>
		V_UNKNOWN_ERROR = VaultLib.VaultClientException.Internal,
		/// <summary>The download could not be prepared (e.g. the session holds no download lock).</summary>
		V_INITIALIZE_GET_FILE_ERROR = VaultLib.VaultClientException.NoDlForDnldPending,
		/// <summary>No plugin is registered under the URL given.</summary>
		V_PLUGIN_URL_NOT_FOUND = VaultLib.VaultClientException.InvalidRequest
	}
}
