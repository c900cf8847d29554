/*
 * Collects the options for archiving the changes made under one repository folder into a file on
 * disk, between a begin and an end point that are each either a date or a label. A caller passes a
 * Hashtable keyed by ParamProperties to the constructor, and UpdateData(false, …) copies those
 * values into the controls. After the dialog closes, GetDialogOutput runs UpdateData(true, …) to
 * fill a new Hashtable keyed by OutputProperties. Saved control states and file-pattern histories
 * are read from LocalSettings when the form is built and loaded, and FormClosing writes them back
 * on every close, including Cancel. Each edit to the path, archive file, dates, labels or
 * end-point types recomputes the OK button's state through CanEnableOKButton, and btnOK_Click runs
 * its own checks before it lets the dialog close.
 */
using System;
using System.IO;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using VaultLib;
using VaultClientUILib;
using VaultClientOperationsLib;

namespace VaultClientPresentationLib
{
	public class FormFolderChangesArchive : FormDialogBase
	{
		#region Constructors and Destructors
		/// <summary>
		/// Used without parameters, so _gci stays null and the file-pattern histories are not
		/// loaded. Browsing for labels then shows a warning, and OK reports an invalid repository
		/// path.
		/// </summary>
		public FormFolderChangesArchive( )
		{
			InitializeComponent( );

			// The font is reset to the system default before branding, so branding is applied on
			// top of the system font.
			Font = System.Drawing.SystemFonts.DefaultFont;
			BrandingHelpers.BrandForm( this );

			UpdateData( false, null );
		}

		/// <summary>
		/// The parameter table must hold the ParamProperties.GuiClientInstance entry for label
		/// browsing and OK validation to succeed.
		/// </summary>
		public FormFolderChangesArchive( Hashtable htInput )
		{
			InitializeComponent( );
			BrandingHelpers.BrandForm( this );
			UpdateData( false, htInput );
		}
		#endregion

		#region Enumerations
		/// <summary>
		/// Keys that the constructor's Hashtable may contain. Each key is optional; a missing key
		/// leaves the matching control at its designer default, or at the first set-file-time
		/// entry.
		/// </summary>
		public enum ParamProperties
		{
			GuiClientInstance,
			RepositoryExplorerSelection,
			Recursive,
			SetFileTime
		};

		/// <summary>
		/// Keys written by UpdateData in save mode. BeginType and EndType hold
		/// VaultFolderChangesArchiveDefine.EndPointType values, the file-pattern entries hold the
		/// raw combo text, and SetFileTime holds a SetFileTimeType.
		/// </summary>
		public enum OutputProperties
		{
			RepositoryPath,
			Recursive,
			ArchiveFile,
			BeginType,
			BeginLabel,
			BeginDate,
			EndType,
			EndLabel,
			EndDate,
			IncludeFileTypeList,
			ExcludeFileTypes,
			ExcludeFileTypeList,
			IncludeSummary,
			SetFileTime,
		};
		#endregion

		#region Private Members
		/// <summary>
		/// Fills a file-pattern combo from a stored table shaped as Count/N plus Item/0 … Item/N-1,
		/// with Item/Sel naming the entry last chosen. Empty entries and entries the combo already
		/// lists (by FindStringExact) are skipped. The first entry that matches Sel, ignoring case,
		/// becomes the combo's text. Example: items "*.cs", "*.CS", "*.txt" with Sel "*.txt" load
		/// two entries, and the text becomes "*.txt".
		/// </summary>
		private void LoadComboBoxForFileTypes( ComboBox cbo, SettingTable table )
		{
			string	itemString = null;
			int		selectedItemIndex = -1;
			bool	bItemFoundInList = false;
			
			string	selectString = table.GetString( SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL );
			if ( selectString == null )
			{
				// A missing Sel is treated as empty, so no item matches unless an item is itself
				// empty, and empty items are skipped anyway.
				selectString = string.Empty;
			}
			
			int count = table.GetInt( SETTINGS_TABLE_COUNT, "N" );

			for ( int i = 0; i < count; i ++ )
			{
				itemString = table.GetString( SETTINGS_TABLE_ITEM, i.ToString( ) );
				if ( !String.IsNullOrEmpty( itemString ) )
				{
					if ( cbo.FindStringExact( itemString ) < 0 )
					{
						cbo.Items.Add( itemString );

						if ( !bItemFoundInList && string.Compare( itemString, selectString, true ) == 0 )
						{
							selectedItemIndex = cbo.Items.Count - 1;
							bItemFoundInList  = true;
						}
					}
				}
			}

			if ( selectedItemIndex >= 0 )
			{
				// The text is set rather than SelectedIndex, so a combo that is not a drop-down
				// list simply shows the remembered pattern.
				cbo.Text = cbo.Items[ selectedItemIndex ].ToString( );
			}
		}

		/// <summary>
		/// Builds the table that LoadComboBoxForFileTypes reads back. Text typed without picking an
		/// item is inserted at the front of the list and recorded as the selection, so recent typed
		/// patterns come first. Only the first 25 items are stored, so older entries drop off. A
		/// typed pattern that repeats an existing item is stored twice, but loading skips the
		/// duplicate.
		/// </summary>
		private SettingTable SaveComboBoxFileTypesToSettingTable( ComboBox cbo )
		{
			SettingTable	table = new SettingTable( );

			if ( cbo != null )
			{
				int selectedItemIndex = cbo.SelectedIndex;

				if ( selectedItemIndex == -1 && !String.IsNullOrEmpty( cbo.Text ) )
				{
					selectedItemIndex = 0;
					cbo.Items.Insert( selectedItemIndex, cbo.Text );
				}

				// With no selection and no text, Sel is stored as empty.
				table.SetString( SETTINGS_TABLE_ITEM, SETTINGS_TABLE_SEL, selectedItemIndex >= 0 ? cbo.Items[ selectedItemIndex ].ToString( ) : string.Empty );

				int count = Math.Min( cbo.Items.Count, 25 );
				table.SetInt( SETTINGS_TABLE_COUNT, "N", count );
				for ( int i = 0; i < count; i ++ )
				{
					table.SetString( SETTINGS_TABLE_ITEM, i.ToString( ), cbo.Items[ i ].ToString( ) );
				}
			}

			return table;
		}

