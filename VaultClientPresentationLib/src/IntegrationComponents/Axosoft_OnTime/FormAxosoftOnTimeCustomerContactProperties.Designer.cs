namespace VaultClientPresentationLib.IntegrationComponents.Axosoft_OnTime
{
    public class FormAxosoftOnTimeCustomerContactProperties : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        public FormAxosoftOnTimeCustomerContactProperties()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.TreeNode treeNode1 = new System.Windows.Forms.TreeNode("Defects");
            System.Windows.Forms.TreeNode treeNode2 = new System.Windows.Forms.TreeNode("Features");
            System.Windows.Forms.TreeNode treeNode3 = new System.Windows.Forms.TreeNode("Tasks");
            System.Windows.Forms.TreeNode treeNode4 = new System.Windows.Forms.TreeNode("Incidents");
            System.Windows.Forms.TreeNode treeNode5 = new System.Windows.Forms.TreeNode("Wiki Pages");
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAxosoftOnTimeCustomerContactProperties));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.txtLastName = new System.Windows.Forms.TextBox();
            this.txtFirstName = new System.Windows.Forms.TextBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.cboStatus = new System.Windows.Forms.ComboBox();
            this.txtPasswordConfirm = new System.Windows.Forms.TextBox();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.chkCanLogin = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pnlWikiPages = new System.Windows.Forms.Panel();
            this.chkWikiPagesAllowViewPublic = new System.Windows.Forms.CheckBox();
            this.chkWikiPagesViewComments = new System.Windows.Forms.CheckBox();
            this.chkWikiPagesAllowAttachments = new System.Windows.Forms.CheckBox();
            this.chkWikiPagesAllowEdit = new System.Windows.Forms.CheckBox();
            this.chkWikiPagesAllowAdd = new System.Windows.Forms.CheckBox();
            this.chkWikiPagesAddComments = new System.Windows.Forms.CheckBox();
            this.pnlIncidents = new System.Windows.Forms.Panel();
            this.chkIncidentsAllowEditMy = new System.Windows.Forms.CheckBox();
            this.chkIncidentsIncludeCompanyMy = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowAddAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowViewAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowViewMyIncidents = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowAddIncidents = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowAddAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowViewAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowEditPublic = new System.Windows.Forms.CheckBox();
            this.chkIncidentsAllowViewPublic = new System.Windows.Forms.CheckBox();
            this.pnlTasks = new System.Windows.Forms.Panel();
            this.chkTasksAllowEditMy = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowAddAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowViewAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowViewTasksMyTasks = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowAddTasks = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowAddAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowViewAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowEditPublic = new System.Windows.Forms.CheckBox();
            this.chkTasksAllowViewPublic = new System.Windows.Forms.CheckBox();
            this.pnlFeatures = new System.Windows.Forms.Panel();
            this.chkFeaturesAllowEditMy = new System.Windows.Forms.CheckBox();
            this.chkFeaturesIncludeCompanyMy = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowAddAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowViewAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowViewMy = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowAdd = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowAddAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowViewAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowEditPublic = new System.Windows.Forms.CheckBox();
            this.chkFeaturesAllowViewPublic = new System.Windows.Forms.CheckBox();
            this.pnlDefects = new System.Windows.Forms.Panel();
            this.chkDefectsAllowEditDefectsMy = new System.Windows.Forms.CheckBox();
            this.chkDefectsIncludeCompanyMy = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowAddAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowViewAttachmentsMy = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowViewMyDefects = new System.Windows.Forms.CheckBox();
            this.chkDefectsAddDefects = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowAddAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowViewAttachmentsPublic = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowEditPublic = new System.Windows.Forms.CheckBox();
            this.chkDefectsAllowViewPublic = new System.Windows.Forms.CheckBox();
            this.tvSecurityRightsAreas = new System.Windows.Forms.TreeView();
            this.chkTasksIncludeCompanyMy = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.pnlWikiPages.SuspendLayout();
            this.pnlIncidents.SuspendLayout();
            this.pnlTasks.SuspendLayout();
            this.pnlFeatures.SuspendLayout();
            this.pnlDefects.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(467, 18);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(467, 47);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(14, 25);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "&First Name:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(13, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "&Last Name:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(39, 79);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(35, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "&Email:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(33, 106);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Ph&one:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.txtPhone);
            this.groupBox1.Controls.Add(this.txtEmail);
            this.groupBox1.Controls.Add(this.txtLastName);
            this.groupBox1.Controls.Add(this.txtFirstName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(444, 135);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Contact Info";
            // 
            // txtPhone
            // 
            this.txtPhone.Location = new System.Drawing.Point(80, 103);
            this.txtPhone.MaxLength = 20;
            this.txtPhone.Name = "txtPhone";
            this.txtPhone.Size = new System.Drawing.Size(353, 20);
            this.txtPhone.TabIndex = 7;
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(80, 76);
            this.txtEmail.MaxLength = 100;
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(353, 20);
            this.txtEmail.TabIndex = 5;
            // 
            // txtLastName
            // 
            this.txtLastName.Location = new System.Drawing.Point(80, 49);
            this.txtLastName.MaxLength = 25;
            this.txtLastName.Name = "txtLastName";
            this.txtLastName.Size = new System.Drawing.Size(353, 20);
            this.txtLastName.TabIndex = 3;
            // 
            // txtFirstName
            // 
            this.txtFirstName.Location = new System.Drawing.Point(80, 22);
            this.txtFirstName.MaxLength = 25;
            this.txtFirstName.Name = "txtFirstName";
            this.txtFirstName.Size = new System.Drawing.Size(353, 20);
            this.txtFirstName.TabIndex = 1;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.cboStatus);
            this.groupBox2.Controls.Add(this.txtPasswordConfirm);
            this.groupBox2.Controls.Add(this.txtPassword);
            this.groupBox2.Controls.Add(this.chkCanLogin);
            this.groupBox2.Controls.Add(this.label7);
            this.groupBox2.Controls.Add(this.label6);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.groupBox3);
            this.groupBox2.Location = new System.Drawing.Point(12, 157);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(444, 423);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Security Info";
            // 
            // cboStatus
            // 
            this.cboStatus.FormattingEnabled = true;
            this.cboStatus.Items.AddRange(new object[] { "New", "Approved", "Rejected" });
            this.cboStatus.Location = new System.Drawing.Point(80, 103);
            this.cboStatus.Name = "cboStatus";
            this.cboStatus.Size = new System.Drawing.Size(353, 21);
            this.cboStatus.TabIndex = 6;
            // 
            // txtPasswordConfirm
            // 
            this.txtPasswordConfirm.Location = new System.Drawing.Point(80, 72);
            this.txtPasswordConfirm.MaxLength = 25;
            this.txtPasswordConfirm.Name = "txtPasswordConfirm";
            this.txtPasswordConfirm.Size = new System.Drawing.Size(353, 20);
            this.txtPasswordConfirm.TabIndex = 4;
            this.txtPasswordConfirm.UseSystemPasswordChar = true;
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(80, 47);
            this.txtPassword.MaxLength = 25;
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(353, 20);
            this.txtPassword.TabIndex = 2;
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // chkCanLogin
            // 
            this.chkCanLogin.AutoSize = true;
            this.chkCanLogin.Location = new System.Drawing.Point(83, 21);
            this.chkCanLogin.Name = "chkCanLogin";
            this.chkCanLogin.Size = new System.Drawing.Size(113, 17);
            this.chkCanLogin.TabIndex = 0;
            this.chkCanLogin.Text = "Contact can &Login";
            this.chkCanLogin.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(34, 105);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(40, 13);
            this.label7.TabIndex = 5;
            this.label7.Text = "&Status:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 75);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(68, 13);
            this.label6.TabIndex = 3;
            this.label6.Text = "&Confirmation:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(18, 50);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(56, 13);
            this.label5.TabIndex = 1;
            this.label5.Text = "&Password:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tvSecurityRightsAreas);
            this.groupBox3.Controls.Add(this.pnlDefects);
            this.groupBox3.Controls.Add(this.pnlFeatures);
            this.groupBox3.Controls.Add(this.pnlTasks);
            this.groupBox3.Controls.Add(this.pnlIncidents);
            this.groupBox3.Controls.Add(this.pnlWikiPages);
            this.groupBox3.Location = new System.Drawing.Point(11, 142);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(422, 270);
            this.groupBox3.TabIndex = 0;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Security Rights";
            // 
            // pnlWikiPages
            // 
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesAllowViewPublic);
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesViewComments);
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesAllowAttachments);
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesAllowEdit);
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesAllowAdd);
            this.pnlWikiPages.Controls.Add(this.chkWikiPagesAddComments);
            this.pnlWikiPages.Location = new System.Drawing.Point(135, 19);
            this.pnlWikiPages.Name = "pnlWikiPages";
            this.pnlWikiPages.Size = new System.Drawing.Size(278, 242);
            this.pnlWikiPages.TabIndex = 5;
            // 
            // chkWikiPagesAllowViewPublic
            // 
            this.chkWikiPagesAllowViewPublic.AutoSize = true;
            this.chkWikiPagesAllowViewPublic.Location = new System.Drawing.Point(7, 10);
            this.chkWikiPagesAllowViewPublic.Name = "chkWikiPagesAllowViewPublic";
            this.chkWikiPagesAllowViewPublic.Size = new System.Drawing.Size(166, 17);
            this.chkWikiPagesAllowViewPublic.TabIndex = 0;
            this.chkWikiPagesAllowViewPublic.Text = "Allow View Public Wiki Pages";
            this.chkWikiPagesAllowViewPublic.UseVisualStyleBackColor = true;
            // 
            // chkWikiPagesViewComments
            // 
            this.chkWikiPagesViewComments.AutoSize = true;
            this.chkWikiPagesViewComments.Location = new System.Drawing.Point(7, 102);
            this.chkWikiPagesViewComments.Name = "chkWikiPagesViewComments";
            this.chkWikiPagesViewComments.Size = new System.Drawing.Size(125, 17);
            this.chkWikiPagesViewComments.TabIndex = 4;
            this.chkWikiPagesViewComments.Text = "View Wiki Comments";
            this.chkWikiPagesViewComments.UseVisualStyleBackColor = true;
            // 
            // chkWikiPagesAllowAttachments
            // 
            this.chkWikiPagesAllowAttachments.AutoSize = true;
            this.chkWikiPagesAllowAttachments.Location = new System.Drawing.Point(30, 79);
            this.chkWikiPagesAllowAttachments.Name = "chkWikiPagesAllowAttachments";
            this.chkWikiPagesAllowAttachments.Size = new System.Drawing.Size(204, 17);
            this.chkWikiPagesAllowAttachments.TabIndex = 3;
            this.chkWikiPagesAllowAttachments.Text = "Allow Add Attachments to Wiki Pages";
            this.chkWikiPagesAllowAttachments.UseVisualStyleBackColor = true;
            // 
            // chkWikiPagesAllowEdit
            // 
            this.chkWikiPagesAllowEdit.AutoSize = true;
            this.chkWikiPagesAllowEdit.Location = new System.Drawing.Point(30, 56);
            this.chkWikiPagesAllowEdit.Name = "chkWikiPagesAllowEdit";
            this.chkWikiPagesAllowEdit.Size = new System.Drawing.Size(161, 17);
            this.chkWikiPagesAllowEdit.TabIndex = 2;
            this.chkWikiPagesAllowEdit.Text = "Allow Edit Public Wiki Pages";
            this.chkWikiPagesAllowEdit.UseVisualStyleBackColor = true;
            // 
            // chkWikiPagesAllowAdd
            // 
            this.chkWikiPagesAllowAdd.AutoSize = true;
            this.chkWikiPagesAllowAdd.Location = new System.Drawing.Point(30, 33);
            this.chkWikiPagesAllowAdd.Name = "chkWikiPagesAllowAdd";
            this.chkWikiPagesAllowAdd.Size = new System.Drawing.Size(130, 17);
            this.chkWikiPagesAllowAdd.TabIndex = 1;
            this.chkWikiPagesAllowAdd.Text = "Allow Add Wiki Pages";
            this.chkWikiPagesAllowAdd.UseVisualStyleBackColor = true;
            // 
            // chkWikiPagesAddComments
            // 
            this.chkWikiPagesAddComments.AutoSize = true;
            this.chkWikiPagesAddComments.Location = new System.Drawing.Point(30, 125);
            this.chkWikiPagesAddComments.Name = "chkWikiPagesAddComments";
            this.chkWikiPagesAddComments.Size = new System.Drawing.Size(121, 17);
            this.chkWikiPagesAddComments.TabIndex = 5;
            this.chkWikiPagesAddComments.Text = "Add Wiki Comments";
            this.chkWikiPagesAddComments.UseVisualStyleBackColor = true;
            // 
            // pnlIncidents
            // 
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowEditMy);
            this.pnlIncidents.Controls.Add(this.chkIncidentsIncludeCompanyMy);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowAddAttachmentsMy);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowViewAttachmentsMy);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowViewMyIncidents);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowAddIncidents);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowAddAttachmentsPublic);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowViewAttachmentsPublic);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowEditPublic);
            this.pnlIncidents.Controls.Add(this.chkIncidentsAllowViewPublic);
            this.pnlIncidents.Location = new System.Drawing.Point(135, 19);
            this.pnlIncidents.Name = "pnlIncidents";
            this.pnlIncidents.Size = new System.Drawing.Size(278, 242);
            this.pnlIncidents.TabIndex = 4;
            // 
            // chkIncidentsAllowEditMy
            // 
            this.chkIncidentsAllowEditMy.AutoSize = true;
            this.chkIncidentsAllowEditMy.Location = new System.Drawing.Point(30, 148);
            this.chkIncidentsAllowEditMy.Name = "chkIncidentsAllowEditMy";
            this.chkIncidentsAllowEditMy.Size = new System.Drawing.Size(135, 17);
            this.chkIncidentsAllowEditMy.TabIndex = 6;
            this.chkIncidentsAllowEditMy.Text = "Allow Edit My Incidents";
            this.chkIncidentsAllowEditMy.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsIncludeCompanyMy
            // 
            this.chkIncidentsIncludeCompanyMy.AutoSize = true;
            this.chkIncidentsIncludeCompanyMy.Location = new System.Drawing.Point(30, 217);
            this.chkIncidentsIncludeCompanyMy.Name = "chkIncidentsIncludeCompanyMy";
            this.chkIncidentsIncludeCompanyMy.Size = new System.Drawing.Size(224, 17);
            this.chkIncidentsIncludeCompanyMy.TabIndex = 9;
            this.chkIncidentsIncludeCompanyMy.Text = "My Incidents Include Company\'s Incidents";
            this.chkIncidentsIncludeCompanyMy.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowAddAttachmentsMy
            // 
            this.chkIncidentsAllowAddAttachmentsMy.AutoSize = true;
            this.chkIncidentsAllowAddAttachmentsMy.Location = new System.Drawing.Point(30, 194);
            this.chkIncidentsAllowAddAttachmentsMy.Name = "chkIncidentsAllowAddAttachmentsMy";
            this.chkIncidentsAllowAddAttachmentsMy.Size = new System.Drawing.Size(210, 17);
            this.chkIncidentsAllowAddAttachmentsMy.TabIndex = 8;
            this.chkIncidentsAllowAddAttachmentsMy.Text = "Allow Add Attachments to My Incidents";
            this.chkIncidentsAllowAddAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowViewAttachmentsMy
            // 
            this.chkIncidentsAllowViewAttachmentsMy.AutoSize = true;
            this.chkIncidentsAllowViewAttachmentsMy.Location = new System.Drawing.Point(30, 171);
            this.chkIncidentsAllowViewAttachmentsMy.Name = "chkIncidentsAllowViewAttachmentsMy";
            this.chkIncidentsAllowViewAttachmentsMy.Size = new System.Drawing.Size(217, 17);
            this.chkIncidentsAllowViewAttachmentsMy.TabIndex = 7;
            this.chkIncidentsAllowViewAttachmentsMy.Text = "Allow View Attachments for My Incidents";
            this.chkIncidentsAllowViewAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowViewMyIncidents
            // 
            this.chkIncidentsAllowViewMyIncidents.AutoSize = true;
            this.chkIncidentsAllowViewMyIncidents.Location = new System.Drawing.Point(7, 125);
            this.chkIncidentsAllowViewMyIncidents.Name = "chkIncidentsAllowViewMyIncidents";
            this.chkIncidentsAllowViewMyIncidents.Size = new System.Drawing.Size(140, 17);
            this.chkIncidentsAllowViewMyIncidents.TabIndex = 5;
            this.chkIncidentsAllowViewMyIncidents.Text = "Allow View My Incidents";
            this.chkIncidentsAllowViewMyIncidents.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowAddIncidents
            // 
            this.chkIncidentsAllowAddIncidents.AutoSize = true;
            this.chkIncidentsAllowAddIncidents.Location = new System.Drawing.Point(7, 102);
            this.chkIncidentsAllowAddIncidents.Name = "chkIncidentsAllowAddIncidents";
            this.chkIncidentsAllowAddIncidents.Size = new System.Drawing.Size(119, 17);
            this.chkIncidentsAllowAddIncidents.TabIndex = 4;
            this.chkIncidentsAllowAddIncidents.Text = "Allow Add Incidents";
            this.chkIncidentsAllowAddIncidents.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowAddAttachmentsPublic
            // 
            this.chkIncidentsAllowAddAttachmentsPublic.AutoSize = true;
            this.chkIncidentsAllowAddAttachmentsPublic.Location = new System.Drawing.Point(30, 79);
            this.chkIncidentsAllowAddAttachmentsPublic.Name = "chkIncidentsAllowAddAttachmentsPublic";
            this.chkIncidentsAllowAddAttachmentsPublic.Size = new System.Drawing.Size(225, 17);
            this.chkIncidentsAllowAddAttachmentsPublic.TabIndex = 3;
            this.chkIncidentsAllowAddAttachmentsPublic.Text = "Allow Add Attachments to Public Incidents";
            this.chkIncidentsAllowAddAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowViewAttachmentsPublic
            // 
            this.chkIncidentsAllowViewAttachmentsPublic.AutoSize = true;
            this.chkIncidentsAllowViewAttachmentsPublic.Location = new System.Drawing.Point(30, 56);
            this.chkIncidentsAllowViewAttachmentsPublic.Name = "chkIncidentsAllowViewAttachmentsPublic";
            this.chkIncidentsAllowViewAttachmentsPublic.Size = new System.Drawing.Size(232, 17);
            this.chkIncidentsAllowViewAttachmentsPublic.TabIndex = 2;
            this.chkIncidentsAllowViewAttachmentsPublic.Text = "Allow View Attachments for Public Incidents";
            this.chkIncidentsAllowViewAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowEditPublic
            // 
            this.chkIncidentsAllowEditPublic.AutoSize = true;
            this.chkIncidentsAllowEditPublic.Location = new System.Drawing.Point(30, 33);
            this.chkIncidentsAllowEditPublic.Name = "chkIncidentsAllowEditPublic";
            this.chkIncidentsAllowEditPublic.Size = new System.Drawing.Size(150, 17);
            this.chkIncidentsAllowEditPublic.TabIndex = 1;
            this.chkIncidentsAllowEditPublic.Text = "Allow Edit Public Incidents";
            this.chkIncidentsAllowEditPublic.UseVisualStyleBackColor = true;
            // 
            // chkIncidentsAllowViewPublic
            // 
            this.chkIncidentsAllowViewPublic.AutoSize = true;
            this.chkIncidentsAllowViewPublic.Location = new System.Drawing.Point(7, 10);
            this.chkIncidentsAllowViewPublic.Name = "chkIncidentsAllowViewPublic";
            this.chkIncidentsAllowViewPublic.Size = new System.Drawing.Size(155, 17);
            this.chkIncidentsAllowViewPublic.TabIndex = 0;
            this.chkIncidentsAllowViewPublic.Text = "Allow View Public Incidents";
            this.chkIncidentsAllowViewPublic.UseVisualStyleBackColor = true;
            // 
            // pnlTasks
            // 
            this.pnlTasks.Controls.Add(this.chkTasksAllowEditMy);
            this.pnlTasks.Controls.Add(this.chkTasksIncludeCompanyMy);
            this.pnlTasks.Controls.Add(this.chkTasksAllowAddAttachmentsMy);
            this.pnlTasks.Controls.Add(this.chkTasksAllowViewAttachmentsMy);
            this.pnlTasks.Controls.Add(this.chkTasksAllowViewTasksMyTasks);
            this.pnlTasks.Controls.Add(this.chkTasksAllowAddTasks);
            this.pnlTasks.Controls.Add(this.chkTasksAllowAddAttachmentsPublic);
            this.pnlTasks.Controls.Add(this.chkTasksAllowViewAttachmentsPublic);
            this.pnlTasks.Controls.Add(this.chkTasksAllowEditPublic);
            this.pnlTasks.Controls.Add(this.chkTasksAllowViewPublic);
            this.pnlTasks.Location = new System.Drawing.Point(135, 19);
            this.pnlTasks.Name = "pnlTasks";
            this.pnlTasks.Size = new System.Drawing.Size(278, 242);
            this.pnlTasks.TabIndex = 3;
            // 
            // chkTasksAllowEditMy
            // 
            this.chkTasksAllowEditMy.AutoSize = true;
            this.chkTasksAllowEditMy.Location = new System.Drawing.Point(30, 148);
            this.chkTasksAllowEditMy.Name = "chkTasksAllowEditMy";
            this.chkTasksAllowEditMy.Size = new System.Drawing.Size(121, 17);
            this.chkTasksAllowEditMy.TabIndex = 6;
            this.chkTasksAllowEditMy.Text = "Allow Edit My Tasks";
            this.chkTasksAllowEditMy.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowAddAttachmentsMy
            // 
            this.chkTasksAllowAddAttachmentsMy.AutoSize = true;
            this.chkTasksAllowAddAttachmentsMy.Location = new System.Drawing.Point(30, 194);
            this.chkTasksAllowAddAttachmentsMy.Name = "chkTasksAllowAddAttachmentsMy";
            this.chkTasksAllowAddAttachmentsMy.Size = new System.Drawing.Size(196, 17);
            this.chkTasksAllowAddAttachmentsMy.TabIndex = 8;
            this.chkTasksAllowAddAttachmentsMy.Text = "Allow Add Attachments to My Tasks";
            this.chkTasksAllowAddAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowViewAttachmentsMy
            // 
            this.chkTasksAllowViewAttachmentsMy.AutoSize = true;
            this.chkTasksAllowViewAttachmentsMy.Location = new System.Drawing.Point(30, 171);
            this.chkTasksAllowViewAttachmentsMy.Name = "chkTasksAllowViewAttachmentsMy";
            this.chkTasksAllowViewAttachmentsMy.Size = new System.Drawing.Size(203, 17);
            this.chkTasksAllowViewAttachmentsMy.TabIndex = 7;
            this.chkTasksAllowViewAttachmentsMy.Text = "Allow View Attachments for My Tasks";
            this.chkTasksAllowViewAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowViewTasksMyTasks
            // 
            this.chkTasksAllowViewTasksMyTasks.AutoSize = true;
            this.chkTasksAllowViewTasksMyTasks.Location = new System.Drawing.Point(7, 125);
            this.chkTasksAllowViewTasksMyTasks.Name = "chkTasksAllowViewTasksMyTasks";
            this.chkTasksAllowViewTasksMyTasks.Size = new System.Drawing.Size(126, 17);
            this.chkTasksAllowViewTasksMyTasks.TabIndex = 5;
            this.chkTasksAllowViewTasksMyTasks.Text = "Allow View My Tasks";
            this.chkTasksAllowViewTasksMyTasks.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowAddTasks
            // 
            this.chkTasksAllowAddTasks.AutoSize = true;
            this.chkTasksAllowAddTasks.Location = new System.Drawing.Point(7, 102);
            this.chkTasksAllowAddTasks.Name = "chkTasksAllowAddTasks";
            this.chkTasksAllowAddTasks.Size = new System.Drawing.Size(105, 17);
            this.chkTasksAllowAddTasks.TabIndex = 4;
            this.chkTasksAllowAddTasks.Text = "Allow Add Tasks";
            this.chkTasksAllowAddTasks.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowAddAttachmentsPublic
            // 
            this.chkTasksAllowAddAttachmentsPublic.AutoSize = true;
            this.chkTasksAllowAddAttachmentsPublic.Location = new System.Drawing.Point(30, 79);
            this.chkTasksAllowAddAttachmentsPublic.Name = "chkTasksAllowAddAttachmentsPublic";
            this.chkTasksAllowAddAttachmentsPublic.Size = new System.Drawing.Size(211, 17);
            this.chkTasksAllowAddAttachmentsPublic.TabIndex = 3;
            this.chkTasksAllowAddAttachmentsPublic.Text = "Allow Add Attachments to Public Tasks";
            this.chkTasksAllowAddAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowViewAttachmentsPublic
            // 
            this.chkTasksAllowViewAttachmentsPublic.AutoSize = true;
            this.chkTasksAllowViewAttachmentsPublic.Location = new System.Drawing.Point(30, 56);
            this.chkTasksAllowViewAttachmentsPublic.Name = "chkTasksAllowViewAttachmentsPublic";
            this.chkTasksAllowViewAttachmentsPublic.Size = new System.Drawing.Size(218, 17);
            this.chkTasksAllowViewAttachmentsPublic.TabIndex = 2;
            this.chkTasksAllowViewAttachmentsPublic.Text = "Allow View Attachments for Public Tasks";
            this.chkTasksAllowViewAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowEditPublic
            // 
            this.chkTasksAllowEditPublic.AutoSize = true;
            this.chkTasksAllowEditPublic.Location = new System.Drawing.Point(30, 33);
            this.chkTasksAllowEditPublic.Name = "chkTasksAllowEditPublic";
            this.chkTasksAllowEditPublic.Size = new System.Drawing.Size(136, 17);
            this.chkTasksAllowEditPublic.TabIndex = 1;
            this.chkTasksAllowEditPublic.Text = "Allow Edit Public Tasks";
            this.chkTasksAllowEditPublic.UseVisualStyleBackColor = true;
            // 
            // chkTasksAllowViewPublic
            // 
            this.chkTasksAllowViewPublic.AutoSize = true;
            this.chkTasksAllowViewPublic.Location = new System.Drawing.Point(7, 10);
            this.chkTasksAllowViewPublic.Name = "chkTasksAllowViewPublic";
            this.chkTasksAllowViewPublic.Size = new System.Drawing.Size(141, 17);
            this.chkTasksAllowViewPublic.TabIndex = 0;
            this.chkTasksAllowViewPublic.Text = "Allow View Public Tasks";
            this.chkTasksAllowViewPublic.UseVisualStyleBackColor = true;
            // 
            // pnlFeatures
            // 
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowEditMy);
            this.pnlFeatures.Controls.Add(this.chkFeaturesIncludeCompanyMy);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowAddAttachmentsMy);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowViewAttachmentsMy);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowViewMy);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowAdd);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowAddAttachmentsPublic);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowViewAttachmentsPublic);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowEditPublic);
            this.pnlFeatures.Controls.Add(this.chkFeaturesAllowViewPublic);
            this.pnlFeatures.Location = new System.Drawing.Point(135, 19);
            this.pnlFeatures.Name = "pnlFeatures";
            this.pnlFeatures.Size = new System.Drawing.Size(278, 242);
            this.pnlFeatures.TabIndex = 2;
            // 
            // chkFeaturesAllowEditMy
            // 
            this.chkFeaturesAllowEditMy.AutoSize = true;
            this.chkFeaturesAllowEditMy.Location = new System.Drawing.Point(30, 148);
            this.chkFeaturesAllowEditMy.Name = "chkFeaturesAllowEditMy";
            this.chkFeaturesAllowEditMy.Size = new System.Drawing.Size(133, 17);
            this.chkFeaturesAllowEditMy.TabIndex = 6;
            this.chkFeaturesAllowEditMy.Text = "Allow Edit My Features";
            this.chkFeaturesAllowEditMy.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesIncludeCompanyMy
            // 
            this.chkFeaturesIncludeCompanyMy.AutoSize = true;
            this.chkFeaturesIncludeCompanyMy.Location = new System.Drawing.Point(30, 217);
            this.chkFeaturesIncludeCompanyMy.Name = "chkFeaturesIncludeCompanyMy";
            this.chkFeaturesIncludeCompanyMy.Size = new System.Drawing.Size(220, 17);
            this.chkFeaturesIncludeCompanyMy.TabIndex = 9;
            this.chkFeaturesIncludeCompanyMy.Text = "My Features Include Company\'s Features";
            this.chkFeaturesIncludeCompanyMy.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowAddAttachmentsMy
            // 
            this.chkFeaturesAllowAddAttachmentsMy.AutoSize = true;
            this.chkFeaturesAllowAddAttachmentsMy.Location = new System.Drawing.Point(30, 194);
            this.chkFeaturesAllowAddAttachmentsMy.Name = "chkFeaturesAllowAddAttachmentsMy";
            this.chkFeaturesAllowAddAttachmentsMy.Size = new System.Drawing.Size(208, 17);
            this.chkFeaturesAllowAddAttachmentsMy.TabIndex = 8;
            this.chkFeaturesAllowAddAttachmentsMy.Text = "Allow Add Attachments to My Features";
            this.chkFeaturesAllowAddAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowViewAttachmentsMy
            // 
            this.chkFeaturesAllowViewAttachmentsMy.AutoSize = true;
            this.chkFeaturesAllowViewAttachmentsMy.Location = new System.Drawing.Point(30, 171);
            this.chkFeaturesAllowViewAttachmentsMy.Name = "chkFeaturesAllowViewAttachmentsMy";
            this.chkFeaturesAllowViewAttachmentsMy.Size = new System.Drawing.Size(215, 17);
            this.chkFeaturesAllowViewAttachmentsMy.TabIndex = 7;
            this.chkFeaturesAllowViewAttachmentsMy.Text = "Allow View Attachments for My Features";
            this.chkFeaturesAllowViewAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowViewMy
            // 
            this.chkFeaturesAllowViewMy.AutoSize = true;
            this.chkFeaturesAllowViewMy.Location = new System.Drawing.Point(7, 125);
            this.chkFeaturesAllowViewMy.Name = "chkFeaturesAllowViewMy";
            this.chkFeaturesAllowViewMy.Size = new System.Drawing.Size(138, 17);
            this.chkFeaturesAllowViewMy.TabIndex = 5;
            this.chkFeaturesAllowViewMy.Text = "Allow View My Features";
            this.chkFeaturesAllowViewMy.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowAdd
            // 
            this.chkFeaturesAllowAdd.AutoSize = true;
            this.chkFeaturesAllowAdd.Location = new System.Drawing.Point(7, 102);
            this.chkFeaturesAllowAdd.Name = "chkFeaturesAllowAdd";
            this.chkFeaturesAllowAdd.Size = new System.Drawing.Size(117, 17);
            this.chkFeaturesAllowAdd.TabIndex = 4;
            this.chkFeaturesAllowAdd.Text = "Allow Add Features";
            this.chkFeaturesAllowAdd.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowAddAttachmentsPublic
            // 
            this.chkFeaturesAllowAddAttachmentsPublic.AutoSize = true;
            this.chkFeaturesAllowAddAttachmentsPublic.Location = new System.Drawing.Point(30, 79);
            this.chkFeaturesAllowAddAttachmentsPublic.Name = "chkFeaturesAllowAddAttachmentsPublic";
            this.chkFeaturesAllowAddAttachmentsPublic.Size = new System.Drawing.Size(223, 17);
            this.chkFeaturesAllowAddAttachmentsPublic.TabIndex = 3;
            this.chkFeaturesAllowAddAttachmentsPublic.Text = "Allow Add Attachments to Public Features";
            this.chkFeaturesAllowAddAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowViewAttachmentsPublic
            // 
            this.chkFeaturesAllowViewAttachmentsPublic.AutoSize = true;
            this.chkFeaturesAllowViewAttachmentsPublic.Location = new System.Drawing.Point(30, 56);
            this.chkFeaturesAllowViewAttachmentsPublic.Name = "chkFeaturesAllowViewAttachmentsPublic";
            this.chkFeaturesAllowViewAttachmentsPublic.Size = new System.Drawing.Size(230, 17);
            this.chkFeaturesAllowViewAttachmentsPublic.TabIndex = 2;
            this.chkFeaturesAllowViewAttachmentsPublic.Text = "Allow View Attachments for Public Features";
            this.chkFeaturesAllowViewAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowEditPublic
            // 
            this.chkFeaturesAllowEditPublic.AutoSize = true;
            this.chkFeaturesAllowEditPublic.Location = new System.Drawing.Point(30, 33);
            this.chkFeaturesAllowEditPublic.Name = "chkFeaturesAllowEditPublic";
            this.chkFeaturesAllowEditPublic.Size = new System.Drawing.Size(148, 17);
            this.chkFeaturesAllowEditPublic.TabIndex = 1;
            this.chkFeaturesAllowEditPublic.Text = "Allow Edit Public Features";
            this.chkFeaturesAllowEditPublic.UseVisualStyleBackColor = true;
            // 
            // chkFeaturesAllowViewPublic
            // 
            this.chkFeaturesAllowViewPublic.AutoSize = true;
            this.chkFeaturesAllowViewPublic.Location = new System.Drawing.Point(7, 10);
            this.chkFeaturesAllowViewPublic.Name = "chkFeaturesAllowViewPublic";
            this.chkFeaturesAllowViewPublic.Size = new System.Drawing.Size(153, 17);
            this.chkFeaturesAllowViewPublic.TabIndex = 0;
            this.chkFeaturesAllowViewPublic.Text = "Allow View Public Features";
            this.chkFeaturesAllowViewPublic.UseVisualStyleBackColor = true;
            // 
            // pnlDefects
            // 
            this.pnlDefects.Controls.Add(this.chkDefectsAllowEditDefectsMy);
            this.pnlDefects.Controls.Add(this.chkDefectsIncludeCompanyMy);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowAddAttachmentsMy);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowViewAttachmentsMy);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowViewMyDefects);
            this.pnlDefects.Controls.Add(this.chkDefectsAddDefects);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowAddAttachmentsPublic);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowViewAttachmentsPublic);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowEditPublic);
            this.pnlDefects.Controls.Add(this.chkDefectsAllowViewPublic);
            this.pnlDefects.Location = new System.Drawing.Point(135, 19);
            this.pnlDefects.Name = "pnlDefects";
            this.pnlDefects.Size = new System.Drawing.Size(278, 242);
            this.pnlDefects.TabIndex = 1;
            // 
            // chkDefectsAllowEditDefectsMy
            // 
            this.chkDefectsAllowEditDefectsMy.AutoSize = true;
            this.chkDefectsAllowEditDefectsMy.Location = new System.Drawing.Point(30, 148);
            this.chkDefectsAllowEditDefectsMy.Name = "chkDefectsAllowEditDefectsMy";
            this.chkDefectsAllowEditDefectsMy.Size = new System.Drawing.Size(129, 17);
            this.chkDefectsAllowEditDefectsMy.TabIndex = 6;
            this.chkDefectsAllowEditDefectsMy.Text = "Allow Edit My Defects";
            this.chkDefectsAllowEditDefectsMy.UseVisualStyleBackColor = true;
            // 
            // chkDefectsIncludeCompanyMy
            // 
            this.chkDefectsIncludeCompanyMy.AutoSize = true;
            this.chkDefectsIncludeCompanyMy.Location = new System.Drawing.Point(30, 217);
            this.chkDefectsIncludeCompanyMy.Name = "chkDefectsIncludeCompanyMy";
            this.chkDefectsIncludeCompanyMy.Size = new System.Drawing.Size(212, 17);
            this.chkDefectsIncludeCompanyMy.TabIndex = 9;
            this.chkDefectsIncludeCompanyMy.Text = "My Defects Include Company\'s Defects";
            this.chkDefectsIncludeCompanyMy.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowAddAttachmentsMy
            // 
            this.chkDefectsAllowAddAttachmentsMy.AutoSize = true;
            this.chkDefectsAllowAddAttachmentsMy.Location = new System.Drawing.Point(30, 194);
            this.chkDefectsAllowAddAttachmentsMy.Name = "chkDefectsAllowAddAttachmentsMy";
            this.chkDefectsAllowAddAttachmentsMy.Size = new System.Drawing.Size(204, 17);
            this.chkDefectsAllowAddAttachmentsMy.TabIndex = 8;
            this.chkDefectsAllowAddAttachmentsMy.Text = "Allow Add Attachments to My Defects";
            this.chkDefectsAllowAddAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowViewAttachmentsMy
            // 
            this.chkDefectsAllowViewAttachmentsMy.AutoSize = true;
            this.chkDefectsAllowViewAttachmentsMy.Location = new System.Drawing.Point(30, 171);
            this.chkDefectsAllowViewAttachmentsMy.Name = "chkDefectsAllowViewAttachmentsMy";
            this.chkDefectsAllowViewAttachmentsMy.Size = new System.Drawing.Size(211, 17);
            this.chkDefectsAllowViewAttachmentsMy.TabIndex = 7;
            this.chkDefectsAllowViewAttachmentsMy.Text = "Allow View Attachments for My Defects";
            this.chkDefectsAllowViewAttachmentsMy.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowViewMyDefects
            // 
            this.chkDefectsAllowViewMyDefects.AutoSize = true;
            this.chkDefectsAllowViewMyDefects.Location = new System.Drawing.Point(7, 125);
            this.chkDefectsAllowViewMyDefects.Name = "chkDefectsAllowViewMyDefects";
            this.chkDefectsAllowViewMyDefects.Size = new System.Drawing.Size(134, 17);
            this.chkDefectsAllowViewMyDefects.TabIndex = 5;
            this.chkDefectsAllowViewMyDefects.Text = "Allow View My Defects";
            this.chkDefectsAllowViewMyDefects.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAddDefects
            // 
            this.chkDefectsAddDefects.AutoSize = true;
            this.chkDefectsAddDefects.Location = new System.Drawing.Point(7, 102);
            this.chkDefectsAddDefects.Name = "chkDefectsAddDefects";
            this.chkDefectsAddDefects.Size = new System.Drawing.Size(113, 17);
            this.chkDefectsAddDefects.TabIndex = 4;
            this.chkDefectsAddDefects.Text = "Allow Add Defects";
            this.chkDefectsAddDefects.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowAddAttachmentsPublic
            // 
            this.chkDefectsAllowAddAttachmentsPublic.AutoSize = true;
            this.chkDefectsAllowAddAttachmentsPublic.Location = new System.Drawing.Point(30, 79);
            this.chkDefectsAllowAddAttachmentsPublic.Name = "chkDefectsAllowAddAttachmentsPublic";
            this.chkDefectsAllowAddAttachmentsPublic.Size = new System.Drawing.Size(219, 17);
            this.chkDefectsAllowAddAttachmentsPublic.TabIndex = 3;
            this.chkDefectsAllowAddAttachmentsPublic.Text = "Allow Add Attachments to Public Defects";
            this.chkDefectsAllowAddAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowViewAttachmentsPublic
            // 
            this.chkDefectsAllowViewAttachmentsPublic.AutoSize = true;
            this.chkDefectsAllowViewAttachmentsPublic.Location = new System.Drawing.Point(30, 56);
            this.chkDefectsAllowViewAttachmentsPublic.Name = "chkDefectsAllowViewAttachmentsPublic";
            this.chkDefectsAllowViewAttachmentsPublic.Size = new System.Drawing.Size(226, 17);
            this.chkDefectsAllowViewAttachmentsPublic.TabIndex = 2;
            this.chkDefectsAllowViewAttachmentsPublic.Text = "Allow View Attachments for Public Defects";
            this.chkDefectsAllowViewAttachmentsPublic.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowEditPublic
            // 
            this.chkDefectsAllowEditPublic.AutoSize = true;
            this.chkDefectsAllowEditPublic.Location = new System.Drawing.Point(30, 33);
            this.chkDefectsAllowEditPublic.Name = "chkDefectsAllowEditPublic";
            this.chkDefectsAllowEditPublic.Size = new System.Drawing.Size(141, 17);
            this.chkDefectsAllowEditPublic.TabIndex = 1;
            this.chkDefectsAllowEditPublic.Text = "AllowEdit Public Defects";
            this.chkDefectsAllowEditPublic.UseVisualStyleBackColor = true;
            // 
            // chkDefectsAllowViewPublic
            // 
            this.chkDefectsAllowViewPublic.AutoSize = true;
            this.chkDefectsAllowViewPublic.Location = new System.Drawing.Point(7, 10);
            this.chkDefectsAllowViewPublic.Name = "chkDefectsAllowViewPublic";
            this.chkDefectsAllowViewPublic.Size = new System.Drawing.Size(149, 17);
            this.chkDefectsAllowViewPublic.TabIndex = 0;
            this.chkDefectsAllowViewPublic.Text = "Allow View Public Defects";
            this.chkDefectsAllowViewPublic.UseVisualStyleBackColor = true;
            // 
            // tvSecurityRightsAreas
            // 
            this.tvSecurityRightsAreas.Location = new System.Drawing.Point(10, 19);
            this.tvSecurityRightsAreas.Name = "tvSecurityRightsAreas";
            treeNode1.Name = "tvNodesDefects";
            treeNode1.Text = "Defects";
            treeNode2.Name = "tvNodeFeatures";
            treeNode2.Text = "Features";
            treeNode3.Name = "tvNodeTasks";
            treeNode3.Text = "Tasks";
            treeNode4.Name = "tvNodeIncidents";
            treeNode4.Text = "Incidents";
            treeNode5.Name = "tvNodeWikiPages";
            treeNode5.Text = "Wiki Pages";
            this.tvSecurityRightsAreas.Nodes.AddRange(new System.Windows.Forms.TreeNode[] { treeNode1, treeNode2, treeNode3, treeNode4, treeNode5 });
            this.tvSecurityRightsAreas.Size = new System.Drawing.Size(119, 238);
            this.tvSecurityRightsAreas.TabIndex = 0;
            // 
            // chkTasksIncludeCompanyMy
            // 
            this.chkTasksIncludeCompanyMy.AutoSize = true;
            this.chkTasksIncludeCompanyMy.Location = new System.Drawing.Point(30, 217);
            this.chkTasksIncludeCompanyMy.Name = "chkTasksIncludeCompanyMy";
            this.chkTasksIncludeCompanyMy.Size = new System.Drawing.Size(196, 17);
            this.chkTasksIncludeCompanyMy.TabIndex = 9;
            this.chkTasksIncludeCompanyMy.Text = "My Tasks Include Company\'s Tasks";
            this.chkTasksIncludeCompanyMy.UseVisualStyleBackColor = true;
            // 
            // FormAxosoftOnTimeCustomerContactProperties
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(549, 590);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAxosoftOnTimeCustomerContactProperties";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Customer Contact for Company";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.pnlWikiPages.ResumeLayout(false);
            this.pnlWikiPages.PerformLayout();
            this.pnlIncidents.ResumeLayout(false);
            this.pnlIncidents.PerformLayout();
            this.pnlTasks.ResumeLayout(false);
            this.pnlTasks.PerformLayout();
            this.pnlFeatures.ResumeLayout(false);
            this.pnlFeatures.PerformLayout();
            this.pnlDefects.ResumeLayout(false);
            this.pnlDefects.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TextBox txtPhone;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.TextBox txtLastName;
        private System.Windows.Forms.TextBox txtFirstName;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkCanLogin;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ComboBox cboStatus;
        private System.Windows.Forms.TextBox txtPasswordConfirm;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TreeView tvSecurityRightsAreas;
        private System.Windows.Forms.Panel pnlDefects;
        private System.Windows.Forms.CheckBox chkDefectsAllowEditDefectsMy;
        private System.Windows.Forms.CheckBox chkDefectsIncludeCompanyMy;
        private System.Windows.Forms.CheckBox chkDefectsAllowAddAttachmentsMy;
        private System.Windows.Forms.CheckBox chkDefectsAllowViewAttachmentsMy;
        private System.Windows.Forms.CheckBox chkDefectsAllowViewMyDefects;
        private System.Windows.Forms.CheckBox chkDefectsAddDefects;
        private System.Windows.Forms.CheckBox chkDefectsAllowAddAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkDefectsAllowViewAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkDefectsAllowEditPublic;
        private System.Windows.Forms.CheckBox chkDefectsAllowViewPublic;
        private System.Windows.Forms.Panel pnlFeatures;
        private System.Windows.Forms.CheckBox chkFeaturesAllowEditMy;
        private System.Windows.Forms.CheckBox chkFeaturesIncludeCompanyMy;
        private System.Windows.Forms.CheckBox chkFeaturesAllowAddAttachmentsMy;
        private System.Windows.Forms.CheckBox chkFeaturesAllowViewAttachmentsMy;
        private System.Windows.Forms.CheckBox chkFeaturesAllowViewMy;
        private System.Windows.Forms.CheckBox chkFeaturesAllowAdd;
        private System.Windows.Forms.CheckBox chkFeaturesAllowAddAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkFeaturesAllowViewAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkFeaturesAllowEditPublic;
        private System.Windows.Forms.CheckBox chkFeaturesAllowViewPublic;
        private System.Windows.Forms.Panel pnlTasks;
        private System.Windows.Forms.CheckBox chkTasksAllowEditMy;
        private System.Windows.Forms.CheckBox chkTasksIncludeCompanyMy;
        private System.Windows.Forms.CheckBox chkTasksAllowAddAttachmentsMy;
        private System.Windows.Forms.CheckBox chkTasksAllowViewAttachmentsMy;
        private System.Windows.Forms.CheckBox chkTasksAllowViewTasksMyTasks;
        private System.Windows.Forms.CheckBox chkTasksAllowAddTasks;
        private System.Windows.Forms.CheckBox chkTasksAllowAddAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkTasksAllowViewAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkTasksAllowEditPublic;
        private System.Windows.Forms.CheckBox chkTasksAllowViewPublic;
        private System.Windows.Forms.Panel pnlIncidents;
        private System.Windows.Forms.CheckBox chkIncidentsAllowEditMy;
        private System.Windows.Forms.CheckBox chkIncidentsIncludeCompanyMy;
        private System.Windows.Forms.CheckBox chkIncidentsAllowAddAttachmentsMy;
        private System.Windows.Forms.CheckBox chkIncidentsAllowViewAttachmentsMy;
        private System.Windows.Forms.CheckBox chkIncidentsAllowViewMyIncidents;
        private System.Windows.Forms.CheckBox chkIncidentsAllowAddIncidents;
        private System.Windows.Forms.CheckBox chkIncidentsAllowAddAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkIncidentsAllowViewAttachmentsPublic;
        private System.Windows.Forms.CheckBox chkIncidentsAllowEditPublic;
        private System.Windows.Forms.CheckBox chkIncidentsAllowViewPublic;
        private System.Windows.Forms.Panel pnlWikiPages;
        private System.Windows.Forms.CheckBox chkWikiPagesAllowViewPublic;
        private System.Windows.Forms.CheckBox chkWikiPagesViewComments;
        private System.Windows.Forms.CheckBox chkWikiPagesAllowAttachments;
        private System.Windows.Forms.CheckBox chkWikiPagesAllowEdit;
        private System.Windows.Forms.CheckBox chkWikiPagesAllowAdd;
        private System.Windows.Forms.CheckBox chkWikiPagesAddComments;
    }
}
