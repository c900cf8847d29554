/*
 * A Windows Forms user control that shows one button, which pops up a message box when clicked,
 * and that also declares the running document table event callbacks. The constructor builds the
 * layout and wires the click handler through InitializeComponent. Typed characters other than
 * space are tried as control mnemonics first, so the button's "&Click Me!" accelerator can fire
 * it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValroNia.DragnetVsipClient
{
    public class MyControl : UserControl, Microsoft.VisualStudio.Shell.Interop.IVsRunningDocTableEvents
    {
        private IContainer components;
        private Button button1;

        /// <summary>
        /// Releases the component container only on explicit disposal, then lets the base class
        /// release the control and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Anchoring on all four sides makes the button stretch as the control resizes;
        /// SuspendLayout and ResumeLayout(false) batch the property changes without forcing an
        /// immediate layout pass.
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.button1.BackColor = SystemColors.Control;
            this.button1.Location = new Point(40, 32);
            this.button1.Name = "button1";
            this.button1.Size = new Size(75, 80);
            this.button1.TabIndex = 0;
            this.button1.Text = "&Click Me!";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // MyControl
            // 
            this.BackColor = SystemColors.ActiveCaptionText;
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.button1);
            this.Name = "MyToolWindow";
            this.ResumeLayout(false);
        }

        public MyControl()
        {
            InitializeComponent();
        }

        protected override bool ProcessDialogChar(char charCode)
        {
            // Space is left to base processing rather than matched as a mnemonic; returning true
            // marks the character as handled.
            if (charCode != ' ' && ProcessMnemonic(charCode))
            {
                return true;
            }
            return base.ProcessDialogChar(charCode);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Passing this as owner ties the message box to the control's window.
            MessageBox.Show(this,
                String.Format("We are inside {0}.button1_Click()", this.ToString()),
                "Dragnet");

        }

        public int OnAfterAttributeChange(uint docCookie, uint grfAttribs)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnAfterDocumentWindowHide(uint docCookie, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame pFrame)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnAfterSave(uint docCookie)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, Microsoft.VisualStudio.Shell.Interop.IVsWindowFrame pFrame)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
