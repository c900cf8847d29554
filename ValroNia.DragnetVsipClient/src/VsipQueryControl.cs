/*
 * Adapts the shared query editor control for use inside the IDE. Running a query is passed on to
 * the owning tree node, and saving raises SaveButtonClicked. The base control's query-changed
 * notification is forwarded through NewQueryChanged. The constructor binds the control to the
 * project and to the shared client instance, and loads a filter only in Edit mode.
 */
using System;
using System.Drawing;

using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;
using VsipLib;
using FortressServiceInterfaces;
using MantisLib;


namespace ValroNia.DragnetVsipClient
{
	public class VsipQueryControl : QueryControl
	{
		private System.ComponentModel.IContainer components = null;

		private DragnetNode _node;
		private string _queryName = string.Empty;
		public string QueryName { get { return _queryName; } set { _queryName = value; } }

		/// <summary>
		/// Computed again on every read by GetSettingString.
		/// </summary>
		public string SettingsString { get { return GetSettingString(); } }

		public VsipQueryControl(int projectID, DragnetNode node, FormMode mode, MantisItemQueryFilter qf) : base(projectID, mode)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			_node = node;

			// Binds the control to the project and to the client instance held by the shared
			// Vault.
			Init(projectID, Vault.Instance.GCI);

			base.QueryChanged += new NotifyDragnetQueryChanged(queryControl1_QueryChanged);
			base.GroupBoxChanged += new NotifyGroupBoxChanged(queryControl1_GroupBoxChanged);

			// In any mode other than Edit, the qf argument is ignored.
			if (mode == FormMode.Edit)
			{
				QueryFilter = qf;
			}
		}

		private void queryControl1_GroupBoxChanged()
		{
			this.Refresh();
		}

		private void queryControl1_QueryChanged()
		{
			// If someone gave us a delegate, call it.
			// otherwise, don't bother.
			if (null != NewQueryChanged)
			{
				NewQueryChanged();
			}
		}

		// The DB query button was clicked.
		public override int RunQuery(MantisItemQueryFilter qf, bool bSendDetails)
		{
			// Execution is passed on to the owning node, and 0 is returned whatever the query
			// produces.
			_node.RunQuery(qf, bSendDetails);
			return 0;
		}

		public override int SaveQuery()
		{
			// With no subscriber, a save click does nothing, and 0 is still returned.
			if(SaveButtonClicked != null)
				SaveButtonClicked();
			return 0;
		}

		protected override void OnEnter(EventArgs e)
		{
			base.OnEnter(e);
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // VsipQueryControl
            // 
            this.AutoScroll = true;
            this.AutoSize = true;
            this.Name = "VsipQueryControl";
            this.Size = new System.Drawing.Size(642, 638);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		public delegate void NotifyRunButtonClicked();
		public event NotifySaveButtonClicked SaveButtonClicked;
		public delegate void NotifySaveButtonClicked();
		public event NotifyDragnetQueryChanged NewQueryChanged;

		void NotifyTextChanged(object o, EventArgs args)
		{
			NewQueryChanged();
		}

		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; everything else is left to the base
			// control.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