		/// <summary>
		/// With bSaveAndValidate false, fills controls from ht, which may be null. With true,
		/// writes control values into ht, which must not be null. GetDialogOutput always supplies a
		/// new table. Both branches return true.
		/// </summary>
		private bool UpdateData( bool bSaveAndValidate, Hashtable ht )
		{
			bool bSucceeded = false;
			
			if ( !bSaveAndValidate )
			{
				// These entries are added on every load-mode call, and the constructors make
				// exactly one such call.
				cboSetFileTime.Items.AddRange( new ComboBoxItem[ ] { new ComboBoxItem( Resources.DialogStrings.GetString( "comboBoxSetFileTime_Current" ),     SetFileTimeType.Current   ),
				                                                     new ComboBoxItem( Resources.DialogStrings.GetString( "comboBoxSetFileTime_Modification" ), SetFileTimeType.Modification   ),
				                                                     new ComboBoxItem( Resources.DialogStrings.GetString( "comboBoxSetFileTime_CheckIn" ),       SetFileTimeType.CheckIn   ) } ) ;

				if ( ht != null )
				{
					if ( ht.ContainsKey( ParamProperties.GuiClientInstance ) )
					{
						 _gci = ( GUIClientInstance ) ht[ ParamProperties.GuiClientInstance ];
					}

					if ( ht.ContainsKey( ParamProperties.RepositoryExplorerSelection ) )
					{
						RepositoryExplorer.RepositoryExplorerSelection tempSelection = ( RepositoryExplorer.RepositoryExplorerSelection ) ht[ ParamProperties.RepositoryExplorerSelection ];

						// A trailing slash is appended so the path looks like a folder, e.g. "a/b"
						// becomes "a/b/". An empty path is left empty.
						string selectedPath = tempSelection.SelectedFolder.FullPath;
						if ( selectedPath.Length > 0 && selectedPath[ selectedPath.Length - 1 ] != '/' )
						{
							selectedPath += '/';
						}

						txtRepositoryPath.Text = selectedPath;
						// Tag keeps the path the dialog started with; btnBrowseRepository_Click
						// falls back to it when the current text no longer resolves to a folder.
						txtRepositoryPath.Tag = selectedPath;

						txtRepositoryPath.Select(0,-1);
					}

					// Only a boxed bool true checks the box. A missing key or a value of another
					// type leaves it unchecked.
					chkRecursive.Checked = ht.ContainsKey( ParamProperties.Recursive ) && ht[ ParamProperties.Recursive ] is bool && ( bool ) ht[ ParamProperties.Recursive ];

					if ( ht.ContainsKey( ParamProperties.SetFileTime ) )
					{
						ComboBoxItem.SelectByValue( cboSetFileTime, ht[ ParamProperties.SetFileTime ] );
					}

					// Falls back to the first entry when no SetFileTime was passed or its value
					// matched no entry. With a null ht this step is not reached.
					if ( cboSetFileTime.SelectedIndex < 0 )
					{
						cboSetFileTime.SelectedIndex = 0;
					}

					try
					{
						// Any exception from reading or parsing the stored history is swallowed,
						// leaving the combo with only what Load adds later.
						LoadComboBoxForFileTypes( cboIncludeFiles, new SettingTable( LocalSettings.GetString( SETTINGS_TABLE_INCLUDE_FILES ) ) );
					}
					catch
					{
						// Use default settings
					}

					try
					{
						LoadComboBoxForFileTypes( cboExcludeFiles, new SettingTable( LocalSettings.GetString( SETTINGS_TABLE_EXCLUDE_FILES ) ) );
					}
					catch
					{
						// Use default settings
					}
				}

				bSucceeded = true;
			}
			else
			{
				ht[ OutputProperties.RepositoryPath ] = txtRepositoryPath.Text;
				ht[ OutputProperties.Recursive      ] = chkRecursive.Checked;

				ht[ OutputProperties.ArchiveFile    ] = txtArchiveFile.Text;

				// Any selection other than "Label", including no selection, is reported as a date
				// end point. The same rule applies to EndType below.
				ht[ OutputProperties.BeginType      ] = String.Compare( ( string ) cboBeginType.SelectedItem, "Label", true ) == 0 ?   VaultFolderChangesArchiveDefine.EndPointType.Label
				                                                                                                                    :   VaultFolderChangesArchiveDefine.EndPointType.Date  ;

				ht[ OutputProperties.BeginLabel     ] = txtLabelBegin.Text;
				ht[ OutputProperties.BeginDate      ] = dtpDateBegin.Value;

				ht[ OutputProperties.EndType        ] = String.Compare( ( string ) cboEndType.SelectedItem, "Label", true ) == 0 ?   VaultFolderChangesArchiveDefine.EndPointType.Label
				                                                                                                                    :   VaultFolderChangesArchiveDefine.EndPointType.Date;

				ht[ OutputProperties.EndLabel       ] = txtLabelEnd.Text;
				ht[ OutputProperties.EndDate        ] = dtpDateEnd.Value;

				// The raw combo text is passed on unparsed. The exclude list is sent even when
				// ExcludeFileTypes is false, so consumers must check the flag.
				ht[ OutputProperties.IncludeFileTypeList ] = cboIncludeFiles.Text;

				ht[ OutputProperties.ExcludeFileTypes    ] = chkExcludeFiles.Checked;
				ht[ OutputProperties.ExcludeFileTypeList ] = cboExcludeFiles.Text;

				ht[ OutputProperties.IncludeSummary      ] = chkIncludeSummary.Checked;

				// Requires a selected set-file-time entry. The load-mode fallback selects one
				// whenever a parameter table was given.
				ht[ OutputProperties.SetFileTime ] = ( SetFileTimeType ) ( ( ComboBoxItem ) cboSetFileTime.SelectedItem ).Tag;

				bSucceeded = true;
			}

			return bSucceeded;
		}

		/// <summary>
		/// Shows the label box and its browse button when the combo reads "Label", and shows the
		/// date picker otherwise. The two sets sit at the same position on the form, so only one is
		/// visible at a time.
		/// </summary>
		private void HideShowControlsOnComboBoxDataChange( ComboBox cbo, ref DateAndTimePicker dtp, ref TextBox tb, ref Button bb )
		{
			bool bShowHide = string.Compare( ( string ) cbo.SelectedItem, "Label", true ) == 0;
			tb.Visible = bShowHide;
			bb.Visible = bShowHide;
			dtp.Visible = !bShowHide;
		}
		#endregion
		
