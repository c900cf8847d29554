namespace VaultClientPresentationLib
{
    partial class FormClearClientCacheMembers 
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
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }




        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.chkChangeSetInfo = new System.Windows.Forms.CheckBox();
            this.chkRepositoryInfo = new System.Windows.Forms.CheckBox();
            this.chkBaselineFiles = new System.Windows.Forms.CheckBox();
            this.lblInstructions = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.chkWorkingFolderInfo = new System.Windows.Forms.CheckBox();
            System.Windows.Forms.ToolTip tooltipDummy = new System.Windows.Forms.ToolTip(this.components);


            this.SuspendLayout();

            // 
            // chkBaselineFiles
            // 
            this.chkBaselineFiles.AutoSize = true;
            this.chkBaselineFiles.Location = new System.Drawing.Point(15, 148);
            this.chkBaselineFiles.Name = "chkBaselineFiles";
            this.chkBaselineFiles.Size = new System.Drawing.Size(274, 19);
            this.chkBaselineFiles.TabIndex = 4;
            this.chkBaselineFiles.Text = "&Baseline Files from Client Cache Folder";
            tooltipDummy.SetToolTip(this.chkBaselineFiles, "Remove all base line files that are stored within the Client Cache Folder");
            this.chkBaselineFiles.UseVisualStyleBackColor = true;
            // 
            // chkChangeSetInfo
            // 
            this.chkChangeSetInfo.AutoSize = true;
            this.chkChangeSetInfo.Location = new System.Drawing.Point(15, 58);
            this.chkChangeSetInfo.Name = "chkChangeSetInfo";
            this.chkChangeSetInfo.Size = new System.Drawing.Size(155, 19);
            this.chkChangeSetInfo.TabIndex = 1;
            this.chkChangeSetInfo.Text = "Change &Set Information";
            tooltipDummy.SetToolTip(this.chkChangeSetInfo, "Remove all cache info related to Change Sets");
            this.chkChangeSetInfo.UseVisualStyleBackColor = true;
            // 
            // chkRepositoryInfo
            // 
            this.chkRepositoryInfo.AutoSize = true;
            this.chkRepositoryInfo.Location = new System.Drawing.Point(15, 88);
            this.chkRepositoryInfo.Name = "chkRepositoryInfo";
            this.chkRepositoryInfo.Size = new System.Drawing.Size(149, 19);
            this.chkRepositoryInfo.TabIndex = 2;
            this.chkRepositoryInfo.Text = "&Repository Tree Information";
            tooltipDummy.SetToolTip(this.chkRepositoryInfo, "Remove all cache info related to the Repository Tree");
            this.chkRepositoryInfo.UseVisualStyleBackColor = true;
            // 
            // lblInstructions
            // 
            this.lblInstructions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.lblInstructions.Location = new System.Drawing.Point(12, 9);
            this.lblInstructions.Name = "lblInstructions";
            this.lblInstructions.Size = new System.Drawing.Size(292, 43);
            this.lblInstructions.TabIndex = 0;
            this.lblInstructions.Text = "Check the items you wish to clear from this repository\'s client side cache and th" +
                "en click OK.";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(229, 183);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 24);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(148, 183);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 24);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // chkWorkingFolderInfo
            // 
            this.chkWorkingFolderInfo.AutoSize = true;
            this.chkWorkingFolderInfo.Location = new System.Drawing.Point(15, 118);
            this.chkWorkingFolderInfo.Name = "chkWorkingFolderInfo";
            this.chkWorkingFolderInfo.Size = new System.Drawing.Size(174, 19);
            this.chkWorkingFolderInfo.TabIndex = 3;
            this.chkWorkingFolderInfo.Text = "&Working Folder Information";
            tooltipDummy.SetToolTip(this.chkWorkingFolderInfo, "Remove all cache info related to Working Folders");
            this.chkWorkingFolderInfo.UseVisualStyleBackColor = true;
            // 
            // FormClearClientCacheMembers
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(316, 218);
            this.Controls.Add(this.chkBaselineFiles);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.chkWorkingFolderInfo);
            this.Controls.Add(this.chkRepositoryInfo);
            this.Controls.Add(this.lblInstructions);
            this.Controls.Add(this.chkChangeSetInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormClearClientCacheMembers";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Clear {0} Client Side Cache Items";
            this.Shown += new System.EventHandler(this.FormClearClientCacheMembers_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblInstructions;
        private System.Windows.Forms.CheckBox chkChangeSetInfo;
        private System.Windows.Forms.CheckBox chkRepositoryInfo;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.CheckBox chkBaselineFiles;
        private System.Windows.Forms.CheckBox chkWorkingFolderInfo;
        private GUIClientInstance _gci = null;



        private void initMembers( GUIClientInstance gci )
        {
            this._gci = gci;

            this.Text = string.Format( this.Text, VaultLib.Brander.ProductName );
            BrandingHelpers.BrandForm( this );
        }



    }
}
