using System.Collections;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using VaultClientUILib;
using VaultClientOperationsLib;
using VaultLib;
using static VaultClientPresentationLib.RepositoryExplorer;

namespace VaultClientPresentationLib
{
	public class FormFindInFiles : FormDialogBase
	{
		#region Properties

		public enum ParamProperties
		{
			GuiClientInstance = 0,
			RepositoryExplorerSelection,
			Recursive,
			MergeableFileTypes,
			ExclusionFileTypes
		}

        public const string SEARCH_STRING		=	"searchstring";
        public const string REPOSITORY_FOLDER_PATH = "repository_folder_path";
        public const string RECURSIVE = "recursive";
        public const string FILE_LIST = "file_list";
        public const string EXCLUDE_FILE_LIST = "exclude_file_list";
        public const string MATCH_CASE = "match_case";
        public const string WHOLE_WORD = "whole_word";
        public const string PATTERN_MATCH = "pattern_match";
     
		private const int	WM_GETMINMAXINFO = 0x0024;
		private const string SETTINGS_TABLE_DLG_NAME		=	"FormFindInFiles";
		private const string SETTINGS_TABLE_LOOKIN_NAME		=	"ComboFindInFilesInFiles";
		private const string SETTINGS_TABLE_EXCLUDE_NAME	=	"ComboFindInFilesExFiles";
		private const string SETTINGS_TABLE_WND			=	"Wnd";
		private const string SETTINGS_TABLE_SEL			=	"Sel";
		private const string SETTINGS_TABLE_COUNT			=	"Count";
		private const string SETTINGS_TABLE_ITEM			=	"Item";

        #endregion

        private struct MINMAXINFO
		{
			public POINTAPI ptReserved;
			public POINTAPI ptMaxSize;
			public POINTAPI ptMaxPosition;
			public POINTAPI ptMinTrackSize;
			public POINTAPI ptMaxTrackSize;
		}

