using System.Windows.Forms;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
#if GUIDISPLAYPROMPTCALLBACK_HERE // built from GuiCallbackDelegates.cs
	public delegate void GuiDisplayPromptCallback(string OperationName, string[] infoToDisplay, IWin32Window dialogOwner);
#endif

	public class GuiDisplayPrompt : DisplayPrompt
	{
		private IWin32Window _dialogOwner = null;
		private GuiDisplayPromptCallback _GUIpromptFunc = null;
		private string _dialogTitle = "";

		/// <summary>
		/// No owner and an empty title.
		/// </summary>
		public GuiDisplayPrompt(GuiDisplayPromptCallback promptFunc) : this(promptFunc, null, "")
		{}

		/// <summary>
		/// The base class receives null. Prompts go only through the callback given here.
		/// </summary>
		public GuiDisplayPrompt(GuiDisplayPromptCallback promptFunc, IWin32Window dialogOwner, string dialogTitle) : base(null)
		{
			_dialogTitle = dialogTitle;
			_dialogOwner = dialogOwner;
			_GUIpromptFunc = promptFunc;
		}

		protected override void CallPromptDelegate(string[] infoToDisplay)
		{
			// With no callback, prompts are dropped silently.
			if(_GUIpromptFunc == null)
			{
				return;
			}
			_GUIpromptFunc(_dialogTitle, infoToDisplay, _dialogOwner);
		}
	}// End of class
}// End of namespace
