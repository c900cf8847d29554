using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Tool window that goes to a work item by number, or runs a keyword search, below the node
	/// it was opened from.
	/// </summary>
	[Guid(GuidList.guidGotoToolWindowString)]
	public class GotoToolWindow : ToolWindowPane
	{
		private GotoControl _control;

		/// <summary>
		/// The shell creates the window through this constructor.
		/// </summary>
		public GotoToolWindow() : base(null)
		{
			this.Caption = "Go To Item";
			_control = new GotoControl();
		}

		public override IWin32Window Window
		{
			get { return _control; }
		}

		/// <summary>
		/// Points the window at node: items and searches are opened through it.
		/// </summary>
		public void InitControl(DragnetNode node)
		{
			_control.Init(node);
		}
	}
}
