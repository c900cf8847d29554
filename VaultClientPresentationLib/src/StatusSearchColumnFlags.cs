using System;

namespace VaultClientPresentationLib
{
	[Flags]
	[Serializable()]
	public enum StatusSearchColumnFlags
	{
		/// <summary>
		/// Each column has its own bit, so values combine with bitwise OR.
		/// </summary>
		Item = 1,
		Details = 2,
		Type = 4,
		RepositoryPath = 8,
		Date = 16,
		Status = 32,
		/// <summary>
		/// All is 63, the sum 1+2+4+8+16+32; it must be updated whenever a column bit is added.
		/// </summary>
		All = 63 //Item + Details + Type + RepositoryPath + Date + Status,
	}
}
