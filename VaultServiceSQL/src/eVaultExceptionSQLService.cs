using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Return values of the label stored procedures.
	/// </summary>
	public enum eVaultExceptionSQLService
	{
		/// <summary>The procedure succeeded.</summary>
		VAULT_SQL_OK = 0,
		/// <summary>The procedure succeeded and converted the label.</summary>
		VAULT_SQL_LABEL_CONVERTED = 1,
		/// <summary>The label does not exist.</summary>
		ERR_SQL_LABEL_NOT_FOUND = 2,
		/// <summary>The object is not in the label.</summary>
		ERR_SQL_OBJ_NOT_OWNED = 3,
		/// <summary>The label's root was not found.</summary>
		ERR_SQL_ROOT_NOT_FOUND = 4,
		/// <summary>The object does not exist.</summary>
		ERR_SQL_OBJ_NOT_FOUND = 5,
		/// <summary>The label ID is not valid.</summary>
		ERR_SQL_LABEL_ID = 6,
		/// <summary>The label is being changed; try again.</summary>
		ERR_SQL_RETRY = 7,
		/// <summary>The label's root conflicts with the path asked for.</summary>
		ERR_SQL_ROOT_CONFLICT = 8,
		/// <summary>The query ID is not valid.</summary>
		ERR_SQL_QRY_ID = 9,
		/// <summary>Deleting failed.</summary>
		ERR_SQL_DELETE = 10
	}
}
