using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Results of the label data methods.
	/// </summary>
	public enum eVaultException
	{
		/// <summary>The operation succeeded.</summary>
		VAULT_OK = 0,
		/// <summary>The operation succeeded and the label was converted to the current format on the way.</summary>
		VAULT_OK_LABEL_CONVERTED = 1,
		/// <summary>No database connection, or the database failed.</summary>
		ERR_DATABASE = 1250,
		/// <summary>A query failed.</summary>
		ERR_SELECT = 1251,
		/// <summary>An update failed.</summary>
		ERR_UPDATE = 1252,
		/// <summary>The rows read do not fit together.</summary>
		ERR_DATA_INTEGRITY = 1253,
		/// <summary>The label's type could not be read.</summary>
		ERR_LABEL_TYPE = 1254
	}
}