		#region Private Definitions
		/// <summary>
		/// LocalSettings keys for the whole-dialog control state and the two file-pattern
		/// histories. They are read in UpdateData and Load and written in FormClosing.
		/// </summary>
		private const string SETTINGS_TABLE_DLG_NAME = "FormFolderChangesArchive";
		private const string SETTINGS_TABLE_INCLUDE_FILES = "ComboFolderChangesArchiveInFiles";
		private const string SETTINGS_TABLE_EXCLUDE_FILES = "ComboFolderChangesArchiveExFiles";

		/// <summary>
		/// Section and entry names used inside each file-pattern history table.
		/// </summary>
		private const string SETTINGS_TABLE_SEL = "Sel";
		private const string SETTINGS_TABLE_COUNT = "Count";
		private const string SETTINGS_TABLE_ITEM = "Item";
		
		/// <summary>
		/// Section and entry names used inside the control-state table built by
		/// CreateFormSettingTable.
		/// </summary>
		private const string SETTINGS_TABLE_CONTROL = "Ctrl";
		private const string SETTINGS_TABLE_ARCHIVE_PATH = "Path";
		private const string SETTINGS_TABLE_BEG_TYPE = "BegType";
		private const string SETTINGS_TABLE_END_TYPE = "EndType";
		private const string SETTINGS_TABLE_EXCLUDE_FILES_CHECKED = "Exc";
		private const string SETTINGS_TABLE_SUMMARY_CHECKED = "Sum";
		#endregion

		#region Private Members
		/// <summary>
		/// Restores the controls saved by CreateFormSettingTable. Only the archive path read is
		/// guarded here. If a GetInt call throws, the remaining steps are skipped and Load's caller
		/// catches the exception, so the defaults in Load apply instead.
		/// </summary>
		private void LoadFormControlProperties( SettingTable table )
		{
			try
			{
				txtArchiveFile.Text = table.GetString( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_ARCHIVE_PATH );
			}
			catch
			{
				// Use default settings
			}

			int iTrans = table.GetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_BEG_TYPE );
			// The end-point combos hold two sorted items, "Date" at 0 and "Label" at 1, so stored
			// values are clamped into that range. A saved -1 (no selection) becomes Date.
			if ( iTrans < 0 ) iTrans = 0;
			if ( iTrans > 1 ) iTrans = 1;

			cboBeginType.SelectedIndex = iTrans;

			iTrans = table.GetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_END_TYPE );
			if ( iTrans < 0 ) iTrans = 0;
			if ( iTrans > 1 ) iTrans = 1;

			cboEndType.SelectedIndex = iTrans;

