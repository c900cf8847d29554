using VaultClientOperationsLib;
    using VaultClientNetLib;
    using VaultLib;
    using VaultClientUILib;
    using System.Collections;
using System;
using System.Windows.Forms;
namespace VaultClientPresentationLib
{
    //The State that's checked when MenuState = MenuStateType.File or other selections that are string oriented in the RepositoryExplorer
	public class SelectionStateTypeFile :SelectionStateTypeState
	{
		/// <summary>
		/// Decides only whether Cloak, UnCloak, Pin and UnPin are shown. Every other command passes
		/// here and is filtered later in PassesContextCheck.
		/// </summary>
		protected override bool PassesVisibilityContextCheck(VaultGUIClientCommand cmd)
		{
			if(cmd == VaultGUIClientCommand.Cloak)
			{
				if(MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				// Cloak is shown only when no selected file is cloaked, and UnCloak only when at
				// least one is, so the two never show together for one selection.
				return !isOneFileCloaked(MenuState._selection.SelectedFiles);
			}
			if(cmd == VaultGUIClientCommand.UnCloak)
			{
				if(MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				return isOneFileCloaked(MenuState._selection.SelectedFiles);
			}
			if (cmd == VaultGUIClientCommand.Pin)
			{
				if (MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				string localpath = null;
				long changeset_id = 0;

				// The loop bound comes from this copy, but each item is still read from the live
				// selection. If the live array shrinks during the loop, the index throws and the
				// empty catch skips that item.
				System.Collections.ArrayList list = new ArrayList(MenuState._selection.SelectedFiles);

				//this has to be cloned here first as the lazy copy left in MenuState._selection actually updates as the states above
				//are checked.
				
				for(int i=0;i<list.Count;i++)
				{	
					try
					{
						VaultClientFile vcf = (VaultClientFile)MenuState._selection.SelectedFiles[i];
						// A single file that is already pinned or not pinnable hides Pin for the
						// whole selection.
						if (vcf.IsPinned)
						{
							return false; // already pinned
						}
						else
						{
							// These are reset before each call because IsPinnable fills them by
							// reference, and a value from the previous file must not carry over.
							localpath = null;
							changeset_id = 0;
							if (!vcf.IsPinnable(ref localpath, ref changeset_id))
							{
								return false;
							}
						}
					}
					catch{}
				}
				// An empty selection, or one where every item threw, still shows Pin.
				return true;
			}
			else if (cmd == VaultGUIClientCommand.UnPin)
			{
				if (MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				
				// UnPin is shown only if every selected file is pinned. Files whose check throws
				// are ignored.
				for(int i=0;i < MenuState._selection.SelectedFiles.Length;i++)
				{	
					try
					{
						VaultClientFile vcf = (VaultClientFile)MenuState._selection.SelectedFiles[i];
						if (!vcf.IsPinned)
						{
							return false; // not pinned
						}
					}
					catch{}
				}
				return true;
			}
			return true;
		}

		/// <summary>
		/// True as soon as one file is cloaked in the tree cache, and false for an empty array.
		/// </summary>
		private bool isOneFileCloaked(VaultClientFile[] vaultClientFiles)
		{
			foreach(VaultClientFile f in vaultClientFiles)
			{
				if (MenuState._gci.ClientInstance.TreeCache.IsFileCloaked(f.FullPath,f.ID))
				{
					return true;
				}
			}

			return false;

		}

		//Must be overridden in children to determine which command checks to use
		protected override bool PassesContextCheck(VaultGUIClientCommand cmd)
		{
			// Snapshot is never offered for file selections.
			if(cmd == VaultGUIClientCommand.Snapshot)
			{
				return false;
			}
			ClientInstance instance = MenuState._gci.ClientInstance;
			// With no active repository or no selected files, the file-specific commands below are
			// disabled at once. The commands that break out of the switch go on to the checks
			// further down.
			if(!instance.HasActiveRepository || (MenuState._selection!= null && MenuState._selection.SelectedFiles != null && MenuState._selection.SelectedFiles.Length == 0))
			{	
				//associative commands first
				switch(cmd)
				{
					case VaultGUIClientCommand.SetWorkingFolder:
					case VaultGUIClientCommand.Exit:
					case VaultGUIClientCommand.SelectAll:
					case VaultGUIClientCommand.SelectInvert:
					case VaultGUIClientCommand.Refresh:
					case VaultGUIClientCommand.ViewShelvedChanges:
					case VaultGUIClientCommand.CheckOut:
					case VaultGUIClientCommand.CheckInRepositoryExplorer:
					case VaultGUIClientCommand.CommitChangeSetItemSet:
					case VaultGUIClientCommand.CommitAll:
					case VaultGUIClientCommand.UndoCheckOut:
					case VaultGUIClientCommand.EditHistoryFavorites:
					case VaultGUIClientCommand.HistoryFavoriteQuery:
					case VaultGUIClientCommand.HistoryFavorites:
						break;
					case VaultGUIClientCommand.Delete:
					case VaultGUIClientCommand.Rename:
					case VaultGUIClientCommand.Properties:
					case VaultGUIClientCommand.Label:
					case VaultGUIClientCommand.Move:
					case VaultGUIClientCommand.View:
					case VaultGUIClientCommand.Edit:
					case VaultGUIClientCommand.ShowLabels:
					case VaultGUIClientCommand.GetLatestVersion:
					case VaultGUIClientCommand.Merge:
					case VaultGUIClientCommand.Share:
					case VaultGUIClientCommand.Branch:
					case VaultGUIClientCommand.History:
					case VaultGUIClientCommand.LineHistory:
					case VaultGUIClientCommand.Diff:
					case VaultGUIClientCommand.Blame:
					case VaultGUIClientCommand.Cloak:
					case VaultGUIClientCommand.UnCloak:
						return false;
					default:
						// found nothing matches - go on to general tests
						break;
				}


			}
			//Single File only tests
			if(MenuState._selection != null && MenuState._selection.SelectedFiles != null && MenuState._selection.SelectedFiles.Length > 1)
			{
				// Commands that act on exactly one file are disabled when more than one file is
				// selected.
				switch(cmd)
				{	//all but commands that work on multiple selections are excluded here
					case VaultGUIClientCommand.Rename:
					case VaultGUIClientCommand.Properties:
					case VaultGUIClientCommand.View:
					case VaultGUIClientCommand.Edit:
					case VaultGUIClientCommand.ShowLabels:
					case VaultGUIClientCommand.Merge:
					case VaultGUIClientCommand.Snapshot:
					case VaultGUIClientCommand.History:
					case VaultGUIClientCommand.LineHistory:
					case VaultGUIClientCommand.Diff:
					case VaultGUIClientCommand.Blame:
						return false;
				}
			}
			if(cmd == VaultGUIClientCommand.CommitAll)
			{
                // Enabled only when the pending change set has at least one item.
                return (instance.HasActiveRepository && ((ArrayList)instance.InternalChangeSet_GetItems(false)).Count > 0);
			}
			// We must use this very long test since the third condition is against tooltip and itemattribute building
			// can take way to long to determine file state when creating ToolTips etc.
			else if(cmd == VaultGUIClientCommand.CheckInRepositoryExplorer && !instance.UserOptions.GetBool("RequireCheckOut"))
			{
				// In this branch the RequireCheckOut option is off. Check In is enabled if any
				// selected file is checked out locally or checked out by this user on this
				// machine.
				if (!instance.HasActiveRepository)
				{
					return false;
				}
				string localfolder = MenuState._selection.SelectedFolder;
				WorkingFolder folder = MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder);
				// Without a working folder there is no local status, so Check In stays disabled.
				if (folder == null || MenuState._selection.SelectedFiles.Length == 0)
				{
					return false;
				}

				for (int i=0; i < MenuState._selection.SelectedFiles.Length; i++)
				{
					try
					{
						VaultClientFile item = MenuState._selection.SelectedFiles[i];
						WorkingFolderFileStatus status = folder.GetStatus(item);
						if (status == WorkingFolderFileStatus.LocalCheckedOut
							|| status == WorkingFolderFileStatus.LocalCheckedOutExclusive
							|| folder.IsCheckedOutByMeOnThisMachine(item))
						{
							return true;
						}
					}
					catch{}
				}

				return false;
			}
			// We must use this very long test since the third condition is against tooltip and itemattribute building
			// can take way to long to determine file state when creating ToolTips etc.
			else if((cmd == VaultGUIClientCommand.CheckOut 
				|| cmd == VaultGUIClientCommand.Edit
				|| cmd == VaultGUIClientCommand.UndoCheckOut
				|| (cmd == VaultGUIClientCommand.CheckInRepositoryExplorer && instance.UserOptions.GetBool("RequireCheckOut"))))
			{
				//Check the Create Working folder to see that it is not null.

				if (!instance.HasActiveRepository

					 || (cmd == VaultGUIClientCommand.Edit
						&& instance.UserOptions.GetBool("DisableEditForExclusiveCheckOut") 
						&& MenuState._selection.SelectedFiles.Length == 1
						&& instance.IsCheckedOutExclusiveByAnyoneButMe(MenuState._selection.SelectedFiles[0])
					)
				)
					{
					// Edit is blocked only when one file is selected, the option is on, and
					// another user holds an exclusive check-out on that file.
					return false;
				}
			
				VaultClientFile item = null;
				WorkingFolder folder = MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder);
				// With no working folder, only pin status (for Check Out and Edit) or a check-out
				// held on any machine (for Undo Check Out) can be tested.
				if (folder == null)
				{
					// try to find items even if no physical add/remove tab has working folder
					if (cmd == VaultGUIClientCommand.CheckOut || cmd == VaultGUIClientCommand.Edit)
					{
						// test just pinning status, the rest of the operations are taken care of in FileInfoCheckOut
						if (MenuState._selection.SelectedFiles.Length == 1)
						{
							try
							{
								return !MenuState._selection.SelectedFiles[0].IsPinned;
							}
							catch (Exception e)
							{
								System.Windows.Forms.MessageBox.Show("Wasn't able to determine pin status of selected files", "Internal Error");
								return false;
							}
						}
						else
						{
							// With several files and no working folder, Check Out and Edit stay
							// enabled, and each file is judged when the command runs.
							return true;
						}
					}
					else if (cmd == VaultGUIClientCommand.UndoCheckOut)
					{
						// find some item checked out that was checked out from some other source/platform
						// use the normal undo checkout because repo explorer branch cannot undo
						// locally checked-out items because it does not know its local path.
						foreach(VaultClientFile file in MenuState._selection.SelectedFiles)
						{
							if (instance.IsCheckedOutByMeOnAnyMachine(file))
							{
								return true;
							}
						}
					}
					else
					{
						return false;
					}
				}

				// An Undo Check Out that found nothing on any machine arrives here. With files
				// still selected, it goes on to the per-file checks.
				if (MenuState._selection.SelectedFiles.Length == 0)
				{
					return false;
				}

				bool allowCheckOutRet = true;
				bool allowCheckInRet = true;
				
				ArrayList fileArray = new ArrayList(MenuState._selection.SelectedFiles);
				for (int i=0;i<fileArray.Count;i++)
				{
					// A single pinned file disables all four commands before its check-out state
					// is looked at.
					if (fileArray.Count == 1)
					{
						// if only one file selected, let it be handled by filesystem sideclient
						// works around bug r118884
						try
						{
							if (MenuState._selection.SelectedFiles[0].IsPinned)
							{
								return false; 
							}
						}
						catch (Exception e)
						{
							System.Windows.Forms.MessageBox.Show("Wasn't able to determine count of selected files", "Internal Error");
							return false;
						}
					}
					try
					{
						item = MenuState._selection.SelectedFiles[i];
						// A file already checked out here cannot be checked out again. Check In
						// and Undo Check Out are enabled right away.
						if (instance.IsCheckedOutByMeOnThisMachine(item))
						{
							if (cmd == VaultGUIClientCommand.CheckOut)
							{
								allowCheckOutRet = false;
							}
							else if (cmd == VaultGUIClientCommand.CheckInRepositoryExplorer ||
								cmd == VaultGUIClientCommand.UndoCheckOut)
							{
								// should be able to at least try to checkin or undo checkout this file
								// we don't need to test whether it's pinned or not because
								// exclusive checkout will be taken care of in FileInfoExclusive and
								// we know it's checked-in here with this given client
								return true;
							}
							continue;
						}
						else
						{
							// undocheckout: find some single item that's checked out somewhere
							// even if we don't have local path for it
							if (cmd == VaultGUIClientCommand.UndoCheckOut
								&& instance.IsCheckedOutByMeOnAnyMachine(item, true))
							{
								return true;
							}
						}

						// Pinned files block every command. For Check Out, one unpinned file that
						// is not checked out is enough to enable it.
						if (item.IsPinned)
						{
							allowCheckOutRet = false;
							allowCheckInRet = false;
						}
						else
						{
							if (cmd == VaultGUIClientCommand.CheckOut)
							{
								return true;
							}
							else if (cmd == VaultGUIClientCommand.CheckInRepositoryExplorer ||
									cmd == VaultGUIClientCommand.UndoCheckOut)
							{
								//undo or checkin does not make sense on folders not owned
								allowCheckInRet = false;
							}
						}
					}
					catch{}
				}

				// Edit reaches neither return and falls through to the final true.
				if (cmd == VaultGUIClientCommand.CheckOut)
				{
					return allowCheckOutRet;
				}
				else if (cmd == VaultGUIClientCommand.CheckInRepositoryExplorer ||
						cmd == VaultGUIClientCommand.UndoCheckOut)
				{
					return allowCheckInRet;
				}
			}
			else if(cmd == VaultGUIClientCommand.Diff)
			{
				// Diff is disabled for a file that is New in its working folder, or when there is
				// no working folder, since there is nothing to compare against.
				if(!instance.HasActiveRepository || MenuState._selection == null)
				{
					return false;
				}
				try
				{
					VaultClientFile file = MenuState._selection.SelectedFiles[0];
					WorkingFolder folder = MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder);
					if(file == null || folder == null || folder.GetStatus(file) == WorkingFolderFileStatus.New)
					{
						return false;
					}
				}
				catch
				{
					// An empty selection makes the index throw, which lands here and disables
					// Diff.
					return false;
				}
			}
			else if (cmd == VaultGUIClientCommand.DetectFiles)
			{
				if (!instance.HasActiveRepository || MenuState._selection == null || MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder)== null)
				{
					return false;
				}
			}
			else if(cmd == VaultGUIClientCommand.Pin)
			{
				if (MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				else
				{
					// An empty selection starts false. The loop stops at the first file that is
					// not pinnable.
					bool ret = MenuState._selection.SelectedFiles.Length > 0;
					string localpath = null;
					long changeset_id = 0;
					foreach(VaultClientFile f in MenuState._selection.SelectedFiles)
					{
						localpath = null;
						changeset_id = 0;
						ret &= f.IsPinnable(ref localpath, ref changeset_id);
						if (!ret)
						{
							break;
						}
					}
					return ret;
				}
			}
			else if(cmd == VaultGUIClientCommand.UnPin)
			{
				if (MenuState._gci.ClientInstance.HasActiveRepository == false)
				{
					return false;
				}
				else
				{
					bool ret = MenuState._selection.SelectedFiles.Length > 0;
					string localpath = null;
					long changeset_id = 0;
					foreach(VaultClientFile f in MenuState._selection.SelectedFiles)
					{
						localpath = null;
						changeset_id = 0;
						// UnPin also needs the parent of the file to be pinnable.
						ret &= f.IsPinned && f.Parent.IsPinnable(ref localpath, ref changeset_id);
						if (!ret)
						{
							break;
						}
					}
					return ret;
				}
			} 
			else if (cmd == VaultGUIClientCommand.ResolveMergeStatus)
			{
				bool ret = false;
				if(!instance.HasActiveRepository || MenuState._selection.SelectedFiles.Length == 0)
				{
					return ret;
				}
                try
                {
                    WorkingFolder folder = MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder);
                    if (folder != null)
                    {
                        // With one file, that file must need a merge (Conflict or
                        // NotLatestChanged) or wait for its merge to be resolved (Merged).
                        // With several, one such file is enough.
                        if (MenuState._selection.SelectedFiles.Length == 1)
                        {
                            VaultClientFile item = MenuState._selection.SelectedFiles[0];
                            WorkingFolderFileStatus status = folder.GetStatus(item);
                            ret = (status == WorkingFolderFileStatus.Conflict || status == WorkingFolderFileStatus.NotLatestChanged || status == WorkingFolderFileStatus.Merged);
                        }
                        else
                        {
                            foreach (VaultClientFile item in MenuState._selection.SelectedFiles)
                            {
                                WorkingFolderFileStatus status = folder.GetStatus(item);
                                if (status == WorkingFolderFileStatus.Conflict || status == WorkingFolderFileStatus.NotLatestChanged || status == WorkingFolderFileStatus.Merged)
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }
				// Any failure while reading status leaves this false.
				return ret;
			}
			// We must use this very long test since the third condition is against tooltip and itemattribute building
			// can take way to long to determine file state when creating ToolTips etc.
			else if(cmd == VaultGUIClientCommand.Merge)
			{
				if(!instance.HasActiveRepository || MenuState._selection.SelectedFiles.Length != 1)
				{
					return false;
				}
				try
				{					
					// The status starts as Pinned so that a missing working folder yields false.
					WorkingFolderFileStatus status = WorkingFolderFileStatus.Pinned;
					//Check the Create Working folder to see that it is not null.
					WorkingFolder folder = MenuState._gci.CreateWorkingFolder(MenuState._selection.SelectedFolder);
					if (folder != null)
					{
						VaultClientFile item = MenuState._selection.SelectedFiles[0];
						status = folder.GetStatus(item);
					}
					return status == WorkingFolderFileStatus.Conflict || status == WorkingFolderFileStatus.NotLatestChanged || status == WorkingFolderFileStatus.Merged;
				}
				catch(Exception e)
				{
					return false;
				}
			} 
			else if(cmd == VaultGUIClientCommand.CreateFolder ||
				cmd == VaultGUIClientCommand.AddFiles ||
				cmd == VaultGUIClientCommand.SetWorkingFolder)
			{
				return instance.HasActiveRepository;
			}
			else if(cmd == VaultGUIClientCommand.LineHistory)
			{
				// Assumes at least one file is selected. An empty selection would throw on the
				// index.
				return instance.TreeCache.IsMergeable(MenuState._selection.SelectedFiles[0]);
			}
			else if(cmd == VaultGUIClientCommand.FindInFiles)
			{
				return instance.HasActiveRepository &&
					MenuState._selection != null &&
					MenuState._selection.SelectedFiles != null &&
					MenuState._selection.SelectedFiles.Length > 0;
			}
			// Commands without a rule of their own are enabled.
			return true;
		}

		public SelectionStateTypeFile()
		{
			// All states added in descending order, add more as conditions get more specific
			_states.Add(RepositoryExplorer.SelectionStateType.File);
			// Every command is accepted and visible for file selections except the two commit
			// commands.
			Array all = Enum.GetValues(typeof(VaultGUIClientCommand));
			foreach(VaultGUIClientCommand cmd in all)
			{
				if(cmd != VaultGUIClientCommand.CommitAll &&
					cmd != VaultGUIClientCommand.CommitChangeSetItemSet)
				{
					_myAcceptableCommands.Add(cmd);
				}				
				if(cmd != VaultGUIClientCommand.CommitAll &&
					cmd != VaultGUIClientCommand.CommitChangeSetItemSet)
				{
					_myVisibleCommands.Add(cmd);
				}				
			}
		}
	}
}
