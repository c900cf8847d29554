using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Result codes of the attachment and item calls (0 is success).
	/// </summary>
	public enum ResultCode
	{
		SUCCESS = 0,
		DB_CALL_FAILED = 1105,
		ITEM_DOES_NOT_EXIST = 1401,
		USER_AUTHORITY_INSUFFICIENT = 1402,
		INVALID_ATTACHMENT_FILE = 1501,
		ADD_ATTACHMENT_RECORD_FAILED = 1502,
		ADD_ATTACHMENT_FILE_DATA_FAILED = 1503,
		ATTACHMENT_DOES_NOT_EXIST = 1504,
		DELETE_ATTACHMENT_FAILED = 1505,
		LIST_ATTACHMENT_INFO_FAILED = 1506
	}
}