		private struct POINTAPI
		{
			public int x;
			public int y;
		}

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.chkRecursive = new System.Windows.Forms.CheckBox();
			this.txtLookIn = new System.Windows.Forms.TextBox();
			this.lblLookIn = new System.Windows.Forms.Label();
			this.lblSearchFor = new System.Windows.Forms.Label();
			this.txtSearchFor = new System.Windows.Forms.TextBox();
			this.btnLookIn = new System.Windows.Forms.Button();
			this.grpSearchOptions = new System.Windows.Forms.GroupBox();
			this.chkPatternMatch = new System.Windows.Forms.CheckBox();
			this.chkWildcardMatch = new System.Windows.Forms.CheckBox();
			this.chkWholeWord = new System.Windows.Forms.CheckBox();
			this.chkMatchCase = new System.Windows.Forms.CheckBox();
			this.grpPatternMatch = new System.Windows.Forms.GroupBox();
			this.rbWildCard = new System.Windows.Forms.RadioButton();
			this.rbRegEx = new System.Windows.Forms.RadioButton();
			this.btnHelp = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.cboExcludeFiles = new System.Windows.Forms.ComboBox();
			this.cboLookForFiles = new System.Windows.Forms.ComboBox();
			this.chkExcludeFiles = new System.Windows.Forms.CheckBox();
			this.lblFileTypes = new System.Windows.Forms.Label();
			this.grpSearchOptions.SuspendLayout();
			this.grpPatternMatch.SuspendLayout();
			this.SuspendLayout();
			// 
			// chkRecursive
			// 
			this.chkRecursive.AutoSize = true;
			this.chkRecursive.Location = new System.Drawing.Point(22, 99);
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.Size = new System.Drawing.Size(74, 17);
			this.chkRecursive.TabIndex = 5;
			this.chkRecursive.Text = "&Recursive";
			this.chkRecursive.UseVisualStyleBackColor = true;
			// 
			// txtLookIn
			// 
			this.txtLookIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.txtLookIn.Location = new System.Drawing.Point(21, 73);
			this.txtLookIn.MaxLength = 2048;
			this.txtLookIn.Name = "txtLookIn";
			this.txtLookIn.Size = new System.Drawing.Size(301, 20);
			this.txtLookIn.TabIndex = 3;
			this.txtLookIn.TextChanged += new System.EventHandler(this.txtLookIn_TextChanged);
			this.txtLookIn.Enter += new System.EventHandler(this.txtLookIn_Enter);
			// 
			// lblLookIn
			// 
			this.lblLookIn.AutoSize = true;
			this.lblLookIn.Location = new System.Drawing.Point(12, 55);
			this.lblLookIn.Name = "lblLookIn";
			this.lblLookIn.Size = new System.Drawing.Size(45, 13);
			this.lblLookIn.TabIndex = 2;
			this.lblLookIn.Text = "&Look in:";
			// 
			// lblSearchFor
			// 
			this.lblSearchFor.AutoSize = true;
			this.lblSearchFor.Location = new System.Drawing.Point(12, 9);
			this.lblSearchFor.Name = "lblSearchFor";
			this.lblSearchFor.Size = new System.Drawing.Size(79, 13);
			this.lblSearchFor.TabIndex = 0;
			this.lblSearchFor.Text = "&Search for text:";
			// 
			// txtSearchFor
			// 
			this.txtSearchFor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.txtSearchFor.Location = new System.Drawing.Point(21, 27);
			this.txtSearchFor.MaxLength = 2048;
			this.txtSearchFor.Name = "txtSearchFor";
			this.txtSearchFor.Size = new System.Drawing.Size(327, 20);
			this.txtSearchFor.TabIndex = 1;
			this.txtSearchFor.TextChanged += new System.EventHandler(this.txtSearchFor_TextChanged);
			this.txtSearchFor.Enter += new System.EventHandler(this.txtSearchFor_Enter);
			// 
			// btnLookIn
			// 
			this.btnLookIn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnLookIn.Location = new System.Drawing.Point(324, 71);
			this.btnLookIn.Name = "btnLookIn";
			this.btnLookIn.Size = new System.Drawing.Size(24, 23);
			this.btnLookIn.TabIndex = 4;
			this.btnLookIn.Text = "...";
			this.btnLookIn.UseVisualStyleBackColor = true;
			this.btnLookIn.Click += new System.EventHandler(this.btnLookIn_Click);
			// 
			// grpSearchOptions
			// 
			this.grpSearchOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.grpSearchOptions.Controls.Add(this.chkPatternMatch);
			this.grpSearchOptions.Controls.Add(this.chkWildcardMatch);
			this.grpSearchOptions.Controls.Add(this.chkWholeWord);
			this.grpSearchOptions.Controls.Add(this.chkMatchCase);
			this.grpSearchOptions.Controls.Add(this.grpPatternMatch);
			this.grpSearchOptions.Location = new System.Drawing.Point(12, 225);
			this.grpSearchOptions.Name = "grpSearchOptions";
			this.grpSearchOptions.Size = new System.Drawing.Size(336, 94);
			this.grpSearchOptions.TabIndex = 10;
			this.grpSearchOptions.TabStop = false;
			this.grpSearchOptions.Text = "Search options";
			// 
			// chkPatternMatch
			// 
			this.chkPatternMatch.AutoSize = true;
			this.chkPatternMatch.Location = new System.Drawing.Point(189, 14);
			this.chkPatternMatch.Name = "chkPatternMatch";
			this.chkPatternMatch.Size = new System.Drawing.Size(115, 17);
			this.chkPatternMatch.TabIndex = 2;
			this.chkPatternMatch.Text = "Use &Pattern Match";
			this.chkPatternMatch.UseVisualStyleBackColor = true;
            this.chkPatternMatch.Visible = false;
			this.chkPatternMatch.CheckedChanged += new System.EventHandler(this.chkPatternMatch_CheckedChanged);
			// 
			// chkWildcardMatch
			// 
			this.chkWildcardMatch.AutoSize = true;
			this.chkWildcardMatch.Location = new System.Drawing.Point(14, 67);
			this.chkWildcardMatch.Name = "chkWildcardMatch";
			this.chkWildcardMatch.Size = new System.Drawing.Size(160, 17);
			this.chkWildcardMatch.TabIndex = 2;
			this.chkWildcardMatch.Text = "Use W&ildcard Pattern Match";
			this.chkWildcardMatch.UseVisualStyleBackColor = true;
			this.chkWildcardMatch.CheckedChanged += new System.EventHandler(this.chkWildcardMatch_CheckedChanged);
			// 
			// chkWholeWord
			// 
			this.chkWholeWord.AutoSize = true;
			this.chkWholeWord.Location = new System.Drawing.Point(14, 44);
			this.chkWholeWord.Name = "chkWholeWord";
			this.chkWholeWord.Size = new System.Drawing.Size(113, 17);
			this.chkWholeWord.TabIndex = 1;
			this.chkWholeWord.Text = "Match &whole word";
			this.chkWholeWord.UseVisualStyleBackColor = true;
			// 
			// chkMatchCase
			// 
			this.chkMatchCase.AutoSize = true;
			this.chkMatchCase.Location = new System.Drawing.Point(14, 21);
			this.chkMatchCase.Name = "chkMatchCase";
			this.chkMatchCase.Size = new System.Drawing.Size(82, 17);
			this.chkMatchCase.TabIndex = 0;
			this.chkMatchCase.Text = "Match &case";
			this.chkMatchCase.UseVisualStyleBackColor = true;
			// 
			// grpPatternMatch
			// 
			this.grpPatternMatch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.grpPatternMatch.Controls.Add(this.rbWildCard);
			this.grpPatternMatch.Controls.Add(this.rbRegEx);
			this.grpPatternMatch.Location = new System.Drawing.Point(189, 17);
			this.grpPatternMatch.Name = "grpPatternMatch";
			this.grpPatternMatch.Size = new System.Drawing.Size(139, 70);
			this.grpPatternMatch.TabIndex = 1;
			this.grpPatternMatch.TabStop = false;
			this.grpPatternMatch.Text = "groupBox2";
			this.grpPatternMatch.Visible = false;
			// 
			// rbWildCard
			// 
			this.rbWildCard.AutoSize = true;
			this.rbWildCard.Checked = true;
			this.rbWildCard.Enabled = false;
			this.rbWildCard.Location = new System.Drawing.Point(22, 40);
			this.rbWildCard.Name = "rbWildCard";
			this.rbWildCard.Size = new System.Drawing.Size(72, 17);
			this.rbWildCard.TabIndex = 1;
			this.rbWildCard.TabStop = true;
			this.rbWildCard.Text = "W&ildcards";
			this.rbWildCard.UseVisualStyleBackColor = true;
			this.rbWildCard.Visible = false;
			// 
			// rbRegEx
			// 
			this.rbRegEx.AutoSize = true;
			this.rbRegEx.Enabled = false;
			this.rbRegEx.Location = new System.Drawing.Point(22, 20);
			this.rbRegEx.Name = "rbRegEx";
			this.rbRegEx.Size = new System.Drawing.Size(121, 17);
			this.rbRegEx.TabIndex = 0;
			this.rbRegEx.TabStop = true;
			this.rbRegEx.Text = "Re&gular Expressions";
			this.rbRegEx.UseVisualStyleBackColor = true;
			this.rbRegEx.Visible = false;
			// 
			// btnHelp
			// 
			this.btnHelp.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnHelp.Location = new System.Drawing.Point(273, 354);
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size(75, 23);
			this.btnHelp.TabIndex = 13;
			this.btnHelp.Text = "Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(194, 354);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 12;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point(115, 354);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 11;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cboExcludeFiles
			// 
			this.cboExcludeFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.cboExcludeFiles.Enabled = false;
			this.cboExcludeFiles.FormattingEnabled = true;
			this.cboExcludeFiles.Location = new System.Drawing.Point(35, 190);
			this.cboExcludeFiles.Name = "cboExcludeFiles";
			this.cboExcludeFiles.Size = new System.Drawing.Size(313, 21);
			this.cboExcludeFiles.TabIndex = 9;
            this.cboExcludeFiles.Enter += new System.EventHandler(this.cboExcludeFiles_Enter);
			// 
			// cboLookForFiles
			// 
			this.cboLookForFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.cboLookForFiles.FormattingEnabled = true;
			this.cboLookForFiles.Location = new System.Drawing.Point(25, 142);
			this.cboLookForFiles.Name = "cboLookForFiles";
			this.cboLookForFiles.Size = new System.Drawing.Size(322, 21);
			this.cboLookForFiles.TabIndex = 7;
			this.cboLookForFiles.Enter += new System.EventHandler(this.cboLookForFiles_Enter);
			// 
			// chkExcludeFiles
			// 
			this.chkExcludeFiles.AutoSize = true;
			this.chkExcludeFiles.Location = new System.Drawing.Point(22, 170);
			this.chkExcludeFiles.Name = "chkExcludeFiles";
			this.chkExcludeFiles.Size = new System.Drawing.Size(88, 17);
			this.chkExcludeFiles.TabIndex = 8;
			this.chkExcludeFiles.Text = "E&xclude Files";
			this.chkExcludeFiles.UseVisualStyleBackColor = true;
			this.chkExcludeFiles.CheckedChanged += new System.EventHandler(this.chkExcludeFiles_CheckedChanged);
			// 
			// lblFileTypes
			// 
			this.lblFileTypes.AutoSize = true;
			this.lblFileTypes.Location = new System.Drawing.Point(12, 125);
			this.lblFileTypes.Name = "lblFileTypes";
			this.lblFileTypes.Size = new System.Drawing.Size(119, 13);
			this.lblFileTypes.TabIndex = 6;
			this.lblFileTypes.Text = "Look at these &file types:";
			// 
			// FormFindInFiles
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(359, 412);
			this.Controls.Add(this.cboExcludeFiles);
			this.Controls.Add(this.cboLookForFiles);
			this.Controls.Add(this.chkExcludeFiles);
			this.Controls.Add(this.lblFileTypes);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnHelp);
			this.Controls.Add(this.btnLookIn);
			this.Controls.Add(this.chkRecursive);
			this.Controls.Add(this.txtSearchFor);
			this.Controls.Add(this.txtLookIn);
			this.Controls.Add(this.lblSearchFor);
			this.Controls.Add(this.lblLookIn);
			this.Controls.Add(this.grpSearchOptions);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(312, 412);
			this.Name = SETTINGS_TABLE_DLG_NAME;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Find in Files";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormFindInFiles_FormClosing);
			this.Load += new System.EventHandler(this.FormFindInFiles_Load);
			this.ResizeEnd += new System.EventHandler(this.FormFindInFiles_ResizeEnd);
			this.Move += new System.EventHandler(this.FormFindInFiles_Move);
			this.grpSearchOptions.ResumeLayout(false);
			this.grpSearchOptions.PerformLayout();
			this.grpPatternMatch.ResumeLayout(false);
			this.grpPatternMatch.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

