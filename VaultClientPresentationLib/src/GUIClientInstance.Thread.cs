namespace VaultClientPresentationLib
{
	/// <summary>
	/// The worker thread that runs this instance's commands.
	/// </summary>
	public partial class GUIClientInstance
	{
		private GUIClientThread _controllingThread = null;

		/// <summary>
		/// The worker thread that runs this instance's commands (set by
		/// GUIClientThread.CreateThreadInstance); null when the instance has none.
		/// </summary>
		public GUIClientThread ControllingThread
		{
			get { return _controllingThread; }
			set { _controllingThread = value; }
		}

		/// <summary>
		/// True when the instance has a worker thread (ControllingThread is set).
		/// </summary>
		public bool HasControllingThread
		{
			get { return _controllingThread != null; }
		}
	}
}
