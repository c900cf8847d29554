using VaultClientOperationsLib;
namespace VaultClientPresentationLib {
    partial class StatusComboBox {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.mantisStatusBindingSource = new System.Windows.Forms.BindingSource(components);
            ((System.ComponentModel.ISupportInitialize)(this.mantisStatusBindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // mantisStatusBindingSource
            // 
            this.mantisStatusBindingSource.DataSource = typeof(MantisLib.MantisStatus);
            // 
            // StatusComboBox
            // 
            this.DataSource = this.mantisStatusBindingSource;
            this.DisplayMember = "Label";
            this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.ValueMember = "ID";
            ((System.ComponentModel.ISupportInitialize)(this.mantisStatusBindingSource)).EndInit();
            this.ResumeLayout(false);

        }
        private System.Windows.Forms.BindingSource mantisStatusBindingSource;
        #endregion
    }
}