        private System.Windows.Forms.CheckBox chkRecursive;
        private System.Windows.Forms.TextBox txtLookIn;
        private System.Windows.Forms.Label lblLookIn;
        private System.Windows.Forms.Label lblSearchFor;
        private System.Windows.Forms.TextBox txtSearchFor;
        private System.Windows.Forms.Button btnLookIn;
        private System.Windows.Forms.GroupBox grpSearchOptions;
        private System.Windows.Forms.CheckBox chkPatternMatch;
        private System.Windows.Forms.CheckBox chkWholeWord;
        private System.Windows.Forms.CheckBox chkMatchCase;
        private System.Windows.Forms.GroupBox grpPatternMatch;
        private System.Windows.Forms.RadioButton rbWildCard;
        private System.Windows.Forms.RadioButton rbRegEx;
        private System.Windows.Forms.Button btnHelp;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.ComboBox cboExcludeFiles;
        private System.Windows.Forms.ComboBox cboLookForFiles;
        private System.Windows.Forms.CheckBox chkExcludeFiles;
        private System.Windows.Forms.Label lblFileTypes;
        private System.Windows.Forms.CheckBox chkWildcardMatch;

		private Hashtable _htDefaultValues;
		private SelectionStateType _sstInvokedFrom;

		private string[] SplitFileList(string strList)
		{
			string[] strArray		=	null;
			
			if (!string.IsNullOrEmpty(strList))
			{
				bool bEscaped		=	((strList.IndexOf("\\,") >= 0) || 
											(strList.IndexOf("\\;") >= 0));

				if (!bEscaped)
				{
					strArray		=	strList.Split(new char[] { ',', ';' });
				}
				else
				{
					string strTmp	=	strList.Replace("\\,", "\r");
							strTmp	=	strTmp.Replace("\\;", "\n");
					strArray		=	strTmp.Split(new char[] { ',', ';' });
					for (int i = 0; i < strArray.Length; i++)
					{
						if (strArray[i].IndexOf('\n') >= 0)
						{
							strArray[i]	= strArray[i].Replace("\n", ";");
						}
						if (strArray[i].IndexOf('\r') >= 0)
						{
							strArray[i]	= strArray[i].Replace("\r", ",");
						}
					}
				}
			}

			if ((strArray != null) && (strArray.Length > 0))
			{
				char[] charsToTrim	=	new char[] { '"', '\'' };
				for (int i = 0, j = strArray.Length; i < j; i++)
				{
					if (!string.IsNullOrEmpty(strArray[i]))
					{	
						string strTmp		=	strArray[i].Trim();
						strTmp				=	strTmp.TrimEnd(charsToTrim);
						strArray[i]			=	strTmp.TrimStart(charsToTrim);
					}
				}
			}
                
			return strArray;
		}

