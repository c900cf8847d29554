namespace VaultService
{
	/// <summary>
	/// Result codes of the settings and plugin calls of VaultAdminService.asmx and VaultService.asmx.
	/// </summary>
	public enum VaultServiceStatusCodes
	{
		/// <summary>The call succeeded.</summary>
		VSC_Success = 0,
		/// <summary>The call failed.</summary>
		VSC_Failure = VaultLib.VaultServiceCodes.ErrorBase,
		/// <summary>The call failed in the server.</summary>
		VSCVault_StatusUnknownError = VaultLib.VaultServiceCodes.ERROR_INTERNAL,
		/// <summary>The database could not be read or written.</summary>
		VSCVault_StatusDbFailure = VaultLib.VaultServiceCodes.ERROR_SQLACCESS
	}
}
