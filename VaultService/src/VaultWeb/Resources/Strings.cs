namespace Resources {
	using System.Resources;

	/// <summary>
	/// VaultWeb's messages (Strings.resx).
	/// </summary>
	public sealed class Strings {
		private static readonly ResourceManager _rm = new ResourceManager("Resources.Strings", typeof(Strings).Assembly);

		private Strings() {
		}

		/// <summary>An item was copied: {0} file or folder, {1} its path, {2} the copy's path.</summary>
		public static string None { get { return _rm.GetString("None"); } }
		/// <summary>{0} was deleted.</summary>
		public static string Deleted_item_to_trash { get { return _rm.GetString("Deleted_item_to_trash"); } }
		/// <summary>{0}, a menu entry, is done in the Vault client only.</summary>
		public static string NotInWebClient { get { return _rm.GetString("NotInWebClient"); } }
	}
}