		private bool UpdateData(bool bSaveAndValidate, Hashtable ht)
		{
			bool bRet		=	false;

			if (!bSaveAndValidate) // Read mode
			{
				_htDefaultValues = ht;

				if (_htDefaultValues != null && _htDefaultValues.ContainsKey(ParamProperties.RepositoryExplorerSelection))
				{
                    RepositoryExplorerSelection tmp = (RepositoryExplorerSelection)_htDefaultValues[ParamProperties.RepositoryExplorerSelection];
					_sstInvokedFrom	=	tmp.SelectionState;

					txtLookIn.Text	=	tmp.SelectedFolder.FullPath;

					if (_sstInvokedFrom == SelectionStateType.File)
					{
						StringBuilder sb		=	new StringBuilder();
                        foreach(VaultClientFile file in tmp.SelectedFiles)
						{
							string strTmp		=	Misc.StringContainsWhitespace(file.Name)
														? string.Format("\"{0}\"", file.Name)
														: file.Name;
							sb.AppendFormat("{0}; ", strTmp);
						}
						if (sb.Length > 2)
						{
							sb.Length			-=	2;
						}
						if (sb.Length > 0)
						{
							cboLookForFiles.Items.Add(sb);
							cboLookForFiles.SelectedIndex	=	0;
						}

						chkExcludeFiles.Enabled	=	false;
						cboExcludeFiles.Enabled	=	false;
					}
					else
					{
						try
						{
							LoadComboLookForFilesFromSettingsTable(new SettingTable(LocalSettings.GetString(SETTINGS_TABLE_LOOKIN_NAME)));
						}
						catch {}

						try
						{
							LoadComboExcludedFilesFromSettingsTable(new SettingTable(LocalSettings.GetString(SETTINGS_TABLE_EXCLUDE_NAME)));
						}
						catch {}

						int nCount;
						int nCount2;
						nCount										=	cboLookForFiles.Items.Count;
						nCount2										=	cboExcludeFiles.Items.Count;

						chkRecursive.Checked						=	_htDefaultValues.ContainsKey(ParamProperties.Recursive) &&
																			_htDefaultValues.ContainsKey(ParamProperties.Recursive);

						if ((nCount == 0) &&  _htDefaultValues.ContainsKey(ParamProperties.MergeableFileTypes))
						{
							cboLookForFiles.Items.Add((string)_htDefaultValues[ParamProperties.MergeableFileTypes]);
							cboLookForFiles.SelectedIndex			=	0;
						}

						if ((nCount2 == 0) &&  _htDefaultValues.ContainsKey(ParamProperties.ExclusionFileTypes))
						{
							cboExcludeFiles.Items.Add((string)_htDefaultValues[ParamProperties.ExclusionFileTypes]);
						}						
					}
				}

                if (_sstInvokedFrom != SelectionStateType.File)
				{
					if (cboLookForFiles.FindString("*.*") < 0)
					{
						cboLookForFiles.Items.Insert(0, "*.*");
					}
					if (cboExcludeFiles.FindString("*.*") < 0)
					{
						cboExcludeFiles.Items.Insert(0, "*.*");
					}
				}

				bRet =	true;
			}
			else // Write Mode
			{

				ht[SEARCH_STRING]	=
					(object)txtSearchFor.Text;

				ht[REPOSITORY_FOLDER_PATH]	=
					(object)txtLookIn.Text.Trim();

				ht[RECURSIVE]	=
					(object)chkRecursive.Checked;

				ht[FILE_LIST]	=
					(object)SplitFileList(cboLookForFiles.Text.Trim());

				string[] strArray;
				strArray						= null;
				if (chkExcludeFiles.Checked)
				{
					strArray	=	SplitFileList(cboExcludeFiles.Text.Trim());
				}

				ht[EXCLUDE_FILE_LIST] = strArray;
				ht[MATCH_CASE]	=
					(object)chkMatchCase.Checked;

				ht[WHOLE_WORD]	=
					(object)chkWholeWord.Checked;

				VaultFindInFilesDefine.PatternMatch pm	=
					VaultFindInFilesDefine.PatternMatch.ptNoSupport;
				if (chkWildcardMatch.Checked)
				{
					pm					=	VaultFindInFilesDefine.PatternMatch.ptWildcards;
				}

				ht[PATTERN_MATCH]		=	pm;

				bRet					=	true;

			}

			return bRet;
		}

