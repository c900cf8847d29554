/*
 * Keeps the source-control state icons (glyphs) in Visual Studio's solution tree in step with the
 * Vault repository. One instance, created by the static field initializer, subscribes to running
 * document table events. When a controlled file is saved, it records the change in Vault's known
 * changes and then refreshes that file's glyph. The static refresh methods ask the SCC provider
 * service for a glyph and push it either to the solution hierarchy or to each project that holds
 * the file. Most of them serialize on one shared lock, which is re-entrant, so they can call each
 * other on the same thread.
 */
using System;
using System.Collections.Generic;
using VaultClientOperationsLib;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Manages troubled nodes.
	/// </summary>
	internal class SolutionNodeManager : IVsRunningDocTableEvents
	{
		/// <summary>
		/// Private, so the only instance is _staticInstance. Advising the running document table
		/// here routes the IDE's document events, such as OnAfterSave, to this object.
		/// </summary>
		private SolutionNodeManager()
		{
			RunningDocumentTable rdt = new RunningDocumentTable(VaultVsipClient.Instance);
			rdt.Advise(this);
		}


		#region IVsRunningDocTableEvents Members

		/// <summary>
		/// Three guards return S_OK without doing any work: the client is not logged in, the
		/// document's moniker is not an existing file on disk, or the file is not under Vault
		/// control and online. Only after all three pass is the save handled under the shared lock.
		/// </summary>
		int IVsRunningDocTableEvents.OnAfterSave(uint docCookie)
		{
			if (!Vault.Instance.IsLoggedIntoRepository)
				return VSConstants.S_OK;

			RunningDocumentTable rdt = new RunningDocumentTable(VaultVsipClient.Instance);
			RunningDocumentInfo rdtInfo = rdt.GetDocumentInfo(docCookie);
			if (!System.IO.File.Exists(rdtInfo.Moniker))
				return VSConstants.S_OK;

			string localFilePath = rdtInfo.Moniker;

			if (!Vault.Instance.IsFileControlledAndOnline(localFilePath))
				return VSConstants.S_OK;

			lock (_lockObject)
			{
				Logger.Log.WriteLine("VSIP IDE", "Got OnAfterSave Event: " + localFilePath);
				Logger.Log.Indent();
				try
				{
					// Notice that we call not the CurrentConnection, but the independent CI.
					// We don't observe the current connection during these sorts of updates.
					string repositoryFilePath = Vault.Instance.CI.TreeCache.GetCorrespondingRepositoryPath(localFilePath);
					// An empty result means the local file maps to no repository path. This is
					// logged, but the glyph refresh below still runs.
					if (!String.IsNullOrEmpty(repositoryFilePath))
					{
						VaultClientFile clientFile = Vault.Instance.CI.Repository.Root.FindFileRecursive(repositoryFilePath);
						if (clientFile != null)
						{
							string clientFolderPath = Vault.Instance.CI.GetWorkingFolder(clientFile);
							// The change is recorded in the client's known changes before
							// LocalRefresh, so the refreshed status already counts this file as
							// changed.
							Vault.Instance.CI.UpdateKnownChanges_File(clientFolderPath, clientFile);

							// Perform a local refresh because it's faster and the changed files instantly have the correct glyph.
							// A full refresh is quite taxing for the server, so we do it as infrequently as we can wherever we can.
							Vault.Instance.CI.LocalRefresh();
						}
						else
						{
							VsipUtility.Log("Unable to locate {0} in repository.", repositoryFilePath);
						}
					}
					else
					{
						VsipUtility.Log("Unable to determine repository path for {0}", localFilePath);
					}

					// Runs whether or not the repository lookup succeeded. RefreshFileGlyphs takes
					// _lockObject again, which works because a C# lock is re-entrant for the
					// thread that already holds it.
					RefreshFileGlyphs(new string[] { localFilePath });
				}
				catch (Exception e)
				{
					// The exception is logged and rethrown to the IDE. The finally block still
					// unindents, so the log's indentation stays balanced.
					Logger.Log.WriteLine_Urgent(e);
					throw;
				}
				finally
				{
					Logger.Log.Unindent();
				}
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// This and the remaining running document table events are not handled and report
		/// E_NOTIMPL.
		/// </summary>
		int IVsRunningDocTableEvents.OnAfterAttributeChange(uint docCookie, uint grfAttribs)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsRunningDocTableEvents.OnAfterDocumentWindowHide(uint docCookie, IVsWindowFrame pFrame)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsRunningDocTableEvents.OnAfterFirstDocumentLock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsRunningDocTableEvents.OnBeforeDocumentWindowShow(uint docCookie, int fFirstShow, IVsWindowFrame pFrame)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsRunningDocTableEvents.OnBeforeLastDocumentUnlock(uint docCookie, uint dwRDTLockType, uint dwReadLocksRemaining, uint dwEditLocksRemaining)
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion

		/// <summary>
		/// Performs a brute-force essential refresh of all nodes.
		/// </summary>
		public static void RefreshAllNodes()
		{
			lock (_lockObject)
			{
				Logger.Log.WriteLine("VSIP IDE", "Performing Full Node Refresh.");
				Logger.Log.Indent();
				try
				{
					// The initial capacity is only a sizing hint. The list gets the solution root
					// when a solution exists, plus the root node of each loaded controllable
					// project, and each of these is then refreshed as a whole.
					List<VSITEMSELECTION> nodeInfo = new List<VSITEMSELECTION>(ControlledProject.Manager.ControlledHierarchies.Count);
					
					if (Solution.Instance.Exists)
					{
						nodeInfo.Add(Solution.Instance.Node);
					}

					foreach( IVsHierarchy ivshier in SolutionOrProject.GetLoadedControllableProjectList())
					{
						Project proj = new Project(ivshier);
						nodeInfo.Add(proj.Node);
					}

					RefreshNodesGlyphs(nodeInfo);
				}
				finally
				{
					Logger.Log.Unindent();
				}
			}					
		}

		/// <summary>
		/// Wraps one node in a one-element list, so it goes through the same locked path as a
		/// batch.
		/// </summary>
		public static void RefreshNodeGlyph(VSITEMSELECTION node)
		{
			RefreshNodesGlyphs(new List<VSITEMSELECTION>(1) { node });
		}

		/// <summary>
		/// We are presented with a collection of nodes from the VSIP framework, and we need to worry about whether our
		/// associations are exactly correct.
		/// </summary>
		public static void RefreshNodesGlyphs(IList<VSITEMSELECTION> selectedNodes)
		{
			lock (_lockObject)
			{
				Logger.Log.WriteLine("VSIP IDE", "In RefreshNodesGlyphs()");
				Logger.Log.Indent();

				// Each selection falls into one of three cases. The solution root gets a glyph
				// computed from the solution file, set directly as its StateIconIndex property.
				// Any item whose hierarchy is an IVsSccProject2 makes that whole project refresh.
				// Any other item is skipped.
				foreach (VSITEMSELECTION selItem in selectedNodes)
				{
					IVsSccProject2 sccProject2 = selItem.pHier as IVsSccProject2;
					if (selItem.itemid == VSConstants.VSITEMID_ROOT)
					{
						if (Solution.IsSolutionHierarchy(selItem.pHier))
						{
							Logger.Log.WriteLine("VSIP IDE", "Refreshing solution node.");

							string[] tempString = new string[1];
							VsStateIcon[] tempIconIndex = new VsStateIcon[1];
							uint[] tempIconsFixed = new uint[1];
							tempString[0] = Solution.Instance.FilePath;
							// GetSccGlyph takes parallel arrays sized by the count, here 1, and
							// writes the glyph into tempIconIndex[0].
							SccProviderService.Instance.GetSccGlyph(1, tempString, tempIconIndex, tempIconsFixed);
							try
							{
								Solution.Instance.Hierarchy.SetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_StateIconIndex, tempIconIndex[0]);
              }
							catch (Exception ex)
							{
								Logger.Log.WriteLine_Urgent(ex, "Unable to set solution's glyph.");
							}
						}
						else if (sccProject2 != null)
						{
							string itemCanonName;
							selItem.pHier.GetCanonicalName(selItem.itemid, out itemCanonName);
							Logger.Log.WriteLine("VSIP IDE", "Node to refresh: " + itemCanonName);

							Logger.Log.WriteLine("VSIP IDE", "Refreshing all nodes in project.");

							// NOTE: This is a known-to-be-dangerous call.
							//  It will freeze Visual Studio for an indeterminately long period if there's a huge selection of glyphs to fix.
							try
							{
								// Passing count 0 with null arrays asks the project to recompute
								// the glyphs of all its nodes. E_NOTIMPL is listed as an accepted
								// result, so a project that does not implement this does not
								// throw.
								ErrorHandler.ThrowOnFailure(sccProject2.SccGlyphChanged(0, null, null, null), new int[] { VSConstants.E_NOTIMPL });
							}
							catch (Exception e)
							{
								Logger.Log.WriteLine_Urgent(e, "Unable to signal project glygh change.");
							}
						}
					}
					else if (sccProject2 != null)
					{
						string itemCanonName;
						selItem.pHier.GetCanonicalName(selItem.itemid, out itemCanonName);
						Logger.Log.WriteLine("VSIP IDE", "Node to refresh: " + itemCanonName);

						Logger.Log.WriteLine("VSIP IDE", "Refreshing all nodes in project.");

						// NOTE: This is a known-to-be-dangerous call.
						//  It will freeze Visual Studio for an indeterminately long period if there's a huge selection of glyphs to fix.
						try
						{
							// A non-root item still triggers a refresh of its whole project, not
							// of that item alone.
							ErrorHandler.ThrowOnFailure(sccProject2.SccGlyphChanged(0, null, null, null), new int[] { VSConstants.E_NOTIMPL });
						}
						catch (Exception e)
						{
							Logger.Log.WriteLine_Urgent(e, "Unable to refresh all nodes in project.");
						}
					}
				}

				Logger.Log.Unindent();
			}
		}

		/// <summary>
		/// For not-quite-a-full-refresh because all project files are the same glyph.
		/// Because this call does not get fired after a CheckIn, the nodes that are refreshed
		/// by only having the working folder changed (later) will not properly update.
		/// </summary>
		public static void RefreshFileGlyphs(IList<string> filePaths)
		{
			lock (_lockObject)
			{
				Logger.Log.WriteLine("VSIP IDE", "In RefreshFileGlyphs()");
				try
				{
					Logger.Log.Indent();

					// The one-element arrays are reused for every file. The glyph and the fixed
					// flag are reset to blank and 0 before each query, so each lookup starts from
					// a blank glyph.
					string[] tempString = new string[1];
					VsStateIcon[] tempIconIndex = new VsStateIcon[1];
					uint[] tempIconFixed = new uint[1];

					foreach (string filePath in filePaths)
					{
						Logger.Log.WriteLine("VSIP IDE", "File: {0}", filePath);
						tempString[0] = filePath;
						tempIconIndex[0] = VsStateIcon.STATEICON_BLANK;
						tempIconFixed[0] = (uint)0;
						try
						{
							SccProviderService.Instance.GetSccGlyph(1, tempString, tempIconIndex, tempIconFixed);
						}
						catch (Exception e)
						{
							Logger.Log.WriteLine_Urgent(e, "Calling GetSccGlyph for {0}", filePath);
							// A file whose glyph cannot be computed is skipped, and the rest of
							// the list is still processed.
							continue;
						}
						IList<ControlledSolutionOrProject> containerList = ControlledProject.Manager.GetControlledProjectsContainingFile(filePath);
						if (containerList != null && containerList.Count > 0)
						{
							foreach (ControlledSolutionOrProject controlledContainer in containerList)
							{
								try
								{
									if (controlledContainer is ControlledProject)
									{
										// a project
										ControlledProject contProj = (ControlledProject)controlledContainer;
										VSITEMSELECTION vsItemSel;
										// When the file is the project file itself, the project's
										// root item is refreshed so the project's own icon
										// changes. Otherwise the file's item is looked up in that
										// project.
										if (FilePathUtil.AreEqual(filePath, contProj.FilePath))
										{
											// refresh the project icon too
											vsItemSel.itemid = VSConstants.VSITEMID_ROOT;
										}
										else
										{
											// get the node
											vsItemSel = contProj.Project.GetFileNode(filePath);
										}
										// Pushes the one computed glyph for one item to this
										// project. A file can belong to several projects, and each
										// of them receives the same glyph.
										contProj.SccProject2.SccGlyphChanged(1, new uint[] { vsItemSel.itemid }, tempIconIndex, tempIconFixed);
									}
									else
									{
										// A container that is not a ControlledProject gets a
										// root-item selection with no hierarchy, sent through
										// RefreshNodeGlyph.
										VSITEMSELECTION vsItemSel = new VSITEMSELECTION();
										vsItemSel.pHier = null;
										vsItemSel.itemid = VSConstants.VSITEMID_ROOT;
										RefreshNodeGlyph(vsItemSel);
									}
								}
								catch (Exception e)
								{
									// A failure in one container is logged, and the loop moves on
									// to the next container.
									Logger.Log.WriteLine_Urgent(e, "Refreshing node for {0} in {1}", filePath, controlledContainer);
								}
							}
						}
					}
				}
				finally
				{
					Logger.Log.Unindent();
				}
			}
		}

		/// <summary>
		/// For solution filename changes, call on the editing Project
		/// </summary>
		public static void RefreshProjectFileGlyphs(Project p, List<string> filePaths)
		{
			// Follows the same per-file flow as RefreshFileGlyphs, but for one given project and
			// without taking _lockObject. It allocates fresh arrays for each file. If the
			// project's hierarchy is not an IVsSccProject2, nothing is refreshed.
			Logger.Log.WriteLine("VSIP IDE", "In RefreshProjectFileGlyphs()");
			try
			{
				Logger.Log.Indent();
				IVsSccProject2 sccProject2 = p.Hierarchy as IVsSccProject2;

				if (sccProject2 != null)
				{
					Logger.Log.WriteLine("VSIP IDE", "Project: {0}", p);

					foreach (string filePath in filePaths)
					{
						Logger.Log.WriteLine("VSIP IDE", "File: {0}", filePath);
						string[] tempString = new string[1];
						tempString[0] = filePath;
						VsStateIcon[] tempIconIndex = new VsStateIcon[1];
						uint[] tempIconFixed = new uint[1];
						try
						{
							SccProviderService.Instance.GetSccGlyph(1, tempString, tempIconIndex, tempIconFixed);
						}
						catch (Exception e)
						{
							Logger.Log.WriteLine_Urgent(e, "Calling GetSccGlyph for {0}", filePath);
							continue;
						}
						try
						{
							VSITEMSELECTION vsItemSel;
							if (FilePathUtil.AreEqual(filePath, p.FilePath))
							{
								// refresh the project icon too
								vsItemSel.itemid = VSConstants.VSITEMID_ROOT;
							}
							else
							{
								// get the node
								vsItemSel = p.GetFileNode(filePath);
							}
							sccProject2.SccGlyphChanged(1, new uint[] { vsItemSel.itemid }, tempIconIndex, tempIconFixed);
						}
						catch (Exception e)
						{
							Logger.Log.WriteLine_Urgent(e, "Refreshing node for {0}.", filePath);
						}
					}
				}
			}
			finally
			{
				Logger.Log.Unindent();
			}
		}

		/// <summary>
		/// Builds a readable label of the form "kind: path" for logging. Example: a non-root item
		/// in a project that prints as P, with file C:\src\a.cs, gives "P Descendant Node:
		/// C:\src\a.cs".
		/// </summary>
		public static string GetNodeName(VSITEMSELECTION node)
		{
			SolutionOrProject owner = SolutionOrProject.Get((IVsHierarchy)node.pHier);

			// name
			string nodeName;
			if (owner is Solution)
			{
				nodeName = "Solution Node";
			}
			else if (node.itemid == VSConstants.VSITEMID_ROOT)
			{
				nodeName = owner + " Root Node";
			}
			else
			{
				nodeName = owner + " Descendant Node";
			}

			// path
			string nodePath;
			if (owner is Solution)
			{
				nodePath = Solution.Instance.FilePath;
			}
			else
			{
				Project p = (Project)owner;
				nodePath = p.GetNodeFile(node.itemid);
				// When the item has no file path, its folder path is tried, and if that is also
				// empty a fixed placeholder is used.
				if (String.IsNullOrEmpty(nodePath))
				{
					nodePath = p.GetNodeFolder(node.itemid);
				}
				if (String.IsNullOrEmpty(nodePath))
				{
					nodePath = "Unidentified Path";
				}
			}

			return nodeName + ": " + nodePath;
		}

		/// <summary>
		/// Shared by the save handler and the locked refresh methods, so only one thread at a time
		/// updates Vault state and glyphs through them.
		/// </summary>
		private static readonly object _lockObject = new object();
		/// <summary>
		/// Initializing this field runs the private constructor once, and that one instance is what
		/// subscribes to document events.
		/// </summary>
		public readonly static SolutionNodeManager _staticInstance = new SolutionNodeManager();
		
	}
}
