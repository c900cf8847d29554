namespace ClassicService
{
	/// <summary>
	/// Settings of the server that hosts the bridge.
	/// </summary>
	public sealed class Server
	{
		private static bool _bRightsEnabled = false;

		private Server()
		{
		}

		/// <summary>
		/// Whether the server checks each user's SourceSafe project rights before serving an item
		/// (off unless the host turns it on).
		/// </summary>
		public static bool RightsEnabled
		{
			get { return _bRightsEnabled; }
			set { _bRightsEnabled = value; }
		}
	}
}