		public override Hashtable GetDialogOutput()
		{
			Hashtable hash = new Hashtable();
			UpdateData(true, hash);
			return hash;
		}

		public FormFindInFiles(Hashtable htInput)
		{
			InitializeComponent();

			Font								=	System.Drawing.SystemFonts.DefaultFont;
			BrandingHelpers.BrandForm(this);
			UpdateData(false, htInput);
		}

		public FormFindInFiles()
		{
			InitializeComponent();
			BrandingHelpers.BrandForm(this);
			UpdateData(false, null);
		}

		private SettingTable SaveCboInFilesSettingTable()
		{
			SettingTable stRet				=	new SettingTable();
			int nSel;
			nSel							=	cboLookForFiles.SelectedIndex;
			if (nSel == -1)
			{
				if (!string.IsNullOrEmpty(cboLookForFiles.Text))
				{
					nSel						=	0;
					cboLookForFiles.Items.Insert(nSel, cboLookForFiles.Text);
				}
			}

			stRet.SetString(SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL, (nSel >= 0) ? cboLookForFiles.Items[nSel].ToString() : string.Empty);

			int nCount;
			nCount							=	System.Math.Min(cboLookForFiles.Items.Count, 25);

			stRet.SetInt(SETTINGS_TABLE_COUNT, "N",			nCount);
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				stRet.SetString(SETTINGS_TABLE_ITEM, nIndex.ToString(), cboLookForFiles.Items[nIndex].ToString());
			}

