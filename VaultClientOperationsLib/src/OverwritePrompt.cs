namespace VaultClientOperationsLib
{
	/// <summary>
	/// Asks the user, during a get, what to do with a working file that was modified: a
	/// client derives from it to show its own dialog. Merge is the choice when no one is asked.
	/// </summary>
	public abstract class OverwritePrompt
	{
		private MergeType _merge;

		protected OverwritePrompt( MergeType merge )
		{
			_merge = merge;
		}

		/// <summary>The merge choice that holds until the user answers otherwise.</summary>
		public MergeType Merge
		{
			get { return _merge; }
			set { _merge = value; }
		}

		/// <summary>
		/// Asks about file, whose working copy strOrigFile was modified, now that strNewFile
		/// holds the fetched version; merge comes in as the current choice and goes out as the
		/// user's. False cancels the rest of the get.
		/// </summary>
		public abstract bool Prompt( WorkingFolder wf, VaultClientFile file, string strOrigFile, string strNewFile, ref MergeType merge );
	}
}
