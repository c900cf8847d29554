using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// An entry of the options dialog's diff choice lists: the DiffAgainstType it stands for and the
	/// text shown for it.
	/// </summary>
	public class DiffAgainstConv
	{
		/// <summary>The diff the entry chooses.</summary>
		public DiffAgainstType diffChoice;
		private string _strText;

		public DiffAgainstConv(DiffAgainstType choice, string strText)
		{
			diffChoice = choice;
			_strText = strText;
		}

		/// <summary>The text shown in the list.</summary>
		public override string ToString()
		{
			return _strText;
		}
	}
}
