/*
 * Opens compiled HTML help files for the client's dialogs, choosing the file and the topic from a
 * button identifier. Static path fields start as relative file names. Init rewrites them from the
 * executable's folder and IDEInit from a folder the caller gives, so one of these should run
 * before help is shown. VaultShowHelp maps each HelpButtonID to a topic constant and either calls
 * Help.ShowHelp directly or goes through LaunchVaultHelp for the user guide, and for a few buttons
 * it probes with File.Exists to fall back to another file. The contents and search methods open a
 * whole file at its table of contents or its find page, and all state is static and shared by
 * every caller.
 */
using System;
using System.Windows.Forms;
using VaultLib;
using System.IO;

namespace VaultClientPresentationLib
{
	/// <summary>
	/// Launches the help files for the client dialogs.
	/// </summary>
	public class HelpManager
	{
		/// <summary>
		/// Created once, when the class is first used, and passed as the parent window by the
		/// contents, search and LaunchVaultHelp paths. The direct Help.ShowHelp calls inside
		/// VaultShowHelp pass the caller's dialogOwner instead, so the owning window depends on
		/// which path a button takes.
		/// </summary>
		static Control _dialogOwner = new Control();

		/// <summary>
		/// Every member is static, so an instance carries no state of its own and creating one
		/// changes nothing.
		/// </summary>
		public HelpManager()
		{
		}

        /// <summary>
        /// File name of the user guide. Init and IDEInit join it to a folder to build HelpLocation,
        /// so changing this name changes the file that later init calls look for.
        /// </summary>
        public static string HelpFilename = "userGuide.chm";
        /// <summary>
        /// Relative path used by LaunchVaultHelp, the contents and search methods, and the
        /// File.Exists probes until Init or IDEInit replaces it with a full path.
        /// </summary>
        public static string HelpLocation = "./userGuide.chm";

        /// <summary>
        /// File name of the administration help, joined to a folder by both Init and IDEInit.
        /// </summary>
        public static string AdminHelpFilename = "admin.chm";
        /// <summary>
        /// Read by the AddEditUsers, AdminLogin and Connect cases. AdminLogin checks that this file
        /// exists before using it, while Connect uses it only as the fallback when the user guide
        /// is missing.
        /// </summary>
        public static string AdminHelpLocation = "./admin.chm";

        /// <summary>
        /// File name of the folder export/import help. Only Init joins it to a folder.
        /// </summary>
        public static string FolderExportImportFilename = "ExportImport.chm";
        /// <summary>
        /// Used by the export/import contents and search methods and by the ImportBegin,
        /// ExportBegin, ExportLogin and ChooseRepository cases. Init replaces it with the startup
        /// folder joined to FolderExportImportFilename.
        /// </summary>
        public static string FolderImportExportHelpLocation = "./ExportImport";

        /// <summary>
        /// Item tracking help name and location. Neither Init nor IDEInit changes these two fields,
        /// so they keep these initial values unless other code assigns them.
        /// </summary>
        public static string WorkItemHelpFilename = "VaultPro Item Tracking.chm";
        public static string VaultProItemTrackingHelpLocation = "./VaultPro Item Tracking.chm";
        
        /// <summary>
        /// Load the path to the vault help file.
        /// </summary>
		static public void Init()
		{
			// Application.StartupPath is the folder that holds the executable that started the
			// process, so the help files are expected to sit beside it.
			string	strExecutablePath = Application.StartupPath;

			// When the startup path is null, all three locations keep their earlier values,
			// relative defaults included.
			if (strExecutablePath != null)
			{
				HelpLocation = System.IO.Path.Combine(strExecutablePath, HelpFilename);
                AdminHelpLocation = System.IO.Path.Combine(strExecutablePath, AdminHelpFilename);
                // Built from FolderExportImportFilename, so after Init this path ends in
                // ExportImport.chm. The item tracking location is not touched here.
                FolderImportExportHelpLocation = System.IO.Path.Combine(strExecutablePath, FolderExportImportFilename);
			}
		}

        /// <summary>
        /// Points the user guide and the admin help at files in the given folder. Because it writes
        /// the same static fields as Init, whichever of the two runs last decides those two paths.
        /// FolderImportExportHelpLocation keeps whatever value it had before.
        /// </summary>
        static public void IDEInit(string path)
        {
            // A null or empty path leaves every location unchanged, so an earlier Init result, or
            // the relative defaults, stay in force.
            if (!string.IsNullOrEmpty(path))
            {
                HelpLocation = System.IO.Path.Combine(path, HelpFilename);
                AdminHelpLocation = System.IO.Path.Combine(path, AdminHelpFilename);
            }
        }

