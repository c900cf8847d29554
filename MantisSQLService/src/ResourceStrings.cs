/*
 * Gathers in one place the keys for the MantisServiceDB calls: stored procedure names first, then
 * parameter names, then one other string. Each key is a const string whose value is the resource
 * name itself.
 */
namespace MantisSQLService
{
	/// <summary>
	/// Keys into the MantisServiceDB resources (procedure and parameter names) used by the project,
	/// login and session calls. Changing one breaks the lookup of its resource.
	/// </summary>
	public sealed class ResourceStrings
	{
		// stored procedures
		public const string ADDPROJECT					= "AddProject";
		/// <summary>
		/// Each value is const, so the compiler copies it into every calling assembly; a changed
		/// value reaches callers only when they are rebuilt.
		/// </summary>
		public const string MODIFYPROJECT				= "ModifyProject";
		public const string LISTPROJECT					= "ListProject";
		public const string LISTPROJECTS				= "ListProjects";
		public const string GETLOGININFO				= "GetLoginInfo";
		public const string CHECKAUTH					= "CheckAuth";
		public const string CREATESESSION				= "CreateSession";
		public const string DELETESESSION				= "DeleteSession";
		public const string LISTQUERIEDITEMS			= "ListQueriedItems";
		public const string DELETEQUERIEDITEMS			= "DeleteQueriedItems";

		// parameters
		public const string PROJECTIDPARAM				= "ProjectIDParam";
		public const string NAMEPARAM					= "NameParam";
		public const string DESCRIPTIONPARAM			= "DescriptionParam";
		public const string ACTIVEPARAM					= "ActiveParam";
		public const string ALLOWEXTERNALSUBMISSIONPARAM= "AllowExternalSubmissionParam";
		public const string ALLOWPUBLICITEMSPARAM		= "AllowPublicItemsParam";
		public const string PUBLICGROUPIDSPARAM			= "PublicGroupIDsParam";
		public const string AUTHUIDPARAM				= "AuthUIDParam";
		public const string ERRVALPARAM					= "ErrValParam";
		public const string AUTHTOKENPARAM				= "AuthTokenParam";
		public const string LOGINPARAM					= "LoginParam";
		public const string USERIDPARAM					= "UserIDParam";
		public const string QUERYTOKENPARAM				= "QueryTokenParam";
		public const string RETRIEVECONTENTSPARAM		= "RetrieveContentsParam";
		public const string STARTROWPARAM				= "StartRowParam";
		public const string ENDROWPARAM					= "EndRowParam";

		// other strings
		public const string NONESTRING					= "NoneString";

		/// <summary>
		/// The private constructor, together with sealed, stops the class from being created or
		/// derived from; it only holds constants.
		/// </summary>
		private ResourceStrings() {}
	}
}
