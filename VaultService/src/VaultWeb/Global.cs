namespace VaultService.VaultWeb {
	/// <summary>
	/// VaultWeb's names that its pages share (the application class, VaultService.Global, holds
	/// the service's own state).
	/// </summary>
	public sealed class Global {
		/// <summary>The root of every repository.</summary>
		public const string RepositoryPathRoot = "$";
		/// <summary>What messages call a folder.</summary>
		public const string VaultObjectFolder = "folder";
		/// <summary>What messages call a file.</summary>
		public const string VaultObjectFile = "file";

		private Global() {
		}
	}
}
