namespace VaultClientPresentationLib
{
    partial class AttachmentControl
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
            this.components = new System.ComponentModel.Container();
            this.dataGridViewAttachments = new System.Windows.Forms.DataGridView();
            this.AttID = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FileName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.msgIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.assigneeUIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ReporterUIDDataGridViewTextBoxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuItemView = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuItemGet = new System.Windows.Forms.ToolStripMenuItem();
            this.mantisItemAttachmentBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.buttonAdd = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.buttonAddFromClipboard = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAttachments)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mantisItemAttachmentBindingSource)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // dataGridViewAttachments
            // 
            this.dataGridViewAttachments.AllowDrop = true;
            this.dataGridViewAttachments.AllowUserToAddRows = false;
            this.dataGridViewAttachments.AllowUserToDeleteRows = false;
            this.dataGridViewAttachments.AutoGenerateColumns = false;
            this.dataGridViewAttachments.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            this.dataGridViewAttachments.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridViewAttachments.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAttachments.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.AttID,
            this.FileName,
            this.Description,
            this.msgIDDataGridViewTextBoxColumn,
            this.assigneeUIDDataGridViewTextBoxColumn,
            this.ReporterUIDDataGridViewTextBoxColumn});
            this.dataGridViewAttachments.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridViewAttachments.DataSource = this.mantisItemAttachmentBindingSource;
            this.dataGridViewAttachments.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridViewAttachments.Location = new System.Drawing.Point(0, 0);
            this.dataGridViewAttachments.Name = "dataGridViewAttachments";
            this.dataGridViewAttachments.ReadOnly = true;
            this.dataGridViewAttachments.RowHeadersVisible = false;
            this.dataGridViewAttachments.RowTemplate.Height = 24;
            this.dataGridViewAttachments.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAttachments.Size = new System.Drawing.Size(798, 152);
            this.dataGridViewAttachments.TabIndex = 0;
            this.dataGridViewAttachments.Tag = "t";
            this.dataGridViewAttachments.SelectionChanged += new System.EventHandler(this.dataGridViewAttachments_SelectionChanged);
            this.dataGridViewAttachments.DragDrop += new System.Windows.Forms.DragEventHandler(this.dataGridViewAttachments_DragDrop);
            this.dataGridViewAttachments.DragEnter += new System.Windows.Forms.DragEventHandler(this.dataGridViewAttachments_DragEnter);
            this.dataGridViewAttachments.DoubleClick += new System.EventHandler(this.dataGridViewAttachments_DoubleClick);
            this.dataGridViewAttachments.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridViewAttachments_KeyUp);
            // 
            // AttID
            // 
            this.AttID.DataPropertyName = "AttID";
            this.AttID.HeaderText = "AttID";
            this.AttID.Name = "AttID";
            this.AttID.ReadOnly = true;
            this.AttID.Visible = false;
            this.AttID.Width = 20;
            // 
            // FileName
            // 
            this.FileName.DataPropertyName = "FileName";
            this.FileName.HeaderText = "File Name";
            this.FileName.Name = "FileName";
            this.FileName.ReadOnly = true;
            this.FileName.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.FileName.Width = 150;
            // 
            // Description
            // 
            this.Description.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.Description.DataPropertyName = "Description";
            this.Description.HeaderText = "Description";
            this.Description.MinimumWidth = 150;
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            // 
            // msgIDDataGridViewTextBoxColumn
            // 
            this.msgIDDataGridViewTextBoxColumn.DataPropertyName = "MsgID";
            this.msgIDDataGridViewTextBoxColumn.HeaderText = "MsgID";
            this.msgIDDataGridViewTextBoxColumn.Name = "msgIDDataGridViewTextBoxColumn";
            this.msgIDDataGridViewTextBoxColumn.ReadOnly = true;
            this.msgIDDataGridViewTextBoxColumn.Visible = false;
            this.msgIDDataGridViewTextBoxColumn.Width = 20;
            // 
            // assigneeUIDDataGridViewTextBoxColumn
            // 
            this.assigneeUIDDataGridViewTextBoxColumn.DataPropertyName = "AssigneeUID";
            this.assigneeUIDDataGridViewTextBoxColumn.HeaderText = "AssigneeUID";
            this.assigneeUIDDataGridViewTextBoxColumn.Name = "assigneeUIDDataGridViewTextBoxColumn";
            this.assigneeUIDDataGridViewTextBoxColumn.ReadOnly = true;
            this.assigneeUIDDataGridViewTextBoxColumn.Visible = false;
            this.assigneeUIDDataGridViewTextBoxColumn.Width = 20;
            // 
            // ReporterUIDDataGridViewTextBoxColumn
            // 
            this.ReporterUIDDataGridViewTextBoxColumn.DataPropertyName = "ReporterUID";
            this.ReporterUIDDataGridViewTextBoxColumn.HeaderText = "ReporterUID";
            this.ReporterUIDDataGridViewTextBoxColumn.Name = "ReporterUIDDataGridViewTextBoxColumn";
            this.ReporterUIDDataGridViewTextBoxColumn.ReadOnly = true;
            this.ReporterUIDDataGridViewTextBoxColumn.Visible = false;
            this.ReporterUIDDataGridViewTextBoxColumn.Width = 20;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextMenuItemView,
            this.contextMenuItemGet});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(100, 48);
            // 
            // contextMenuItemView
            // 
            this.contextMenuItemView.Enabled = false;
            this.contextMenuItemView.Name = "contextMenuItemView";
            this.contextMenuItemView.Size = new System.Drawing.Size(99, 22);
            this.contextMenuItemView.Text = "&View";
            this.contextMenuItemView.Click += new System.EventHandler(this.buttonView_Click);
            // 
            // contextMenuItemGet
            // 
            this.contextMenuItemGet.Enabled = false;
            this.contextMenuItemGet.Name = "contextMenuItemGet";
            this.contextMenuItemGet.Size = new System.Drawing.Size(99, 22);
            this.contextMenuItemGet.Text = "&Get";
            this.contextMenuItemGet.Click += new System.EventHandler(this.buttonGet_Click);
            // 
            // mantisItemAttachmentBindingSource
            // 
            this.mantisItemAttachmentBindingSource.DataSource = typeof(MantisLib.MantisItemAttachment);
            // 
            // buttonAdd
            // 
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAdd.AutoEllipsis = true;
            this.buttonAdd.Location = new System.Drawing.Point(3, 2);
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.Size = new System.Drawing.Size(136, 23);
            this.buttonAdd.TabIndex = 0;
            this.buttonAdd.Text = "&Add File...";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // buttonAddFromClipboard
            // 
            this.buttonAddFromClipboard.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonAddFromClipboard.AutoEllipsis = true;
            this.buttonAddFromClipboard.Location = new System.Drawing.Point(145, 2);
            this.buttonAddFromClipboard.Name = "buttonAddFromClipboard";
            this.buttonAddFromClipboard.Size = new System.Drawing.Size(136, 23);
            this.buttonAddFromClipboard.TabIndex = 1;
            this.buttonAddFromClipboard.Text = "A&dd From Clipboard...";
            this.buttonAddFromClipboard.UseVisualStyleBackColor = true;
            this.buttonAddFromClipboard.Click += new System.EventHandler(this.buttonAddFromClipboard_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.AutoEllipsis = true;
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Location = new System.Drawing.Point(287, 2);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(136, 23);
            this.buttonDelete.TabIndex = 2;
            this.buttonDelete.Text = "&Delete File...";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.buttonDelete);
            this.panel1.Controls.Add(this.buttonAddFromClipboard);
            this.panel1.Controls.Add(this.buttonAdd);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 152);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(798, 28);
            this.panel1.TabIndex = 5;
            // 
            // panel2
            // 
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(798, 180);
            this.panel2.TabIndex = 6;
            // 
            // AttachmentControl
            // 
            this.Controls.Add(this.dataGridViewAttachments);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "AttachmentControl";
            this.Size = new System.Drawing.Size(798, 180);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewAttachments)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mantisItemAttachmentBindingSource)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.DataGridView dataGridViewAttachments;
        private System.Windows.Forms.DataGridViewTextBoxColumn AttID;
        private System.Windows.Forms.DataGridViewTextBoxColumn FileName;
        private System.Windows.Forms.DataGridViewTextBoxColumn Description;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.BindingSource mantisItemAttachmentBindingSource;
        private System.Windows.Forms.Button buttonAddFromClipboard;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.DataGridViewTextBoxColumn msgIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn assigneeUIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn reporterUIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ReporterUIDDataGridViewTextBoxColumn;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItemView;
        private System.Windows.Forms.ToolStripMenuItem contextMenuItemGet;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
    }
}
