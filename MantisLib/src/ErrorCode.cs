using System;

namespace MantisLib
{
	/// <summary>
	/// Return codes of the facade calls as the web helpers test them (0 is success).
	/// </summary>
	public enum ErrorCode
	{
		Success = 0
	}
}
