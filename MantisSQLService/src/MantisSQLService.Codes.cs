namespace MantisSQLService
{
	/// <summary>
	/// Return values of the message (comment) procedures and the result codes the message calls
	/// map them to (0 is success).
	/// </summary>
	public sealed partial class MantisSQLService
	{
		// procedure return values
		private const int kiDBErrSuccess			= DbStatusCode.DbSuccess;
		private const int kiDBErrPerm				= DbStatusCode.DbProjectPermissionDenied;
		private const int kiDBErrUserAccess			= DbStatusCode.DbItemIDNotFound;
		private const int kiDBErrAssignee			= DbStatusCode.DbUserIDNotFound;
		private const int kiDBErrAssigneeNotify		= 51409;

		// result codes
		public const int kiErr_Success				= 0;
		public const int kiErr_NotEnoughRights		= 1009;
		public const int kiErr_GeneralFail			= 1101;
		public const int kiErr_QueryFail			= 1105;
		public const int kiErr_Assignee				= 1406;
		public const int kiErr_AssigneeNotifyFail	= 1409;
		public const int kiErr_UserAccess			= 1701;
	}
}
