using System;
using System.Windows.Forms;
using VaultClientOperationsLib;
using VaultClientUILib;
using VaultLib;

namespace VaultClientPresentationLib
{
	// Delegate for set busy state
	public delegate void SetBusyState();

	// Gui Display Prompt Callback
	public delegate void GuiDisplayPromptCallback(string dialogTitle, string[] infoToDisplay, IWin32Window dialogOwner);

	// Gui Prompt User For Overwrite Callback
	public delegate bool GuiPromptForOverwriteCallback(WorkingFolder wf, VaultClientFile file, string origFile, string newFile, ref MergeType merge, ref bool applyToAll, IWin32Window dialogOwner);

	/// <summary>
	/// Values are explicit, so keep them stable if anything stores or compares them as integers.
	/// </summary>
	internal enum TreeNodeChangeType
	{
		Add=0,
		Remove=1,
		Change=2
	}

	// Delegates
	public delegate void SetUnBusyState();
}
