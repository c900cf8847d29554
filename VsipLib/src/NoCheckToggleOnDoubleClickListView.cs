/*
 * Keeps a checkbox list view from toggling an item's check on double-click when
 * DoubleClickDoesCheck is false. WndProc watches reflected WM_NOTIFY messages. A double-click
 * notification sets a flag, and the next LVM_HITTEST is answered with -1 instead of reaching the
 * base handler, so that hit test finds no item. The flag is cleared on that hit test, so each
 * double-click affects one lookup.
 */
using System;
using System.ComponentModel;

namespace VsipLib
{
	public class NoCheckToggleOnDoubleClickListView : VaultClientUILib.SortedListView
	{
		private bool m_doubleClickDoesCheck;
		/// <summary>
		/// Set by OnWmReflectNotify and cleared by the next LVM_HITTEST in WndProc; it stays set
		/// until such a hit test arrives.
		/// </summary>
		private bool m_inDoubleClickCheckHack = false;
		
		private void OnWmReflectNotify(ref System.Windows.Forms.Message m)
		{
			if (!this.DoubleClickDoesCheck &&
				this.CheckBoxes)
			{
				unsafe
				{
					// The LParam of a notify message points at a header laid out as NMHDR; only
					// its code field is read.
					NativeMethods.NMHDR* pnmh =
						(NativeMethods.NMHDR*)m.LParam;

					if (pnmh->code == NativeMethods.NM_DBLCLK)
					{
						m_inDoubleClickCheckHack = true;
					}
				}
			}
		}
		
		[System.Security.Permissions.SecurityPermission(
			System.Security.Permissions.SecurityAction.LinkDemand, 
			Flags=System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			switch (m.Msg)
			{
				case NativeMethods.LVM_HITTEST:
					try
					{
						if (m_inDoubleClickCheckHack)
						{
							// force the return value of HitTest to be -1
							m_inDoubleClickCheckHack = false;
							
							m.Result = (IntPtr)(-1);
							// failure to return here will just skip the cheack
							//  box and select the item in ListView.DefWndProc(...) 
							return;
						}
					}
					catch (Exception) {}
					break;
					
				case NativeMethods.WM_REFLECT + NativeMethods.WM_NOTIFY:
					this.OnWmReflectNotify(ref m);
					break;
			}
			
			base.WndProc(ref m);
		}
		
		[Category("My Controls")]
		[Description("When CheckBoxes is true, this controls whether or not double clicking will toggle the check.")]
		[DefaultValue(true)]
		[System.ComponentModel.Browsable(true)]
		public bool DoubleClickDoesCheck
		{
			get { return m_doubleClickDoesCheck; }
			set { m_doubleClickDoesCheck = value; }
		}
	}
	
	internal class NativeMethods
	{
		public const int WM_USER =     0x0400;
		public const int WM_REFLECT =  WM_USER + 0x1c00;
		public const int WM_NOTIFY =   0x004E;
		public const int LVM_HITTEST = 0x1012; // (LVM_FIRST + 18)
		public const int NM_DBLCLK =  unchecked((int)0xFFFFFFFD);

		/// <summary>
		/// Field order and types follow the native header, so that code is read at the right
		/// offset.
		/// </summary>
		public unsafe struct NMHDR 
		{
			public IntPtr hwndFrom; 
			public UIntPtr idFrom;
			public int code; 
		}
	}
}
