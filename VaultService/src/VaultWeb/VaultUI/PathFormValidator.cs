namespace VaultUI {
	using System;

	/// <summary>
	/// Checks repository paths that users type into the web client's forms.
	/// </summary>
	public sealed class PathFormValidator {
		private static readonly char[] _arInvalidChars = new char[] { '\\', ':', '*', '?', '"', '<', '>', '|' };

		private PathFormValidator() {
		}

		/// <summary>
		/// False when the path holds a character that no name may hold (\ : * ? " &lt; &gt; | or a control
		/// character); "/" and "$" are allowed, as they separate and start repository paths.
		/// </summary>
		public static bool CheckPathForValidCharacters(string strPath) {
			if (strPath == null) {
				return false;
			}
			foreach (char c in strPath) {
				if (Char.IsControl(c) || Array.IndexOf(_arInvalidChars, c) >= 0) {
					return false;
				}
			}
			return true;
		}
	}
}
