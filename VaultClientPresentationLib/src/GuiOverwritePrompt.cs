using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Asks the user, through a callback that shows the client's dialog, what to do with a
	/// modified working file during a get. Once the user ticks "apply to all", the same answer
	/// is used for the rest of the get without asking again.
	/// </summary>
	public class GuiOverwritePrompt : OverwritePrompt
	{
		private GuiPromptForOverwriteCallback _promptFunc;
		private IWin32Window _dialogOwner;
		private bool _bApplyToAll = false;

		/// <summary>
		/// A prompt starting with the choice merge, asking through promptFunc with dialogs owned by dialogOwner.
		/// </summary>
		public GuiOverwritePrompt(MergeType merge, GuiPromptForOverwriteCallback promptFunc, IWin32Window dialogOwner) : base(merge)
		{
			_promptFunc = promptFunc;
			_dialogOwner = dialogOwner;
		}

		/// <summary>
		/// A prompt starting with the choice merge, asking through promptFunc with dialogs that have
		/// no owner window (callers outside the client's main window, such as the IDE package).
		/// </summary>
		public GuiOverwritePrompt(MergeType merge, GuiPromptForOverwriteCallback promptFunc) : this(merge, promptFunc, null)
		{
		}

		/// <summary>Whether the user chose to use the last answer for every further file.</summary>
		public bool ApplyToAll
		{
			get { return _bApplyToAll; }
		}

		/// <summary>
		/// The answer for file: the remembered one after "apply to all", else the callback's
		/// (false from the callback cancels the get). Without a callback the current choice holds.
		/// </summary>
		public override bool Prompt(WorkingFolder wf, VaultClientFile file, string strOrigFile, string strNewFile, ref MergeType merge)
		{
			if (_bApplyToAll || _promptFunc == null)
			{
				merge = Merge;
				return true;
			}
			MergeType answer = merge;
			bool bApplyToAll = false;
			if (!_promptFunc(wf, file, strOrigFile, strNewFile, ref answer, ref bApplyToAll, _dialogOwner))
			{
				return false;
			}
			merge = answer;
			Merge = answer;
			_bApplyToAll = bApplyToAll;
			return true;
		}
	}
}
