namespace Resources {
	using System.Resources;

	/// <summary>
	/// VaultWeb's error messages (Errors.resx).
	/// </summary>
	public sealed class Errors {
		private static readonly ResourceManager _rm = new ResourceManager("Resources.Errors", typeof(Errors).Assembly);

		private Errors() {
		}

		/// <summary>The repository is not available.</summary>
		public static string Error_ReposUnavailable { get { return _rm.GetString("Error_ReposUnavailable"); } }
		/// <summary>A typed path holds a character no name may hold.</summary>
		public static string Invalid_character_in_path { get { return _rm.GetString("Invalid_character_in_path"); } }
		/// <summary>The root cannot be zipped.</summary>
		public static string ZipNotAllowedInRoot { get { return _rm.GetString("ZipNotAllowedInRoot"); } }
		/// <summary>An operation failed.</summary>
		public static string OperationFailed { get { return _rm.GetString("OperationFailed"); } }
		/// <summary>Checked-out items stopped the operation.</summary>
		public static string HasLocks { get { return _rm.GetString("HasLocks"); } }
		/// <summary>The target already holds an item of that name.</summary>
		public static string Conflict { get { return _rm.GetString("Conflict"); } }
		/// <summary>A menu entry needs a selected item.</summary>
		public static string NoSelection { get { return _rm.GetString("NoSelection"); } }
	}
}
