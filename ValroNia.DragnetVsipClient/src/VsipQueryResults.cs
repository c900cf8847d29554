/*
 * Adapts the shared query results list to the package. A double-clicked row opens its work item
 * through the node that owns the results, after giving the node the row's project ID when it has
 * none.
 */
using System.Windows.Forms;
using VaultClientPresentationLib;

using MantisLib;
using VaultClientOperationsLib;
using VaultClientNetLib;
using System.ComponentModel;
using System.Drawing;


namespace ValroNia.DragnetVsipClient
{
	public class VsipQueryResults : QueryResults
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		private QueryResults queryResults1;
		private DragnetNode _node;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();

			base.Dispose( disposing );

		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Controls.Add(queryResults1);
			this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "VsipQueryResults";
			this.Size = new System.Drawing.Size(811, 631);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		/// <summary>
		/// Runs the query at once to fill the rows.
		/// </summary>
		public VsipQueryResults(DragnetNode node, MantisItemQueryFilter qf, QueryActionType type):base(Vault.Instance.GCI  as GUIClientInstance, qf, type)
		{
			InitializeComponent();
			base.ReloadItems();
			_node = node;
		}

		/// <summary>
		/// Shows the passed items without querying.
		/// </summary>
		public VsipQueryResults(MantisItemExpanded[] items, DragnetNode node, MantisItemQueryFilter qf, QueryActionType type):base(Vault.Instance.GCI as GUIClientInstance, qf, type)
		{
			InitializeComponent();
			base.Items = items;
			_node = node;
		}

		/// <summary>
		/// Opens the item through the node; projectID is not used and the result is always 0.
		/// </summary>
		private int ShowItem(int projectID, int itemID)
		{
			this._node.CreateAndShowItem(itemID);

			return 0;

		}

 		/// <summary>
 		/// A ProjID of zero or less is replaced by the row's project; a positive one is kept.
 		/// </summary>
 		protected override  void ItemDoubleClicked(int projid, int itemid)
		{
			if(_node.ProjID <= 0)
			{
				_node.ProjID = projid;
			}
			ShowItem(projid, itemid);
		}
	}
}
