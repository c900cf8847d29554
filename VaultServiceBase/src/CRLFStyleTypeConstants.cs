namespace VaultServiceBase
{
	/// <summary>
	/// End-of-line conversion settings of a file (the values above VaultLib.VaultUtils.EOLID.Undefined
	/// that a version stores).
	/// </summary>
	public enum CRLFStyleTypeConstants
	{
		/// <summary>No conversion.</summary>
		vltNone = 1,
		/// <summary>The line ends of the client's platform.</summary>
		vltNative = 2,
		/// <summary>LF line ends.</summary>
		vltLF = 4,
		/// <summary>CR LF line ends.</summary>
		vltCRLF = 5,
		/// <summary>CR line ends.</summary>
		vltCR = 3
	}
}
