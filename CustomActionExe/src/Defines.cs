/*
 * Holds shared constants: database names, a user name and three integer authentication-mode codes.
 */
namespace CustomActionExe
{
	public static class Defines
	{
		public const string _DATABASENAME = "sgvault";
		public const string _DRAGNET_DATABASENAME = "sgdragnet";
		public const string _SGMASTER_DB_NAME = "sgmaster";
		public const string _SGVAULTUSER = "sgvaultuser";
		public const string MASTER_DB = "master";
		private const string USE_MASTER_DB = "USE master";
		/// <summary>
		/// Mode codes run 0, 1, 2 and must stay distinct.
		/// </summary>
		public const int MACHINEAUTH = 0;
		public const int SYSTEMAUTH = 1;
		public const int CUSTOMAUTH = 2;
	}
}
