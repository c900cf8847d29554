namespace VaultClientPresentationLib
{
    partial class FormGoto
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gotoControl1 = new VaultClientPresentationLib.GotoControl();
            this.SuspendLayout();
            // 
            // gotoControl1
            // 
            this.gotoControl1.AutoSize = true;
            this.gotoControl1.Dock = System.Windows.Forms.DockStyle.Right;
            this.gotoControl1.Location = new System.Drawing.Point(0, 0);
            this.gotoControl1.MinimumSize = new System.Drawing.Size(253, 94);
            this.gotoControl1.Name = "gotoControl1";
            this.gotoControl1.ProjectID = 0;
            this.gotoControl1.Size = new System.Drawing.Size(383, 101);
            this.gotoControl1.TabIndex = 0;
            // 
            // FormGoto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(383, 101);
            this.Controls.Add(this.gotoControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormGoto";
            this.ShowIcon = false;
            this.Text = "Goto Item";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.FormGoto_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private GotoControl gotoControl1;
    }
}
