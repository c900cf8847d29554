using System;
using VaultServiceSQL;

namespace VaultServiceAPILib
{
	/// <summary>
	/// Result codes of the history and label queries. Those the data layer also returns are its
	/// own values, so a status passes between the two unchanged.
	/// </summary>
	internal class VaultService
	{
		/// <summary>Succeeded.</summary>
		public const int NoError = VaultError.Success;
		/// <summary>A failure with no more specific code.</summary>
		public const int UnknownError = VaultError.ERROR;
		/// <summary>An argument is missing or out of range.</summary>
		public const int InvalidArgument = VaultError.ERROR_INVALID_ARGUMENT;
		/// <summary>The user lacks the right (the code CheckPermissions returns).</summary>
		public const int UserNotAuthorized = 1009;
		/// <summary>Reading or writing a query file failed.</summary>
		public const int FileIOFailure = 1750;
		/// <summary>The label does not exist.</summary>
		public const int LabelNotFound = 1751;
		/// <summary>No item has the given name.</summary>
		public const int NameDoesntExist = 1752;
		/// <summary>The item is no longer in the tree.</summary>
		public const int ItemNoLongerInTree = 1753;
		/// <summary>The id is not valid.</summary>
		public const int InvalidID = 1754;
	}
}
