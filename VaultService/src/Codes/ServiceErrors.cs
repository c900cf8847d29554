namespace VaultService
{
	/// <summary>
	/// Status of a file upload (VaultFileUpload.aspx): logged, and for failures sent to the client
	/// in the VaultError header.
	/// </summary>
	public enum ServiceErrors
	{
		/// <summary>The file was stored.</summary>
		vsSuccess = 0,
		/// <summary>The request carried no valid authorisation cookie.</summary>
		vsMissingCredentials = 1,
		/// <summary>The request was malformed (no file, no item to store it for).</summary>
		vsIHttpError = 2,
		/// <summary>The temporary file could not be written.</summary>
		vsITempFileError = 3,
		/// <summary>The file could not be stored for its item.</summary>
		vsIWebLastError = 4,
		/// <summary>The CRC of the received file is not the one the client gave.</summary>
		vsIInvalidCrc = 5
	}
}
