/*
 * Holds the key strings under which the clients read and write shared user options. The private
 * constructor keeps the class from being instantiated, so only its constants are used.
 */
namespace VaultClientOperationsLib
{
	/// <summary>
	/// Names of user options (UserOptions) the clients share.
	/// </summary>
	public sealed class OptionKeys
	{
		public const string RequireCheckOut = "RequireCheckOut";
		public const string ExclusiveLocks = "ExclusiveLocks";
		public const string MakeWritable = "MakeWritable";
		public const string FileTime = "FileTime";
		public const string Merge = "Merge";
		public const string UndoLocalCopy = "UndoLocalCopy";
		public const string UseChangeSets = "UseChangeSets";
		public const string CheckInUnchangedFiles = "CheckInUnchangedFiles";

		private OptionKeys()
		{
		}
	}
}
