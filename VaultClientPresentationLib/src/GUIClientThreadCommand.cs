namespace VaultClientPresentationLib
{
	/// <summary>
	/// One command for the GUI client's worker thread (GUIClientThread.BeginCommand): its ID
	/// (GUIClientThread.MakeNewCommandID), what to do, whether the sender waits for its result
	/// (GUIClientThread.GetCommandResult) and the command's argument (a selection, a query, or null).
	/// </summary>
	public class GUIClientThreadCommand
	{
		private long _nID;
		private GUIClientThreadCommandType _type;
		private bool _bSynchronous;
		private object _objArgument;

		/// <summary>
		/// A command without an argument.
		/// </summary>
		public GUIClientThreadCommand(long nID, GUIClientThreadCommandType type, bool bSynchronous)
			: this(nID, type, bSynchronous, null)
		{
		}

		/// <summary>
		/// A command with its argument.
		/// </summary>
		public GUIClientThreadCommand(long nID, GUIClientThreadCommandType type, bool bSynchronous, object objArgument)
		{
			_nID = nID;
			_type = type;
			_bSynchronous = bSynchronous;
			_objArgument = objArgument;
		}

		/// <summary>
		/// The command's ID, unique within its thread.
		/// </summary>
		public long ID
		{
			get { return _nID; }
		}

		/// <summary>
		/// What the command does.
		/// </summary>
		public GUIClientThreadCommandType Type
		{
			get { return _type; }
		}

		/// <summary>
		/// True when the sender waits for the result: the thread keeps it for GetCommandResult.
		/// </summary>
		public bool Synchronous
		{
			get { return _bSynchronous; }
		}

		/// <summary>
		/// The command's argument, or null.
		/// </summary>
		public object Argument
		{
			get { return _objArgument; }
		}
	}
}
