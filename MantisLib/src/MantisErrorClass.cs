using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Result codes of the list-value and item calls, mapped from DataBaseErrorClass (0 is success).
	/// </summary>
	public enum MantisErrorClass
	{
		GENERAL_SUCCESS_CODE = 0,
		ERROR_ACCESS_DENIED = 1009,
		ERROR_LABEL_IN_USE = 1010,
		ERROR_MAIN_OTHER = 1101,
		ERROR_DB_CONN_NULL = 1102,
		ERROR_DB_NOT_SAVED = 1106,
		ERROR_DB_NOT_MODIFIED = 1107,
		ERROR_DB_NOT_DELETED = 1108,
		ERROR_LABEL_IS_RESERVED = 1111,
		ERROR_ITEM_NOT_FOUND = 1402,
		ERROR_ITEM_PROJECT = 1407,
		ERROR_ITEM_ACCESS = 1701
	}
}
