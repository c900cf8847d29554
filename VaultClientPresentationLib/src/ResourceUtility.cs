namespace VaultClientPresentationLib
{
	/// <summary>
	/// Positions of the library's shared images.
	/// </summary>
	public class ResourceUtility
	{
		/// <summary>
		/// The 16x16 history action images, in image list order. The upgraded check in image follows
		/// checkin directly (StatusSearchViewItem reads it as checkin + 1).
		/// </summary>
		public enum Images16
		{
			add,
			branch,
			checkin,
			checkin_upgrade,
			label,
			versions
		}

		private ResourceUtility()
		{
		}
	}
}
