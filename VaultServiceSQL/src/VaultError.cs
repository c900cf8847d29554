using System;

namespace VaultServiceSQL
{
	/// <summary>
	/// Result codes of the SQL data layer's methods, returned to the API layer as int.
	/// </summary>
	public sealed class VaultError
	{
		/// <summary>The operation succeeded.</summary>
		public const int SUCCESS = 0;
		/// <summary>The operation succeeded.</summary>
		public const int Success = SUCCESS;
		/// <summary>The operation succeeded.</summary>
		public const int OK = SUCCESS;
		/// <summary>The operation succeeded.</summary>
		public const int VAULT_SUCCESS = SUCCESS;
		/// <summary>The operation succeeded.</summary>
		public const int eSucceeded = SUCCESS;
		/// <summary>The operation failed.</summary>
		public const int ERROR = 1100;
		/// <summary>The operation failed.</summary>
		public const int Failure = ERROR;
		/// <summary>The operation threw.</summary>
		public const int Exception = 1101;
		/// <summary>A database failure with no more specific code.</summary>
		public const int eGenericDbError = 1104;
		/// <summary>A database failure with no more specific code.</summary>
		public const int GENERAL_DB_ERROR = eGenericDbError;
		/// <summary>A database command threw.</summary>
		public const int DbException = 1200;
		/// <summary>Running a database command failed.</summary>
		public const int eExecutingDbCommand = 1201;
		/// <summary>Reading a result failed.</summary>
		public const int eReadingDb = 1202;
		/// <summary>Building an object from a result failed.</summary>
		public const int eCreatingFromDb = 1203;
		/// <summary>Building the repository tree from the database failed.</summary>
		public const int eGenDbRepositoryTree = 1204;
		/// <summary>Deleting a label failed.</summary>
		public const int eDeletingLabel = 1205;
		/// <summary>A query failed.</summary>
		public const int VAULTERR_DB_QUERY = 1206;
		/// <summary>Running a query failed.</summary>
		public const int ERROR_QUERY_EXECUTION = 1207;
		/// <summary>The label query could not be made.</summary>
		public const int ERROR_LABEL_QUERY_CREATION = 1208;
		/// <summary>An argument is not valid.</summary>
		public const int ERROR_INVALID_ARGUMENT = 1209;
		/// <summary>The object does not exist.</summary>
		public const int ERROR_OBJECT_DOES_NOT_EXIST = 1210;
		/// <summary>Copying an object's rights failed.</summary>
		public const int ERROR_COPY_OBJECT_RIGHTS = 1211;
		/// <summary>The item is pinned or lies in a pinned folder, so it is not changed; or it is not in the label.</summary>
		public const int VAULTERR_FILE_NOT_EXIST = 1212;
		/// <summary>The file's data was not found.</summary>
		public const int VAULTERR_FILE_NOT_LOCATED = 1213;
		/// <summary>A shelveset with that name exists already.</summary>
		public const int VAULTERR_SHELVE_EXISTS = 1214;
		/// <summary>An internal error.</summary>
		public const int VAULTCLIENTERR_INTERNAL_ERROR = 1215;
		/// <summary>The login failed.</summary>
		public const int Login = 1216;
		/// <summary>The repository tree could not be read.</summary>
		public const int FAILED_TO_RETRIEVE_FILE_REPOSITORY_TREE = 1217;
		/// <summary>The tree delta could not be loaded.</summary>
		public const int CouldNotLoadRepositoryStructureDelta = 1218;
		/// <summary>Applying a file delta failed on the server.</summary>
		public const int DeltaApplyFailedOnServer = 1219;
		/// <summary>Making a file delta failed on the server.</summary>
		public const int DiffCreateFailedOnServer = 1220;
		/// <summary>The repository path does not exist.</summary>
		public const int REPOSITORY_PATH_NOT_FOUND = 1221;
		/// <summary>The repository path is not a folder.</summary>
		public const int REPOSITORY_PATH_NOT_FOLDER = 1222;
		/// <summary>The repository path is not a file.</summary>
		public const int REPOSITORY_PATH_NOT_FILE = 1223;
		/// <summary>The user may not read the repository path.</summary>
		public const int REPOSITORY_PATH_ACCESS_DENIED = 1224;
		/// <summary>Find in files failed.</summary>
		public const int FTE_GENERIC = 1230;
		/// <summary>Find in files is not available (no index).</summary>
		public const int FTE_NOT_SUPPORTED = 1231;
		/// <summary>The index is not at the asked revision.</summary>
		public const int FTE_TXID_MISMATCH = 1232;
		/// <summary>The repository is not indexed.</summary>
		public const int NOT_INDEXED = 1233;
		/// <summary>The repository is being indexed.</summary>
		public const int INDEXING_IN_PROGRESS = 1234;
		/// <summary>The query found no records.</summary>
		public const int ERROR_NO_RECORDS_INDEXED = 1235;

		private VaultError() {}
	}
}
