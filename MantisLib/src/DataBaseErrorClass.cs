using System;
using System.Collections.Generic;

namespace MantisLib
{
	/// <summary>
	/// Return values of the Fortress stored procedures (see MantisSQLService.DbStatusCode).
	/// </summary>
	public enum DataBaseErrorClass
	{
		SUCCESS = 0,
		ERR_DB_USER_PERMISSIONS = 51009,
		ERR_DB_STRING_IN_USE = 51010,
		ERR_DB_STRING_RESERVED = 51107,
		ERR_DB_ITEM_NOT_EXIST = 51402,
		ERR_DB_ITEM_ACCESS = 51402,
		ERR_DB_PROJECT_MISSING = 51407
	}
}
