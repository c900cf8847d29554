using System;

namespace VaultClientUILib
{
	/// <summary>
	/// A control whose layout (column widths, order, sorting, splitter positions) is saved as one
	/// setting string and restored from it.
	/// </summary>
	public interface ISettingSerializable
	{
		/// <summary>
		/// The control's layout as a setting string (a VaultLib.SettingTable's string).
		/// </summary>
		string GetSettingString();

		/// <summary>
		/// Restores the layout saved by GetSettingString.
		/// </summary>
		void SetSettingString(string settingString);
	}
}
