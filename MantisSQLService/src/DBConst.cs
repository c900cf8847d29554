namespace MantisSQLService
{
	/// <summary>
	/// Resource keys, result-set column ordinals and return values of the user calls
	/// (GetUserInfo, ListUsers). The ordinals must match the column order of the procedures.
	/// </summary>
	public sealed class DBConst
	{
		// stored procedures (keys into MantisServiceDB)
		public const string Cmd_GetUserInfo			= "GetUserInfo";
		public const string Cmd_ListUsers			= "ListUsers";

		// parameters (keys into MantisServiceDB)
		public const string Param_AuthUID			= "AuthUIDParam";
		public const string Param_UID				= "UIDParam";
		public const string Param_ProjectID			= "ProjectIDParam";
		public const string Param_Errval			= "ErrValParam";

		// GetUserInfo: one row per group membership, user columns repeated
		public const int MUserGroupListReader_Login			= 0;
		public const int MUserGroupListReader_Name			= 1;
		public const int MUserGroupListReader_Email			= 2;
		public const int MUserGroupListReader_Active		= 3;
		public const int MUserGroupListReader_AuthType		= 4;
		public const int MUserGroupListReader_AuthDomain	= 5;
		public const int MUserGroupListReader_HtmlEmail		= 6;
		public const int MUserGroupListReader_GroupID		= 7;
		public const int MUserGroupListReader_ProjectID		= 8;
		public const int MUserGroupListReader_ProjectName	= 9;
		public const int MUserGroupListReader_Status		= 10;
		public const int MUserGroupListReader_GroupName		= 11;

		// ListUsers: one row per user
		public const int MUserReader_ID				= 0;
		public const int MUserReader_Login			= 1;
		public const int MUserReader_Name			= 2;
		public const int MUserReader_Email			= 3;
		public const int MUserReader_Active			= 4;
		public const int MUserReader_AuthType		= 5;
		public const int MUserReader_AuthDomain		= 6;
		public const int MUserReader_HtmlEmail		= 7;

		// return values
		public const int Errval_Success				= DbStatusCode.DbSuccess;
		public const int Errval_InvalidAuthUID		= DbStatusCode.DbUserIDNotFound;

		private DBConst() {}
	}
}
