using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using VaultClientOperationsLib;
using VaultClientPresentationLib;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Check-out command for the current selection, which can be the solution, projects or files;
	/// it checks out and then fetches the latest version of whatever succeeded.
	/// </summary>
	internal class VaultCommandCheckout : VaultCommandControlledAndOnline
	{
		public VaultCommandCheckout()
		{
		}

		public VaultCommandCheckout(SolutionNodeSelection selection)
			:
			base(selection)
		{
		}
		/// <summary>
		/// Returns the base status unless the base reports NINCHED, so the online, path and similar
		/// checks always come first.
		/// </summary>
		protected override OLECMDF IsAvailable
		{
			get
			{
				OLECMDF status = base.IsAvailable;

				// We rely on a lot of stuff in the base class, e.g. being online, valid paths, etc.
				if (status != OLECMDF.OLECMDF_NINCHED)
					return status;

				if (_selection.SolutionIsSelected)
				{
					if (Solution.Instance.IsLive && ControlledSolution.Exists && !ControlledSolution.Instance.IsPendingAdd)
						return OLECMDF.OLECMDF_ENABLED;
					else
						return OLECMDF.OLECMDF_SUPPORTED;
				}
				else
				{
					// If any write off a node that is a project, we're
					// available unless the project is zero-length i.e. ugly.
					foreach (VSITEMSELECTION sel in _selection.ExplicitNodeSelection)
					{
						// Only the first explicitly selected project root decides the status; any
						// later roots and the recursive file scan are skipped.
						if (sel.itemid == VSConstants.VSITEMID_ROOT)
						{
							Project project = new Project(sel.pHier);

							// Explicitly prohibit checking out of no project files
							if (!project.HasProjectFile)
								return OLECMDF.OLECMDF_SUPPORTED;
							string file = project.FilePath;

							// NOTE: Shouldn't happen, but explicitly prohibit
							// checking out of zero-length project names
							// See bug 4091 for more info.
							if (string.IsNullOrEmpty(project.FilePath))
								return OLECMDF.OLECMDF_SUPPORTED;

							if (ValidForFile(file) == true)
								return OLECMDF.OLECMDF_ENABLED;
							else
								return OLECMDF.OLECMDF_SUPPORTED;
						}
					}

					// If any of the files are files, we're available.
					foreach (string file in _selection.RecursiveControllableFileSelection)
					{
						// Enabled as soon as a single recursively selected file can be checked
						// out; an empty selection falls through to SUPPORTED.
						if (ValidForFile(file))
						{
						  return OLECMDF.OLECMDF_ENABLED;
						}
					}
					return OLECMDF.OLECMDF_SUPPORTED; // The null case, not available.
				}
			}
		}

		protected override void DoPerform()
		{
			VaultClientOperationsLib.ClientInstance ci = Vault.Instance.CI;
			
			// The dialog appears when the stored option asks for it or when Shift is held down, so
			// Shift forces it for a single run.
			bool changeCheckoutSetting = ci.UserOptions.GetBool("ShowCheckOutVsipFiles");
			bool haveToPrompt = changeCheckoutSetting || ShiftKeyIsDown();

			GetSelection();
			
			// Utility dictionary for later. Holds all
			// VaultClientFiles represented in the node selection.
			Dictionary<string, VaultClientFile> allFiles;
			// Keys ignore case, so the same path reached through two nodes is stored only once.
			allFiles = new Dictionary<string, VaultClientFile>(StringComparer.InvariantCultureIgnoreCase);

			// includes solutions
			ICollection<VSITEMSELECTION> projects = _selection.ExplicitNodeSelection;

			VaultClientFile clFile;
			// The recursive walk runs here, before the solution and project roots are removed, so
			// allFiles still holds the files under those roots for the dialog's list.
			foreach (string file in _selection.RecursiveControllableFileSelection)
			{
				if (allFiles.ContainsKey(file))
					continue;
				if (!ValidForFile(file, out clFile))
					continue;

				allFiles.Add(file, clFile);
			}

			// Files that we care about.
			Dictionary<string, VaultClientFile> iden = new Dictionary<string, VaultClientFile>(StringComparer.InvariantCultureIgnoreCase);

			List<VSITEMSELECTION> slnAndProjToBeRemoved = new List<VSITEMSELECTION>();

			foreach (VSITEMSELECTION sel in _selection.ExplicitNodeSelection)
			{
				if (sel.itemid != VSConstants.VSITEMID_ROOT)
					continue;

				//
				// Explicitly selected projects trump everything else, even
				// files that are selected below it because of recursive
				// selection.
				//
				// To this end, explicitly selected projects
				// should be removed from the ExplicitNodeSelection, so that
				// the logic to build allEligibleFiles below doesn't include
				// any of those files in the list.  This ensures that the user
				// isn't prompted about checkout'ing explicitly-selected
				// projects.
				//
				slnAndProjToBeRemoved.Add(sel);

				if (Solution.IsSolutionHierarchy(sel.pHier))
				{
					// The solution root stands for its own .sln file rather than for the files
					// inside it.
					if (ValidForFile(Solution.Instance.FilePath, out clFile))
						iden.Add(Solution.Instance.FilePath, clFile);
				}
				else
				{
					Project project = new Project(sel.pHier);
					// Projects without a project file add nothing here, but they are still removed
					// from the selection below.
					if (project.HasProjectFile && ValidForFile(project.FilePath, out clFile))
						iden.Add(project.FilePath, clFile);
				}
			}

			if (slnAndProjToBeRemoved.Count > 0)
			{
				foreach (VSITEMSELECTION item in slnAndProjToBeRemoved)
					_selection.ExplicitNodeSelection.Remove(item);

				// The cache is cleared so that the next RecursiveControllableFileSelection
				// reflects the shortened explicit selection.
				_selection.InvalidateCache();
			}

			// NOTE: We don't have to worry about duplicates here, as we're adding to
			// an explicitly non-duplicating collection.
			foreach (string file in _selection.RecursiveControllableFileSelection)
			{
				// After the removal, only files outside the explicitly selected roots are added
				// here, together with the solution and project files themselves.
				if (ValidForFile(file, out clFile) && !iden.ContainsKey(file))
					iden.Add(file, clFile);
			}

			//
			// Show an options dialog to the user, if necessary.  Determine what
			// user-option values to use, and use those values during the call
			// to CheckOut().
			//

			// Do we need to show a dlg, and are there any items to check out?
			if (haveToPrompt && allFiles.Count > 0)
			{
				// Show the options dialog to the user.
				FormCheckOut frm = new FormCheckOut(false, ToList(allFiles.Keys), iden.Keys);
				DialogResult dr = frm.ShowDialog(VaultVsipClient.GetCurrentParentWindow());
				// Cancel, or OK with nothing checked, exits silently.
				if (dr == DialogResult.OK)
				{
					IList<string> itemsToCheckOut = frm.GetCheckedFilePaths();

					// Make sure the user didn't just hit OK without selecting anything
					if (itemsToCheckOut.Count > 0)
					{
						// Now we need to determine if the user has changed the show-options-dlg setting.
						// We can only do this if the checkbox was shown.
						bool userHasChanged = frm.ShowCheckOutVsipFiles;
						// The setting is stored only when the checkbox was shown and its value
						// changed; a failed save still lets the check-out go ahead.
						if (frm.UserCanChangeShowCheckOutDlgOption && userHasChanged != changeCheckoutSetting)
						{
							// Need to save the setting.
							try
							{
								UserOptionsCollection keyValues = new UserOptionsCollection(new string[] { "ShowCheckOutVsipFiles" }, new string[] { userHasChanged.ToString() });
								ci.UserOptions.SaveOnlyTheseOptions(keyValues);
								ci.UserOptions.SetBool("ShowCheckOutVsipFiles", userHasChanged);
							}
							catch
							{
								// Can't save the setting so just ignore it.
							}
						} // has user changed a setting

						// Now call CheckOut().
						Dictionary<string, VaultClientFile> dic = new Dictionary<string, VaultClientFile>(itemsToCheckOut.Count);
						VaultClientFile clientFile;
						foreach (string path in itemsToCheckOut)
						{
							// A checked path that is missing from allFiles adds a null entry to
							// dic.
							allFiles.TryGetValue(path, out clientFile);
							dic.Add(path, clientFile);
						}
						CheckOut(
								dic,
								frm.PromptBeforeOverwrite,	// prompt on get latest
								frm.MergeType, 				// merge type
								frm.ExclusiveLocks, 	// exclusive locks on checkout
								frm.FileTimeType,			// file time type
								frm.CheckoutComment);		// checkout comment

						return;
					} // at least one item to be checked out?
				}
			}
			else
			{
				// Reaching this point with haveToPrompt true means allFiles was empty, so the
				// message below is shown.
				if (!haveToPrompt && iden.Count > 0)
				{
					bool exclusiveLocksRequired = false;
					if (ci != null && ci.TreeCache != null)
					{
						// When the repository requires exclusive locks, that overrides the user's
						// ExclusiveLocks option.
						exclusiveLocksRequired = ci.TreeCache.RepositoryOptions.ExclusiveLocksRequired;
					}
					CheckOut(
						iden, // files to check out
						ci.UserOptions.GetBool("PromptForOverwrite"), // prompt on get latest
						(MergeType)ci.UserOptions.GetInt("Merge"), // merge type
						exclusiveLocksRequired || ci.UserOptions.GetBool("ExclusiveLocks"), // exclusive locks on checkout
						(SetFileTimeType)ci.UserOptions.GetInt("FileTime"), // file time type
						null); // checkout comment
					return;
				}
				else
				{
					VsShellUtilities.ShowMessageBox((System.IServiceProvider)VaultVsipClient.Instance,
						"There are no files to check out.",
						VaultLib.Brander.ProductName,
						OLEMSGICON.OLEMSGICON_INFO,
						OLEMSGBUTTON.OLEMSGBUTTON_OK,
						OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
				}
			}
		}

		/// <summary>
		/// Checks out the files, updates the glyphs for the ones that succeeded, then fetches the
		/// latest version of only those files with the given merge, overwrite and file-time
		/// options.
		/// </summary>
		private static void CheckOut(Dictionary<string, VaultClientFile> filesToCheckOut,
			bool promptBeforeOverwrite,
			MergeType mergeType,
			bool exclusiveLocks,
			SetFileTimeType fileTimeType,
			string checkoutComment)
		{
			ClientInstance ci = Vault.Instance.CI;

			// Values and Keys are enumerated in the same order for an unmodified dictionary, so
			// cf[i] corresponds to localFilePaths[i].
			VaultClientFile[] cf = ToArray(filesToCheckOut.Values);

			string[] localFilePaths = ToArray(filesToCheckOut.Keys);

			List<VaultClientFile> listThatWereReallyCheckedOut = new List<VaultClientFile>();

			// 2 = exclusive check out, 1 = non-exclusive check out
			VaultResponseItem[] vresps = ci.CheckOut(cf, exclusiveLocks ? (byte)2 : (byte)1, checkoutComment);
			// This assumes there is one response per file, in the same order as cf.
			for (int i = 0; i < vresps.Length; i++)
			{
				if (vresps[i].Status == 0)
				{
					listThatWereReallyCheckedOut.Add(cf[i]);
					SccProviderService.SetCheckedOutGlyph(localFilePaths[i], exclusiveLocks);
				}
			}

			// One warning covers every failure; which files failed is reported only in the output
			// pane.
			if (listThatWereReallyCheckedOut.Count != filesToCheckOut.Count)
				VsShellUtilities.ShowMessageBox((System.IServiceProvider)VaultVsipClient.Instance,
					"One or more files could not be checked out. See the output pane for details.",
					"Check Out Failed",
					OLEMSGICON.OLEMSGICON_CRITICAL,
					OLEMSGBUTTON.OLEMSGBUTTON_OK,
					OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);

			ci.Refresh();

			if (listThatWereReallyCheckedOut.Count > 0)
			{

				// We have soft dependency on any open actively open file. We want the files
				// to be in the state just before the verion we got latest to because when
				// we get latest, they're potentially overwritten.
				FileChangeManager.Instance.AddAllRunningDocuments();
				try
				{
					// A null prompt means the Get overwrites files without asking.
					OverwritePrompt ow = promptBeforeOverwrite ? new GuiOverwritePrompt(mergeType, new GuiPromptForOverwriteCallback(Vault.Instance.GCI.PromptForOverwrite), VaultVsipClient.GetCurrentParentWindow()) : null;
					VaultClientOperationsLib.VaultGetResponse[] responses = ci.Get(
						ToArray(listThatWereReallyCheckedOut),
						true,
						MakeWritableType.MakeWritable,
						fileTimeType,
						mergeType,
						ow);

					foreach (VaultClientOperationsLib.VaultGetResponse resp in responses)
					{
						// 0 = success, 1590 = merge performed, file was up to date
						if (resp.Response.Status != 0 &&
							resp.Response.Status != 1590)
						{
							VsShellUtilities.ShowMessageBox((System.IServiceProvider)VaultVsipClient.Instance,
								"Unable to get latest version of one or more files. See output pane for more information.",
								"Get Latest Failed",
								OLEMSGICON.OLEMSGICON_CRITICAL,
								OLEMSGBUTTON.OLEMSGBUTTON_OK,
								OLEMSGDEFBUTTON.OLEMSGDEFBUTTON_FIRST);
							// A single message is shown, no matter how many files failed.
							break;
						}
					}
				}
				finally
				{
					FileChangeManager.Instance.Clear();
				}
				ci.LocalRefresh();
			}
		} // done with checkout

		static T[] ToArray<T>(ICollection<T> col)
		{
			T[] array = new T[col.Count];
			col.CopyTo(array, 0);
			return array;
		}

		static List<T> ToList<T>(ICollection<T> col)
		{
			List<T> list = new List<T>(col.Count);
			foreach (T item in col)
				list.Add(item);
			return list;
		}

		private static bool ValidForFile(string file)
		{
			VaultClientFile unused;
			return ValidForFile(file, out unused);
		}

		/// <summary>
		/// Valid only when the disk path maps to a repository file, is not excluded from the
		/// solution, and is not checked out exclusively by someone else or by this user on any
		/// machine.
		/// </summary>
		private static bool ValidForFile(string file, out VaultClientFile vaultFile)
		{
			vaultFile = Vault.Instance.GetVaultClientFileFromDiskFilePath(file);
			if (vaultFile != null && !Solution.Instance.IsFileExcluded(file))
			{
				CheckoutStatus checkoutStatus = Vault.Instance.GetCheckoutStatus(vaultFile);

				if (checkoutStatus.IsCheckedOutExclusivelyByAnyoneButMe == false &&
					checkoutStatus.IsCheckedOutByMeOnThisMachine == false &&
					checkoutStatus.IsCheckedOutByMeOnAnotherMachine == false)
				{
					return true;
				}
			}
			return false;
		}
	}
}