		/// <summary >
		/// Brings up the content text for vault help.
		/// </summary>
		static public void VaultShowHelpContents(Control dialogOwner)
		{
			// Opens the user guide at its table of contents with the shared static control as
			// owner, so it relies on HelpLocation having been set by Init or IDEInit. The default
			// case of VaultShowHelp also lands here for any button it does not map.
			Help.ShowHelp(_dialogOwner, HelpLocation, HelpNavigator.TableOfContents);
		}

        /// <summary >
        /// Brings up the content text for vault folder import/export help.
        /// </summary>
        static public void VaultShowHelpFEContents(Control dialogOwner)
        {
            // Same as VaultShowHelpContents but for the export/import file, whose location only
            // Init replaces.
            Help.ShowHelp(_dialogOwner, FolderImportExportHelpLocation, HelpNavigator.TableOfContents);
        }

        /// <summary >
        /// Brings up the index search text for vault help.
        /// </summary>
        static public void VaultShowHelpSearch(Control dialogOwner, object param)
        {
            // HelpNavigator.Find opens the viewer's search page. param is handed to Help.ShowHelp
            // as is, with no checks in this method.
            Help.ShowHelp(_dialogOwner, HelpLocation, HelpNavigator.Find, param);
        }

        /// <summary >
        /// Brings up the index search text for vault folder import/export help.
        /// </summary>
        static public void VaultShowFEHelpSearch(Control dialogOwner, object param)
        {
            // Search page of the export/import file, with param passed through as is, like
            // VaultShowHelpSearch.
            Help.ShowHelp(_dialogOwner, FolderImportExportHelpLocation, HelpNavigator.Find, param);
        }

		/// <summary>
		/// Shared route for user guide topics: HelpNavigator.Topic opens the page named by keyword,
		/// which VaultShowHelp always fills with one of the IDH_ page-name constants. The window is
		/// owned by the static _dialogOwner control, not by the dialogOwner that was passed in.
		/// </summary>
		static private void LaunchVaultHelp(Control dialogOwner, object keyword)
		{
			Help.ShowHelp(_dialogOwner, HelpLocation, HelpNavigator.Topic, keyword);
		}


