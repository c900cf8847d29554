/*
 * Shows a dialog listing the OnTime defects from the client's integration component that are not
 * in a caller-supplied exclusion map, and returns the IDs of the rows the user selects. The
 * constructor fills the tree list and, in the same pass, builds two lookup tables: one maps a
 * status type id to its display order, and the other maps each workflow's step ids to their step
 * order. The tree list's compare handler reads those tables, fetching each row's defect again by
 * the text in its ID cell, so sorting by workflow or status follows the configured order rather
 * than the text shown. Clicking OK copies the selected IDs into SelectedItems before the dialog
 * closes.
 */
using VaultClientUILib;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.DefectService;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime.WorkflowService;
using DevExpress.XtraTreeList.Nodes;
using System.Threading;
using System.Timers;

namespace VaultClientPresentationLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>
	/// Summary description for FormAxosoftOnTimePickItem.
	/// </summary>
	public class FormAxosoftOnTimePickItem : System.Windows.Forms.Form
	{
		private GUIClientInstance _gci = null;
		private OnTimeIntegrationComponent _oti = null;

		private List<int> _listSelectedDefects = null;
		public List<int> SelectedItems
		{
			get
			{
				return _listSelectedDefects;
			}
		}

		/// <summary>
		/// Maps a workflow id to a second map from that workflow's step id to its step order. The
		/// constructor fills it once per workflow, and only the workflow sort reads it.
		/// </summary>
		private Dictionary<int, Dictionary<int, int>> _hashWorkflowStepOrdering = new Dictionary<int, Dictionary<int, int>>();
		/// <summary>
		/// Maps a defect status type id to its display order, and only the status sort reads it.
		/// </summary>
		private Dictionary<int, int> _hashDefectStatusOrdering = new Dictionary<int, int>();

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private DevExpress.XtraTreeList.Columns.TreeListColumn _tlcOnTimeItemID;
		private DevExpress.XtraTreeList.Columns.TreeListColumn _tlcOnTimeItemName;
		private DevExpress.XtraTreeList.Columns.TreeListColumn _tlcOnTimeItemWorkflowStep;
		private DevExpress.XtraTreeList.Columns.TreeListColumn _tlcOnTimeItemStatus;
		private DevExpress.XtraTreeList.Columns.TreeListColumn _tlcOnTimeItemAssignedTo;
		private SGXtraTreeList _treelistOnTimeItems;
		private System.Windows.Forms.Button _btnOK;
		private System.Windows.Forms.Button _btnCancel;

        /// <summary>
        /// Fills the list from the component's defects and builds the status and workflow sort
        /// tables used by the comparer.
        /// </summary>
        public FormAxosoftOnTimePickItem(GUIClientInstance gci, Dictionary<int, int> hashExclusionIDs)
        {
			// This must run first because it creates the tree list that the loop below appends to.
			InitializeComponent();
			
            _gci = gci;
			// The cast throws if the returned object has another type, so only a null result
			// reaches the check below.
			_oti = (OnTimeIntegrationComponent)_gci.ClientInstance.GetOnTimeIntegrationComponent(1);
			
            // With no integration component the list stays empty.
            if (_oti != null)
            {
				// Key 0 maps to -1 so status type 0 sorts before every real display order. Status
				// types absent from this map read back as 0 in the comparer.
				_hashDefectStatusOrdering.Add(0, -1);
				// This loop is outside any try block. A repeated GenID, or a GenID of 0, makes Add
				// throw and the constructor fails.
				foreach (KeyValuePair<string, AxosoftOnTimeDefectSupportItem> kvp in _oti.DefectStatusTypes)
				{
					_hashDefectStatusOrdering.Add(kvp.Value.GenID, kvp.Value.DisplayOrder);
				}

				// Dates use the current culture's short date pattern.
				string shortDatePattern = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
				// hashExclusionIDs must be non-null whenever there is at least one defect, since
				// ContainsKey is called on it.
				foreach (KeyValuePair<int, IntegratedWorkItem> kvp in _oti.Defects)
				{
					// Only the keys of the exclusion map are checked. Defects already chosen are
					// left out of the list.
					if (!hashExclusionIDs.ContainsKey(kvp.Key))
					{
						AxosoftOnTimeDefect dt = (AxosoftOnTimeDefect)kvp.Value;
						// An exception for one defect is swallowed and the loop moves on. The row
						// is appended first, so a failure later in the workflow lookup leaves the
						// row visible but with no cached step order.
						try
						{
							this._treelistOnTimeItems.AppendNode(new string[]{
																				 dt.ID,
																				 ((OnTimeItem)dt).Name,
																				 dt.WorkflowStep,
																				 dt.Status,
																				 dt.Assignee,
																				 ((Defect)dt).DateFound.ToString(shortDatePattern)
																			 }, null);

							int workflowId = _oti.DefectWorkflows.GetWorkflowIDFromWorkflowStepID(((OnTimeItem)dt).WorkflowStepId);

							
							// Each workflow's step order is cached once, keyed by workflow id. Ids
							// of 0 or less get no entry.
							if (workflowId > 0 && !this._hashWorkflowStepOrdering.ContainsKey(workflowId))
							{
								Workflow workflow =	_oti.DefectWorkflows.GetWorkflow(workflowId);

								if (workflow != null && workflow.WorkflowSteps != null)
								{
									Dictionary < int, int > dic = new Dictionary<int, int>();

									// Step 0 gets -1 so it sorts ahead of the real steps. Steps
									// not in the map compare as order 0.
									dic.Add(0, -1);

									foreach (WorkflowStep step in workflow.WorkflowSteps)
									{
										// A repeated step id throws here, and the catch then skips
										// this workflow. The outer map is only filled after this
										// loop, so no partial order is ever cached.
										dic.Add(step.WorkflowStepId, step.StepOrder);	
									}

									this._hashWorkflowStepOrdering.Add(workflowId, dic);
								}
							}
						}
						catch {}
					}
				}
			}
		}

		private void _btnOK_Click(object sender, System.EventArgs e)
		{
			// The list is only created here, so SelectedItems stays null if the dialog closes
			// without OK.
			_listSelectedDefects = new List<int>();

			// An empty selection still yields an empty, non-null list. The button's DialogResult
			// closes the dialog after this handler returns.
			if (this._treelistOnTimeItems.Selection != null && this._treelistOnTimeItems.Selection.Count > 0)
            {
				foreach (TreeListNode selectedNode in this._treelistOnTimeItems.Selection)
				{
					// The ID is read back from the ID column cell and converted to an int.
					_listSelectedDefects.Add(Convert.ToInt32(selectedNode.GetValue(this._tlcOnTimeItemID)));
				}
			}
		}

		/// <summary>
		/// Custom sort for the ID, workflow and status columns. Other columns compare as text.
		/// </summary>
		private void _treelistOnTimeItems_CompareNodeValues(object sender, DevExpress.XtraTreeList.CompareNodeValuesEventArgs e)
		{
			// IDs are compared as numbers so "9" sorts before "10"; as text, "10" would come
			// first.
			if (e.Column == this._tlcOnTimeItemID) //this is a work item ID column, so compare the IDs numerically
			{
				// Every column handles nulls the same way: a non-null value sorts before a null
				// one. For example, value1 null with value2 set gives 1.
				if (e.NodeValue1 != null && e.NodeValue2 != null)
				{
					int nameID1 = 0;
					// An ID that does not convert compares as 0.
					try
					{
						nameID1 = Convert.ToInt32(e.NodeValue1);
					}
					catch {}
					
					int nameID2 = 0;
					try
					{
						nameID2 = Convert.ToInt32(e.NodeValue2);
					}
					catch {}

					e.Result = nameID1.CompareTo(nameID2);
				}
				else if (e.NodeValue2 != null)
				{
					e.Result = 1;
				}
				else
				{
					e.Result = -1;
				}
			}
			else if (e.Column == this._tlcOnTimeItemWorkflowStep)
			{
				if (e.NodeValue1 != null && e.NodeValue2 != null)
				{
					Dictionary<int, int> workflowStepDictionary = null;
					int ordering1 = 0;
					int ordering2 = 0;

					// If a lookup or cast throws, the exception is swallowed and e.Result keeps
					// whatever value it held.
					try
					{
						// The sort keys are not in the row text, so each row's defect is looked up
						// again by the text in its ID cell.
						AxosoftOnTimeDefect dt1 = this._oti.GetDefectByID((string)e.Node1.GetValue(this._tlcOnTimeItemID), false);
						int workflowId1 = this._oti.DefectWorkflows.GetWorkflowIDFromWorkflowStepID(((OnTimeItem)dt1).WorkflowStepId);

						AxosoftOnTimeDefect dt2 = this._oti.GetDefectByID((string)e.Node2.GetValue(this._tlcOnTimeItemID), false);
						int workflowId2 = this._oti.DefectWorkflows.GetWorkflowIDFromWorkflowStepID(((OnTimeItem)dt2).WorkflowStepId);

						// Rows are grouped by workflow id first and ordered by step order only
						// within one workflow. If that workflow has no cached order, e.Result is
						// left as it was.
						if (workflowId1 == workflowId2)
						{
							if (this._hashWorkflowStepOrdering.TryGetValue(workflowId1, out workflowStepDictionary))
							{
								workflowStepDictionary.TryGetValue(((OnTimeItem)dt1).WorkflowStepId, out ordering1);
								
								workflowStepDictionary.TryGetValue(((OnTimeItem)dt2).WorkflowStepId, out ordering2);
								
								// Example: two defects in workflow 4 whose steps have orders 1 and
								// 3 give -1. A defect in workflow 2 sorts before any defect in
								// workflow 4, whatever its step.
								e.Result = ordering1.CompareTo(ordering2);
							}
						}
						else
						{
							e.Result = workflowId1.CompareTo(workflowId2);
						}
					}
					catch {}
				}
				else if (e.NodeValue2 != null)
				{
					e.Result = 1;
				}
				else
				{
					e.Result = -1;
				}
			}
			else if (e.Column == this._tlcOnTimeItemStatus)
			{
				if (e.NodeValue1 != null && e.NodeValue2 != null)
				{
					int statusID1 = 0;
					int statusID2 = 0;
					try
					{
						AxosoftOnTimeDefect dt1 = this._oti.GetDefectByID((string)e.Node1.GetValue(this._tlcOnTimeItemID), false);
						// TryGetValue leaves statusID1 at 0 for a status type that is not in the
						// map. Example: display order 2 against status type 0 (order -1) gives
						// 2.CompareTo(-1) = 1.
						this._hashDefectStatusOrdering.TryGetValue(((OnTimeItem)dt1).StatusTypeId, out statusID1);

						AxosoftOnTimeDefect dt2 = this._oti.GetDefectByID((string)e.Node2.GetValue(this._tlcOnTimeItemID), false);
						this._hashDefectStatusOrdering.TryGetValue(((OnTimeItem)dt2).StatusTypeId, out statusID2);

						e.Result = statusID1.CompareTo(statusID2);
					}
					catch {}
				}
				else if (e.NodeValue2 != null)
				{
					e.Result = 1;
				}
				else
				{
					e.Result = -1;
				}
			}
			else
			{
				if (e.NodeValue1 != null && e.NodeValue2 != null)
				{
					string item1String = string.Empty;
					try
					{
						// A value that is not a string compares as an empty string.
						item1String = (string)e.NodeValue1;
					}
					catch {}
					string item2String = string.Empty;
					try
					{
						item2String = (string)e.NodeValue2;
					}
					catch {}

					// string.CompareTo uses the current culture, so this order depends on the
					// user's locale.
					e.Result = item1String.CompareTo(item2String);
				}
				else if (e.NodeValue2 != null)
				{
					e.Result = 1;
				}
				else
				{
					e.Result = -1;
				}
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Owned components are released only when disposing is true.
			if( disposing )
			{
				if(components != null)
				{
                    components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds the five columns, all read-only and fixed in place, and turns on multi-select. It
		/// also wires CompareNodeValues to the custom sort and gives OK and Cancel their dialog
		/// results, which binds them to Enter and Escape.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAxosoftOnTimePickItem));
			this._tlcOnTimeItemID = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this._tlcOnTimeItemName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this._tlcOnTimeItemWorkflowStep = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this._tlcOnTimeItemStatus = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this._tlcOnTimeItemAssignedTo = new DevExpress.XtraTreeList.Columns.TreeListColumn();
			this._treelistOnTimeItems = new VaultClientUILib.SGXtraTreeList();
			this._btnOK = new System.Windows.Forms.Button();
			this._btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this._treelistOnTimeItems)).BeginInit();
			this.SuspendLayout();
			// 
			// _tlcOnTimeItemID
			// 
			this._tlcOnTimeItemID.Caption = "ID";
			this._tlcOnTimeItemID.FieldName = "DefectID";
			this._tlcOnTimeItemID.Name = "_tlcOnTimeItemID";
			this._tlcOnTimeItemID.OptionsColumn.AllowEdit = false;
			this._tlcOnTimeItemID.OptionsColumn.AllowMove = false;
			this._tlcOnTimeItemID.Visible = true;
			this._tlcOnTimeItemID.VisibleIndex = 0;
			this._tlcOnTimeItemID.Width = 25;
			// 
			// _tlcOnTimeItemName
			// 
			this._tlcOnTimeItemName.Caption = "Name";
			this._tlcOnTimeItemName.FieldName = "Name";
			this._tlcOnTimeItemName.Name = "_tlcOnTimeItemName";
			this._tlcOnTimeItemName.OptionsColumn.AllowEdit = false;
			this._tlcOnTimeItemName.OptionsColumn.AllowMove = false;
			this._tlcOnTimeItemName.Visible = true;
			this._tlcOnTimeItemName.VisibleIndex = 1;
			this._tlcOnTimeItemName.Width = 140;
			// 
			// _tlcOnTimeItemWorkflowStep
			// 
			this._tlcOnTimeItemWorkflowStep.Caption = "Workflow";
			this._tlcOnTimeItemWorkflowStep.FieldName = "WorkflowStep";
			this._tlcOnTimeItemWorkflowStep.Name = "_tlcOnTimeItemWorkflowStep";
			this._tlcOnTimeItemWorkflowStep.OptionsColumn.AllowEdit = false;
			this._tlcOnTimeItemWorkflowStep.OptionsColumn.AllowMove = false;
			this._tlcOnTimeItemWorkflowStep.Visible = true;
			this._tlcOnTimeItemWorkflowStep.VisibleIndex = 2;
			this._tlcOnTimeItemWorkflowStep.Width = 35;
			// 
			// _tlcOnTimeItemStatus
			// 
			this._tlcOnTimeItemStatus.Caption = "Status";
			this._tlcOnTimeItemStatus.FieldName = "Status";
			this._tlcOnTimeItemStatus.Name = "_tlcOnTimeItemStatus";
			this._tlcOnTimeItemStatus.OptionsColumn.AllowEdit = false;
			this._tlcOnTimeItemStatus.OptionsColumn.AllowMove = false;
			this._tlcOnTimeItemStatus.Visible = true;
			this._tlcOnTimeItemStatus.VisibleIndex = 3;
			this._tlcOnTimeItemStatus.Width = 35;
			// 
			// _tlcOnTimeItemAssignedTo
			// 
			this._tlcOnTimeItemAssignedTo.Caption = "Assignee";
			this._tlcOnTimeItemAssignedTo.FieldName = "Assignee";
			this._tlcOnTimeItemAssignedTo.Name = "_tlcOnTimeItemAssignedTo";
			this._tlcOnTimeItemAssignedTo.OptionsColumn.AllowEdit = false;
			this._tlcOnTimeItemAssignedTo.OptionsColumn.AllowMove = false;
			this._tlcOnTimeItemAssignedTo.Visible = true;
			this._tlcOnTimeItemAssignedTo.VisibleIndex = 4;
			this._tlcOnTimeItemAssignedTo.Width = 50;
			// 
			// _treelistOnTimeItems
			// 
			this._treelistOnTimeItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this._treelistOnTimeItems.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this._treelistOnTimeItems.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
																												this._tlcOnTimeItemID,
																												this._tlcOnTimeItemName,
																												this._tlcOnTimeItemWorkflowStep,
																												this._tlcOnTimeItemStatus,
																												this._tlcOnTimeItemAssignedTo});
			this._treelistOnTimeItems.Location = new System.Drawing.Point(7, 7);
			this._treelistOnTimeItems.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this._treelistOnTimeItems.LookAndFeel.UseDefaultLookAndFeel = false;
			this._treelistOnTimeItems.LookAndFeel.UseWindowsXPTheme = true;
			this._treelistOnTimeItems.Name = "_treelistOnTimeItems";
			this._treelistOnTimeItems.OptionsBehavior.ResizeNodes = false;
			this._treelistOnTimeItems.OptionsMenu.EnableColumnMenu = false;
			this._treelistOnTimeItems.OptionsMenu.EnableFooterMenu = false;
			this._treelistOnTimeItems.OptionsSelection.EnableAppearanceFocusedCell = false;
			this._treelistOnTimeItems.OptionsSelection.MultiSelect = true;
			this._treelistOnTimeItems.OptionsView.ShowButtons = false;
			this._treelistOnTimeItems.OptionsView.ShowFocusedFrame = false;
			this._treelistOnTimeItems.OptionsView.ShowHorzLines = false;
			this._treelistOnTimeItems.OptionsView.ShowIndicator = false;
			this._treelistOnTimeItems.OptionsView.ShowRoot = false;
			this._treelistOnTimeItems.Size = new System.Drawing.Size(508, 373);
			this._treelistOnTimeItems.TabIndex = 0;
			this._treelistOnTimeItems.CompareNodeValues += new DevExpress.XtraTreeList.CompareNodeValuesEventHandler(this._treelistOnTimeItems_CompareNodeValues);
			// 
			// _btnOK
			// 
			this._btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._btnOK.Location = new System.Drawing.Point(523, 7);
			this._btnOK.Name = "_btnOK";
			this._btnOK.Size = new System.Drawing.Size(75, 23);
			this._btnOK.TabIndex = 1;
			this._btnOK.Text = "OK";
			this._btnOK.UseVisualStyleBackColor = true;
			this._btnOK.Click += new System.EventHandler(this._btnOK_Click);
			// 
			// _btnCancel
			// 
			this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnCancel.Location = new System.Drawing.Point(523, 36);
			this._btnCancel.Name = "_btnCancel";
			this._btnCancel.Size = new System.Drawing.Size(75, 23);
			this._btnCancel.TabIndex = 1;
			this._btnCancel.Text = "Cancel";
			this._btnCancel.UseVisualStyleBackColor = true;
			// 
			// FormAxosoftOnTimePickItem
			// 
			this.AcceptButton = this._btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this._btnCancel;
			this.ClientSize = new System.Drawing.Size(605, 387);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this._btnOK);
			this.Controls.Add(this._treelistOnTimeItems);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "FormAxosoftOnTimePickItem";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Choose OnTime Items";
			((System.ComponentModel.ISupportInitialize)(this._treelistOnTimeItems)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
