namespace ValroNia.VaultVsipClient
{
    partial class OptionsControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonAdvancedOptions = new System.Windows.Forms.Button();
            this.checkBoxRememberLogin = new System.Windows.Forms.CheckBox();
            this.groupBoxCommandDialogs = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkBoxCheckOut = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBoxCurrentRepository = new System.Windows.Forms.GroupBox();
            this.groupBoxCommandDialogs.SuspendLayout();
            this.groupBoxCurrentRepository.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonAdvancedOptions
            // 
            this.buttonAdvancedOptions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.buttonAdvancedOptions.Location = new System.Drawing.Point(0, 167);
            this.buttonAdvancedOptions.Name = "buttonAdvancedOptions";
            this.buttonAdvancedOptions.Size = new System.Drawing.Size(126, 24);
            this.buttonAdvancedOptions.TabIndex = 0;
            this.buttonAdvancedOptions.Text = "Advanced Options...";
            this.buttonAdvancedOptions.UseVisualStyleBackColor = true;
            this.buttonAdvancedOptions.Click += new System.EventHandler(this.buttonAdvancedOptions_Click);
            // 
            // checkBoxRememberLogin
            // 
            this.checkBoxRememberLogin.AutoSize = true;
            this.checkBoxRememberLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.checkBoxRememberLogin.Location = new System.Drawing.Point(6, 19);
            this.checkBoxRememberLogin.Name = "checkBoxRememberLogin";
            this.checkBoxRememberLogin.Size = new System.Drawing.Size(219, 17);
            this.checkBoxRememberLogin.TabIndex = 2;
            this.checkBoxRememberLogin.Text = "Remember login for the current repository";
            this.checkBoxRememberLogin.UseVisualStyleBackColor = true;
            // 
            // groupBoxCommandDialogs
            // 
            this.groupBoxCommandDialogs.Controls.Add(this.label3);
            this.groupBoxCommandDialogs.Controls.Add(this.label2);
            this.groupBoxCommandDialogs.Controls.Add(this.checkBoxCheckOut);
            this.groupBoxCommandDialogs.Controls.Add(this.label1);
            this.groupBoxCommandDialogs.Location = new System.Drawing.Point(0, 48);
            this.groupBoxCommandDialogs.Name = "groupBoxCommandDialogs";
            this.groupBoxCommandDialogs.Size = new System.Drawing.Size(436, 113);
            this.groupBoxCommandDialogs.TabIndex = 3;
            this.groupBoxCommandDialogs.TabStop = false;
            this.groupBoxCommandDialogs.Text = "Command Dialogs";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(15, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(341, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Check a command, and an \"options\" dialog will be displayed each time";
            // 
            // checkBoxCheckOut
            // 
            this.checkBoxCheckOut.AutoSize = true;
            this.checkBoxCheckOut.Location = new System.Drawing.Point(6, 62);
            this.checkBoxCheckOut.Name = "checkBoxCheckOut";
            this.checkBoxCheckOut.Size = new System.Drawing.Size(77, 17);
            this.checkBoxCheckOut.TabIndex = 1;
            this.checkBoxCheckOut.Text = "Check Out";
            this.checkBoxCheckOut.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(15, 29);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(350, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "you execute that command. Clear the checkbox and the \"options\" dialog";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 42);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(271, 13);
            this.label3.TabIndex = 3;
            this.label3.Text = "will only be displayed when you hold the Shift key down.";
            // 
            // groupBoxCurrentRepository
            // 
            this.groupBoxCurrentRepository.Controls.Add(this.checkBoxRememberLogin);
            this.groupBoxCurrentRepository.Location = new System.Drawing.Point(0, 0);
            this.groupBoxCurrentRepository.Name = "groupBoxCurrentRepository";
            this.groupBoxCurrentRepository.Size = new System.Drawing.Size(439, 42);
            this.groupBoxCurrentRepository.TabIndex = 4;
            this.groupBoxCurrentRepository.TabStop = false;
            this.groupBoxCurrentRepository.Text = "Current Repository";
            // 
            // OptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBoxCurrentRepository);
            this.Controls.Add(this.groupBoxCommandDialogs);
            this.Controls.Add(this.buttonAdvancedOptions);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "OptionsControl";
            this.Size = new System.Drawing.Size(439, 305);
            this.Load += new System.EventHandler(this.OptionsControl_Load);
            this.groupBoxCommandDialogs.ResumeLayout(false);
            this.groupBoxCommandDialogs.PerformLayout();
            this.groupBoxCurrentRepository.ResumeLayout(false);
            this.groupBoxCurrentRepository.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonAdvancedOptions;
        private System.Windows.Forms.CheckBox checkBoxRememberLogin;
        private System.Windows.Forms.GroupBox groupBoxCommandDialogs;
        private System.Windows.Forms.CheckBox checkBoxCheckOut;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBoxCurrentRepository;
    }
}
