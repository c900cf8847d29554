/*
 * Presents work item tracking projects as a Visual Studio UI hierarchy. The shell asks for item
 * properties by item ID, and this class answers from a tree of DragnetNode objects under root,
 * whose NodeIDMap maps IDs to nodes. Construction logs in, adds a node per active project and
 * loads the shared icon strip. ReconnectAndReload and Disconnect rebuild or empty that tree.
 * Double-clicks, right-clicks and package commands arrive through ExecCommand, which resolves the
 * item with GetItem and calls that node's own operation, while QueryStatusCommand and QueryStatus
 * enable commands by connection state and node kind. A forced disconnect from the vault asks the
 * user before the tree is cleared.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using IServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;
using MantisLib;
using VaultClientPresentationLib;
using VaultClientOperationsLib;
using System.Runtime.InteropServices;
using VaultClientNetLib;




namespace ValroNia.DragnetVsipClient
{
	public class DragnetHierarchy : IVsUIHierarchy, IVsHierarchy, IVsPersistHierarchyItem, IOleCommandTarget
	{
		#region FIELDS
		private ServiceProvider site;

		/// <summary>
		/// Shared by all instances; each constructor clears it and reloads the icon strip, so the
		/// indexes nodes return from IconIndex refer to that strip.
		/// </summary>
		internal static ImageList _imageList;

		/// <summary>
		/// Points to the most recently constructed hierarchy.
		/// </summary>
		internal static DragnetHierarchy Hierarchy;

		/// <summary>
		/// Root of the node tree; GetItem returns it for VSITEMID_ROOT and looks up every other
		/// item ID in its NodeIDMap.
		/// </summary>
		internal DragnetMgrNode root = new DragnetMgrNode();

		internal static IServiceProvider vsServiceProvider;

		private IVsUIHierarchyWindow _vsHierarchyWindow;

		/// <summary>
		/// Set on right-click and also by every GetProperty call, so it holds the last item the
		/// shell asked about.
		/// </summary>
		private DragnetNode _selectedNode;
		#endregion



		#region PROPERTIES

		public ServiceProvider Site
		{
			get{return site;}
		}

		public DragnetNode SelectedNode
		{
			get{return _selectedNode;}
		}

		public IVsUIHierarchyWindow HierWin
		{
			get{return _vsHierarchyWindow;}
		}
		#endregion



		#region CTORS
		/// <summary>
		/// The tree is built before the window is stored, so the hierarchy exists, empty, even when
		/// login fails.
		/// </summary>
		public DragnetHierarchy(IVsUIHierarchyWindow hierWin)
		{
			CreateHeirarchyTree();

			_vsHierarchyWindow = hierWin;

			// Subscribes to forced disconnects so Vault_ForceLogout can ask the user and clear the
			// tree.
			Vault.HandleDisconnect += new Vault.FortressDisconnectedHandler(Vault_ForceLogout);

			Hierarchy = this;
			
			if(_imageList == null)
			{
				_imageList = new ImageList();
			}
			// Cleared before adding, so a second hierarchy does not append another copy of the
			// strip and shift the icon indexes.
			_imageList.Images.Clear();

			System.Resources.ResourceManager _resourceManager = new System.Resources.ResourceManager("ValroNia.DragnetVsipClient.VSPackage", GetType().Assembly);
			Bitmap bmp = (_resourceManager.GetObject("301") as System.Drawing.Bitmap);
			
			// AddStrip cuts the bitmap into images of the list's ImageSize, and the magenta set
			// next is drawn as transparent.
			_imageList.Images.AddStrip(bmp);
			_imageList.TransparentColor = Color.FromArgb(255, 0, 255);
			
			root.ParentHeirarchy = this;
		}


		/// <summary>
		/// Adds one project node under root per active project. When login fails it returns and
		/// leaves root without children; an exception from the project query or from node creation
		/// ends the loop, keeping the nodes already added.
		/// </summary>
		private void CreateHeirarchyTree()
		{
			if(!Vault.Instance.LogIn())
			{
				return;
			}

			//add a project node for each one in the list of projects
			try
			{
				MantisProject[] projects = null;
				((GUIClientInstance)Vault.Instance.GCI).GetDragnetProjectsAndRefresh(DragnetVsipClient.Package.MainWindow, out projects);

				foreach(MantisProject temp in projects)
				{
					if(temp.Active)
					{
						DragnetProjectNode _projNode = new DragnetProjectNode(root, temp.Name, temp.ID);
						// Records the project's name by ID in the project manager's table.
						_projNode.ProjectMgr.ProjectsHash[temp.ID] = temp.Name;

						this.root.AddChild(_projNode);
					}
				}
			}
			catch
			{
			}

		}

		#endregion






		#region IVsUIHIERARCHY METHODS

		public int QueryClose(out int pfCanClose)
		{
			pfCanClose = 1;
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
		{
			// The cookie is the sink's index in NodeIDMap plus one: index 0 gives cookie 1, and
			// UnadviseHierarchyEvents subtracts the one again before RemoveAt. The sinks share
			// this map with the nodes GetItem looks up.
			pdwCookie = root.NodeIDMap.Add(pEventSink)+1;
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int UnadviseHierarchyEvents(uint dwCookie)
		{
			root.NodeIDMap.RemoveAt(dwCookie-1);
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}




		public int Unused0()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Unused1()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Unused2()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Unused3()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Unused4()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int Close()
		{
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		/// <summary>
		/// Handles hierarchy-window gestures and the package's own commands for one item; any other
		/// group or ID returns OLECMDERR_E_NOTSUPPORTED.
		/// </summary>
		public  int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			string strTrace = string.Format("commandid is ({0}), group is {1}", nCmdID.ToString(), pguidCmdGroup.ToString());
			Trace.WriteLine(strTrace);

			if(pguidCmdGroup.Equals(VSConstants.GUID_VsUIHierarchyWindowCmds))
			{
				Trace.WriteLine("command is GUID_VsUIHierarchyWindowCmds");

				if(nCmdID == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_DoubleClick)
				{
					// A double-click on an action query runs it; on any other node it toggles
					// expansion.
					DragnetNode temp = this.GetItem(itemid);
					if(temp is DragnetActionQueryNode)
					{
						((DragnetActionQueryNode)temp).DoAction();
					}
					else
					{
						uint state;
						// Asks only for the expanded bit; if the call fails, nothing is toggled
						// and the not-supported result below is returned.
						if(_vsHierarchyWindow.GetItemState(this, itemid, (uint)__VSHIERARCHYITEMSTATE.HIS_Expanded, out state) == Microsoft.VisualStudio.VSConstants.S_OK)
						{
							__VSHIERARCHYITEMSTATE flags = (__VSHIERARCHYITEMSTATE)state;

							EXPANDFLAGS expandFlags = EXPANDFLAGS.EXPF_ExpandFolder;
							// A collapsed node gets EXPF_ExpandFolder and an expanded one gets
							// EXPF_CollapseFolder.
							if( (flags & __VSHIERARCHYITEMSTATE.HIS_Expanded) == __VSHIERARCHYITEMSTATE.HIS_Expanded)
							{
								expandFlags = EXPANDFLAGS.EXPF_CollapseFolder;
							}
						
							_vsHierarchyWindow.ExpandItem(this, itemid, expandFlags);

							return Microsoft.VisualStudio.VSConstants.S_OK;
						}
					}
				}
				else if(nCmdID == (uint)VSConstants.VsUIHierarchyWindowCmdIds.UIHWCMDID_RightClick)
				{
					DragnetNode right = this.GetItem(itemid);
					// Stored before the menu opens, so commands chosen from it can read
					// SelectedNode.
					this._selectedNode = right;
					if(right is DragnetActionQueryNode)
					{
						((DragnetActionQueryNode)right).DisplayContextMenu(pvaIn);
					}
					else
					{
						right.DisplayContextMenu(pvaIn);
					}

					return Microsoft.VisualStudio.VSConstants.S_OK;
				}

				return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
			}

			if(pguidCmdGroup.Equals(GuidList.guidDragnetVsipClientCmdSet))
			{
				// Each package command acts on the item's node. Connect and reconnect both rebuild
				// the tree, and both search commands open the query form.
				if(nCmdID == VsipCustomConstants.WhatAmIDoingHereCommand.GetHashCode())
				{
					this.GetItem(itemid).AddItem();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.SearchCommand.GetHashCode())
				{
					this.GetItem(itemid).QueryForm();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIGotoItem.GetHashCode())
				{
					this.GotoItem(GetItem(itemid));
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIConnect.GetHashCode())
				{
					this.ReconnectAndReload();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIDisconnect.GetHashCode())
				{
					this.Disconnect();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIReconnect.GetHashCode())
				{
					this.ReconnectAndReload();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.OnContextSearchCommand.GetHashCode())
				{
					this.GetItem(itemid).QueryForm();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIExecuteAction.GetHashCode())
				{
					((DragnetActionQueryNode)GetItem(itemid)).DoAction();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIRefreshItem.GetHashCode())
				{
					this.GetItem(itemid).RefreshQuery();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIDelete.GetHashCode())
				{
					this.GetItem(itemid).DeleteQuery();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
				else if(nCmdID == VsipCustomConstants.cmdIEditQuery.GetHashCode())
				{
					this.GetItem(itemid).EditQuery();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
			}

			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}


		/// <summary>
		/// Reads only prgCmds[0]. Starting from OLECMDF_SUPPORTED alone leaves a command visible
		/// but disabled unless a case adds OLECMDF_ENABLED. IDs without a case are enabled.
		/// </summary>
		public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			int ret = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

			if(pguidCmdGroup.Equals(GuidList.guidDragnetVsipClientCmdSet))
			{
				OLECMDF flags = OLECMDF.OLECMDF_SUPPORTED;// disable everything

				// enable some commands
				switch ((int)prgCmds[0].cmdID)
				{
					case (int)VsipCustomConstants.cmdIDelete:
					case (int)VsipCustomConstants.cmdIEditQuery:
						DragnetNode node = GetItem(itemid);
						// Delete and edit apply only to action nodes holding a custom query; a
						// project node, for example, stays disabled.
						if( (node != null) && (node is DragnetActionQueryNode) && (((DragnetActionQueryNode)node).Action == QueryAction.CustomQuery) )
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					case (int)VsipCustomConstants.cmdIRefreshItem:
						DragnetNode node2 = GetItem(itemid);
						if(node2 != null)
						{
							bool isOpen;
							bool dirty;
							bool DragnetManaged = true;
							uint docCookie = 0;
							IVsPersistDocData persist = null;

							// Refresh is enabled only while the node's document is open; the other
							// out values are not used.
							node2.DocMgr.GetDocInfo(out isOpen, out dirty, out DragnetManaged, out docCookie, out persist);

							if(isOpen)
							{
								flags |= OLECMDF.OLECMDF_ENABLED;
							}
						}
						break;
					
					case (int)VsipCustomConstants.cmdIGotoItem:
						if(Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					// Disconnect and reconnect need a live connection, and connect below needs
					// none, so exactly one side is enabled at a time.
					case (int)VsipCustomConstants.cmdIDisconnect:
					case (int)VsipCustomConstants.cmdIReconnect:
						if(Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					case (int)VsipCustomConstants.cmdIConnect:
						if(!Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					default:
						flags |= OLECMDF.OLECMDF_ENABLED;
						break;
				}

				prgCmds[0].cmdf = (uint)flags;

				return Microsoft.VisualStudio.VSConstants.S_OK;
			}
			

			return ret;	
		}


		/// <summary>
		/// Returns the node's caption; a null caption gives E_INVALIDARG.
		/// </summary>
		public int GetCanonicalName(uint itemid, out string pbstrName)
		{
			pbstrName = GetItem(itemid).Caption;

			if(pbstrName != null)
			{
				return Microsoft.VisualStudio.VSConstants.S_OK;
			}

			return Microsoft.VisualStudio.VSConstants.E_INVALIDARG;
		}

		public int ParseCanonicalName(string pszName, out uint pitemid)
		{
			pitemid = 0;
			return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;
		}

		public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
		{
			string temp = string.Format("GetGuidProperty for itemID({0})", itemid.ToString());
			Trace.WriteLine(temp);

			pguid = Guid.Empty;
			return Microsoft.VisualStudio.VSConstants.DISP_E_MEMBERNOTFOUND;
		}

		public int SetGuidProperty(uint itemid, int propid, ref Guid rguid)
		{
			return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;
		}

		public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested)
		{
			ppHierarchyNested = IntPtr.Zero;
			pitemidNested = 0;
			return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Answers shell property queries from the node for itemid. Any propid without a case, and
		/// any case that leaves pvar null, returns DISP_E_MEMBERNOTFOUND.
		/// </summary>
		public int GetProperty(uint itemid, int propid, out object pvar)
		{

			// ParentHierarchy queries are left out of the trace.
			if(propid != (int)__VSHPROPID.VSHPROPID_ParentHierarchy)
			{
				string temp = string.Format("GetProperty for itemId ({0}) called with propid = {1}", itemid.ToString(), propid.ToString());
				Trace.WriteLine(temp);
			}


			pvar  = null;
			// Side effect: every property query updates SelectedNode.
			_selectedNode = GetItem(itemid);

			switch(propid)
			{
				case (int)__VSHPROPID.VSHPROPID_IconImgList:
				case (int)__VSHPROPID.VSHPROPID_OpenFolderIconHandle:
				{
					// The same image list handle serves as both the icon list and the open-folder
					// icon handle.
					pvar = (int)_imageList.Handle;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_IconIndex:
				{
					pvar = GetItem(itemid).IconIndex;
					break;
				}


				case (int)__VSHPROPID.VSHPROPID_OpenFolderIconIndex:
				{
					// Every non-root node shows image 1 when open; the root keeps its normal icon.
					if(GetItem(itemid).ID != VSConstants.VSITEMID_ROOT)
					{
						pvar = 1;
					}
					else
					{
						pvar =  GetItem(itemid).IconIndex;
					}
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_Caption:
				{
					pvar = GetItem(itemid).Caption;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_SaveName:
				{
					string strCaption = GetItem(itemid).EditorCaption;
					// Strips dashes and spaces from both ends only, so "-- Bugs -" becomes "Bugs"
					// while inner ones remain.
					strCaption = strCaption.Trim(new char[]{'-', ' '});
					pvar = strCaption;

					break;
				}

				case (int)__VSHPROPID.VSHPROPID_NextSibling:
				{
					DragnetNode sibling = GetItem(itemid).NextSibling;
					if(sibling != null)
					{
						pvar = (uint)sibling.ID;
					}
					else
					{
						pvar = VSConstants.VSITEMID_NIL;
					}
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_Parent:
				{
					// The root has no parent, so NIL is returned instead of a lookup.
					if(itemid == VSConstants.VSITEMID_ROOT)
					{
						pvar = VSConstants.VSITEMID_NIL;
					}
					else
					{
						pvar = GetItem(itemid).ParentID;
					}
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_FirstChild:
				{
					DragnetNode child = GetItem(itemid).FirstChild;
					if(child != null)
					{
						pvar = (uint)child.ID;
					}
					else
					{
						pvar = VSConstants.VSITEMID_NIL;
					}
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_FirstVisibleChild:
				{
					DragnetNode child = GetItem(itemid).FirstVisibleChild;
					if(child != null)
					{
						pvar = (uint)child.ID;
					}
					else
					{
						pvar = VSConstants.VSITEMID_NIL;
					}
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_Expandable:
				{
					// Expandable exactly when the node has at least one child, whether visible or
					// not.
					pvar = (GetItem(itemid).FirstChild != null);
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_CmdUIGuid:
				{
					pvar = typeof(DragnetVsipClient).GUID;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_UserContext:
				{
					pvar = 1;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_IsHiddenItem:
				{
					pvar = !GetItem(itemid).Visible;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_ShowOnlyItemCaption:
				{
					pvar = false;
					break;
				}

				case (int)__VSHPROPID.VSHPROPID_ParentHierarchy:
				{
					DragnetNode temp2 = GetItem(itemid);
					// Only project nodes report this hierarchy as their parent hierarchy; other
					// nodes leave pvar null and get DISP_E_MEMBERNOTFOUND.
					if(temp2 is DragnetProjectNode)
					{
						pvar = this;
					}
					break;
				}
			

				case (int)__VSHPROPID.VSHPROPID_ItemDocCookie:
				{
					DragnetNode node = GetItem(itemid);
					// The root has no document cookie, so it yields DISP_E_MEMBERNOTFOUND.
					if(node.ID == VSConstants.VSITEMID_ROOT)
					{
						pvar = null;
					}
					else
					{
						pvar = node.DocCookie;
					}
					break;
				}
			}

			if(pvar != null)
			{
				return Microsoft.VisualStudio.VSConstants.S_OK;
			}

			return Microsoft.VisualStudio.VSConstants.DISP_E_MEMBERNOTFOUND;
		}

		public int SetProperty(uint itemid, int propid, object var)
		{
			return Microsoft.VisualStudio.VSConstants.E_NOTIMPL;
		}


		public int GetSite(out IServiceProvider ppSP)
		{
			ppSP = vsServiceProvider;
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int SetSite(IServiceProvider psp)
		{
			// Wraps the shell's provider for the Site property.
			site = new ServiceProvider(psp);
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public void Disconnect()
		{
			// Nodes are removed only when the logout goes through.
			if(Vault.Instance.LogOut(true))
			{
				this.root.RemoveAllNodes();
			}
		}

		/// <summary>
		/// Empties the tree, logs in and rebuilds it from the server, then has the window expand
		/// the root and clear the selection.
		/// </summary>
		public void ReconnectAndReload()
		{
			if(root != null)
			{
				this.root.RemoveAllNodes();
			}

			CreateHeirarchyTree();

			if(_vsHierarchyWindow != null)
			{
				_vsHierarchyWindow.ExpandItem(this, VSConstants.VSITEMID_ROOT, EXPANDFLAGS.EXPF_UnSelectItem);
			}
		}

		private void Vault_ForceLogout(ref bool canceled)
		{
			// Another handler has already cancelled the disconnect, so no prompt is shown.
			if(canceled)
			{
				// bug 142981
				return;
			}

			// The disconnect stays cancelled unless the user answers Yes; only then is the tree
			// emptied.
			canceled = true;

			if(MessageBox.Show("This will close your current work item tracking connection. Continue?", "DorlaRen Vault Professional", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				canceled = false;
				this.root.RemoveAllNodes();
			}
		}

		public void GotoItem(DragnetNode node)
		{
			// Finds instance 0 of the goto tool window, creating it if needed.
			GotoToolWindow win = DragnetVsipClient.Package.FindToolWindow(typeof(GotoToolWindow), 0, true) as GotoToolWindow;
			if( (win == null) || (win.Frame == null) )
			{
				throw new COMException(Resources.CanNotCreateWindow);
			}

			if(node == null)
			{
				// Without a node, the window starts from the root.
				node = this.root;
			}

			// Initialized before Show, so the window opens with this node's content.
			win.InitControl(node);

			IVsWindowFrame windowFrame = (IVsWindowFrame)win.Frame;
			ErrorHandler.ThrowOnFailure(windowFrame.Show());
		}

		#endregion




		#region EventHandlers

		private void Exec_icmdGotoItem(object sender, System.EventArgs e)
		{

		}

		private void Exec_icmdNewQuery(object sender, System.EventArgs e)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		private void Exec_icmdAddItem(object sender, System.EventArgs e)
		{
		}

		private void Exec_icmdQuery(object sender, System.EventArgs e)
		{
		}
		#endregion



		#region HELPERS
		/// <summary>
		/// VSITEMID_ROOT maps to root. Other IDs index NodeIDMap and are cast to DragnetNode, and a
		/// null map yields null.
		/// </summary>
		public DragnetNode GetItem(uint itemid)
		{
			if(itemid == VSConstants.VSITEMID_ROOT)
			{
				return root;
			}

			EventSinkCollection col = root.NodeIDMap;
			if(col == null)
			{
				return null;
			}
			return (DragnetNode)col[itemid];
		}
		#endregion

		#region IVsPersistHierarchyItem Members

		/// <summary>
		/// If punkDocData does not expose IVsPersistDocData, the item reports not dirty with S_OK.
		/// A failing HRESULT is thrown as an exception, so only success codes are returned.
		/// </summary>
		public int IsItemDirty(uint itemid, IntPtr punkDocData, out int pfDirty)
		{
			pfDirty = 0;
			IVsPersistDocData docData = Marshal.GetUniqueObjectForIUnknown(punkDocData) as IVsPersistDocData;
			int hr = Microsoft.VisualStudio.VSConstants.S_OK;
			if(docData != null)
			{
				hr = docData.IsDocDataDirty(out pfDirty);
				ErrorHandler.ThrowOnFailure(hr);
			}
			return hr;
		}

		/// <summary>
		/// Uses the same conversion as IsItemDirty and delegates the save to the document data; a
		/// failing HRESULT is thrown.
		/// </summary>
		public int SaveItem(VSSAVEFLAGS dwSave, string pszSilentSaveAsName, uint itemid, IntPtr punkDocData, out int pfCanceled)
		{
			pfCanceled = 0;
			IVsPersistDocData docData = Marshal.GetUniqueObjectForIUnknown(punkDocData) as IVsPersistDocData;
			int hr = Microsoft.VisualStudio.VSConstants.S_OK;
			if(docData != null)
			{
				hr = docData.SaveDocData(dwSave, out pszSilentSaveAsName, out pfCanceled);
				ErrorHandler.ThrowOnFailure(hr);
			}
			return hr;
		}

		#endregion

		#region IOleCommandTarget Members

		/// <summary>
		/// Traces standard command IDs only; this target reports every command as not supported.
		/// </summary>
		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if(pguidCmdGroup.Equals(VSConstants.GUID_VSStandardCommandSet97))
			{
				Trace.WriteLine(string.Format("Ole Exec cmd id is {0}", nCmdID));
			}
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}


		/// <summary>
		/// The result is S_OK only when a command gets enabled. Goto, disconnect and reconnect
		/// while offline still get OLECMDF_SUPPORTED written, but the call returns
		/// OLECMDERR_E_UNKNOWNGROUP.
		/// </summary>
		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			int ret = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

			if(pguidCmdGroup.Equals(GuidList.guidDragnetVsipClientCmdSet))
			{
				OLECMDF flags = OLECMDF.OLECMDF_SUPPORTED;// disable everything

				// enable some commands
				switch ((int)prgCmds[0].cmdID)
				{
					case (int)VsipCustomConstants.cmdIGotoItem:
					case (int)VsipCustomConstants.cmdIDisconnect:
					case (int)VsipCustomConstants.cmdIReconnect:
						if(Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
							ret = Microsoft.VisualStudio.VSConstants.S_OK;
						}
						break;

					default:
						flags |= OLECMDF.OLECMDF_ENABLED;
						ret = Microsoft.VisualStudio.VSConstants.S_OK;
						break;
				}

				prgCmds[0].cmdf = (uint)flags;
			}

			return ret;	
		}

		#endregion
	}
}