			iTrans = table.GetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_EXCLUDE_FILES_CHECKED );
			// Both are assigned together because setting Checked in code does not raise the Click
			// handler that normally keeps the exclude combo's enabled state in step.
			cboExcludeFiles.Enabled =
			chkExcludeFiles.Checked = iTrans != 0;
			
			iTrans = table.GetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_SUMMARY_CHECKED );
			chkIncludeSummary.Checked = iTrans != 0;
		}

		/// <summary>
		/// Stores the two end-point types by index and the check boxes as 1 or 0, matching what
		/// LoadFormControlProperties expects.
		/// </summary>
		private SettingTable CreateFormSettingTable( )
		{
			SettingTable	table = new SettingTable( );

			table.SetString( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_ARCHIVE_PATH, txtArchiveFile.Text );
			table.SetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_BEG_TYPE, cboBeginType.SelectedIndex );
			table.SetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_END_TYPE, cboEndType.SelectedIndex );

			table.SetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_EXCLUDE_FILES_CHECKED, chkExcludeFiles.Checked ? 1 : 0 );
			table.SetInt( SETTINGS_TABLE_CONTROL, SETTINGS_TABLE_SUMMARY_CHECKED      , chkIncludeSummary.Checked ? 1 : 0 );

			return table;
		}
		
		/// <summary>
		/// Returns the label chosen in FormDiffLabel for the folder named in txtRepositoryPath. It
		/// returns null when the user cancels, when no label was picked, or when the path cannot be
		/// resolved through the client's tree cache. In the last case a warning is shown instead of
		/// the picker.
		/// </summary>
		private VaultLabelItemX BrowseForLabel( )
		{
			VaultLabelItemX localVaultLabel = null;

			VaultClientFolder selectedFolder = null;
			// Each link is checked in turn, and the assignment inside the final test keeps the
			// resolved folder for the label dialog's folder ID.
			if (    txtRepositoryPath.Text.Length                                   > 0
			     && _gci                                                           != null
			     && _gci.ClientInstance                                            != null
			     && _gci.ClientInstance.TreeCache                                  != null
			     && _gci.ClientInstance.TreeCache.Repository                       != null
			     && _gci.ClientInstance.TreeCache.Repository.Root                  != null
			     && ( selectedFolder = _gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( txtRepositoryPath.Text ) ) != null )
			{
				FormDiffLabel dlgFormDiffLabel  = new FormDiffLabel( _gci, txtRepositoryPath.Text, selectedFolder.ID );

				DialogResult dlgResult = dlgFormDiffLabel.ShowDialog( this );
				if (    dlgResult                == DialogResult.OK
				     && dlgFormDiffLabel.ActualLabel != null )
				{
					localVaultLabel = dlgFormDiffLabel.ActualLabel;
				}

				// The label dialog is disposed only after ActualLabel has been read from it.
				dlgFormDiffLabel.Dispose( );
			}
			else
			{
				MessageBox.Show( this, "Unable to determine repository folder", Brander.CompanyWithProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning );
			}

			return localVaultLabel;
		}
		#endregion

		#region Overrides
		/// <summary>
		/// Meant to be called after the dialog closes. Every OutputProperties key is filled from
		/// the current control values.
		/// </summary>
		public override Hashtable GetDialogOutput()
		{
			Hashtable ht = new Hashtable();

			UpdateData( true, ht );

			return ht;
		}
		
		/// <summary>
		/// Decides whether OK is enabled. It needs a repository path and an archive file. When both
		/// ends are labels, at least one label must be set and the two must differ ignoring case.
		/// When both ends are dates, they must differ. A mix of date and label passes.
		/// </summary>
		private bool CanEnableOKButton()
		{
			bool continueCheck = true;

			continueCheck = txtRepositoryPath.Text.Length > 0;

			if (continueCheck)
			{
				continueCheck = txtArchiveFile.Text.Length > 0;
			}

			if( continueCheck )
			{
				bool bBeginIsLabel   = String.Compare( ( string ) cboBeginType.SelectedItem, "Label", true ) == 0;
				bool bEndIsLabel     = String.Compare( ( string ) cboEndType.SelectedItem, "Label", true ) == 0;

				if( bBeginIsLabel && bEndIsLabel )
				{
					int cchBeginLabel = txtLabelBegin.Text.Length;
					int cchEndLabel   = txtLabelEnd.Text.Length;

					// Enable OK, if either the beigin label or the end label has a value.  Or
					// if both being are different.
					continueCheck = ( ( cchBeginLabel > 0 || cchEndLabel > 0 ) && ( cchBeginLabel != cchEndLabel ) ) ||
									( ( cchBeginLabel > 0 && cchEndLabel > 0 ) && ( String.Compare( txtLabelBegin.Text, txtLabelEnd.Text, true ) != 0 ) );
				}
				else if( !bBeginIsLabel && !bEndIsLabel )
				{
					continueCheck = dtpDateBegin.Value != dtpDateEnd.Value;
				}
			}

			return continueCheck;
		}
		#endregion

		#region Event handlers
		/// <summary>
		/// Runs after the constructor, so the saved archive path and end-point types are in place
		/// before the defaults below fill any gaps.
		/// </summary>
		private void FormFolderChangesArchive_Load(object sender, System.EventArgs e)
		{
			try
			{
				LoadFormControlProperties( new SettingTable( LocalSettings.GetString( SETTINGS_TABLE_DLG_NAME ) ) );
			}
			catch
			{
				// Use default settings
			}

			string archiveName = txtArchiveFile.Text;

			if( String.IsNullOrEmpty( archiveName ) )
			{
				// If USERPROFILE is undefined, the unexpanded text is kept and combined with
				// "Downloads". That path does not exist, so the code falls through to the
				// documents folder and then the desktop.
				archiveName = Environment.ExpandEnvironmentVariables( "%USERPROFILE%" );
				if ( !String.IsNullOrEmpty( archiveName ) )
				{
					archiveName = Path.Combine( archiveName, "Downloads" );
				}

				if ( String.IsNullOrEmpty( archiveName ) || !Directory.Exists( archiveName ) )
				{
					archiveName = Environment.GetFolderPath( Environment.SpecialFolder.Personal );

					if( String.IsNullOrEmpty( archiveName )
					 || !Directory.Exists( archiveName ) )
					{
						archiveName = Environment.GetFolderPath( Environment.SpecialFolder.DesktopDirectory);
					}
				}

				string fileName = "vaultarchive.zip";

				// With every folder lookup empty, the bare file name is used, which is relative to
				// the working directory.
				txtArchiveFile.Text = !String.IsNullOrEmpty( archiveName ) ? Path.Combine( archiveName, fileName ) : fileName;
			}

			// "*.*" is added to both pattern lists when absent, so each list always offers a
			// match-all entry. It is then saved with the history on close.
			if( cboIncludeFiles.FindStringExact( "*.*" ) < 0 )
			{
				cboIncludeFiles.Items.Insert( 0, "*.*" );
			}

			if( cboExcludeFiles.FindStringExact( "*.*" ) < 0 )
			{
				cboExcludeFiles.Items.Insert( 0, "*.*" );
			}

			#region Default settings and values
			if( cboIncludeFiles.SelectedIndex == -1 )
			{
				// Index 0 is "*.*" unless the loaded history already held it, since the insert
				// above puts it first.
				cboIncludeFiles.SelectedIndex = 0;
			}

			if( cboBeginType.SelectedIndex == -1 )
			{
				// Setting SelectedIndex raises SelectedIndexChanged, which shows the date or label
				// controls and recomputes OK.
				cboBeginType.SelectedIndex = 0;
			}

			if( cboEndType.SelectedIndex == -1 )
			{
				cboEndType.SelectedIndex = 0;
			}

			DateTime oEnd = dtpDateEnd.Value;
			// The begin date becomes midnight seven days before the end picker's day. The hour,
			// minute, second and millisecond are subtracted along with the seven days.
			dtpDateBegin.Value = dtpDateEnd.Value - new TimeSpan( 7, oEnd.Hour, oEnd.Minute, oEnd.Second, oEnd.Millisecond );
			#endregion
		}

		/// <summary>
		/// Settings are saved on every close, including Cancel. A typed but unselected pattern is
		/// inserted into its combo as part of saving.
		/// </summary>
		private void FormFolderChangesArchive_FormClosing(object sender, FormClosingEventArgs e)
		{
			LocalSettings.SetString( SETTINGS_TABLE_DLG_NAME, CreateFormSettingTable( ).GetSettingString( ) );
			LocalSettings.SetString( SETTINGS_TABLE_INCLUDE_FILES, SaveComboBoxFileTypesToSettingTable( cboIncludeFiles ).GetSettingString( ) );
			LocalSettings.SetString( SETTINGS_TABLE_EXCLUDE_FILES, SaveComboBoxFileTypesToSettingTable( cboExcludeFiles ).GetSettingString( ) );
		}
		
		/// <summary>
		/// Opens the repository folder picker, starting at the current path if it resolves to a
		/// folder and otherwise at the path the dialog started with. Nothing happens when _gci is
		/// null. The designer hides this button.
		/// </summary>
		private void btnBrowseRepository_Click(object sender, System.EventArgs e)
		{
			string startFolder = string.Empty;

			if( _gci != null )
			{
				if( txtRepositoryPath.Text.Length                                             > 0 &&
					_gci.ClientInstance                                                       != null &&
					_gci.ClientInstance.TreeCache                                             != null &&
					_gci.ClientInstance.TreeCache.Repository                                  != null &&
					_gci.ClientInstance.TreeCache.Repository.Root                             != null &&
					_gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive(
					txtRepositoryPath.Text) != null )
				{
					startFolder = txtRepositoryPath.Text;
				}

				if( String.IsNullOrEmpty( startFolder ) && ( txtRepositoryPath.Tag != null ) )
				{
					startFolder = ( string ) txtRepositoryPath.Tag;
				}

				FormDiffRepItem dfri = new FormDiffRepItem( _gci, FormDiffRepItem.DiffRepType.Folder, startFolder, this.Text ,"Please choose a repository folder for the root of the archive:" );

				DialogResult result = dfri.ShowDialog(this);

				if( result == DialogResult.OK )
				{
					txtRepositoryPath.Text = dfri.SelectedItemPath;
				}

				dfri.Dispose();
			}
		}

        /// <summary>
        /// Pre-fills the save dialog from the current archive path only when it ends in ".zip",
        /// ignoring case. Otherwise it proposes the default file name in the dialog's own starting
        /// folder.
        /// </summary>
        private void btnBrowseFilesystem_Click(object sender, System.EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog( );

            dlg.Filter = "Compressed zip files (*.zip)|*.zip|All files (*.*)|*.*";
            dlg.FilterIndex = 1;

            string fileName = txtArchiveFile.Text;
            string folderName = string.Empty;

            if( !String.IsNullOrEmpty( fileName ) && fileName.ToUpper().EndsWith( ".ZIP" ) )
            {
                folderName = Path.GetDirectoryName( fileName );
                fileName = Path.GetFileName( fileName );
            }
            else
            {
                fileName = "vaultarchive.zip";
            }

            if( !String.IsNullOrEmpty( folderName ) )
            {
                dlg.InitialDirectory = folderName;
            }

            if( !String.IsNullOrEmpty( fileName ) )
            {
                dlg.FileName = fileName;
            }

			if( dlg.ShowDialog( ) == DialogResult.OK )
			{
                txtArchiveFile.Text = dlg.FileName;
			}
        }

		/// <summary>
		/// This handler is also wired to the set-file-time combo, which has no "Label" entry, so
		/// the hide/show call there always selects the begin date picker.
		/// </summary>
		private void cboBeginType_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			HideShowControlsOnComboBoxDataChange( cboBeginType, ref dtpDateBegin, ref txtLabelBegin, ref btnBrowseLabelBegin );

			btnOK.Enabled = CanEnableOKButton( );
		}

		private void btnBrowseLabelBegin_Click(object sender, System.EventArgs e)
		{
			VaultLabelItemX localVaultLabel = BrowseForLabel( );
			if ( localVaultLabel != null )
			{
				txtLabelBegin.Text = localVaultLabel.Label;
			}
		}

		private void cboEndType_SelectedIndexChanged( object sender, System.EventArgs e )
		{
			HideShowControlsOnComboBoxDataChange( cboEndType, ref dtpDateEnd, ref txtLabelEnd, ref btnBrowseLabelEnd );

			btnOK.Enabled = CanEnableOKButton( );
		}

		private void btnBrowseLabelEnd_Click(object sender, System.EventArgs e)
		{
			VaultLabelItemX localVaultLabel = BrowseForLabel( );
			if ( localVaultLabel != null )
			{
				txtLabelEnd.Text = localVaultLabel.Label;
			}
		}

		/// <summary>
		/// Click, not CheckedChanged, keeps the exclude combo in step with user clicks. Code that
		/// sets Checked must also set Enabled itself.
		/// </summary>
		private void chkExcludeFiles_Click(object sender, System.EventArgs e)
		{
			cboExcludeFiles.Enabled = chkExcludeFiles.Checked;
		}

		/// <summary>
		/// Runs the checks in order and stops at the first failure. A failure sets DialogResult to
		/// None, which keeps the form open, and focuses the offending control. Success sets OK,
		/// which closes it. The path must resolve to a repository folder, and an archive file must
		/// be given; if it already exists, the user must confirm overwriting it. Label ends need at
		/// least one non-empty label, and date ends must differ.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			DialogResult userResult = DialogResult.OK;
			bool bValidInput = true;

			if(    _gci                                                         == null
				|| _gci.ClientInstance                                          == null
				|| _gci.ClientInstance.TreeCache                                == null
				|| _gci.ClientInstance.TreeCache.Repository                     == null
				|| _gci.ClientInstance.TreeCache.Repository.Root                == null
				|| _gci.ClientInstance.TreeCache.Repository.Root.FindFolderRecursive( txtRepositoryPath.Text ) == null )
			{
				bValidInput = false;
				userResult = DialogResult.None;

				MessageBox.Show(this, "Please provide a valid repository path.", this.Text);

				txtRepositoryPath.Focus();
			}

			if( bValidInput )
			{
				if (txtArchiveFile.Text.Length > 0)
				{
					if( File.Exists( txtArchiveFile.Text ) )
					{
						// Answering No keeps the dialog open so another file name can be chosen.
						bValidInput = ( MessageBox.Show( this, string.Format( "{0} exists on disk, do you wish to overwrite the file?", txtArchiveFile.Text ), this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes );

						if( !bValidInput )
						{
							userResult = DialogResult.None;

							txtArchiveFile.Focus();
						}
					}
				}
				else
				{
					bValidInput = false;
					userResult = DialogResult.None;

					MessageBox.Show(this, "Please enter a valid folder archive file.", this.Text);

					txtArchiveFile.Focus();
				}
			}

			if ( bValidInput )
			{
				bool bBeginIsLabel = String.Compare((string) cboBeginType.SelectedItem, "Label", true) == 0;
				bool bEndIsLabel   = String.Compare((string) cboEndType.SelectedItem  , "Label", true) == 0;

				if( bBeginIsLabel && bEndIsLabel )
				{
					bValidInput = txtLabelBegin.Text.Length > 0 || txtLabelEnd.Text.Length > 0;

					if( !bValidInput )
					{
						userResult = DialogResult.None;

						MessageBox.Show( this, "Please provide a valid label where the starting date is less than the ending date.", this.Text );

						txtLabelBegin.Focus( );
					}
				}
				else if( !bBeginIsLabel && !bEndIsLabel )
				{
					bValidInput = dtpDateBegin.Value != dtpDateEnd.Value;

					if( !bValidInput )
					{
						userResult = DialogResult.None;

						MessageBox.Show( this, "Please provide a valid date range.", this.Text );

						dtpDateBegin.Focus( );
					}
				}
			}

			DialogResult = userResult;
		}

		private void btnHelp_Click(object sender, System.EventArgs e)
		{
			HelpManager.VaultShowHelp( this, HelpButtonID.FolderChangesArchive );
		}
		#endregion

		#region Windows Form Items and Member
		/// <summary>
		/// Client instance from ParamProperties.GuiClientInstance, used to resolve repository paths
		/// and to open the folder and label pickers. It is null when no instance was passed.
		/// </summary>
		private GUIClientInstance _gci;

		private void txtRepositoryPath_TextChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		private void txtArchiveFile_TextChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		private void dtpDateBegin_ValueChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		private void dtpDateEnd_ValueChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		private void txtLabelBegin_TextChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		private void txtLabelEnd_TextChanged(object sender, System.EventArgs e)
		{
			btnOK.Enabled = CanEnableOKButton();
		}

		/// <summary>
		/// Container for designer components, disposed with the form.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private System.Windows.Forms.Button btnHelp;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Label lblRepositoryPath;
		private System.Windows.Forms.TextBox txtRepositoryPath;
		private System.Windows.Forms.Button btnBrowseRepository;
		private System.Windows.Forms.CheckBox chkRecursive;
		private Label lblSetFileTime;
		private ComboBox cboSetFileTime;
		private Label lblArchive;
		private AutoCompleteTextBox txtArchiveFile;
		private Button btnBrowseFilesystem;
		private Label lblBegin;
		private ComboBox cboBeginType;
		private TextBox txtLabelBegin;
		private DateAndTimePicker dtpDateBegin;
		private Button btnBrowseLabelBegin;
		private Label lblEnd;
		private Button btnBrowseLabelEnd;
		private ComboBox cboEndType;
		private TextBox txtLabelEnd;
		private DateAndTimePicker dtpDateEnd;
		private Label lblIncludeFileTypes;
		private ComboBox cboIncludeFiles;
		private CheckBox chkExcludeFiles;
		private ComboBox cboExcludeFiles;
		private CheckBox chkIncludeSummary;

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout. OK starts disabled until a change handler recomputes it, the repository
		/// path box is read-only, and both the date pickers and the label boxes start hidden until
		/// an end-point type is selected.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnHelp = new System.Windows.Forms.Button( );
			this.btnCancel = new System.Windows.Forms.Button( );
			this.btnOK = new System.Windows.Forms.Button( );
			this.lblRepositoryPath = new System.Windows.Forms.Label( );
			this.txtRepositoryPath = new System.Windows.Forms.TextBox( );
			this.btnBrowseRepository = new System.Windows.Forms.Button( );
			this.chkRecursive = new System.Windows.Forms.CheckBox( );
			this.lblSetFileTime = new System.Windows.Forms.Label( );
			this.cboSetFileTime = new System.Windows.Forms.ComboBox( );
			this.lblArchive = new System.Windows.Forms.Label( );
			this.txtArchiveFile = new VaultClientUILib.AutoCompleteTextBox( );
			this.btnBrowseFilesystem = new System.Windows.Forms.Button( );
			this.lblBegin = new System.Windows.Forms.Label( );
			this.cboBeginType = new System.Windows.Forms.ComboBox( );
			this.txtLabelBegin = new System.Windows.Forms.TextBox( );
			this.dtpDateBegin = new VaultClientUILib.DateAndTimePicker( );
			this.btnBrowseLabelBegin = new System.Windows.Forms.Button( );
			this.lblEnd = new System.Windows.Forms.Label( );
			this.btnBrowseLabelEnd = new System.Windows.Forms.Button( );
			this.cboEndType = new System.Windows.Forms.ComboBox( );
			this.txtLabelEnd = new System.Windows.Forms.TextBox( );
			this.dtpDateEnd = new VaultClientUILib.DateAndTimePicker( );
			this.lblIncludeFileTypes = new System.Windows.Forms.Label( );
			this.cboIncludeFiles = new System.Windows.Forms.ComboBox( );
			this.chkExcludeFiles = new System.Windows.Forms.CheckBox( );
			this.cboExcludeFiles = new System.Windows.Forms.ComboBox( );
			this.chkIncludeSummary = new System.Windows.Forms.CheckBox( );
			this.SuspendLayout( );
			// 
			// btnHelp
			// 
			this.btnHelp.Location = new System.Drawing.Point( 526, 334 );
			this.btnHelp.Name = "btnHelp";
			this.btnHelp.Size = new System.Drawing.Size( 75, 24 );
			this.btnHelp.TabIndex = 26;
			this.btnHelp.Text = "&Help";
			this.btnHelp.UseVisualStyleBackColor = true;
			this.btnHelp.Click += new System.EventHandler( this.btnHelp_Click );
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point( 445, 334 );
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size( 75, 24 );
			this.btnCancel.TabIndex = 25;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.Enabled = false;
			this.btnOK.Location = new System.Drawing.Point( 364, 334 );
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size( 75, 24 );
			this.btnOK.TabIndex = 24;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler( this.btnOK_Click );
			// 
			// lblRepositoryPath
			// 
			this.lblRepositoryPath.Location = new System.Drawing.Point( 6, 8 );
			this.lblRepositoryPath.Name = "lblRepositoryPath";
			this.lblRepositoryPath.Size = new System.Drawing.Size( 96, 15 );
			this.lblRepositoryPath.TabIndex = 0;
			this.lblRepositoryPath.Text = "Repository &Path:";
			this.lblRepositoryPath.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtRepositoryPath
			// 
			this.txtRepositoryPath.Location = new System.Drawing.Point( 108, 6 );
			this.txtRepositoryPath.Name = "txtRepositoryPath";
			this.txtRepositoryPath.ReadOnly = true;
			this.txtRepositoryPath.Size = new System.Drawing.Size( 463, 20 );
			this.txtRepositoryPath.TabIndex = 1;
			this.txtRepositoryPath.TextChanged += new System.EventHandler( this.txtRepositoryPath_TextChanged );
			// 
			// btnBrowseRepository
			// 
			this.btnBrowseRepository.Location = new System.Drawing.Point( 576, 4 );
			this.btnBrowseRepository.Name = "btnBrowseRepository";
			this.btnBrowseRepository.Size = new System.Drawing.Size( 26, 24 );
			this.btnBrowseRepository.TabIndex = 2;
			this.btnBrowseRepository.Text = "...";
			this.btnBrowseRepository.UseVisualStyleBackColor = true;
			this.btnBrowseRepository.Visible = false;
			this.btnBrowseRepository.Click += new System.EventHandler( this.btnBrowseRepository_Click );
			// 
			// chkRecursive
			// 
			this.chkRecursive.AutoSize = true;
			this.chkRecursive.Location = new System.Drawing.Point( 108, 36 );
			this.chkRecursive.Name = "chkRecursive";
			this.chkRecursive.Size = new System.Drawing.Size( 80, 19 );
			this.chkRecursive.TabIndex = 3;
			this.chkRecursive.Text = "&Recursive";
			this.chkRecursive.UseVisualStyleBackColor = true;
			// 
			// lblSetFileTime
			// 
			this.lblSetFileTime.Location = new System.Drawing.Point( 6, 69 );
			this.lblSetFileTime.Name = "lblSetFileTime";
			this.lblSetFileTime.Size = new System.Drawing.Size( 96, 15 );
			this.lblSetFileTime.TabIndex = 4;
			this.lblSetFileTime.Text = "&Set file time:";
			this.lblSetFileTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cboSetFileTime
			// 
			this.cboSetFileTime.DisplayMember = "0";
			this.cboSetFileTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSetFileTime.Location = new System.Drawing.Point( 108, 66 );
			this.cboSetFileTime.MaxDropDownItems = 5;
			this.cboSetFileTime.Name = "cboSetFileTime";
			this.cboSetFileTime.Size = new System.Drawing.Size( 100, 21 );
			this.cboSetFileTime.Sorted = true;
			this.cboSetFileTime.TabIndex = 5;
			this.cboSetFileTime.SelectedIndexChanged += new System.EventHandler( this.cboBeginType_SelectedIndexChanged );
			// 
			// lblArchive
			// 
			this.lblArchive.Location = new System.Drawing.Point( 4, 104 );
			this.lblArchive.Name = "lblArchive";
			this.lblArchive.Size = new System.Drawing.Size( 96, 15 );
			this.lblArchive.TabIndex = 6;
			this.lblArchive.Text = "Save &As:";
			this.lblArchive.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtArchiveFile
			// 
			this.txtArchiveFile.Location = new System.Drawing.Point( 106, 102 );
			this.txtArchiveFile.Name = "txtArchiveFile";
			this.txtArchiveFile.Size = new System.Drawing.Size( 463, 20 );
			this.txtArchiveFile.TabIndex = 7;
			this.txtArchiveFile.TextChanged += new System.EventHandler( this.txtArchiveFile_TextChanged );
			// 
			// btnBrowseFilesystem
			// 
			this.btnBrowseFilesystem.Location = new System.Drawing.Point( 574, 100 );
			this.btnBrowseFilesystem.Name = "btnBrowseFilesystem";
			this.btnBrowseFilesystem.Size = new System.Drawing.Size( 26, 24 );
			this.btnBrowseFilesystem.TabIndex = 8;
			this.btnBrowseFilesystem.Text = "...";
			this.btnBrowseFilesystem.UseVisualStyleBackColor = true;
			this.btnBrowseFilesystem.Click += new System.EventHandler( this.btnBrowseFilesystem_Click );
			// 
			// lblBegin
			// 
			this.lblBegin.Location = new System.Drawing.Point( 4, 139 );
			this.lblBegin.Name = "lblBegin";
			this.lblBegin.Size = new System.Drawing.Size( 96, 15 );
			this.lblBegin.TabIndex = 9;
			this.lblBegin.Text = "&Begin:";
			this.lblBegin.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cboBeginType
			// 
			this.cboBeginType.DisplayMember = "0";
			this.cboBeginType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboBeginType.Items.AddRange( new object[ ] {
            "Date",
            "Label"} );
			this.cboBeginType.Location = new System.Drawing.Point( 106, 136 );
			this.cboBeginType.MaxDropDownItems = 2;
			this.cboBeginType.Name = "cboBeginType";
			this.cboBeginType.Size = new System.Drawing.Size( 80, 21 );
			this.cboBeginType.Sorted = true;
			this.cboBeginType.TabIndex = 10;
			this.cboBeginType.SelectedIndexChanged += new System.EventHandler( this.cboBeginType_SelectedIndexChanged );
			// 
			// txtLabelBegin
			// 
			this.txtLabelBegin.Location = new System.Drawing.Point( 190, 137 );
			this.txtLabelBegin.Name = "txtLabelBegin";
			this.txtLabelBegin.Size = new System.Drawing.Size( 331, 20 );
			this.txtLabelBegin.TabIndex = 11;
			this.txtLabelBegin.Visible = false;
			this.txtLabelBegin.TextChanged += new System.EventHandler( this.txtLabelBegin_TextChanged );
			// 
			// dtpDateBegin
			// 
			this.dtpDateBegin.AutoSize = true;
			this.dtpDateBegin.Location = new System.Drawing.Point( 190, 135 );
			this.dtpDateBegin.Name = "dtpDateBegin";
			this.dtpDateBegin.Size = new System.Drawing.Size( 249, 23 );
			this.dtpDateBegin.TabIndex = 13;
			this.dtpDateBegin.Visible = false;
			this.dtpDateBegin.ValueChanged += new System.EventHandler( this.dtpDateBegin_ValueChanged );
			// 
			// btnBrowseLabelBegin
			// 
			this.btnBrowseLabelBegin.Location = new System.Drawing.Point( 527, 137 );
			this.btnBrowseLabelBegin.Name = "btnBrowseLabelBegin";
			this.btnBrowseLabelBegin.Size = new System.Drawing.Size( 26, 24 );
			this.btnBrowseLabelBegin.TabIndex = 12;
			this.btnBrowseLabelBegin.Text = "...";
			this.btnBrowseLabelBegin.UseVisualStyleBackColor = true;
			this.btnBrowseLabelBegin.Visible = false;
			this.btnBrowseLabelBegin.Click += new System.EventHandler( this.btnBrowseLabelBegin_Click );
			// 
			// lblEnd
			// 
			this.lblEnd.Location = new System.Drawing.Point( 4, 169 );
			this.lblEnd.Name = "lblEnd";
			this.lblEnd.Size = new System.Drawing.Size( 96, 15 );
			this.lblEnd.TabIndex = 14;
			this.lblEnd.Text = "&End:";
			this.lblEnd.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// btnBrowseLabelEnd
			// 
			this.btnBrowseLabelEnd.Location = new System.Drawing.Point( 527, 167 );
			this.btnBrowseLabelEnd.Name = "btnBrowseLabelEnd";
			this.btnBrowseLabelEnd.Size = new System.Drawing.Size( 26, 24 );
			this.btnBrowseLabelEnd.TabIndex = 17;
			this.btnBrowseLabelEnd.Text = "...";
			this.btnBrowseLabelEnd.UseVisualStyleBackColor = true;
			this.btnBrowseLabelEnd.Visible = false;
			this.btnBrowseLabelEnd.Click += new System.EventHandler( this.btnBrowseLabelEnd_Click );
			// 
			// cboEndType
			// 
			this.cboEndType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboEndType.Items.AddRange( new object[ ] {
            "Date",
            "Label"} );
			this.cboEndType.Location = new System.Drawing.Point( 106, 166 );
			this.cboEndType.MaxDropDownItems = 2;
			this.cboEndType.Name = "cboEndType";
			this.cboEndType.Size = new System.Drawing.Size( 80, 21 );
			this.cboEndType.Sorted = true;
			this.cboEndType.TabIndex = 15;
			this.cboEndType.SelectedIndexChanged += new System.EventHandler( this.cboEndType_SelectedIndexChanged );
			// 
			// txtLabelEnd
			// 
			this.txtLabelEnd.Location = new System.Drawing.Point( 190, 167 );
			this.txtLabelEnd.Name = "txtLabelEnd";
			this.txtLabelEnd.Size = new System.Drawing.Size( 331, 20 );
			this.txtLabelEnd.TabIndex = 16;
			this.txtLabelEnd.Visible = false;
			this.txtLabelEnd.TextChanged += new System.EventHandler( this.txtLabelEnd_TextChanged );
			// 
			// dtpDateEnd
			// 
			this.dtpDateEnd.AutoSize = true;
			this.dtpDateEnd.Location = new System.Drawing.Point( 190, 165 );
			this.dtpDateEnd.Name = "dtpDateEnd";
			this.dtpDateEnd.Size = new System.Drawing.Size( 249, 23 );
			this.dtpDateEnd.TabIndex = 18;
			this.dtpDateEnd.Visible = false;
			this.dtpDateEnd.ValueChanged += new System.EventHandler( this.dtpDateEnd_ValueChanged );
			// 
			// lblIncludeFileTypes
			// 
			this.lblIncludeFileTypes.AutoSize = true;
			this.lblIncludeFileTypes.Location = new System.Drawing.Point( 106, 230 );
			this.lblIncludeFileTypes.Name = "lblIncludeFileTypes";
			this.lblIncludeFileTypes.Size = new System.Drawing.Size( 133, 15 );
			this.lblIncludeFileTypes.TabIndex = 20;
			this.lblIncludeFileTypes.Text = "&Include only these files:";
			this.lblIncludeFileTypes.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cboIncludeFiles
			// 
			this.cboIncludeFiles.FormattingEnabled = true;
			this.cboIncludeFiles.Location = new System.Drawing.Point( 116, 249 );
			this.cboIncludeFiles.Name = "cboIncludeFiles";
			this.cboIncludeFiles.Size = new System.Drawing.Size( 478, 21 );
			this.cboIncludeFiles.TabIndex = 21;
			// 
			// chkExcludeFiles
			// 
			this.chkExcludeFiles.AutoSize = true;
			this.chkExcludeFiles.Location = new System.Drawing.Point( 106, 278 );
			this.chkExcludeFiles.Name = "chkExcludeFiles";
			this.chkExcludeFiles.Size = new System.Drawing.Size( 98, 19 );
			this.chkExcludeFiles.TabIndex = 22;
			this.chkExcludeFiles.Text = "E&xclude files:";
			this.chkExcludeFiles.UseVisualStyleBackColor = true;
			this.chkExcludeFiles.Click += new System.EventHandler( this.chkExcludeFiles_Click );
			// 
			// cboExcludeFiles
			// 
			this.cboExcludeFiles.Enabled = false;
			this.cboExcludeFiles.FormattingEnabled = true;
			this.cboExcludeFiles.Location = new System.Drawing.Point( 131, 299 );
			this.cboExcludeFiles.Name = "cboExcludeFiles";
			this.cboExcludeFiles.Size = new System.Drawing.Size( 463, 21 );
			this.cboExcludeFiles.TabIndex = 23;
			// 
			// chkIncludeSummary
			// 
			this.chkIncludeSummary.AutoSize = true;
			this.chkIncludeSummary.Checked = true;
			this.chkIncludeSummary.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkIncludeSummary.Location = new System.Drawing.Point( 106, 200 );
			this.chkIncludeSummary.Name = "chkIncludeSummary";
			this.chkIncludeSummary.Size = new System.Drawing.Size( 218, 19 );
			this.chkIncludeSummary.TabIndex = 19;
			this.chkIncludeSummary.Text = "Include &summary report of changes";
			this.chkIncludeSummary.UseVisualStyleBackColor = true;
			// 
			// FormFolderChangesArchive
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size( 615, 369 );
			this.Controls.Add( this.cboExcludeFiles );
			this.Controls.Add( this.cboIncludeFiles );
			this.Controls.Add( this.chkIncludeSummary );
			this.Controls.Add( this.chkExcludeFiles );
			this.Controls.Add( this.lblIncludeFileTypes );
			this.Controls.Add( this.dtpDateEnd );
			this.Controls.Add( this.dtpDateBegin );
			this.Controls.Add( this.txtLabelEnd );
			this.Controls.Add( this.txtLabelBegin );
			this.Controls.Add( this.cboEndType );
			this.Controls.Add( this.cboBeginType );
			this.Controls.Add( this.btnBrowseLabelEnd );
			this.Controls.Add( this.cboSetFileTime );
			this.Controls.Add( this.lblSetFileTime );
			this.Controls.Add( this.chkRecursive );
			this.Controls.Add( this.btnBrowseFilesystem );
			this.Controls.Add( this.txtArchiveFile );
			this.Controls.Add( this.lblArchive );
			this.Controls.Add( this.btnBrowseLabelBegin );
			this.Controls.Add( this.btnBrowseRepository );
			this.Controls.Add( this.lblEnd );
			this.Controls.Add( this.txtRepositoryPath );
			this.Controls.Add( this.lblBegin );
			this.Controls.Add( this.lblRepositoryPath );
			this.Controls.Add( this.btnOK );
			this.Controls.Add( this.btnCancel );
			this.Controls.Add( this.btnHelp );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormFolderChangesArchive";
			this.ShowIcon = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Folder Changes Archive";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.FormFolderChangesArchive_FormClosing );
			this.Load += new System.EventHandler( this.FormFolderChangesArchive_Load );
			this.ResumeLayout( false );
			this.PerformLayout( );

		}
		#endregion
		#endregion
	}
}
