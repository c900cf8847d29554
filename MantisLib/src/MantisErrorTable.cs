using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Result codes of the saved-query and diff calls (0 is success).
	/// </summary>
	public enum MantisErrorTable
	{
		Success = 0,
		AccessDenied = 1009,
		UnknownError = 1100,
		ServiceInternalError = 1101,
		ServiceInternalError2 = 1105,
		UserDoesNotExist = 1406,
		ProjectNotFound = 1407,
		ReportNotFound = 1408
	}
}
