namespace VaultClientPresentationLib
{
	/// <summary>
	/// What FormQueryControlPrompt asks for.
	/// </summary>
	public enum QueryPromptType
	{
		/// <summary>The name to save a new work item query under.</summary>
		SaveQueryName
	}
}
