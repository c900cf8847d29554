namespace VaultClientOperationsLib
{
	public partial class ClientInstance
	{
		private int _nCommitMode = 0;
		private int _nSelectionStateType = 0;

		/// <summary>
		/// Whether a user's changes are committed as soon as made (0, the user interface's
		/// Automatic mode) or gathered in the pending change set (1, Manual).
		/// </summary>
		public int CommitMode
		{
			get { return _nCommitMode; }
			set { _nCommitMode = value; }
		}

		/// <summary>
		/// What the user interface has selected (its own selection kind as a number; 0 is nothing),
		/// so every part of the client reads the same selection.
		/// </summary>
		public int SelectionStateType
		{
			get { return _nSelectionStateType; }
			set { _nSelectionStateType = value; }
		}
	}
}
