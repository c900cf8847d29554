namespace VaultUI {
	/// <summary>
	/// What the user did with the item the selection cookie names.
	/// </summary>
	public enum SelectionState {
		/// <summary>Nothing is selected.</summary>
		None = 0,
		/// <summary>The item was copied: pasting copies it.</summary>
		Copied = 1,
		/// <summary>The item was cut: pasting moves it.</summary>
		Cut = 2
	}
}
