using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    /// <summary>
    /// Base class for resizable dialogs.</summary>
    public class FormDialogBase_Sizeable : FormDialogBase
    {

        public FormDialogBase_Sizeable()
        {
          // Centered over the owner, with no taskbar button of its own.
          this.StartPosition = FormStartPosition.CenterParent;
          this.ShowInTaskbar = false;

          this.StartPosition = FormStartPosition.CenterParent;
          // A resizable border with only the close box; maximize and minimize are hidden.
          this.FormBorderStyle = FormBorderStyle.Sizable;
          this.ControlBox = true;
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.SizeGripStyle = SizeGripStyle.Auto;//auto gives you little sizing marker on bottom right corner
        }//Constructor

    }//FormDialogBase_Sizeable
}
