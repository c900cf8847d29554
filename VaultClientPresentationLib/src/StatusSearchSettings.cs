using System;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// What the status search view looks for: a StatusSearchType value, the user for
	/// StatusSearchType.CHECKOUTBY (StatusSearchType.ALLUSERS for anyone), the text for
	/// StatusSearchType.FILENAME, and the folder searched (recursively or not).
	/// </summary>
	[Serializable]
	public class StatusSearchSettings
	{
		/// <summary>One of the StatusSearchType values.</summary>
		public string SearchType = StatusSearchType.DONTSEARCH;
		/// <summary>The check-out user searched for, or StatusSearchType.ALLUSERS.</summary>
		public string CheckOutUser = StatusSearchType.ALLUSERS;
		/// <summary>Part of the file names searched for, * and ? as wildcards (case ignored).</summary>
		public string Filename = string.Empty;
		/// <summary>Repository path of the folder searched.</summary>
		public string FolderPath = "$";
		/// <summary>True to search the folders below FolderPath too.</summary>
		public bool Recursive = true;

		public StatusSearchSettings()
		{
		}

		public StatusSearchSettings(string strSearchType)
		{
			SearchType = strSearchType;
		}
	}
}