			return stRet;
		}

		private SettingTable SaveCboExFilesSettingTable()
		{
			SettingTable stRet				=	new SettingTable();
			int nSel;
			nSel							=	cboExcludeFiles.SelectedIndex;
			if (nSel == -1)
			{
				if (!string.IsNullOrEmpty(cboExcludeFiles.Text))
				{
					nSel						=	0;
					cboExcludeFiles.Items.Insert(nSel, cboExcludeFiles.Text);
				}
			}

			stRet.SetString(SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL, (nSel >= 0) ? cboExcludeFiles.Items[nSel].ToString() : string.Empty);

			int nCount;
			nCount							=	System.Math.Min(cboExcludeFiles.Items.Count, 25);

			stRet.SetInt(SETTINGS_TABLE_COUNT, "N",			nCount);
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				stRet.SetString(SETTINGS_TABLE_ITEM, nIndex.ToString(), cboExcludeFiles.Items[nIndex].ToString());
			}

			return stRet;
		}

		private SettingTable CreaateFormSettingTable()
		{

			SettingTable st					=	new SettingTable();
			st.SetInt(SETTINGS_TABLE_WND, "State",			(int)WindowState);
			st.SetInt(SETTINGS_TABLE_WND, "Top",			_nLastTop);
			st.SetInt(SETTINGS_TABLE_WND, "Left",			_nLastLeft);
			st.SetInt(SETTINGS_TABLE_WND, "Width",			_nLastWidth);
			st.SetInt(SETTINGS_TABLE_WND, "Height",			_nLastHeight);
			st.SetBool(SETTINGS_TABLE_WND, "Exclude",		chkExcludeFiles.Checked);
			st.SetBool(SETTINGS_TABLE_WND, "MatchCase",		chkMatchCase.Checked);
			st.SetBool(SETTINGS_TABLE_WND, "WholeWord",		chkWholeWord.Checked);
			st.SetBool(SETTINGS_TABLE_WND, "WildCard",		chkWildcardMatch.Checked);

			return st;

		}

		private void LoadComboLookForFilesFromSettingsTable(SettingTable table)
		{

			string strItem					=	null;
			int nSel						=	-1;
			bool bSel						=	false;
			string strSel					=	table.GetString(SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL);
			if (strSel == null)
			{
				strSel						= string.Empty;
			}

            int nCount;
            nCount = table.GetInt(SETTINGS_TABLE_COUNT, "N");
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				strItem							=	table.GetString(SETTINGS_TABLE_ITEM, nIndex.ToString());
				if (!string.IsNullOrEmpty(strItem))
				{
					cboLookForFiles.Items.Add(strItem);
					if (!bSel)
					{
						if (string.Compare(strItem, strSel, true) == 0)
						{
							nSel						=	nIndex;
							bSel						=	true;
						}
					}
				}
			}

			if (nSel >= 0)
			{
				if (_sstInvokedFrom == SelectionStateType.Folder)
				{
					cboLookForFiles.Text			=	cboLookForFiles.Items[nSel].ToString();
				}
			}
		}

		private void LoadComboExcludedFilesFromSettingsTable(SettingTable table)
		{
			string strItem					=	null;
			int nSel						=	-1;
			bool bSel						=	false;
			string strSel					=	table.GetString(SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL);
			if (strSel == null)
			{
				strSel						= string.Empty;
			}

            int nCount;
            nCount = table.GetInt(SETTINGS_TABLE_COUNT, "N");
			for (int nIndex = 0; nIndex < nCount; nIndex++)
			{
				strItem							=	table.GetString(SETTINGS_TABLE_ITEM, nIndex.ToString());
				if (!string.IsNullOrEmpty(strItem))
				{
					cboExcludeFiles.Items.Add(strItem);
					if (!bSel)
					{
						if (string.Compare(strItem, strSel, true) == 0)
						{
							nSel						=	nIndex;
							bSel						=	true;
						}
					}
				}
			}

			if (nSel >= 0)
			{
				if (_sstInvokedFrom == SelectionStateType.Folder)
				{
					cboExcludeFiles.Text			=	cboExcludeFiles.Items[nSel].ToString();
				}
			}

		}

		private void LoadFormFromSettingsTable(SettingTable table)
		{

			Point theLocation = SettingTable.EnsureOnDesktop(
				new Point(table.GetInt(SETTINGS_TABLE_WND, "Left"), table.GetInt(SETTINGS_TABLE_WND, "Top")), 
				new Size(table.GetInt(SETTINGS_TABLE_WND, "Width"), table.GetInt(SETTINGS_TABLE_WND, "Height")));

			DesktopLocation = AdjustPointForTaskbar(theLocation);
			this.Width = table.GetInt(SETTINGS_TABLE_WND, "Width");

			chkExcludeFiles.Checked = table.GetBool(SETTINGS_TABLE_WND, "Exclude", false);
			chkMatchCase.Checked = table.GetBool(SETTINGS_TABLE_WND, "MatchCase", false);
			chkWholeWord.Checked = table.GetBool(SETTINGS_TABLE_WND, "WholeWord", false);
			chkWildcardMatch.Checked = table.GetBool(SETTINGS_TABLE_WND, "WildCard", false);
		}

		protected bool IsValidSearchString(string str)
		{
			bool bRet		=	!string.IsNullOrEmpty(str);

			if (bRet && chkWildcardMatch.Checked)
			{
				bRet		=	!string.IsNullOrEmpty(str.Replace("*", string.Empty));
			}

			return bRet;
		}

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			if (m.Msg == WM_GETMINMAXINFO)
			{
				MINMAXINFO mmi	=	(MINMAXINFO)m.GetLParam(typeof(MINMAXINFO));
				mmi.ptMinTrackSize.x	=	MinimumSize.Width;
				mmi.ptMinTrackSize.y	=	MinimumSize.Height;
				mmi.ptMaxTrackSize.y	=	MinimumSize.Height;
				System.Runtime.InteropServices.Marshal.StructureToPtr(mmi, m.LParam, true);
			}

			base.WndProc(ref m);
		}

		private void chkExcludeFiles_CheckedChanged(object sender, System.EventArgs e)
		{
			cboExcludeFiles.Enabled			=	chkExcludeFiles.Checked;
		}

		private void chkPatternMatch_CheckedChanged(object sender, System.EventArgs e)
		{
			rbWildCard.Enabled				=	chkPatternMatch.Checked;
		}

		private int	_nLastTop;
		private int _nLastLeft;
		private int _nLastWidth;
		private int _nLastHeight;

		private void FormFindInFiles_Move(object sender, System.EventArgs e)
		{
			if (WindowState == FormWindowState.Normal)
			{
				_nLastTop =	Top;
				_nLastLeft =	Left;
			}
		}

		private void FormFindInFiles_ResizeEnd(object sender, System.EventArgs e)
		{
			if (WindowState == FormWindowState.Normal)
			{
				_nLastWidth	=	Width;
				_nLastHeight =	Height;
			}
		}

		private void FormFindInFiles_Load(object sender, System.EventArgs e)
		{
			_nLastTop			=	DesktopLocation.Y;
			_nLastLeft			=	DesktopLocation.X;
			_nLastWidth			=	Width;
			_nLastHeight		=	Height;
			
			try
			{
				LoadFormFromSettingsTable(new SettingTable(LocalSettings.GetString(
					SETTINGS_TABLE_DLG_NAME)));
			}
			catch {}
		}

		private void FormFindInFiles_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			LocalSettings.SetString(SETTINGS_TABLE_DLG_NAME, CreaateFormSettingTable().GetSettingString());
			if (_sstInvokedFrom == SelectionStateType.Folder)
			{
				LocalSettings.SetString(SETTINGS_TABLE_LOOKIN_NAME, SaveCboInFilesSettingTable().GetSettingString());
				LocalSettings.SetString(SETTINGS_TABLE_EXCLUDE_NAME, SaveCboExFilesSettingTable().GetSettingString());
			}
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			DialogResult drRet		=	DialogResult.OK;

			if (txtSearchFor.Text.Length == 0)
			{
				drRet		=	DialogResult.None;
				System.Windows.Forms.MessageBox.Show(this, 
					"Please provide which string you would like to find.", Text);

			}
			else if (txtLookIn.Text.Length > 0)
			{
				if (_htDefaultValues != null && _htDefaultValues.ContainsKey(ParamProperties.GuiClientInstance))
				{
					GUIClientInstance gci	=	(GUIClientInstance)_htDefaultValues[ParamProperties.GuiClientInstance];
					if (gci != null && gci.ClientInstance != null && gci.ClientInstance.TreeCache != null &&
							gci.ClientInstance.TreeCache.Repository != null &&
							gci.ClientInstance.TreeCache.Repository.Root != null &&
							gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(txtLookIn.Text) == null)
					{
						drRet					=	DialogResult.None;
						System.Windows.Forms.MessageBox.Show(this, "Please provide a valid repository search path.", Text);
					}
				}
			}
			else
			{
				drRet		=	DialogResult.None;
				System.Windows.Forms.MessageBox.Show(this, 
						"Please provide a valid repository search path.", Text);
			}

			DialogResult	=	drRet;
		}

		private void txtSearchFor_Enter(object sender, System.EventArgs e)
		{
			txtSearchFor.SelectAll();
		}

		private void txtLookIn_Enter(object sender, System.EventArgs e)
		{
			txtLookIn.SelectAll();
		}

		private void cboLookForFiles_Enter(object sender, System.EventArgs e)
		{
			cboLookForFiles.SelectAll();
		}

		private void cboExcludeFiles_Enter(object sender, System.EventArgs e)
		{
			cboExcludeFiles.SelectAll();
		}

		private void txtSearchFor_TextChanged(object sender, System.EventArgs e)
		{
			bool bLookIn					=	(txtLookIn.Text.Length > 0) && IsValidSearchString(txtSearchFor.Text);
			if (bLookIn != btnOK.Enabled)
			{
				btnOK.Enabled = bLookIn;
			}
		}

		private void txtLookIn_TextChanged(object sender, System.EventArgs e)
		{
			bool bLookIn					=	(txtLookIn.Text.Length > 0) && IsValidSearchString(txtSearchFor.Text);
			if (bLookIn != btnOK.Enabled)
			{
				btnOK.Enabled = bLookIn;
			}
		}

		private void btnLookIn_Click(object sender, System.EventArgs e)
		{
			
			GUIClientInstance	gci			=	null;
			string strInitPath				=	string.Empty;

			if (_htDefaultValues != null)
			{
				gci					=	(GUIClientInstance)_htDefaultValues[ParamProperties.GuiClientInstance];
                RepositoryExplorerSelection tmp = (RepositoryExplorerSelection)_htDefaultValues[ParamProperties.RepositoryExplorerSelection];

				if ((txtLookIn.Text.Length > 0) && 
					 gci != null && gci.ClientInstance != null && gci.ClientInstance.TreeCache != null &&
					 gci.ClientInstance.TreeCache.Repository != null &&
					 gci.ClientInstance.TreeCache.Repository.Root != null &&
					 gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(txtLookIn.Text) != null)
				{
					strInitPath			=	txtLookIn.Text;
				}
				else if (tmp != null && tmp.SelectedFolder != null)
				{
					strInitPath			=	tmp.SelectedFolder.FullPath;
				}

			}

			FormDiffRepItem	dlg			=	new FormDiffRepItem(gci, 
												FormDiffRepItem.DiffRepType.Folder, strInitPath, Text,
												"Please choose a repository folder for the root of the search:");
			DialogResult dr				=	dlg.ShowDialog(this);
			if (dr == DialogResult.OK)
			{
				txtLookIn.Text			=	dlg.SelectedItemPath;
			}
			dlg.Dispose();
		
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			HelpManager.VaultShowHelp(this, HelpButtonID.FindInFiles);
		}

		private void chkWildcardMatch_CheckedChanged(object sender, System.EventArgs e)
		{
			bool bLookIn					=	(txtLookIn.Text.Length > 0) && IsValidSearchString(txtSearchFor.Text);
			if (bLookIn != btnOK.Enabled)
			{
				btnOK.Enabled = bLookIn;
			}
		}
	}
}
