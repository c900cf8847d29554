/*
 * Hosts the Vault changeset list inside Visual Studio and adapts its commands to the open solution
 * and its Solution Explorer nodes. ExecuteCommand sorts each command into one of three groups:
 * browse-only, save-first, or save-first with the GUI busy state. DoExecuteCommand then either
 * passes the command to the base view or handles it here with solution-aware commit, shelve and
 * undo routines. Undo takes two passes. UndoPreCheck checks that every dependent parent/child file
 * pair is undone together and builds a child-to-parent map. UndoChangeSetItems uses that map to
 * order rename undos while it renames and re-parents project nodes. Busy-state events from the
 * package singleton disable the view and replay any deferred refresh once the package is idle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;

using VaultClientPresentationLib;
using VaultClientOperationsLib;
using VaultLib;



namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Changeset view whose contents are limited to the solution-specific changeset and whose
	/// commands keep project hierarchies, glyphs and bindings in step with Vault.
	/// </summary>
	internal class VsipClientChangeSetView : ChangeSetView
	{
		/// <summary>
		/// Subscribes to the package-wide busy event so the view locks itself while another
		/// operation is running; the handler checks IsDisposed because events can arrive after the
		/// control is gone.
		/// </summary>
		public VsipClientChangeSetView( GUIClientInstance gci )
			: base( gci )
		{
			VaultVsipClient.Instance.VsipBusyStateChangedEvent += new VaultVsipClient.VsipBusyStateChangedEventDelegate( VsipBusyStateChanged );
		}

		/// <summary>
		/// Mirrors the package busy state onto this control and runs refreshes that were deferred
		/// while busy.
		/// </summary>
		private void VsipBusyStateChanged( bool busy )
		{
			// Setting Cursor or Enabled on a disposed control is skipped entirely.
			if( IsDisposed )
				return;

			if( busy )
			{
				this.Cursor = Cursors.WaitCursor;
				sortedListView.Cursor = Cursors.WaitCursor;
				this.Enabled = false;
			}
			else
			{
				this.Cursor = Cursors.Default;
				sortedListView.Cursor = Cursors.Default;
				this.Enabled = true;

				// When both flags are set, Refresh runs first, then RescanAndRefresh runs as well
				// and clears both flags, so a rescan always leaves no plain refresh pending.
				if( _refreshRequired )
				{
					Refresh();
					_refreshRequired = false;
				}
				if( _rescanAndRefreshRequired )
				{
					RescanAndRefresh();
					_rescanAndRefreshRequired = false;
					_refreshRequired = false;
				}
			}
		}

		/// <summary>
		/// Silently drops the command while the package is busy; otherwise it classifies the
		/// command, saves if needed, runs it, and reports failures through the GUI client instance.
		/// </summary>
		protected override void ExecuteCommand( ChangeSetViewCommand c )
		{
			// Check to see if busy
			if( VaultVsipClient.Instance.Busy )
				return;

			bool guiBusyRequired;
			bool commitRequired;

			// Every command handled by this view must appear in one of these groups; any other
			// value falls to the default case and throws, so a new command needs a case here.
			switch( c )
			{

				// Browsing, viewing history and closing only read state, so they neither save
				// documents nor mark the GUI busy.
				case ChangeSetViewCommand.BrowseVisibleChangeSetItems:
				case ChangeSetViewCommand.ViewChangeSetItems:
				case ChangeSetViewCommand.BrowseSelectedChangeSetItems:
				case ChangeSetViewCommand.BrowseSelectedChangeSetItemsPrevious:
				case ChangeSetViewCommand.CloseChangeSet:
				case ChangeSetViewCommand.HistorySelectedChangeSetItems:
					{
						guiBusyRequired = false;
						commitRequired = false;
						break;
					}

				// These commands commit, get, shelve or update files on disk, so unsaved editor
				// changes are written first.
				case ChangeSetViewCommand.CheckinCommit:
				case ChangeSetViewCommand.CheckinCommitAll:
				case ChangeSetViewCommand.GetSelectedAskOptions:
				case ChangeSetViewCommand.GetAllAskOptions:
				case ChangeSetViewCommand.Shelve:
				case ChangeSetViewCommand.ShelveSelected:
				case ChangeSetViewCommand.UpdateSolution:
					{
						guiBusyRequired = false;
						commitRequired = true;
						break;
					}

				// Undo and GetAll also hold the GUI busy state for their whole run.
				case ChangeSetViewCommand.UndoCheckInSelectedItems:
				case ChangeSetViewCommand.GetAll:
					{
						guiBusyRequired = true;
						commitRequired = true;
						break;
					}

				default:
					{
						throw new ArgumentOutOfRangeException( "c" );
					}
			}

			// If the silent save fails, the command is abandoned before anything runs and no busy
			// state is set.
			if( commitRequired )
			{
				if( !Solution.SilentSaveChanges() )
					return;
			}

			// Wrap commands in try/finally blocks to ensure that refresh gets called.
			// Only refresh on a limited set of commands, to minimize unnecessary server chatter.
			try
			{
				if( guiBusyRequired )
					VaultVsipClient.Instance.GuiSetBusy();

				DoExecuteCommand( c );
			}
			catch( Exception x )
			{
				// With no GUI client instance there is nowhere to show the error, so the exception
				// propagates to the caller instead.
				if( Vault.Instance.GCI != null )
					Vault.Instance.GCI.ShowCommandException( x, VaultVsipClient.GetCurrentParentWindow() );
				else
					throw;
			}
			finally
			{
				// Matches the GuiSetBusy call above, and runs even when the command threw.
				if( guiBusyRequired )
					VaultVsipClient.Instance.GuiSetUnBusy();

				// After an undo, listeners are told the changeset changed whether or not the undo
				// succeeded, but only while still connected to the server.
				if( Vault.Instance.IsConnectedToServer )
				{
					if( c == ChangeSetViewCommand.UndoCheckInSelectedItems )
					{
						Vault.Instance.CI.NotifyChangeSetItemsChanged();
					}
				}
			}
		}

		/// <summary>
		/// Carries out the command after ExecuteCommand has saved and set busy state; only the undo
		/// case uses the selected items collected first.
		/// </summary>
		private void DoExecuteCommand( ChangeSetViewCommand c )
		{
			// Unwraps each selected row's Tag into its underlying ChangeSetItem, keeping the
			// list-view selection order.
			ArrayList selectedItems = new ArrayList( this.sortedListView.SelectedItems.Count );
			foreach( ListViewItem lvi in sortedListView.SelectedItems )
			{
				ChangeSetViewItem csvi = (ChangeSetViewItem) lvi.Tag;
				selectedItems.Add( csvi.ChangeSetItem );
			}

			switch( c )
			{
				case ChangeSetViewCommand.UndoCheckInSelectedItems:
					HybridDictionary parentChildFiles;
					// The undo runs only if the pre-check accepts the selection; the pre-check
					// shows its own warning when it refuses.
					if( UndoPreCheck( selectedItems, out parentChildFiles ) )
						UndoChangeSetItems( selectedItems, parentChildFiles );
					break;

				case ChangeSetViewCommand.CheckinCommit:
					Commit( false );
					break;

				case ChangeSetViewCommand.CheckinCommitAll:
					Commit( true );
					break;

				// These run the base implementation, then redraw every solution node so
				// source-control glyphs match the new state.
				case ChangeSetViewCommand.GetAllAskOptions:
				case ChangeSetViewCommand.CloseChangeSet:
					base.ExecuteCommand( c );
					SolutionNodeManager.RefreshAllNodes();
					break;

				case ChangeSetViewCommand.UpdateSolution:
					// We need to flag all documents as being different than the versions we have on disk so Vault can get a consistent set
					FileChangeManager.Instance.AddAllRunningDocuments( true );
					// Clearing in finally keeps the flagged documents from carrying over into
					// later commands even if the update throws; the refreshes below run only on
					// success.
					try
					{
						base.ExecuteCommand( c );
					}
					finally
					{
						FileChangeManager.Instance.Clear();
					}
					Vault.Instance.GCI.Refresh();
					SolutionNodeManager.RefreshAllNodes();
					break;

				case ChangeSetViewCommand.Shelve:
					Shelve( false );
					break;

				case ChangeSetViewCommand.ShelveSelected:
					Shelve( true );
					break;

				// Any remaining command, including GetAll and the browse commands, uses the base
				// view's behaviour unchanged.
				default:
					base.ExecuteCommand( c );
					break;
			}
		}

		/// <summary>
		///  Returns False if undo is not allowed.
		///  If true, also returns a list of pairs of parent-child files that were involved in
		///  moves that we're going to undo -- this is needed to determine whether it's OK to
		///  move a file ahead of its parent file.
		/// </summary>
		private bool UndoPreCheck( ArrayList changes, out HybridDictionary parentChildFiles )
		{
			// Selections in Solution Explorer for every file whose move or rename is being undone;
			// a selection appears once even if several changes point to it.
			List<VSITEMSELECTION> itemsToFailOn = new List<VSITEMSELECTION>();
			// Both dictionaries use case-insensitive keys. In allReverts a disk path maps to false
			// until some selection accounts for it, then to true.
			parentChildFiles = new HybridDictionary( true );
			HybridDictionary allReverts = new HybridDictionary( true );

			// Only moves and renames matter here; other change types cannot break parent/child
			// file nesting.
			foreach( ChangeSetItem cSI in changes )
			{
				if( cSI is ChangeSetItemNamespaceChange )
				{
					ChangeSetItemNamespaceChange cSINSC = (ChangeSetItemNamespaceChange) cSI;
					string leftRespath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( cSINSC.SourceReposPath );
					string rightRespath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( cSINSC.DestReposPath );

					if( !Misc.stringIsBlank( leftRespath ) )
					{
						//Conditional Compilation (Symbols) always adds a new file reference at the end of the project 
						//for the source/destination file irrespective of where the current tree node reference is (e.g. moved to another folder).
						// So we need look on the Destination file reference's location.
						VaultClientTreeObject obj = null;
						obj = Vault.Instance.CI.Repository.Root.FindTreeObjectRecursive( cSINSC.DestReposPath );

						// The object is looked up at its destination path. A missing object is
						// tolerated only when the change has a namespace conflict; otherwise the
						// assert fires and processing continues.
						if( ( obj != null || !cSINSC.HasNamespaceConflict ) )
						{
							VsipUtility.Assert( obj != null, "Couldn't find object whose move/rename is being undone: " + cSINSC.DestReposPath );

							if( obj is VaultClientFile )
							{
								// A moved or renamed file starts as unaccounted-for and must be
								// marked true by the second pass.
								if( !allReverts.Contains( rightRespath ) )
									allReverts.Add( rightRespath, false );

								// The solution file maps to the solution node, a project file to
								// its project's root node, and any other file to its file node
								// inside each project that contains it.
								List<ControlledSolutionOrProject> containingProjects = ControlledProject.Manager.GetControlledProjectsContainingFile( rightRespath );
								foreach( ControlledSolutionOrProject cSLN in containingProjects )
								{
									VSITEMSELECTION selection;
									if( Solution.IsSolutionHierarchy( cSLN.Hierarchy ) )
									{
										selection = cSLN.Node;
									}
									else
									{
										Project p = new Project( cSLN.Hierarchy );

										if( FilePathUtil.AreEqual( p.FilePath, rightRespath ) )
										{
											selection = p.Node;
										}
										else
										{
											selection = p.GetFileNode( rightRespath );
										}
									}

									// An itemid of 0 means the file has no node in that project,
									// so it cannot take part in the dependency check.
									if( selection.itemid != 0 && !itemsToFailOn.Contains( selection ) )
										itemsToFailOn.Add( selection );
								}
							}
						}
					}
				}
			}

			// Second pass: each selection marks its own path as accounted for, and any parent or
			// child node of it must also be in the undo set.
			foreach( VSITEMSELECTION cSIout in itemsToFailOn )
			{
				// Root selections are the solution or project files themselves, which have no
				// nesting to check.
				if( cSIout.itemid == VSConstants.VSITEMID_ROOT )
				{
					if( Solution.IsSolutionHierarchy( cSIout.pHier ) )
						allReverts[Solution.Instance.FilePath] = true;
					else
					{
						Project selectedProj = new Project( cSIout.pHier );
						allReverts[selectedProj.FilePath] = true;
					}
				}
				else
				{
					Project p = new Project( cSIout.pHier );

					string path = p.GetNodeFile( cSIout.itemid );
					string filename = Path.GetFileName( path );
					// A parent node's child files must all be in the undo. For example, undoing a
					// rename of Form1.cs alone, while Form1.Designer.cs is nested under it, finds
					// the designer file missing from allReverts, so the warning is shown and the
					// undo is refused.
					if( !String.IsNullOrEmpty( path ) &&
						cSIout.itemid != VSConstants.VSITEMID_ROOT && p.NodeIsParent( cSIout.itemid, out List<uint> childNodes ) )
					{
						// this node is a parent
						foreach( uint childSI in childNodes )
						{
							IList<string> childFiles = p.GetFiles( childSI, false );

							foreach( string childFile in childFiles )
							{
								if( !allReverts.Contains( childFile ) )
								{
									VsShellUtilities.ShowMessageBox( VaultVsipClient.Instance, filename + " depends on " + Path.GetFileName( childFile ) + ".\n\nUndo their moves/renames together.", null, OLEMSGICON.OLEMSGICON_WARNING, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST );
									return false;
								}
								else
								{
									allReverts[childFile] = true;

									// Records child path to parent path for UndoChangeSetItems,
									// skipping a node that lists its own file among its children.
									if( !FilePathUtil.AreEqual( path, childFile ) && !parentChildFiles.Contains( childFile ) )
										parentChildFiles.Add( childFile, path );
								}
							}
						}
					}
					// A nested file's parent node must also be among the selections;
					// VSITEMSELECTION is a struct, so Contains compares its hierarchy and item id
					// by value.
					if( p.FileNodeIsChild( cSIout.itemid, out uint parentSI ) && parentSI != VSConstants.VSITEMID_ROOT )
					{
						VSITEMSELECTION parentSel = new VSITEMSELECTION();
						parentSel.pHier = p.Hierarchy;
						parentSel.itemid = parentSI;
						string parentPath = p.GetNodeFile( parentSel.itemid );

						if( !String.IsNullOrEmpty( parentPath ) )
						{
							string parentFilename = Path.GetFileName( parentPath );
							if( !itemsToFailOn.Contains( parentSel ) )
							{
								VsShellUtilities.ShowMessageBox( VaultVsipClient.Instance, filename + " depends on " + parentFilename + ".\n\nUndo their moves/renames together.", null, OLEMSGICON.OLEMSGICON_WARNING, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST );
								return false;
							}
							else
							{
								allReverts[parentPath] = true;

								if( !FilePathUtil.AreEqual( path, parentPath ) && !parentChildFiles.Contains( path ) )
									parentChildFiles.Add( path, parentPath );
							}
						}
						else
						{
							// A parent node with no file behind it imposes no pairing, so the file
							// counts as accounted for on its own.
							allReverts[path] = true;
						}
					}
					else
					{
						allReverts[path] = true;
					}
				}
			}

			// An entry still false is a file from the first pass that no selection marked, such as
			// one with no node in any project; its presence blocks the whole undo.
			foreach( DictionaryEntry f in allReverts )
			{
				if( !(bool) f.Value )
				{
					VsShellUtilities.ShowMessageBox( VaultVsipClient.Instance, Path.GetFileName( (string) f.Key ) + " has a parent file.\n\nUndo their moves/renames together.", null, OLEMSGICON.OLEMSGICON_WARNING, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST );
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Shows the check-in dialog for the selected rows or for everything, and refreshes glyphs
		/// of the affected files only if the dialog reports a check-in.
		/// </summary>
		private void Commit( bool selectedOnly )
		{
			bool checkedIn;
			List<string> filesToRefresh = new List<string>();

			if( selectedOnly )
			{
				// The local state is refreshed before the selected items are read and handed to
				// the dialog.
				Vault.Instance.CI.LocalRefresh();
				ChangeSetItemColl selectedChanges = new ChangeSetItemColl();
                foreach( ListViewItem lvi in sortedListView.Items )
				{
					if( lvi.Selected )
					{
						ChangeSetItem csi = ( (ChangeSetViewItem)lvi.Tag ).ChangeSetItem;
						selectedChanges.Add( csi );
						string fileName = Vault.GetFileName( csi );
						if( !string.IsNullOrEmpty( fileName ) )
							filesToRefresh.Add( fileName );
					}
				}
				// An empty selection returns before any dialog is shown.
				if( selectedChanges.Count > 0 )
				{
					checkedIn = Vault.Instance.ShowCheckinCommitDialog( selectedChanges );
				}
				else
				{
					return;
				}
			}
			else
			{
				// The whole list is walked only to learn which files need glyph updates; the
				// dialog itself is opened with no explicit items.
				foreach( ListViewItem lvi in sortedListView.Items )
				{
					ChangeSetItem csi = ( (ChangeSetViewItem)lvi.Tag ).ChangeSetItem;
					string fileName = Vault.GetFileName( csi );
					if( !string.IsNullOrEmpty( fileName ) )
						filesToRefresh.Add( fileName );
				}
				checkedIn = Vault.Instance.ShowCheckinCommitDialog();
            }
            
            if (checkedIn)
				SolutionNodeManager.RefreshFileGlyphs( filesToRefresh );
		}

		/// <summary>
		/// Shelves the selected rows, or the solution's whole changeset, together with which
		/// documents are open and where their carets are.
		/// </summary>
		private void Shelve( bool selectedOnly )
		{
			ChangeSetItemColl selectedChanges;
			if( selectedOnly )
			{
				selectedChanges = new ChangeSetItemColl();
				foreach( ListViewItem lvi in sortedListView.Items )
				{
					if( lvi.Selected )
					{
						selectedChanges.Add( ( (ChangeSetViewItem)lvi.Tag ).ChangeSetItem );
					}
				}
			}
			else
			{
				// When not limited to the selection, the source is the solution-specific
				// changeset, not the rows currently shown.
				selectedChanges = Vault.Instance.GetSolutionSpecificInternalChangeSet();
			}

			// Returns when there is nothing to shelve, before any running documents are flagged.
			if( selectedChanges.Count <= 0 )
				return;

			//  Build the changeset view item graph.
			//  "Shelve" doesn't always have the ability
			//  to talk to the ChangeSetView class directly, so we
			//  need to collect up the dregs in a ChangeSetViewItemColl
			//  which can be passed as a form of argument passing
			ChangeSetViewItem[] items = new ChangeSetViewItem[selectedChanges.Count];

			for( int i = 0; i < selectedChanges.Count; i++ )
			{
				items[i] = new ChangeSetViewItem( selectedChanges[i] );
			}

			// Flags every running document as differing from disk, as the update command does. It
			// is cleared in the finally block so the flags never outlive this shelve.
			FileChangeManager.Instance.AddAllRunningDocuments( true );

			try
			{
				List<ShelvesetItemIDEInfo> idedocs = new List<ShelvesetItemIDEInfo>();

				// We need to record which documents are open, and which ones have caret and topview positions, so we can restore the UI when we unshelve.
				foreach( EnvDTE.Document doc in VsipUtility.RunningDocuments )
				{
					// Only documents that exist on disk and have at least one open window are
					// recorded.
					if( File.Exists( doc.FullName ) && doc.Windows != null && doc.Windows.Count > 0 )
					{
						int lineNumber;

						if( doc.Selection is EnvDTE.TextSelection )
						{
							lineNumber = ( (EnvDTE.TextSelection) doc.Selection ).ActivePoint.Line;
						}
						else
						{
							// we can't record the caret position for whatever reason.
							lineNumber = -1;
						}

						idedocs.Add( new ShelvesetItemIDEInfo( doc.FullName, lineNumber ) );
					}
				}

				// With a controlling thread, the shelve is handed to it as a new Shelve command
				// with its own command ID; otherwise the GUI client shelves directly.
				if( _gci.HasControllingThread )
				{
					// we're a Tuscany controlled GCI
					_gci.ControllingThread.BeginCommand( new GUIClientThreadCommand( _gci.ControllingThread.MakeNewCommandID(), GUIClientThreadCommandType.Shelve, false, new ShelveCommand( items, idedocs.ToArray() ) ) );
				}
				else
				{
					_gci.ShelveChangeSetView( items, idedocs.ToArray() );
				}
			}
			finally
			{
				FileChangeManager.Instance.Clear();
			}

			// These refreshes are skipped if shelving threw, because the exception leaves the
			// method after the finally block.
			Vault.Instance.GCI.Refresh();
			SolutionNodeManager.RefreshAllNodes();
		}

		/// <summary>
		/// Gives the base view an empty collection when there is no solution, no Vault instance, or
		/// no repository login, so those states display no rows.
		/// </summary>
		protected override ChangeSetItemColl GetApplicableChangeSetItemsForRefresh()
		{
			if( !Solution.Instance.Exists || Vault.Instance == null || !Vault.Instance.IsLoggedIntoRepository )
			{
				return new ChangeSetItemColl();
			}
			else
			{
				return Vault.Instance.GetSolutionSpecificInternalChangeSet();
			}
		}

		/// <summary>
		///  Documents changes are sorted to prevent parent/child issues.
		///  "parentChildFiles" contains a mapping from child to parent.
		/// </summary>
		private void UndoChangeSetItems( ArrayList changeSetItems, HybridDictionary parentChildFiles )
		{
			// Sorting first puts every rename ahead of every move; see VisualStudioCSISorter.
			changeSetItems.Sort( new VisualStudioCSISorter() );

			Logger.Log.WriteLine( "VSIP IDE", "Changeset items sorted for undo from Visual Studio:" );
			Logger.Log.Indent();
			foreach( ChangeSetItem cSI in changeSetItems )
			{
				Logger.Log.WriteLine( "VSIP IDE", cSI.ToString() );
			}
			Logger.Log.Unindent();

			bool undoIt = true;

			ArrayList undos = new ArrayList();
			List<ChangeSetItem> allChanges = new List<ChangeSetItem>();
			List<string> documentsToRefreshGlyphs = new List<string>();
			List<VSITEMSELECTION> projectsToRefreshGlyphs = new List<VSITEMSELECTION>();

			List<string> revertDiskPaths = new List<string>();
			List<VaultClientFile> dirtyFilesToUndo = new List<VaultClientFile>();
			// Splits the changes into checkouts to undo and namespace or other changes to undo.
			// Modified and unmodified files are also queued for glyph refresh, change tracking and
			// possible project reload.
			foreach( ChangeSetItem change in changeSetItems )
			{
				// Null entries are skipped.
				if( change == null )
					continue;

				string f = Vault.GetFileName( change );
				VaultClientFile file = null;

				if( change.Type == ChangeSetItemType.Modified )
				{
					file = Vault.Instance.CI.TreeCache.Repository.Root.FindFileRecursive( ( (ChangeSetItem_Modified)change ).RepositoryPath );
					documentsToRefreshGlyphs.Add( f );
					FileChangeManager.Instance.Add( f );
					revertDiskPaths.Add( f );
				}
				else if( change.Type == ChangeSetItemType.Unmodified )
				{
					file = Vault.Instance.CI.TreeCache.Repository.Root.FindFileRecursive( ( (ChangeSetItem_Unmodified)change ).RepositoryPath );
					documentsToRefreshGlyphs.Add( f );
					FileChangeManager.Instance.Add( f );
					revertDiskPaths.Add( f );
				}
				else if( change.Type == ChangeSetItemType.CheckedOutMissing )
				{
					file = Vault.Instance.CI.TreeCache.Repository.Root.FindFileRecursive( ( (ChangeSetItem_CheckedOutMissing)change ).RepositoryPath );
					documentsToRefreshGlyphs.Add( f );
				}

				// A file checked out by this user on any machine goes only to the checkout undo. A
				// file found but not so checked out is undone as a change and listed for
				// confirmation. Anything without a tree file, such as a move, rename or add, is
				// undone as a change without confirmation.
				if( file != null )
				{
					WorkingFolder wf = Vault.Instance.CI.GetWorkingFolder( file.Parent );
					if( wf != null && wf.IsCheckedOutByMeOnAnyMachine( file ) )
					{
						dirtyFilesToUndo.Add( file );
					}
					else
					{
						allChanges.Add( change );
						undos.Add( change );
					}
				}
				else
				{
					allChanges.Add( change );
				}
			}

			// Stays Edit unless the checkout options dialog picks another mode; a non-Edit mode
			// later triggers the project reload.
			LocalCopyType mode = LocalCopyType.Edit;
			VaultClientFile[] dirtyFilesToUndoArray = null;
			int count = dirtyFilesToUndo.Count;
			if( count > 0 )
			{
				dirtyFilesToUndoArray = new VaultClientFile[count];
				dirtyFilesToUndo.CopyTo( dirtyFilesToUndoArray );
				// Cancelling the options dialog stops the whole undo, including the namespace
				// changes below.
				if( Vault.Instance.GCI.GetUndoCheckoutOptions( false, dirtyFilesToUndoArray, false, out mode ) != DialogResult.OK )
					undoIt = false;
			}

			// Changes with tree files that are not checked out by this user are confirmed in a
			// separate dialog; cancelling it also stops everything.
			if( undoIt && undos.Count > 0 )
			{
				FormConfirmChangesetUndoCheckout f = new FormConfirmChangesetUndoCheckout( undos );
				DialogResult result = Vault.Instance.GCI.ShowModalDialog( f, VaultVsipClient.GetCurrentParentWindow() );
				f.Dispose();
				if( result != DialogResult.OK )
					undoIt = false;
			}

			// undoIt takes the result of UndoCheckOut. If UndoCheckOut throws, undoIt keeps its
			// earlier true value, so the finally block still refreshes glyphs before the exception
			// propagates.
			if( undoIt && count > 0 )
			{
				try
				{
					undoIt = Vault.Instance.CI.UndoCheckOut( dirtyFilesToUndoArray, mode );
				}
				finally
				{
					if( undoIt )
					{
						SolutionNodeManager.RefreshFileGlyphs( documentsToRefreshGlyphs );
						documentsToRefreshGlyphs.Clear();
						FileChangeManager.Instance.Clear();
					}
				}
			}

			// Second phase: undo every remaining change, adjusting Solution Explorer nodes and
			// source-control bindings to match.
			if( undoIt )
			{
				List<ChangeSetItem_Move> fileMovesToReload = new List<ChangeSetItem_Move>();
				if( allChanges.Count > 0 )
				{
					// BeginChanges and EndChanges bracket all the undos, and EndChanges sits in
					// finally so the tree cache is closed even after an error.
					Vault.Instance.CI.TreeCache.ChangeSetItems_BeginChanges();
					try
					{
						List<ChangeSetItem_Rename> renames = new List<ChangeSetItem_Rename>();
						List<string> doneUndoRename = new List<string>();
						// Set when any controlled web site project is still pending add, which is
						// what lets a folder undo below remove that project's binding.
						bool newWebSiteFolder = false;
						foreach (ControlledProject cp in ControlledProject.Manager.ControlledProjects)
						{
							if (cp.Project.IsWebSiteProject && cp.IsPendingAdd)
							{
								newWebSiteFolder = true;
							}
						}

						foreach( ChangeSetItem change in allChanges )
						{
							switch( change.Type )
							{
								// After the folder creation is undone, each web site project whose
								// repository folder equals the folder is unbound and its binding
								// info saved.
								case ChangeSetItemType.CreateFolder:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									if( newWebSiteFolder )
									{
										ChangeSetItem_CreateFolder createdFolder = (ChangeSetItem_CreateFolder)change;
										foreach (ControlledProject cp in ControlledProject.Manager.ControlledProjects)
										{
											if (cp.Project.IsWebSiteProject && RepositoryPath.AreEqual(RepositoryPath.NormalizeFolder(cp.RepositoryFolderPath), RepositoryPath.NormalizeFolder(createdFolder.RepositoryPath)))
											{
												ControlledProject destroyed = cp;
												Project a = ControlledProject.Manager.Destroy( ref destroyed );
												a.SaveBindingInfo();
											}
										}
									}
										
									break;
								// Undoing an add also removes the source-control binding that the
								// added file carried. The solution file unbinds every project
								// keyed on that path, then the solution; any other file unbinds
								// its own project if one exists.
								case ChangeSetItemType.AddFile:
									{
										Vault.Instance.CI.InternalChangeSet_Undo( change );
										ChangeSetItem_AddFile addedItem = (ChangeSetItem_AddFile)change;
										documentsToRefreshGlyphs.Add( addedItem.DiskFile );
										if (ControlledSolution.Exists && FilePathUtil.AreEqual(addedItem.DiskFile, ControlledSolution.Solution.FilePath))
										{
											ControlledProject cp = ControlledProject.Manager.Get( addedItem.DiskFile );
											while( cp != null )
											{
												ControlledProject.Manager.Destroy( ref cp );
												cp = ControlledProject.Manager.Get( addedItem.DiskFile );
											}
											ControlledSolution.Destroy();
											Solution.Instance.SaveBindingInfo();
											projectsToRefreshGlyphs.Add(Solution.Instance.Node);
										}
										else
										{											
											ControlledProject p = ControlledProject.Manager.Get( addedItem.DiskFile );
											if( p != null )
											{
												Project a = ControlledProject.Manager.Destroy( ref p );
												a.SaveBindingInfo();
												projectsToRefreshGlyphs.Add(a.Node);
											}
										}

										break;
									}
								case ChangeSetItemType.DeleteFile:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									break;
								case ChangeSetItemType.DeleteFolder:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									break;
								case ChangeSetItemType.VRegister:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									break;
								case ChangeSetItemType.VUnregister:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									break;
								// Moves are undone in Vault now, but their nodes are moved back
								// only after this loop; see the note below.
								case ChangeSetItemType.Move:
									{
										ChangeSetItem_Move moved = (ChangeSetItem_Move)change;
										fileMovesToReload.Add( moved );
										Vault.Instance.CI.InternalChangeSet_Undo( change );
										break;
									}
								// A rename is undone in Vault only after its node in Solution
								// Explorer has been relabelled to the old name, or when it cannot
								// be relabelled at all.
								case ChangeSetItemType.Rename:
									{
										ChangeSetItem_Rename renamed = (ChangeSetItem_Rename)change;
										string oldRenameSourcePath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( renamed.SourceReposPath );
										string oldRenameDestPath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( renamed.DestReposPath );
										bool renameHandled = false;
										bool isFile = false;
										if( !Misc.stringIsBlank( oldRenameSourcePath ) )
										{
											// The file case notifies the provider for the renamed
											// path and for every child file of a parent node, then
											// sets the node's label back to the old name.
											if( File.Exists( oldRenameSourcePath ) )
											{
												isFile = true;
												List<ControlledSolutionOrProject> containingProjects = ControlledProject.Manager.GetControlledProjectsContainingFile( oldRenameDestPath );
												foreach (ControlledSolutionOrProject cSLN in containingProjects)
												{
													VSITEMSELECTION selection;
													if( Solution.IsSolutionHierarchy( cSLN.Hierarchy ) )
													{
														selection = cSLN.Node;
														SccProviderService.Instance.NotifyUndoRename( oldRenameDestPath );
													}
													else
													{
														Project p = new Project( cSLN.Hierarchy );

														if( FilePathUtil.AreEqual( oldRenameDestPath, p.FilePath ) )
														{
															selection = p.Node;
														}
														else
														{
															selection = p.GetFileNode( oldRenameDestPath );
														}

														SccProviderService.Instance.NotifyUndoRename( oldRenameDestPath );

														if( selection.itemid != VSConstants.VSITEMID_ROOT && p.NodeIsParent( selection.itemid, out List<uint> childNodes ) )
														{
															// this node is a parent
															foreach( uint childSI in childNodes )
															{
																IList<string> childFiles = p.GetFiles( childSI, false );
																foreach( string childFile in childFiles )
																{
																	SccProviderService.Instance.NotifyUndoRename( childFile );
																}
															}
														}
													}
													if( (object)selection.pHier != null )
													{
														// A read-only file keeps its timestamp. It is made
														// writable, its old write time restored at the old
														// path, and it is made read-only again.
														bool wasReadOnly = VsipUtility.IsFileReadOnly( oldRenameDestPath );
														DateTime oldFileTime = DateTime.MinValue;
														if( wasReadOnly )
															oldFileTime = File.GetLastWriteTime( oldRenameDestPath );

														string fileLeaf;
														// Root nodes are projects, whose labels carry no
														// file extension, so the old name is stripped of it.
														if( selection.itemid == VSConstants.VSITEMID_ROOT )
															fileLeaf = Path.GetFileNameWithoutExtension( oldRenameSourcePath );
														else
															fileLeaf = oldRenameSourcePath;

														ErrorHandler.ThrowOnFailure( selection.pHier.SetProperty( selection.itemid, (int)__VSHPROPID.VSHPROPID_EditLabel, Path.GetFileName( fileLeaf ) ) );
														if (FilePathUtil.AreEqual(oldRenameDestPath, Solution.Instance.FilePath))
															Solution.Instance.InvalidateFilePath();
														
														// Stored lower-cased so a later child rename can
														// find its parent with a case-insensitive match.
														doneUndoRename.Add( oldRenameDestPath.ToLower() );
														renameHandled = true;
														if( wasReadOnly )
														{
															VsipUtility.MakeFileWritable( oldRenameSourcePath );
															File.SetLastWriteTime( oldRenameSourcePath, oldFileTime );
															VsipUtility.MakeFileReadOnly( oldRenameSourcePath );
														}
													}
												}
											}
											else if( Directory.Exists( oldRenameSourcePath ) )
											{
												foreach( ControlledProject prj in ControlledProject.Manager.ControlledProjects )
												{
													VSITEMSELECTION selection = prj.Project.GetFolderNode( oldRenameDestPath );
													if( (object)selection.pHier != null )
													{
														SccProviderService.Instance.NotifyUndoRename( oldRenameDestPath );
														ErrorHandler.ThrowOnFailure( selection.pHier.SetProperty( selection.itemid, (int)__VSHPROPID.VSHPROPID_EditLabel, Path.GetFileName( FilePathUtil.NormalizeFolderLeaveCase( oldRenameSourcePath ) ) ) );
														renameHandled = true;
													}
												}	
											}
										}

										// A rename with a namespace conflict is undone in Vault
										// even if no node was relabelled.
										if( renamed.HasNamespaceConflict )
											renameHandled = true;

										// Once a parent file's rename is undone, any child renames
										// waiting on it, matched through parentChildFiles by their
										// destination path, are undone too and removed from the
										// waiting list.
										if( renameHandled )
										{
											Vault.Instance.CI.InternalChangeSet_Undo( change );
											if( isFile )
											{
												List<ChangeSetItem_Rename> toCheck = new List<ChangeSetItem_Rename>();
												foreach( DictionaryEntry e in parentChildFiles )
												{
													if( FilePathUtil.AreEqual( (string)e.Value, oldRenameDestPath ) )
													{
														foreach( ChangeSetItem_Rename possible in renames )
														{
															string destPathCheck = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( ( (ChangeSetItemNamespaceChange)possible ).DestReposPath );
															if( FilePathUtil.AreEqual( (string)e.Key, destPathCheck ) )
																toCheck.Add( possible );
														}
													}
												}
												foreach( ChangeSetItem_Rename possible in toCheck )
												{
													renames.Remove( possible );
													Vault.Instance.CI.InternalChangeSet_Undo( possible );
												}

											}
										}
										else if( parentChildFiles.Contains( oldRenameDestPath ) )
										{
											if( doneUndoRename.Contains( ( (string)parentChildFiles[oldRenameDestPath] ).ToLower() ) )
											{
												Vault.Instance.CI.InternalChangeSet_Undo( renamed );
											}
											else
											{
												renames.Add( renamed );
											}
										}
										else
										{
											Vault.Instance.CI.InternalChangeSet_Undo( renamed );
										}

										break;
									}
								default:
									Vault.Instance.CI.InternalChangeSet_Undo( change );
									break;
							}
						}
					}
					catch( Exception exception )
					{
						Logger.Log.WriteLine_Urgent( exception, "Trying to undo changes." );
						VsShellUtilities.ShowMessageBox( VaultVsipClient.Instance, "Unable to undo change.\n\n" + exception.Message, "Undo Pending Change Failed", OLEMSGICON.OLEMSGICON_CRITICAL, OLEMSGBUTTON.OLEMSGBUTTON_OK, OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST );
					}
					finally
					{
						Vault.Instance.CI.TreeCache.ChangeSetItems_EndChanges();
						// Documents/Solution
						SolutionNodeManager.RefreshFileGlyphs( documentsToRefreshGlyphs );
						SolutionNodeManager.RefreshNodesGlyphs(projectsToRefreshGlyphs);
					}
				}

				// A non-Edit checkout mode may have reverted file contents, so projects behind
				// those paths are reloaded.
				if( mode != LocalCopyType.Edit )
					FileChangeManager.ReloadProjects( revertDiskPaths );

				// HACK: We need to do this to keep the SCC API happy. We have to move the file in VS before we undo the checkout on the item, or 
				// VS will throw an error. VS doesn't seem to react well to this, though more investigation needs to be done, as glyph invalidation
				// code was already needed to fix the mis-reported glyph issues from rolling back resolve conflicts.
				foreach( ChangeSetItem_Move move in fileMovesToReload )
				{
					// Without the affected tree object there is no way to tell a file from a
					// folder, so that move is logged and skipped.
					if( move.AffectedTreeObject == null )
					{
						Logger.Log.WriteLine_Urgent( "Unable to undo {0} in solution explorer because AffectedTreeObject is null.", move );
						continue;
					}

					string oldDestPath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( move.DestReposPath );
					string oldSourcePath = Vault.Instance.CI.TreeCache.GetBestWorkingFolder( move.SourceReposPath );

					SccProviderService.Instance.NotifyUndoMove( oldDestPath, oldSourcePath );

					// A file node moves to the folder node of its old directory, or to the project
					// root when that folder has no node; the solution hierarchy is skipped.
					if( move.AffectedTreeObject is VaultClientFile )
					{
						List<ControlledSolutionOrProject> containingProjects = ControlledProject.Manager.GetControlledProjectsContainingFile( oldDestPath );
						foreach( ControlledSolutionOrProject cSLN in containingProjects )
						{
							if( !Solution.IsSolutionHierarchy( cSLN.Hierarchy ) )
							{
								Project p = new Project( cSLN.Hierarchy );

								VSITEMSELECTION selection = p.GetFileNode( oldDestPath );

								VSITEMSELECTION parent;
								if( selection.itemid != 0 )
								{
									parent = p.GetFolderNode( Path.GetDirectoryName( oldSourcePath ) );
									if( parent.itemid == 0 )
									{
										parent.pHier = p.Hierarchy;
										parent.itemid = VSConstants.VSITEMID_ROOT;
									}
									p.MoveFileNode( selection.itemid, parent.itemid, oldSourcePath );
								}
							}
						}
					}
					else
					{
						// A folder move is replayed in every controlled project that has a node
						// for the moved folder.
						foreach( ControlledProject cp in ControlledProject.Manager.ControlledProjects )
						{
							VSITEMSELECTION sel = cp.Project.GetFolderNode( oldDestPath );
							if( sel.itemid != 0 )
							{
								cp.Project.MoveFolderNode( sel.itemid, oldDestPath, oldSourcePath );
							}
						}
					}
				}
                // When the undo leaves nothing under source control, the solution is marked clean,
                // the working-folder tree is reset, and the session logs out.
                SccProviderService.Instance.AnyItemsUnderSourceControl(out int itemsUnderSCC);
				if( itemsUnderSCC == 0 )
				{
                    VaultVsipClient.Instance.SolutionSccDirty = false;
					VaultVsipClient.Instance.SlnWorkingFolderTreeReset();
					Vault.Instance.LogOut( false );
				}
			}
		}

		/// <summary>
		/// Comparer used to sort items before undo. It places renames ahead of moves and otherwise
		/// reverses the base repository-delta order by calling it with its arguments swapped.
		/// </summary>
		private class VisualStudioCSISorter : ChangeSetItem.RepositoryDeltaComparer, IComparer
		{
			public int Compare( object x, object y )
			{
				ChangeSetItem xCSI = (ChangeSetItem) x;
				ChangeSetItem yCSI = (ChangeSetItem) y;

				// Only a rename/move pair is decided here; two renames, two moves, or any other
				// pair falls through to the base comparer.
				if( ( xCSI is ChangeSetItem_Rename && yCSI is ChangeSetItem_Move ) )
				{
					return -1;
				}

				if( ( yCSI is ChangeSetItem_Rename && xCSI is ChangeSetItem_Move ) )
				{
					return 1;
				}

				return base.Compare( y, x );
			}
		}
	}
}
