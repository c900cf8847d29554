namespace VaultServiceBase
{
	#region Logging Constants
	public enum VaultLogEntryType
	{
		/// <summary>
		/// The numeric values are used as they are; the log-level filter tests Error and
		/// ForcedInformation by name.
		/// </summary>
		Information		= 1,
		ForcedInformation	= 2,
		Debug			= 3,
		Error			= 4,
		Fatal			= 5,

		// Aliases that callers use, each standing for one of the four values above: warnings and
		// system messages are always logged like ForcedInformation, traces and timings only
		// at the full log level like Debug.
		Informational = Information,
		INFORMATION = Information,
		INFO = Information,
		INFORMATION_MESSAGE = Information,
		informationmessage = Information,
		information = Information,
		Info = Information,
		VAULT_LOG_INFORMATION = Information,
		Message = Information,
		ConsoleOut = Information,
		InformationSystem = ForcedInformation,
		systemmessage = ForcedInformation,
		Warning = ForcedInformation,
		WARNING = ForcedInformation,
		WARNING_MESSAGE = ForcedInformation,
		VLET_LOG_WARNING = ForcedInformation,
		kWarning = ForcedInformation,
		Verbose = Debug,
		Trace = Debug,
		VLE_Calltrace = Debug,
		TRACE_INFO = Debug,
		ProcMethod = Debug,
		DebugHIGH = Debug,
		DebugLOW = Debug,
		kTimings = Debug,
		Timing = Debug,
		TIME = Debug,
		VAULTLOG_DEBUG = Debug,
		DEBUG = Debug,
		FunctionCall = Debug,
		Low = Debug,
		Diag = Debug,
		Debugging = Debug,
		VAULT_DB_EXE_ENTRY = Debug,
		VAULT_DB_EXE_SUCCESS = Debug,
		VLET_LOG_DETAIL = Debug,
		Optimize = Debug,
		// 012 also compares these two with the log manager's level, whose full level is 1, so
		// they share Information's value; the manager filters Information and Debug alike.
		Detailed = Information,
		CompleteDebug = Information,
		ERROR = Error,
		error = Error,
		errormessage = Error,
		VLE_Error = Error,
		VAULT_LOG_ERROR = Error,
		VAULTLOG_ERROR = Error,
		LogError = Error,
		ErrorSystem = Error,
		Failure = Error,
		Medium = Error,
		VAULTLOGENTRYTYPE_FATAL = Fatal,
		Critical = Error
	}
	#endregion Logging Constants

	#region Active Locking Constants
	public enum AppLockType
	{
		Shared			= 1,
		Update			= 2,
		IntentShared		= 3,
		IntentExclusive	= 4,
		Exclusive		= 5,
		/// <summary>A transaction reads the check-out list while it commits; commits may share it.</summary>
		SourceControlRequest	= Shared,
		/// <summary>A check-out that is not from a shelveset announces it will change the list.</summary>
		PreexclusiveNotShelved	= IntentExclusive,
		/// <summary>The check-out list itself is changed (locks released).</summary>
		LockListCheckout	= Exclusive
	}
	#endregion Active Locking Constants

	#region TreeView Constants
	/// <summary>
	/// AffectsOwnerFolder: When the ownerfolder FSObject is defined
	/// AffectsPinnedOwnerFolder: When the affected file's folder is pinned, and ownerfolder != a child of the selected FSObject
	/// AffectsFSObject: When the affected, pinned FSObject itself is a file or folder
	/// </summary>
	public enum VaultAffectedShareFolderEntryType
	{
		AffectsOwnerFolder		= 0,
		AffectsPinnedOwnerFolder,
		AffectsFSObject
	}
	#endregion TreeView Constants

	#region WorkingDirectr
	public enum LabelFormat
	{
		/// <summary>
		/// The values start at 2, so 0 and 1 are not valid members.
		/// </summary>
		NamedPathHashLabel		= 2,
		ObjIDPathHashLabel		= 3,
		/// <summary>
		/// The format a label has when nothing says otherwise.
		/// </summary>
		VAULT_LBLFMT_DEF		= NamedPathHashLabel,
		/// <summary>
		/// Labels keyed by the MD5 hash of their path, the default format.
		/// </summary>
		Md5Based			= VAULT_LBLFMT_DEF
	}
	#endregion WorkingDirectry
}