		/// <summary >
		/// Brings up the help for the given help button.
		/// </summary>
		public static void VaultShowHelp(Control dialogOwner, HelpButtonID button)
		{
			// Any exception from File.Exists or Help.ShowHelp is caught below, logged and not
			// rethrown, so a help request never ends the dialog that made it.
			try
			{
				// Each case picks a help file and a page name. Most go through LaunchVaultHelp
				// into the user guide, while admin and export/import topics call Help.ShowHelp
				// directly with the caller's control as owner.
				switch (button)
				{
					// User editing is documented only in the admin file, so this case skips
					// LaunchVaultHelp and opens AdminHelpLocation with the caller's dialog as
					// owner.
					case HelpButtonID.AddEditUsers:
                        Help.ShowHelp(dialogOwner, AdminHelpLocation, IDH_AddEdit_User);
                        break;
                    case HelpButtonID.AdminLogin:
                        // If the admin help file is missing from disk, the login button falls back
                        // to the user guide's connect-to-server page. Otherwise it opens the admin
                        // login page.
                        if(!File.Exists(AdminHelpLocation))
                            Help.ShowHelp(dialogOwner, HelpLocation, IDH_Connect_to_Server);
                        else
                            Help.ShowHelp(dialogOwner, AdminHelpLocation, IDH_Admin_Login);
						break;
					// From here on, a case that calls LaunchVaultHelp opens a page of the user
					// guide, so these cases need HelpLocation and no other path.
					case HelpButtonID.AddFiles:
                        LaunchVaultHelp(dialogOwner, IDH_Add_Files);
						break;
					case HelpButtonID.AddSolution:
                        LaunchVaultHelp(dialogOwner, IDH_Add_Solution_VSIP);
						break;
					// The broken-links button opens the branch items page, IDH_Branch_Files.
					case HelpButtonID.BrokenLinks:
                        LaunchVaultHelp(dialogOwner, IDH_Branch_Files);
						break;
					case HelpButtonID.Branch:
                        LaunchVaultHelp(dialogOwner, IDH_Copy_Branch);
						break;
					case HelpButtonID.ChangeBindings:
                        LaunchVaultHelp(dialogOwner, IDH_Change_Bindings_VSIP);
						break;
					case HelpButtonID.ChangePassword:
                        LaunchVaultHelp(dialogOwner, IDH_Change_Password);
                        break;
                    case HelpButtonID.CheckInCommit:
                        LaunchVaultHelp(dialogOwner, IDH_Check_InCommit);
                        break;
                    case HelpButtonID.CheckOut:
                        LaunchVaultHelp(dialogOwner, IDH_Check_Out_1);
						break;
					case HelpButtonID.CheckOutMultiple:
                        LaunchVaultHelp(dialogOwner, IDH_Check_Out_Multiple);
						break;
					case HelpButtonID.ChooseRepository:
                        // Tries the user guide first and then the export/import file, whose export
                        // page stands in for repository choice. If neither file exists, the case
                        // shows nothing and raises nothing.
                        if (File.Exists(HelpLocation))
                        {
                            LaunchVaultHelp(dialogOwner, IDH_Choose_Repository);
                        }
                        else if (File.Exists(FolderImportExportHelpLocation))
                        {
                            Help.ShowHelp(dialogOwner, FolderImportExportHelpLocation, FE_exportingafolder1);
                        }
						break;
					case HelpButtonID.ConfirmBinaryFile:
						LaunchVaultHelp(dialogOwner, IDH_Binary_Files);
						break;
					case HelpButtonID.Connect:
                        // Prefers the user guide's connect page. When that file is absent it opens
                        // the admin login page without checking that the admin file exists, and
                        // any resulting failure is caught and logged below.
                        if (File.Exists(HelpLocation))
                        {
                            LaunchVaultHelp(dialogOwner, IDH_Connect_to_Server);
                        }
                        else
                        {
                            Help.ShowHelp(dialogOwner, AdminHelpLocation, IDH_Admin_Login);
                        }
						break;
					case HelpButtonID.CreateFolder:
                        LaunchVaultHelp(dialogOwner, IDH_Create_Folder);
						break;
					case HelpButtonID.Delete:
						LaunchVaultHelp(dialogOwner, IDH_Delete);
						break;
					case HelpButtonID.DetectFiles:
						LaunchVaultHelp(dialogOwner, IDH_Detect_Files);
						break;
					// Diff, DiffDlg and FolderDiff all open the same page, IDH_Diff.
					case HelpButtonID.Diff:
						LaunchVaultHelp(dialogOwner, IDH_Diff);
						break;
					case HelpButtonID.DiffDlg:
						LaunchVaultHelp(dialogOwner, IDH_Diff);
						break;
					case HelpButtonID.Edit:
						LaunchVaultHelp(dialogOwner, IDH_Edit_File);
						break;
					case HelpButtonID.EditComment:
						LaunchVaultHelp(dialogOwner, IDH_Edit_Comment);
						break;
					case HelpButtonID.FileProperties:
						LaunchVaultHelp(dialogOwner, IDH_File_Properties);
						break;
					case HelpButtonID.FindInFiles:
						LaunchVaultHelp(dialogOwner, IDH_FindInFiles);
						break;
					case HelpButtonID.FolderChangesArchive:
						LaunchVaultHelp(dialogOwner, IDH_Folder_Changes_Archive);
						break;
					case HelpButtonID.FolderDiff:
						LaunchVaultHelp(dialogOwner, IDH_Diff);
						break;
					case HelpButtonID.FolderProperties:
						LaunchVaultHelp(dialogOwner, IDH_Folder_Properties);
						break;
					case HelpButtonID.FolderRevisions:
						LaunchVaultHelp(dialogOwner, IDH_Folder_Revisions);
						break;
					case HelpButtonID.FormLabelPromotion:
						LaunchVaultHelp(dialogOwner, IDH_Label_Promotion);
						break;
					case HelpButtonID.GetLatestVersion:
						LaunchVaultHelp(dialogOwner, IDH_Get_Latest_Version);
						break;
					// The history detail button opens the version details page,
					// IDH_Version_Details.
					case HelpButtonID.HistoryDetail:
                        LaunchVaultHelp(dialogOwner, IDH_Version_Details);
						break;
					case HelpButtonID.HistoryDiffDialog:
                        LaunchVaultHelp(dialogOwner, IDH_History_Diff);
						break;
					case HelpButtonID.HistoryFavorites:
						LaunchVaultHelp(dialogOwner, IDH_History_Favorites);
						break;
					// Shares the folder revisions page with the FolderRevisions case above.
					case HelpButtonID.HistoryRevisions:
                        LaunchVaultHelp(dialogOwner, IDH_Folder_Revisions);
						break;
					case HelpButtonID.HistoryTop:
                        LaunchVaultHelp(dialogOwner, IDH_Show_History_For);
                        break;
					case HelpButtonID.HistoryFilter:
						LaunchVaultHelp(dialogOwner, IDH_History_Query_Filter);
						break;
					// Opens the same showlabels page as the ShowLabels case further down.
					case HelpButtonID.HistoryViewLabels:
                        LaunchVaultHelp(dialogOwner, IDH_Show_Labels);
						break;
					case HelpButtonID.HistoryViewTree:
						LaunchVaultHelp(dialogOwner, IDH_Tree_Revisions);
						break;
					case HelpButtonID.LabelDiffDlg:
						LaunchVaultHelp(dialogOwner, IDH_Label_Diff_Dlg);
						break;
					case HelpButtonID.LabelFile:
						LaunchVaultHelp(dialogOwner, IDH_Label_Files);
						break;
					case HelpButtonID.LabelFolder:
						LaunchVaultHelp(dialogOwner, IDH_Folder_Label);
						break;
					case HelpButtonID.LineHistory:
						LaunchVaultHelp(dialogOwner, IDH_Line_History);
						break;
					case HelpButtonID.Merge:
						LaunchVaultHelp(dialogOwner, IDH_Merge_Window);
						break;
					case HelpButtonID.MergeBranches:
						LaunchVaultHelp(dialogOwner, IDH_Merge_Branches);
						break;
					case HelpButtonID.Move:
						LaunchVaultHelp(dialogOwner, IDH_Move);
						break;

					// Every Options_ tab, plus the general Options button, opens the single
					// IDH_Options page, so the help does not depend on which tab is showing.
					case HelpButtonID.Options_CacheSettings:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Diff:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_CheckIn:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Shelve:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_History:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Concurrent:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_General:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
                    case HelpButtonID.Options_FileListColumns:
						LaunchVaultHelp(dialogOwner, IDH_Options);
                        break;
					case HelpButtonID.Options_NetworkSettings:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_EmailSettings:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_LocalFiles:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_ExternalPrograms:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_CommandDialogs:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Warnings:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Notifications:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Integration:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Integration_DorlaRen:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.Options_Integration_Axosoft:
						LaunchVaultHelp(dialogOwner, IDH_Options);
						break;
					case HelpButtonID.PluginConfiguration:
						LaunchVaultHelp(dialogOwner, IDH_Plugin_Configuration);
						break;
					case HelpButtonID.Rename:
						LaunchVaultHelp(dialogOwner, IDH_Rename);
						break;
					case HelpButtonID.ShareFilesFolders:
						LaunchVaultHelp(dialogOwner, IDH_Share_Files);
						break;
					case HelpButtonID.ShowLabels:
						LaunchVaultHelp(dialogOwner, IDH_Show_Labels);
						break;
					case HelpButtonID.Snapshot:
						LaunchVaultHelp(dialogOwner, IDH_Snapshot);
						break;
					case HelpButtonID.UndoCheckOut:
						LaunchVaultHelp(dialogOwner, IDH_Undo_Check_Out);
						break;
					case HelpButtonID.View:
						LaunchVaultHelp(dialogOwner, IDH_View_File);
						break;
					case HelpButtonID.HistoryExplorer:
						LaunchVaultHelp(dialogOwner, IDH_History_Explorer);
						break;
					// The button named VSSUsers opens the page held in IDH_VSS_vs_Vault.
					case HelpButtonID.VSSUsers:
						LaunchVaultHelp(dialogOwner, IDH_VSS_vs_Vault);
						break;
					case HelpButtonID.GettingStartedWithVault:
						LaunchVaultHelp(dialogOwner, IDH_Vault_Overview);
						break;
					case HelpButtonID.FogBugz:
						LaunchVaultHelp(dialogOwner, IDH_FogBugz);
						break;
					case HelpButtonID.SetWorkingFolder:
						LaunchVaultHelp(dialogOwner, IDH_Set_Working_Folder);
						break;
					// Import and export buttons open pages of the export/import file directly with
					// the caller's control as owner. ExportBegin and ExportLogin open the same
					// page, FE_exportingafolder1.
					case HelpButtonID.ImportBegin:
						Help.ShowHelp(dialogOwner, FolderImportExportHelpLocation, FE_import2);
						break;
					case HelpButtonID.ExportBegin:
						Help.ShowHelp(dialogOwner, FolderImportExportHelpLocation, FE_exportingafolder1);
						break;
					case HelpButtonID.ExportLogin:
						Help.ShowHelp(dialogOwner, FolderImportExportHelpLocation, FE_exportingafolder1);
						break;
                    // Opens the same page as the LineHistory case.
                    case HelpButtonID.ShowLineHistory:
						LaunchVaultHelp(dialogOwner, IDH_Line_History);
						break;
                    // The work item browsing button opens the page held in
                    // IDH_BrowseFortressItems, in the user guide.
                    case HelpButtonID.BrowseWorkItems:
                        LaunchVaultHelp(dialogOwner, IDH_BrowseFortressItems);
                        break;
                    case HelpButtonID.Shelve:
                        LaunchVaultHelp(dialogOwner, IDH_Shelve);
                        break;
                    case HelpButtonID.ShelveDetails:
                        LaunchVaultHelp(dialogOwner, IDH_Shelve_Details);
                        break;
                    case HelpButtonID.Unshelve:
                        LaunchVaultHelp(dialogOwner, IDH_Unshelve);
                        break;
                    // This button is matched explicitly and shows no help, so it does not fall
                    // through to the default contents page.
                    case HelpButtonID.ConfirmChangeSet:
                        break;
					// Any HelpButtonID without its own case opens the user guide at its table of
					// contents through VaultShowHelpContents, which uses the static owner control
					// rather than dialogOwner.
					default:
						VaultShowHelpContents(dialogOwner);
						break;
				}
			}
			catch(Exception e)
			{
				// The exception goes to the logger's urgent channel and is then dropped. The
				// caller gets no error and the user sees no help window.
				SimpleLogger.Log.WriteLine_Urgent(e);
			}
		}

