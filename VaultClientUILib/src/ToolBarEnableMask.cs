using System.Collections.Generic;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>Utility class of buttons from a toolbar to ease enabling/disabling buttons</summary>
	/// <remarks>Used for creating "masks" - group functions of enabling or disabling buttons,
	/// then using the Commit(); method to force all the actions at once.
	/// </remarks>
	public class ToolBarEnableMask
	{
		/// <summary>'Links the button of interest to the desired enabled/disabled state.</summary>
		private Dictionary<ToolBarButton, bool> _hashNewButtonEnableStates = new Dictionary<ToolBarButton, bool>();

		/// <summary>The toolbar of this mask instance </summary>
		private ToolBar _tb = null;
		
		/// <summary> Initializes a ToolBarEnableMask class instance. Use to enable/disable toolbar buttons via commit().</summary>
		/// <param name="tb">The toolbar with buttons.</param>
		public ToolBarEnableMask(ToolBar tb)
		{
			_tb = tb;
		}

		/// <summary>Enable a toolbar button pointed to by 'originalButton'.</summary>
		/// <param name="originalButton">The button to enable.</param>
		public void EnableButtonState(ToolBarButton originalButton)
		{
			if (originalButton != null)
			{
				// A later call for the same button overwrites an earlier one, so the last
				// requested state wins.
				this._hashNewButtonEnableStates[originalButton] = true;
			}
		}
		
		/// <summary>Disable a toolbar button pointed to by 'originalButton'.</summary>
		/// <param name="originalButton">The button to disable.</param>
		public void DisableButtonState(ToolBarButton originalButton)
		{
			if (originalButton != null)
			{
				_hashNewButtonEnableStates[originalButton] = false;
			}
		}
		
		/// <summary>Enable all buttons in the toolbar.</summary>
		public void EnableAllButtonStates()
		{
			if (this._tb != null)
			{
				// Calls after this one still override it. For example, EnableAllButtonStates then
				// DisableButtonState leaves that one button disabled.
				foreach (ToolBarButton btbb in this._tb.Buttons)
				{
					this._hashNewButtonEnableStates[btbb] = true;
				}
			}
		}
		
		/// <summary>Disable all buttons in the toolbar.</summary>
		public void DisableAllButtonStates()
		{
			if (this._tb != null)
			{
				foreach (ToolBarButton btbb in this._tb.Buttons)
				{
					this._hashNewButtonEnableStates[btbb] = false;
				}
			}
		}
		
		/// <summary>Enable a toolbar button pointed to by 'originalButton' (same as EnableButtonState).</summary>
		/// <param name="originalButton">The button to enable.</param>
		public void EnableButton(ToolBarButton originalButton)
		{
			EnableButtonState(originalButton);
		}

		/// <summary>Disable a toolbar button pointed to by 'originalButton' (same as DisableButtonState).</summary>
		/// <param name="originalButton">The button to disable.</param>
		public void DisableButton(ToolBarButton originalButton)
		{
			DisableButtonState(originalButton);
		}

		/// <summary>Disable all buttons in the toolbar (same as DisableAllButtonStates).</summary>
		public void DisableAll()
		{
			DisableAllButtonStates();
		}

		/// <summary>Finalize the code to set all the possible button changes made.</summary>
		public void Commit()
		{
			if (this._hashNewButtonEnableStates.Count > 0)
			{
				if (this._tb != null)
				{
					// Only buttons currently in the toolbar are applied. Pending states for other
					// buttons are dropped by the Clear below.
					foreach (ToolBarButton btbb in this._tb.Buttons)
					{
						bool bEnabled = false;
						if (this._hashNewButtonEnableStates.TryGetValue(btbb, out bEnabled))
						{
							// Enabled is set only when the state actually changes.
							if (btbb.Enabled != bEnabled)
							{
								btbb.Enabled = bEnabled;
							}
						}
					}
				}
				
				// Pending states are cleared so the next batch starts empty. With nothing pending,
				// Commit does nothing.
				this._hashNewButtonEnableStates.Clear();
			}
		}
	}
}
