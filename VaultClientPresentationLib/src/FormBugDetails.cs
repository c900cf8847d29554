using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using VaultLib;
using VaultClientNetLib;
using VaultClientOperationsLib;
using MantisLib ;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Dialog that shows one tracker item and sends the user's edits back to the server. The
	/// constructor only stores the connection and IDs; the Load handler checks the connection and
	/// fetches the full item. It then fills the drop-downs either from the per-project cache
	/// (LoadComboBoxes) or as disabled placeholders (LoadFixed), and Display copies the item into
	/// the controls. The Update click copies the control values back into the same item object and
	/// sends it with an optional change comment. ItemUpdated reports whether that send returned
	/// without throwing.
	/// </summary>
	public class FormBugDetails : FormDialogBase_Fixed
	{
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Item to fetch and show in the title; ItemID can change it before the form loads, since
		/// nothing is fetched until the Load event.
		/// </summary>
		private int _nItemID;
		private GUIClientInstance _gci;
		/// <summary>
		/// Stays null until ListItemFullDetails fills it in the Load handler; buttonUpdate_Click
		/// edits this same object in place and sends it.
		/// </summary>
		private MantisItemFullDetail _mItem;

		/// <summary>
		/// Only LoadComboBoxes fills these lookup arrays, from the cached project table; on the
		/// LoadFixed path they stay null.
		/// </summary>
		private MantisItemType[] _mTypes;
		private MantisStatus[] _mStatusVals;
		private MantisPriority[] _mPriorities;
		private MantisUser[] _mAssignees;
		private MantisUser[] _mResolvers;
		private MantisCategory[] _mCategories;
		private MantisMilestone[] _mMilestones;
		private MantisPlatform[] _mPlatforms;
		private System.Windows.Forms.Label labelType;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.Label labelDetails;
		private System.Windows.Forms.Label labelAssignee;
		private System.Windows.Forms.Label labelProirity;
		private System.Windows.Forms.Label labelCategory;
		private System.Windows.Forms.Label labelMilestone;
		private System.Windows.Forms.Label labelPlatform;
		private System.Windows.Forms.Label labelTimeEst;
		private System.Windows.Forms.TextBox textBoxReporter;
		private System.Windows.Forms.Label labelReporter;
		private System.Windows.Forms.TextBox textBoxCreated;
		private System.Windows.Forms.Label labelCreated;
		private System.Windows.Forms.TextBox textBoxModified;
		private System.Windows.Forms.Label labelModfied;
		private System.Windows.Forms.Button buttonClose;
		private System.Windows.Forms.TextBox textBoxDesc;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button buttonComments;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox textBoxDetails;
		private System.Windows.Forms.ComboBox comboBoxType;
		private System.Windows.Forms.ComboBox comboBoxPriority;
		private System.Windows.Forms.ComboBox comboBoxAssignee;
		private System.Windows.Forms.ComboBox comboBoxCategory;
		private System.Windows.Forms.ComboBox comboBoxMilestone;
		private System.Windows.Forms.ComboBox comboBoxPlatform;
		private System.Windows.Forms.Button buttonUpdate;
		private int _nPid;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Label labelCustom1;
		private System.Windows.Forms.Label labelCustom2;
		private System.Windows.Forms.TextBox textBoxCustom1;
		private System.Windows.Forms.TextBox textBoxCustom2;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.ComboBox comboBoxStatus;
		private System.Windows.Forms.ComboBox comboBoxResolver;
		private System.Windows.Forms.Label labelResolver;
		/// <summary>
		/// Set to true only after ModifyItemFromSCC returns without an exception, and never set
		/// back to false.
		/// </summary>
		private bool _bUpdated;

		/// <summary>
		/// Callers should check this rather than the dialog result, because the Update button
		/// closes the form with OK even when the send fails.
		/// </summary>
		public bool ItemUpdated
		{
			get { return _bUpdated; }
		}
		public int ItemID
		{
			get { return _nItemID; }
			set { _nItemID = value; }
		}

		public int ProjectID
		{
			set { _nPid = value; }
		}

		/// <summary>
		/// Does no network work; the item is fetched in FormBugDetails_Load, so the arguments can
		/// still be changed through ItemID and ProjectID until the form is shown.
		/// </summary>
		public FormBugDetails(GUIClientInstance gci, int pid,int itemid)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_gci = gci;
			_nItemID = itemid;
			_nPid = pid;

		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormBugDetails));
			this.labelType = new System.Windows.Forms.Label();
			this.labelAssignee = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.textBoxDesc = new System.Windows.Forms.TextBox();
			this.labelDetails = new System.Windows.Forms.Label();
			this.labelProirity = new System.Windows.Forms.Label();
			this.labelCategory = new System.Windows.Forms.Label();
			this.labelMilestone = new System.Windows.Forms.Label();
			this.labelPlatform = new System.Windows.Forms.Label();
			this.labelTimeEst = new System.Windows.Forms.Label();
			this.textBoxReporter = new System.Windows.Forms.TextBox();
			this.labelReporter = new System.Windows.Forms.Label();
			this.textBoxCreated = new System.Windows.Forms.TextBox();
			this.labelCreated = new System.Windows.Forms.Label();
			this.textBoxModified = new System.Windows.Forms.TextBox();
			this.labelModfied = new System.Windows.Forms.Label();
			this.buttonClose = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.comboBoxPriority = new System.Windows.Forms.ComboBox();
			this.comboBoxAssignee = new System.Windows.Forms.ComboBox();
			this.comboBoxCategory = new System.Windows.Forms.ComboBox();
			this.comboBoxMilestone = new System.Windows.Forms.ComboBox();
			this.comboBoxPlatform = new System.Windows.Forms.ComboBox();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.buttonComments = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.textBoxDetails = new System.Windows.Forms.TextBox();
			this.textBoxComment = new System.Windows.Forms.TextBox();
			this.textBoxCustom1 = new System.Windows.Forms.TextBox();
			this.labelCustom1 = new System.Windows.Forms.Label();
			this.textBoxCustom2 = new System.Windows.Forms.TextBox();
			this.labelCustom2 = new System.Windows.Forms.Label();
			this.comboBoxStatus = new System.Windows.Forms.ComboBox();
			this.labelStatus = new System.Windows.Forms.Label();
			this.comboBoxResolver = new System.Windows.Forms.ComboBox();
			this.labelResolver = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelType
			// 
			this.labelType.Location = new System.Drawing.Point(16, 136);
			this.labelType.Name = "labelType";
			this.labelType.Size = new System.Drawing.Size(144, 16);
			this.labelType.TabIndex = 0;
			this.labelType.Text = "Type:";
			this.labelType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelAssignee
			// 
			this.labelAssignee.Location = new System.Drawing.Point(424, 136);
			this.labelAssignee.Name = "labelAssignee";
			this.labelAssignee.Size = new System.Drawing.Size(144, 16);
			this.labelAssignee.TabIndex = 3;
			this.labelAssignee.Text = "Assignee:";
			this.labelAssignee.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(16, 64);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(100, 16);
			this.labelDescription.TabIndex = 6;
			this.labelDescription.Text = "Description";
			this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxDesc
			// 
			this.textBoxDesc.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.textBoxDesc.Location = new System.Drawing.Point(16, 80);
			this.textBoxDesc.Multiline = true;
			this.textBoxDesc.Name = "textBoxDesc";
			this.textBoxDesc.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDesc.Size = new System.Drawing.Size(560, 46);
			this.textBoxDesc.TabIndex = 2;
			this.textBoxDesc.Text = "";
			// 
			// labelDetails
			// 
			this.labelDetails.Location = new System.Drawing.Point(16, 232);
			this.labelDetails.Name = "labelDetails";
			this.labelDetails.Size = new System.Drawing.Size(100, 16);
			this.labelDetails.TabIndex = 8;
			this.labelDetails.Text = "Details:";
			this.labelDetails.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelProirity
			// 
			this.labelProirity.Location = new System.Drawing.Point(224, 136);
			this.labelProirity.Name = "labelProirity";
			this.labelProirity.Size = new System.Drawing.Size(144, 16);
			this.labelProirity.TabIndex = 10;
			this.labelProirity.Text = "Priority:";
			this.labelProirity.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelCategory
			// 
			this.labelCategory.Location = new System.Drawing.Point(224, 184);
			this.labelCategory.Name = "labelCategory";
			this.labelCategory.Size = new System.Drawing.Size(152, 16);
			this.labelCategory.TabIndex = 12;
			this.labelCategory.Text = "Category:";
			this.labelCategory.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelMilestone
			// 
			this.labelMilestone.Location = new System.Drawing.Point(424, 184);
			this.labelMilestone.Name = "labelMilestone";
			this.labelMilestone.Size = new System.Drawing.Size(144, 16);
			this.labelMilestone.TabIndex = 14;
			this.labelMilestone.Text = "Milestone:";
			this.labelMilestone.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelPlatform
			// 
			this.labelPlatform.Location = new System.Drawing.Point(224, 336);
			this.labelPlatform.Name = "labelPlatform";
			this.labelPlatform.Size = new System.Drawing.Size(152, 16);
			this.labelPlatform.TabIndex = 16;
			this.labelPlatform.Text = "Platform:";
			this.labelPlatform.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// labelTimeEst
			// 
			this.labelTimeEst.Location = new System.Drawing.Point(424, 336);
			this.labelTimeEst.Name = "labelTimeEst";
			this.labelTimeEst.Size = new System.Drawing.Size(152, 16);
			this.labelTimeEst.TabIndex = 18;
			this.labelTimeEst.Text = "Time Estimate:";
			this.labelTimeEst.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxReporter
			// 
			this.textBoxReporter.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right;
			this.textBoxReporter.Location = new System.Drawing.Point(16, 200);
			this.textBoxReporter.Name = "textBoxReporter";
			this.textBoxReporter.ReadOnly = true;
			this.textBoxReporter.Size = new System.Drawing.Size(152, 20);
			this.textBoxReporter.TabIndex = 6;
			this.textBoxReporter.Text = "";
			// 
			// labelReporter
			// 
			this.labelReporter.Location = new System.Drawing.Point(16, 184);
			this.labelReporter.Name = "labelReporter";
			this.labelReporter.Size = new System.Drawing.Size(152, 16);
			this.labelReporter.TabIndex = 20;
			this.labelReporter.Text = "Reporter:";
			this.labelReporter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxCreated
			// 
			this.textBoxCreated.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCreated.Location = new System.Drawing.Point(320, 16);
			this.textBoxCreated.Name = "textBoxCreated";
			this.textBoxCreated.ReadOnly = true;
			this.textBoxCreated.Size = new System.Drawing.Size(248, 13);
			this.textBoxCreated.TabIndex = 20;
			this.textBoxCreated.TabStop = false;
			this.textBoxCreated.Text = "";
			// 
			// labelCreated
			// 
			this.labelCreated.Location = new System.Drawing.Point(208, 14);
			this.labelCreated.Name = "labelCreated";
			this.labelCreated.Size = new System.Drawing.Size(100, 16);
			this.labelCreated.TabIndex = 22;
			this.labelCreated.Text = "Created:";
			this.labelCreated.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxModified
			// 
			this.textBoxModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxModified.Location = new System.Drawing.Point(320, 36);
			this.textBoxModified.Name = "textBoxModified";
			this.textBoxModified.ReadOnly = true;
			this.textBoxModified.Size = new System.Drawing.Size(240, 13);
			this.textBoxModified.TabIndex = 25;
			this.textBoxModified.TabStop = false;
			this.textBoxModified.Text = "";
			// 
			// labelModfied
			// 
			this.labelModfied.Location = new System.Drawing.Point(208, 34);
			this.labelModfied.Name = "labelModfied";
			this.labelModfied.Size = new System.Drawing.Size(100, 16);
			this.labelModfied.TabIndex = 24;
			this.labelModfied.Text = "Modified:";
			this.labelModfied.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// buttonClose
			// 
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonClose.Location = new System.Drawing.Point(501, 520);
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.TabIndex = 18;
			this.buttonClose.Text = "Cancel";
			this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 384);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 16);
			this.label1.TabIndex = 26;
			this.label1.Text = "Version:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxVersion
			// 
			this.textBoxVersion.Location = new System.Drawing.Point(16, 400);
			this.textBoxVersion.Name = "textBoxVersion";
			this.textBoxVersion.Size = new System.Drawing.Size(152, 20);
			this.textBoxVersion.TabIndex = 12;
			this.textBoxVersion.Text = "";
			// 
			// comboBoxType
			// 
			this.comboBoxType.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxType.DisplayMember = "Label";
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Location = new System.Drawing.Point(16, 152);
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Size = new System.Drawing.Size(152, 21);
			this.comboBoxType.TabIndex = 3;
			this.comboBoxType.ValueMember = "ID";
			// 
			// comboBoxPriority
			// 
			this.comboBoxPriority.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPriority.Location = new System.Drawing.Point(224, 152);
			this.comboBoxPriority.Name = "comboBoxPriority";
			this.comboBoxPriority.Size = new System.Drawing.Size(152, 21);
			this.comboBoxPriority.TabIndex = 4;
			// 
			// comboBoxAssignee
			// 
			this.comboBoxAssignee.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxAssignee.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxAssignee.Location = new System.Drawing.Point(424, 152);
			this.comboBoxAssignee.Name = "comboBoxAssignee";
			this.comboBoxAssignee.Size = new System.Drawing.Size(152, 21);
			this.comboBoxAssignee.TabIndex = 5;
			// 
			// comboBoxCategory
			// 
			this.comboBoxCategory.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCategory.Location = new System.Drawing.Point(224, 200);
			this.comboBoxCategory.Name = "comboBoxCategory";
			this.comboBoxCategory.Size = new System.Drawing.Size(152, 21);
			this.comboBoxCategory.TabIndex = 7;
			// 
			// comboBoxMilestone
			// 
			this.comboBoxMilestone.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxMilestone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxMilestone.Location = new System.Drawing.Point(424, 200);
			this.comboBoxMilestone.Name = "comboBoxMilestone";
			this.comboBoxMilestone.Size = new System.Drawing.Size(152, 21);
			this.comboBoxMilestone.TabIndex = 8;
			// 
			// comboBoxPlatform
			// 
			this.comboBoxPlatform.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPlatform.Location = new System.Drawing.Point(224, 352);
			this.comboBoxPlatform.Name = "comboBoxPlatform";
			this.comboBoxPlatform.Size = new System.Drawing.Size(152, 21);
			this.comboBoxPlatform.TabIndex = 10;
			// 
			// buttonUpdate
			// 
			this.buttonUpdate.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonUpdate.Location = new System.Drawing.Point(424, 520);
			this.buttonUpdate.Name = "buttonUpdate";
			this.buttonUpdate.TabIndex = 17;
			this.buttonUpdate.Text = "Update";
			this.buttonUpdate.Click += new System.EventHandler(this.buttonUpdate_Click);
			// 
			// buttonComments
			// 
			this.buttonComments.Location = new System.Drawing.Point(16, 520);
			this.buttonComments.Name = "buttonComments";
			this.buttonComments.Size = new System.Drawing.Size(112, 23);
			this.buttonComments.TabIndex = 16;
			this.buttonComments.Text = "View Comments";
			this.buttonComments.Click += new System.EventHandler(this.buttonComments_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 432);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(192, 16);
			this.label2.TabIndex = 38;
			this.label2.Text = "Change Comment:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxDetails
			// 
			this.textBoxDetails.Location = new System.Drawing.Point(16, 248);
			this.textBoxDetails.Multiline = true;
			this.textBoxDetails.Name = "textBoxDetails";
			this.textBoxDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxDetails.Size = new System.Drawing.Size(560, 79);
			this.textBoxDetails.TabIndex = 9;
			this.textBoxDetails.Text = "";
			// 
			// textBoxComment
			// 
			this.textBoxComment.Location = new System.Drawing.Point(16, 448);
			this.textBoxComment.Multiline = true;
			this.textBoxComment.Name = "textBoxComment";
			this.textBoxComment.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxComment.Size = new System.Drawing.Size(560, 56);
			this.textBoxComment.TabIndex = 15;
			this.textBoxComment.Text = "";
			// 
			// textBoxCustom1
			// 
			this.textBoxCustom1.Location = new System.Drawing.Point(224, 400);
			this.textBoxCustom1.Name = "textBoxCustom1";
			this.textBoxCustom1.Size = new System.Drawing.Size(152, 20);
			this.textBoxCustom1.TabIndex = 13;
			this.textBoxCustom1.Text = "";
			this.textBoxCustom1.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
			// 
			// labelCustom1
			// 
			this.labelCustom1.Location = new System.Drawing.Point(224, 384);
			this.labelCustom1.Name = "labelCustom1";
			this.labelCustom1.Size = new System.Drawing.Size(152, 16);
			this.labelCustom1.TabIndex = 40;
			this.labelCustom1.Text = "Custom 1:";
			this.labelCustom1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// textBoxCustom2
			// 
			this.textBoxCustom2.Location = new System.Drawing.Point(424, 400);
			this.textBoxCustom2.Name = "textBoxCustom2";
			this.textBoxCustom2.Size = new System.Drawing.Size(152, 20);
			this.textBoxCustom2.TabIndex = 14;
			this.textBoxCustom2.Text = "";
			// 
			// labelCustom2
			// 
			this.labelCustom2.Location = new System.Drawing.Point(424, 384);
			this.labelCustom2.Name = "labelCustom2";
			this.labelCustom2.Size = new System.Drawing.Size(152, 16);
			this.labelCustom2.TabIndex = 42;
			this.labelCustom2.Text = "Custom 2:";
			this.labelCustom2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxStatus
			// 
			this.comboBoxStatus.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.comboBoxStatus.DisplayMember = "Label";
			this.comboBoxStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStatus.Location = new System.Drawing.Point(16, 32);
			this.comboBoxStatus.Name = "comboBoxStatus";
			this.comboBoxStatus.Size = new System.Drawing.Size(152, 21);
			this.comboBoxStatus.TabIndex = 1;
			this.comboBoxStatus.ValueMember = "ID";
			// 
			// labelStatus
			// 
			this.labelStatus.Location = new System.Drawing.Point(16, 14);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(144, 16);
			this.labelStatus.TabIndex = 44;
			this.labelStatus.Text = "Status:";
			this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxResolver
			// 
			this.comboBoxResolver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxResolver.Location = new System.Drawing.Point(16, 352);
			this.comboBoxResolver.Name = "comboBoxResolver";
			this.comboBoxResolver.Size = new System.Drawing.Size(152, 21);
			this.comboBoxResolver.TabIndex = 45;
			// 
			// labelResolver
			// 
			this.labelResolver.Location = new System.Drawing.Point(16, 336);
			this.labelResolver.Name = "labelResolver";
			this.labelResolver.Size = new System.Drawing.Size(152, 16);
			this.labelResolver.TabIndex = 46;
			this.labelResolver.Text = "Resolver:";
			this.labelResolver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// FormBugDetails
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(586, 560);
			this.Controls.Add(this.comboBoxResolver);
			this.Controls.Add(this.labelResolver);
			this.Controls.Add(this.comboBoxStatus);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.textBoxCustom2);
			this.Controls.Add(this.textBoxCustom1);
			this.Controls.Add(this.textBoxComment);
			this.Controls.Add(this.textBoxModified);
			this.Controls.Add(this.textBoxCreated);
			this.Controls.Add(this.textBoxReporter);
			this.Controls.Add(this.textBoxDetails);
			this.Controls.Add(this.textBoxDesc);
			this.Controls.Add(this.textBoxVersion);
			this.Controls.Add(this.labelCustom2);
			this.Controls.Add(this.labelCustom1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonComments);
			this.Controls.Add(this.buttonUpdate);
			this.Controls.Add(this.comboBoxPlatform);
			this.Controls.Add(this.comboBoxMilestone);
			this.Controls.Add(this.comboBoxCategory);
			this.Controls.Add(this.comboBoxAssignee);
			this.Controls.Add(this.comboBoxPriority);
			this.Controls.Add(this.comboBoxType);
			this.Controls.Add(this.buttonClose);
			this.Controls.Add(this.labelModfied);
			this.Controls.Add(this.labelCreated);
			this.Controls.Add(this.labelReporter);
			this.Controls.Add(this.labelTimeEst);
			this.Controls.Add(this.labelPlatform);
			this.Controls.Add(this.labelMilestone);
			this.Controls.Add(this.labelCategory);
			this.Controls.Add(this.labelProirity);
			this.Controls.Add(this.labelDetails);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.labelAssignee);
			this.Controls.Add(this.labelType);
			this.Controls.Add(this.label1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(592, 592);
			this.Name = "FormBugDetails";
			this.Load += new System.EventHandler(this.FormBugDetails_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormBugDetails_Load(object sender, System.EventArgs e)
		{
			BrandingHelpers.BrandForm(this);
			// The title uses the stored ID, so it appears even if the fetch below fails.
			this.Text = string.Format("Details for Item {0}", _nItemID);

			// If the connection check fails, the form closes before any fetch, leaving _mItem
			// null.
			if(! _gci.CheckDragnetConnection(this))
			{
				Close();
				return;
			}

			try
			{
				// The result comes back through an out parameter. A null result skips every step
				// below and leaves the form with empty controls and no message.
				_gci.Connection.DragnetServiceInstance.ListItemFullDetails(_nItemID, out _mItem);
				if (_mItem != null)
				{
					// The cache is keyed by the fetched item's project ID. A true result means
					// LoadComboBoxes can read full option lists from it; otherwise the disabled
					// fallback is used.
					bool updated = _gci.LoadAndUpdateDragnetCache(_mItem.ProjectID);
					if (updated)
					{
						LoadComboBoxes();
						Display();
					}
					else
					{
						// Display still runs afterwards, so each disabled drop-down shows the
						// item's current value as its only real entry.
						LoadFixed();
						Display();
					}
				}
			}
			catch
			{
				// Called before Brander.CompanyWithProductName is read for the message box
				// caption.
				Brander.getInstance();
				MessageBox.Show(this, "Unable to load Item details", Brander.CompanyWithProductName);
				Close();
			}
		}


		/// <summary>
		/// Fallback when the cache was not updated. Four drop-downs get a "(None)" entry with value
		/// 0, and seven are disabled. The status drop-down stays enabled but holds only what
		/// Display adds. Example: an assignee ID of 7 is not found among the (None)/0 entries, so
		/// Display adds the item's assignee name with value 7 and selects it.
		/// </summary>
		private void LoadFixed()
		{
			// One ComboBoxItem instance is shared by all four drop-downs.
			ComboBoxItem none = new ComboBoxItem("(None)", 0);
			comboBoxAssignee.Items.Add(none);
			comboBoxMilestone.Items.Add(none);
			comboBoxResolver.Items.Add(none);
			comboBoxCategory.Items.Add(none);

			comboBoxAssignee.Enabled = false;
			comboBoxResolver.Enabled = false;
			comboBoxType.Enabled = false;
			comboBoxPriority.Enabled = false;
			comboBoxMilestone.Enabled = false;
			comboBoxPlatform.Enabled = false;
			comboBoxCategory.Enabled = false;
		}


		/// <summary>
		/// Reads this project's Hashtable from _gci.DragnetCache and fills each drop-down from one
		/// key: statusvals, typevals, assigneevals, resolvervals, priorityvals, categoryvals,
		/// milestonevals, platformvals. The empty catch stops at the first failing block.
		/// Drop-downs filled before it keep their entries; later ones hold only "(None)" or
		/// nothing, and Display then adds the item's own value.
		/// </summary>
		private void LoadComboBoxes()
		{
			try
			{
				Hashtable table = (Hashtable)_gci.DragnetCache[_mItem.ProjectID];

				// The "(None)" entry with value 0 goes first, so it sits at the top of these four
				// lists, above the cached entries.
				ComboBoxItem none = new ComboBoxItem("(None)", 0);
				comboBoxAssignee.Items.Add(none);
				comboBoxResolver.Items.Add(none);
				comboBoxMilestone.Items.Add(none);
				comboBoxCategory.Items.Add(none);

				// With no table for the project, only the "(None)" entries are present when
				// Display runs.
				if (table != null)
				{
					_mStatusVals = (MantisStatus[])table["statusvals"];
					// Each block builds an array the size of the cached list and adds it in one
					// AddRange call. Users and milestones are shown by Name, the other types by
					// Label, each paired with its ID.
					ComboBoxItem[] items = new ComboBoxItem[_mStatusVals.Length];
					int i = 0;
					foreach (MantisStatus status in _mStatusVals)
					{
						ComboBoxItem item = new ComboBoxItem(status.Label, status.ID);
						items[i] = item;
						i++;
					}
					comboBoxStatus.Items.AddRange(items);

					_mTypes = (MantisItemType[])table["typevals"];
					items = new ComboBoxItem[_mTypes.Length];
					i = 0;
					foreach (MantisItemType type in _mTypes)
					{
						ComboBoxItem item = new ComboBoxItem(type.Label, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxType.Items.AddRange(items);

					_mAssignees = (MantisUser[])table["assigneevals"];
					items = new ComboBoxItem[_mAssignees.Length];
					i = 0;
					foreach (MantisUser type in _mAssignees)
					{
						ComboBoxItem item = new ComboBoxItem(type.Name, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxAssignee.Items.AddRange(items);

					_mResolvers = (MantisUser[])table["resolvervals"];
					items = new ComboBoxItem[_mResolvers.Length];
					i = 0;
					foreach (MantisUser type in _mResolvers)
					{
						ComboBoxItem item = new ComboBoxItem(type.Name, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxResolver.Items.AddRange(items);

					_mPriorities = (MantisPriority[])table["priorityvals"];
					items = new ComboBoxItem[_mPriorities.Length];
					i = 0;
					foreach (MantisPriority type in _mPriorities)
					{
						ComboBoxItem item = new ComboBoxItem(type.Label, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxPriority.Items.AddRange(items);

					_mCategories = (MantisCategory[])table["categoryvals"];
					items = new ComboBoxItem[_mCategories.Length];
					i = 0;
					foreach (MantisCategory type in _mCategories)
					{
						ComboBoxItem item = new ComboBoxItem(type.Label, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxCategory.Items.AddRange(items);

					_mMilestones = (MantisMilestone[])table["milestonevals"];
					items = new ComboBoxItem[_mMilestones.Length];
					i = 0;
					foreach (MantisMilestone type in _mMilestones)
					{
						ComboBoxItem item = new ComboBoxItem(type.Name, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxMilestone.Items.AddRange(items);

					_mPlatforms = (MantisPlatform[])table["platformvals"];
					items = new ComboBoxItem[_mPlatforms.Length];
					i = 0;
					foreach (MantisPlatform type in _mPlatforms)
					{
						ComboBoxItem item = new ComboBoxItem(type.Label, type.ID);
						items[i] = item;
						i++;
					}
					comboBoxPlatform.Items.AddRange(items);
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Must run after the drop-downs are loaded. For each drop-down it tries to select the
		/// item's ID. If that ID is missing, it adds an entry made from the item's own label and
		/// ID, then selects it. This way every drop-down shows the current value, and
		/// buttonUpdate_Click reads back an unchanged ID when the user leaves it alone.
		/// </summary>
		private void Display()
		{
			textBoxCreated.Text = _mItem.Created.ToShortDateString();
			textBoxDesc.Text = _mItem.Description;
			
			if(_mItem.Details!=null)
			{
				// Splitting on '\n' turns "a\nb" into two lines in the multi-line box.
				string[] lines = _mItem.Details.Split('\n'); 
				textBoxDetails.Lines = lines;
			}
			
			// Modified is left blank when the item has no last-modified date.
			if(!MantisDate.IsEmptyDate(_mItem.LastModified))
			{
				textBoxModified.Text = _mItem.LastModified.ToShortDateString();
			}
			textBoxReporter.Text = _mItem.Reporter;
			textBoxVersion.Text = _mItem.Version;
			textBoxCustom1.Text = _mItem.Custom1;
			textBoxCustom2.Text = _mItem.Custom2;

			if(!ComboBoxItem.SelectByValue(comboBoxType,_mItem.TypeID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Type, _mItem.TypeID);
				comboBoxType.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxType, _mItem.TypeID);
			}

			if(!ComboBoxItem.SelectByValue(comboBoxStatus,_mItem.StatusID))
			{
				//Add Custom status for this status that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Status, _mItem.StatusID);
				comboBoxStatus.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxStatus, _mItem.StatusID);
			}

			if(!ComboBoxItem.SelectByValue(comboBoxAssignee,_mItem.AssigneeID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Assignee, _mItem.AssigneeID);
				comboBoxAssignee.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxAssignee, _mItem.AssigneeID);
			}


			// A null Resolver, or any exception here, disables the resolver drop-down, and
			// buttonUpdate_Click then leaves ResolverID untouched.
			try
			{
				if(_mItem.Resolver == null)
				{
					comboBoxResolver.Enabled = false;
				}
				else if(!ComboBoxItem.SelectByValue(comboBoxResolver,_mItem.ResolverID))
				{
					//Add Custom type for this type that has been Added, but is not in the Callback list.
					// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
					ComboBoxItem item = new ComboBoxItem(_mItem.Resolver, _mItem.ResolverID);
					comboBoxResolver.Items.Add(item);
					ComboBoxItem.SelectByValue(comboBoxResolver, _mItem.ResolverID);
				}
			}
			catch
			{
				comboBoxResolver.Enabled = false;
			}

			if(!ComboBoxItem.SelectByValue(comboBoxPriority,_mItem.PriorityID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Priority, _mItem.PriorityID);
				comboBoxPriority.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxPriority, _mItem.PriorityID);
			}

			if(!ComboBoxItem.SelectByValue(comboBoxCategory,_mItem.CategoryID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Category, _mItem.CategoryID);
				comboBoxCategory.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxCategory, _mItem.CategoryID);
			}

			if(!ComboBoxItem.SelectByValue(comboBoxMilestone,_mItem.MilestoneID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Milestone, _mItem.MilestoneID);
				comboBoxMilestone.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxMilestone, _mItem.MilestoneID);
			}

			if(!ComboBoxItem.SelectByValue(comboBoxPlatform,_mItem.PlatformID))
			{
				//Add Custom type for this type that has been Added, but is not in the Callback list.
				// This will happen while we are waiting for thins to be bubbled up through the repo and synced.
				ComboBoxItem item = new ComboBoxItem(_mItem.Platform, _mItem.PlatformID);
				comboBoxPlatform.Items.Add(item);
				ComboBoxItem.SelectByValue(comboBoxPlatform, _mItem.PlatformID);
			}
		}
		/// <summary>
		/// Empty. Closing comes from the button's DialogResult of Cancel.
		/// </summary>
		private void buttonClose_Click(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Does nothing before the item has loaded; otherwise shows the item's comments in a modal
		/// dialog and disposes it once that dialog closes.
		/// </summary>
		private void buttonComments_Click(object sender, System.EventArgs e)
		{
			if (_mItem == null)
			{
				return;
			}
			FormBugComments fc = new FormBugComments(_mItem.Comments.ToArray());
			fc.ShowDialog(this);
			fc.Dispose();
		}

		/// <summary>
		/// This button has DialogResult OK, so the form closes after this handler whether the send
		/// succeeds or not. A drop-down with nothing selected makes its cast throw, and the catch
		/// then shows the error without sending anything.
		/// </summary>
		private void buttonUpdate_Click(object sender, System.EventArgs e)
		{
			try
			{
				if(_gci.CheckDragnetConnection(this))
				{
					MantisItemComment comment = null;
				
					_mItem.Description = textBoxDesc.Text;
					_mItem.Details = textBoxDetails.Text;

					// Each drop-down's Tag holds the integer ID it was built with, such as 0 for
					// "(None)".
					_mItem.PriorityID = (int)((ComboBoxItem)comboBoxPriority.SelectedItem).Tag;
					_mItem.AssigneeID = (int)((ComboBoxItem)comboBoxAssignee.SelectedItem).Tag;
					_mItem.MilestoneID = (int)((ComboBoxItem)comboBoxMilestone.SelectedItem).Tag;
					_mItem.PlatformID = (int)((ComboBoxItem)comboBoxPlatform.SelectedItem).Tag;

					_mItem.Version = textBoxVersion.Text;
					_mItem.Custom1 = textBoxCustom1.Text;
					_mItem.Custom2 = textBoxCustom2.Text;

					_mItem.CategoryID = (int)((ComboBoxItem)comboBoxCategory.SelectedItem).Tag;
					_mItem.TypeID = (int)((ComboBoxItem)comboBoxType.SelectedItem).Tag;
				
					_mItem.StatusID = (int)((ComboBoxItem)comboBoxStatus.SelectedItem).Tag;
					if(comboBoxResolver.Enabled)	// we should not try to change the resolver if it wasnt enabled, even if it has something selected in the cb (will happen every time by default).
					{	
						_mItem.ResolverID = (int)((ComboBoxItem)comboBoxResolver.SelectedItem).Tag;
					}

					// A comment is built only when the text box is non-empty, and it carries the
					// item's ID. Otherwise null is sent with the item.
					if (textBoxComment.Text != String.Empty)
					{
						comment = new MantisItemComment();
						comment.ID = _mItem.ID;
						comment.Content = textBoxComment.Text;
					}

					// _bUpdated is set only if this call returns without throwing.
					_gci.Connection.DragnetServiceInstance.ModifyItemFromSCC(_mItem, comment);

					_bUpdated = true;
				}
			}
			catch
			{
				// Any exception, including the connection check or a cast above, ends up here, and
				// the item is not marked as updated.
				MessageBox.Show(this, "Error updating Dragnet Item.  Verify that you are using Dragnet 1.0.3 or greater and have modify rights to the project.", Brander.CompanyWithProductName);
			}
		}

		/// <summary>
		/// Wired to textBoxCustom1's TextChanged event; has no body.
		/// </summary>
		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{
		
		}
	}
}
