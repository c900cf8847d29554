/*
 * Fixed-size dialog base with a fixed border that centres on its parent. It is hidden from the
 * taskbar, offers only the close box, and drops its icon when it loads.
 */
using System;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    /// <summary>
    /// Base class for fixed-size dialogs.</summary>
    public class FormDialogBase_Fixed : FormDialogBase
    {

        public FormDialogBase_Fixed()
        {
          this.Load += new EventHandler(FormDialogBase_Fixed_Load);
          this.StartPosition = FormStartPosition.CenterParent;
          this.ShowInTaskbar = false;

          this.StartPosition = FormStartPosition.CenterParent;
          this.FormBorderStyle = FormBorderStyle.FixedDialog;
          this.ControlBox = true;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
        }//Constructor

        private void FormDialogBase_Fixed_Load(object sender, EventArgs e)
        {
            // Cleared on Load rather than in the constructor.
            this.Icon = null;
        }
    }//FormDialogBase_Fixed
}
