/*
 * Shows a dialog listing the conflicting pending-change items, one repository path per line, in a
 * read-only multiline text box. The constructor stores the collection, builds the controls,
 * applies branding, then fills the list. Release / Undo returns DialogResult.OK and Cancel returns
 * DialogResult.Cancel, so the caller acts on the result after the dialog closes. On Load, Ctrl+A
 * in the list selects all of its text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public class FormPendingChangesConflicts : Form
    {
        private System.ComponentModel.IContainer components;
        private Label labelInstructions;
        private Button buttonReleaseUndo;
        private Button buttonCancel;
        private TextBox textBoxConflictList;

        /// <summary>
        /// Collection given to the constructor; each item's DisplayRepositoryPath is what the list
        /// shows.
        /// </summary>
        VaultClientOperationsLib.ChangeSetItemColl _collConflictingPendingChanges;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormPendingChangesConflicts));
            this.labelInstructions = new System.Windows.Forms.Label();
            this.buttonReleaseUndo = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxConflictList = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // labelInstructions
            // 
            this.labelInstructions.AutoSize = true;
            this.labelInstructions.Location = new System.Drawing.Point(3, 9);
            this.labelInstructions.MaximumSize = new System.Drawing.Size(560, 0);
            this.labelInstructions.Name = "labelInstructions";
            this.labelInstructions.Size = new System.Drawing.Size(554, 102);
            this.labelInstructions.TabIndex = 0;
            this.labelInstructions.Text = resources.GetString("labelInstructions.Text");
            // 
            // buttonReleaseUndo
            // 
            this.buttonReleaseUndo.Location = new System.Drawing.Point(314, 316);
            this.buttonReleaseUndo.Name = "buttonReleaseUndo";
            this.buttonReleaseUndo.Size = new System.Drawing.Size(119, 28);
            this.buttonReleaseUndo.TabIndex = 3;
            this.buttonReleaseUndo.Text = "Release / Undo";
            this.buttonReleaseUndo.UseVisualStyleBackColor = true;
            this.buttonReleaseUndo.Click += new System.EventHandler(this.buttonReleaseUndo_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(455, 316);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 28);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxConflictList
            // 
            this.textBoxConflictList.Location = new System.Drawing.Point(6, 114);
            this.textBoxConflictList.Multiline = true;
            this.textBoxConflictList.Name = "textBoxConflictList";
            this.textBoxConflictList.ReadOnly = true;
            this.textBoxConflictList.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.textBoxConflictList.Size = new System.Drawing.Size(545, 192);
            this.textBoxConflictList.TabIndex = 14;
            this.textBoxConflictList.Text = "";
            // 
            // FormPendingChangesConflicts
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(552, 356);
            this.Controls.Add(this.textBoxConflictList);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonReleaseUndo);
            this.Controls.Add(this.labelInstructions);
            this.Load += new System.EventHandler(this.FormPendingChangesConflicts_Load);
            this.Name = "FormPendingChangesConflicts";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pending Changes Conflicts";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        public FormPendingChangesConflicts(VaultClientOperationsLib.ChangeSetItemColl collConflictingPendingChanges)
        {
            _collConflictingPendingChanges = collConflictingPendingChanges;

            // Must run before the list is filled, because it creates textBoxConflictList;
            // appending earlier would hit a null control.
            InitializeComponent();

            BrandingHelpers.BrandForm(this);

            // add conflicting files to text box
            foreach (VaultClientOperationsLib.ChangeSetItem csi in collConflictingPendingChanges)
                this.textBoxConflictList.AppendText(csi.DisplayRepositoryPath + Environment.NewLine);
        }

        private void FormPendingChangesConflicts_Load(object sender, EventArgs e)
        {
            this.KeyPreview = true;
            // Ctrl+A selects the whole list, for example so the paths can be copied.
            this.textBoxConflictList.KeyDown += new KeyEventHandler(textBoxConflictList_KeyDown);            
        }

        void textBoxConflictList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.A)
                this.textBoxConflictList.SelectAll();
        }

        private void buttonReleaseUndo_Click(object sender, System.EventArgs e)
        {
            // OK is how the caller tells Release / Undo apart from Cancel.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }
    }
}
