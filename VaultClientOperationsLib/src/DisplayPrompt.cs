namespace VaultClientOperationsLib
{
	/// <summary>
	/// Shows the user lines of information during an operation (e.g. the items a command
	/// skipped). The client library calls Display; a user interface derives from it or passes a
	/// callback.
	/// </summary>
	public class DisplayPrompt
	{
		/// <summary>
		/// Shows the lines to the user.
		/// </summary>
		public delegate void PromptCallback( string[] infoToDisplay );

		private PromptCallback _promptFunc;

		/// <summary>
		/// A prompt that hands the lines to promptFunc (null: the lines are not shown unless a
		/// derived class shows them).
		/// </summary>
		public DisplayPrompt( PromptCallback promptFunc )
		{
			_promptFunc = promptFunc;
		}

		/// <summary>
		/// Shows infoToDisplay; nothing is shown for null or no lines.
		/// </summary>
		public void Display( string[] infoToDisplay )
		{
			if ( infoToDisplay != null && infoToDisplay.Length > 0 )
			{
				CallPromptDelegate( infoToDisplay );
			}
		}

		/// <summary>
		/// Passes the lines to the callback given at construction.
		/// </summary>
		protected virtual void CallPromptDelegate( string[] infoToDisplay )
		{
			if ( _promptFunc != null )
			{
				_promptFunc( infoToDisplay );
			}
		}
	}
}
