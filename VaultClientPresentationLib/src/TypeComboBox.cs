/*
 * A drop-down-only combo box lists MantisItemType entries through a binding source, showing each
 * entry's Label and using its ID as the selected value; the constructor sets up that binding, and
 * Init then fills the list with the types that gci returns for pid.
 */
using System.CodeDom.Compiler;
using System.Windows.Forms;
using VaultClientNetLib;
using VaultClientUILib;
using VaultClientPresentationLib;
using VaultClientOperationsLib;
using VaultLib;
using MantisLib;
namespace VaultClientPresentationLib
{
	/// <summary>
	/// Summary description for TypeComboBox.
	/// </summary>
	public class TypeComboBox : System.Windows.Forms.ComboBox
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Disposing the components container also disposes the binding source created in it.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mantisItemTypeBindingSource = new System.Windows.Forms.BindingSource(this.components);
			((System.ComponentModel.ISupportInitialize)(this.mantisItemTypeBindingSource)).BeginInit();
			this.SuspendLayout();
			// 
			// mantisItemTypeBindingSource
			// 
			this.mantisItemTypeBindingSource.DataSource = typeof(MantisLib.MantisItemType);
			// 
			// TypeComboBox
			// 
			this.DataSource = this.mantisItemTypeBindingSource;
			this.DisplayMember = "Label";
			this.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.ValueMember = "ID";
			((System.ComponentModel.ISupportInitialize)(this.mantisItemTypeBindingSource)).EndInit();
			this.ResumeLayout(false);

		}

        private System.Windows.Forms.BindingSource mantisItemTypeBindingSource;
		#endregion

		public TypeComboBox()
		{
			// This call is required by the Windows.Forms Form Designer.
			InitializeComponent();
		}

		public void Init(int pid, GUIClientInstance gci)
		{
			MantisItemType[] types = null;
			gci.ListDragnetTypes(pid, out types);
			// When no types come back, the previous data source stays bound.
			if(types != null)
			{
				this.mantisItemTypeBindingSource.DataSource = types;
			}
		}
	}
}
