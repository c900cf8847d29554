namespace VaultService
{
	/// <summary>
	/// Results of a web method that succeeded in a way other than plain success.
	/// </summary>
	public class AppCodeResults
	{
		/// <summary>The label existed and was changed.</summary>
		public const int LABEL_CHANGED = 1;
	}
}