		/// <summary >
		/// Help Filenames and Links listing
		/// </summary>
		public const string
            IDH_AddEdit_User = "addedituser.html",
            IDH_Action = "action.html",
            IDH_Add_Files = "addfilesfolders.html",
            IDH_Add_Files_1 = "addfiles3.html",
            IDH_Add_Solution_VSIP = "uploadingaprojectorsolutiontotherepository.html",
            IDH_Add_View_Edit_and_Delete_Files = "addvieweditanddeletefiles.html",
            IDH_Admin_Login = "login.html",
            IDH_Always_Keep_Files_Checked_Out = "checkinoptions.html",
            IDH_Always_Request_Exclusive_Locks = "generaloptions.html",
            IDH_Automatic_Refresh = "generaloptions.html",
            IDH_Binary_Files = "binaryfiles.html",
            IDH_Branch = "branch3.html",
            IDH_Branch_a_Pinned_File = "pinfiles.html",
            IDH_Branch_Files = "branchitems.html",
            IDH_Branches_on_Folders = "branchitems_branchesonfolders.html",
            IDH_Branching_a_Folder = "branchingafolder.html",
            IDH_Change_Bindings_VSIP = "thechangebindingsdialog.html",
            IDH_Change_Password = "changepassword.html",
            IDH_Check_In = "thetoolbar.html",
            IDH_Check_In_Files = "checkoutandcheckinfiles.html",
            IDH_Check_In_Folders = "checkoutandcheckinfolders.html",
            IDH_Check_In_Options = "checkinoptions.html",
            IDH_Check_in_Unchanged_Files = "checkinoptions.html",
            IDH_Check_InCommit = "checkincommit.html",
            IDH_Check_Out = "checkout4.html",
            IDH_Check_Out_1 = "checkout.html",
            IDH_Check_Out_2 = "thetoolbar.html",
            IDH_Check_Out_and_Check_In_Files = "checkoutandcheckinfiles.html",
            IDH_Check_Out_and_Check_In_Folders = "checkoutandcheckinfolders.html",
            IDH_Check_Out_Files = "checkoutandcheckinfiles.html",
            IDH_Check_Out_Folders = "checkoutandcheckinfolders.html",
            IDH_Check_Out_or_Check_In_Shares = "sharefiles.html",
            IDH_Check_Out_Multiple = "checkoutfilemultipletimes.html",
            IDH_Checked_Out_Files = "addvieweditanddeletefiles.html",
            IDH_Checked_Out_Folders = "renameandmovefolders.html",
            IDH_Choose_Repository = "chooserepository.html",
            IDH_Choosing_Repositories = "choosingrepositories.html",
            IDH_Client_Installation = "clientinstallation.html",
            IDH_Cloak_Folders = "cloakfolders.html",
            IDH_Command_Dialogs_Options = "commanddialogsoptions.html",
            IDH_Concurrent_Development_Style = "concurrentdevelopmentstyle.html",
            IDH_Connect_to_Server = "connecttoserver.html",
            IDH_Connecting_to_the_Server = "connectingtotheserver.html",
            IDH_Copy_Branch = "copybranch.html",
            IDH_Copy_Branch_1 = "copybranch.html",
            IDH_Create_and_Delete_Folders = "createanddeletefolders.html",
            IDH_Create_Folder = "createfolder.html",
            IDH_Create_Folders = "createanddeletefolders.html",
            IDH_CVS_Style_EditMergeCommit = "cvsstyleeditmergecommit1.html",
            IDH_Delete = "delete.html",
            IDH_Delete_1 = "thetoolbar.html",
            IDH_Delete_a_Pinned_File = "pinfiles.html",
            IDH_Delete_a_Pinned_Folder = "createanddeletefolders.html",
            IDH_Delete_Files = "addvieweditanddeletefiles.html",
            IDH_Delete_Folders = "createanddeletefolders.html",
            IDH_Delete_Shares = "sharefiles.html",
            IDH_Detect_Files = "detectnewfiles.html",
            IDH_Dialog_Boxes = "dialogboxes.html",
            IDH_Diff = "diff.html",
            IDH_Diff_1 = "thetoolbar.html",
            IDH_Diff_Program = "externalprogramsoptions.html",
            IDH_Disconnecting_from_Server = "disconnectingfromserver.html",
            IDH_Display_Virtual_Folders = "generaloptions.html",
            IDH_Documentation = "documentation.html",
            IDH_Double_Click_on_File = "generaloptions.html",
            IDH_Double_Click_on_Files = "doubleclickonfiles.html",
            IDH_E_Mail = "email.html",
            IDH_Edit = "edit.html",
            IDH_Edit_Comment = "pendingchangeset.html",
            IDH_Edit_File = "editfile.html",
            IDH_Edit_Files = "addvieweditanddeletefiles.html",
            IDH_Editor = "externalprogramsoptions.html",
            IDH_Editor_1 = "addvieweditanddeletefiles.html",
            IDH_Error_Messages = "errormessages.html",
            IDH_Examples = "examples.html",
            IDH_External_Programs_Options = "externalprogramsoptions.html",
            IDH_File = "file.html",
            IDH_File_Label = "filelabel2.html",
            IDH_File_List = "filelist.html",
            IDH_File_Names = "filenames.html",
            IDH_File_Properties = "fileproperties.html",
            IDH_FindInFiles = "findfiles.html",
            IDH_Folder_Changes_Archive = "folderchangesarchive.html",
            IDH_Folder_Label = "folderlabel2.html",
            IDH_Line_History = "showlinehistory.html",
            IDH_Folder_Properties = "folderproperties.html",
            IDH_Folder_Shares = "foldershares.html",
			IDH_Folder_Tree = "foldertree.html",
            IDH_Folder_Revisions = "folderversions.html",
            IDH_General_Options = "generaloptions.html",
            IDH_Get_Latest_Version = "getlatestversion.html",
            IDH_Glance_Bar = "mergewindow.html",
            IDH_Groups = "groups.html",
            IDH_Hardware_Requirements = "hardwarerequirements.html",
            IDH_Help = "help1.html",
            IDH_Help_1 = "help4.html",
            IDH_History_Diff = "historydiff.html",
            IDH_History_Diff_when_single_version_selected = "historyoptions.html",
            IDH_History_Explorer = "historyexplorer.html",
            IDH_History_Favorites = "historyfavorites.html",
            IDH_History_Fetch_Size = "historyoptions.html",
            IDH_History_Get = "historyget.html",
            IDH_History_Menus = "historymenus.html",
            IDH_History_Options = "historyoptions.html",
            IDH_History_Query_Filter = "historyqueryfilter.html",
            IDH_History_Query_Limit = "historyoptions.html",
            IDH_Installation = "installation.html",
            IDH_Installed_Files_and_Folders = "installedfilesandfolders.html",
            IDH_Keyboard_Shortcuts = "keyboardshortcuts.html",
            IDH_Label = "label2.html",
            IDH_Label_and_Branch_Differences = "labelfolders.html",
            IDH_Label_and_Branch_Similarities = "labelfolders.html",
            IDH_Label_Diff_Dlg = "labeldiff.html",
            IDH_Label_Files = "labelfileorfolder.html",
            IDH_Label_Folders = "labelfileorfolder.html",
            IDH_Label_Names = "labelnames.html",
            IDH_Label_Promotion = "dialogboxes_labelpromotion.html",
            IDH_List = "list1.html",
            IDH_Local_Files_Options = "localfilesoptions.html",
            IDH_Make_Writable = "localfilesoptions.html",
            IDH_Make_Writable_1 = "getlatestversion2.html",
            IDH_Menus = "menus1.html",
            IDH_Merge = "merge4.html",
            IDH_Merge_1 = "checkout4.html",
            IDH_Merge_2 = "getlatestversion2.html",
            IDH_Merge_Branch = "mergebranch2.html",
            IDH_Merge_Branches = "mergebranches.html",
			IDH_Merge_Window = "merge.html",
            IDH_Merged_File = "mergewindow.html",
            IDH_Messages = "messages.html",
            IDH_Modified_Shares = "sharefiles.html",
            IDH_Modified_Working_Copy = "localfilesoptions.html",
            IDH_Move = "move.html",
            IDH_Move_Files = "renameandmovefiles.html",
            IDH_Move_Folders = "renameandmovefolders.html",
            IDH_Name_Rename_Move_Shares = "sharefiles.html",
            IDH_Naming_Syntax_Conventions_and_Limitations = "namingsyntaxconventionsandlimitations.html",
            IDH_Number_of_Versions_of_a_Given_File = "numberofversionsofagivenfile.html",
            IDH_Optimizing_Vault = "optimizingvault.html",
            IDH_Options = "vaultoptions.html",
            IDH_Options_CacheSettings = "cachebackuplocations.html",
            IDH_Options_Diff = "diffmergeoptions.html",
            IDH_Options_General = "generaloptions2.html",
            IDH_Options_CheckIn = "checkinoptions2.html",
            IDH_Options_Shelve = "shelveoptions.html",
            IDH_Options_ExternalPrograms = "externalprogramsoptions2.html",
            IDH_Options_CommandDialogs = "commanddialogsoptions2.html",
            IDH_Options_Warnings = "warningsoptions2.html",
            IDH_Options_History = "historylabelsoptions.html",
            IDH_Options_LocalFiles = "localfilesoptions2.html",
            IDH_Options_ConcurrentStyle = "concurrentdevelopmentstyle1.html",
            IDH_Options_FileListColumns = "filelistcolumns.html",
            IDH_Options_NetworkSettings = "networksettings.html",
            IDH_Options_EmailSettings = "emailsettings.html",
            IDH_Paths = "paths.html",
            IDH_Pending_Change_Set = "pendingchangeset.html",
            IDH_Pending_Change_Sets = "pendingchangesets.html",
            IDH_Perform_Repository_Deletions_Locally = "localfilesoptions.html",
            IDH_Pin_Files = "pinfiles.html",
            IDH_Pin_Folders = "pinfolders.html",
            IDH_Pinned_Files = "addvieweditanddeletefiles.html",
            IDH_Plugin_Configuration = "plugins.html",
            IDH_Primary_and_Secondary = "sharefiles.html",
            IDH_Primary_and_Secondary_Shares = "primaryandsecondaryshares.html",
            IDH_Properties = "properties2.html",
            IDH_Query = "query.html",
            IDH_Query_Description = "querydescription.html",
            IDH_Reference_Guide = "referenceguide.html",
            IDH_Remove_Local_Copy_after_Check_In = "checkinoptions.html",
            IDH_Rename = "rename.html",
            IDH_Rename_and_Move_Files = "renameandmovefiles.html",
            IDH_Rename_and_Move_Folders = "renameandmovefolders.html",
            IDH_Rename_and_Working_Folders = "renameandworkingfolders.html",
            IDH_Rename_Files = "renameandmovefiles.html",
            IDH_Rename_Folders = "renameandmovefolders.html",
            IDH_Repositories = "repositories.html",
            IDH_Repository_deletions = "getlatestversion2.html",
            IDH_Repository_Version = "mergewindow.html",
            IDH_Require_Check_out_before_Check_in = "checkinoptions.html",
            IDH_Requirements = "requirements.html",
            IDH_Revision_Details = "folderversions.html",
            IDH_Revision_List = "revisionlist.html",
            IDH_Save_History_Results = "savehistoryresults.html",
            IDH_Set_File_Time = "localfilesoptions.html",
            IDH_Set_File_Time_1 = "checkout4.html",
            IDH_Set_file_time = "getlatestversion2.html",
            IDH_Set_Working_Folder = "setworkingfolder.html",
            IDH_ShowLineHistory = "showlinehistory.html",
            IDH_Share = "share4.html",
            IDH_Share_a_Pinned_File = "pinfiles.html",
            IDH_Share_Branch = "branchfiles.html",
            IDH_Share_Branch_1 = "sharebranch3.html",
            IDH_Share_Branch_2 = "sharebranch4.html",
            IDH_Share_Files = "share.html",
            IDH_Shared_Folders = "share.html",
            IDH_Shared_Folders_1 = "sharefiles.html",
            IDH_Shares = "shares1.html",
            IDH_Shift_Key_Dialogs = "shiftkeydialogs.html",
			IDH_Show_File_Differences = "showfiledifferences.html",
            IDH_Show_Folder_Differences = "diff.html",
            IDH_Show_History_For = "showhistoryfor.html",
			IDH_Show_Labels = "showlabels.html",
			IDH_Show_Tips_at_Startup = "generaloptions.html",
            IDH_Size_of_File_Stored_in_Database = "sizeoffilestoredindatabase.html",
            IDH_Snapshot = "snapshotfolder.html",
            IDH_Software_Requirements = "softwarerequirements.html",
            IDH_Source = "source.html",
            IDH_Status = "status2.html",
            IDH_Status_1 = "status3.html",
            IDH_Status_Bar = "statusbar.html",
            IDH_The_File_List = "thefilelist.html",
            IDH_The_Folder_Tree = "thefoldertree.html",
            IDH_The_Toolbar = "thetoolbar.html",
            IDH_Toolbar = "toolbar1.html",
            IDH_Tools = "tools.html",
            IDH_Tree_Revisions = "treerevisions.html",
            IDH_Undo_Check_Out = "undocheckout.html",
            IDH_User_names = "usernames.html",
            IDH_User_passwords = "userpasswords.html",
            IDH_Using_Vault = "usingvault.html",
            IDH_Vault_Overview = "vaultoverview.html",
            IDH_View = "view1.html",
            IDH_Version_Details = "versiondetails.html",
            IDH_View_File = "viewfile.html",
            IDH_View_Files = "addvieweditanddeletefiles.html",
            IDH_View_Labels = "showlabels.html",
            IDH_Viewer = "externalprogramsoptions.html",
            IDH_VSS_Style_CheckoutEditCheckin = "vssstylecheckouteditcheckin1.html",
            IDH_VSS_vs_Vault = "tipsforsourcesafeusers.html",
            IDH_Warnings_Options = "warningsoptions.html",
            IDH_Working_Folder = "addvieweditanddeletefiles.html",
            IDH_Working_Folder_Version = "mergewindow.html",
            IDH_Working_Folders = "renameandmovefolders.html",
            IDH_Working_in_the_Main_Window = "workinginthemainwindow.html",
            IDH_Working_with_Files = "workingwithfiles.html",
            IDH_Working_with_Folders = "workingwithfolders.html",
            IDH_Working_with_Repositories = "workingwithrepositories.html",
            IDH_Working_with_Shared_Files = "workingwithsharedfiles.html",
            IDH_FogBugz = "fogbugz.html",
            IDH_BrowseFortressItems = "thefortressitemtrackingclient.html",
            IDH_Shelve = "shelve.html",
            IDH_Shelve_Details = "shelvesetdetails.html",
            IDH_Unshelve = "howdoiunshelvechanges.html";

		// Folder export/import

		public const string
			FE_branch1="branch1.html",
			FE_deleteditems1="deleteditems1.html",
			FE_exportimporttool="exportimporttool.html",
			FE_exportingafolder1="exportingafolder1.html",
			FE_import2="import2.html",
			FE_labels1="labels1.html",
			FE_limitationsofexportimport1="limitationsofexportimport1.html",
			FE_logfile1="logfile1.html",
			FE_move1="move1.html",
			FE_pins1="pins1.html",
			FE_shares1="shares1.html",
			FE_userinterface1="userinterface1.html";

	}
}
