/*
 * Hosts a query results list in a Visual Studio window pane and keeps it current. Each constructor
 * builds a VsipQueryResults control, either running the query or taking items already fetched. It
 * then subscribes to the refresh notification of the node's parent, as found in the project
 * manager's map. That notification, the refresh command and every showing of the frame rerun the
 * query through _node_NotifyRefreshNeeded. OnClose unsubscribes, lowers the node's open-query
 * count and stores the column widths under the control's name, which the control reads back when
 * it next loads.
 */
using System;
using System.Resources;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using VaultClientPresentationLib;
using VaultClientOperationsLib;
using MantisLib;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// This class implements the window pane that hosts the query results user control.
	/// </summary>
	[ComSourceInterfaces(typeof(Microsoft.VisualStudio.TextManager.Interop.IVsTextViewEvents))]
	[ComVisible(true)]
	public sealed class QueryResultsPane : WindowPane, IExtendedObject, IVsWindowFrameNotify, IOleCommandTarget
	{
		/// <summary>
		/// This is the user control hosted by the pane, it is exposed to the base class 
		/// using the Window property.
		/// </summary>
		private VsipQueryResults editorControl;
		private DragnetVsipClient myPackage;
		private DragnetNode _node;
		private MantisItemQueryFilter _qf;
		private DragnetNode _refreshSource;


		/// <summary>
		/// Shared by all panes and fetched once, by the first pane constructed; only rdt is tested
		/// before both are set.
		/// </summary>
		private static IVsRunningDocumentTable rdt;
		private static IVsUIShell vsUIShell;



		private string doc = string.Empty;
		/// <summary>
		/// While false, OnShow does not reload the list.
		/// </summary>
		private bool bReload = true;

		/// <summary>
		/// Runs the query while the control is built; bReload is off during that and back on before
		/// the constructor ends.
		/// </summary>
		public QueryResultsPane(System.IServiceProvider serviceProvider, DragnetVsipClient package, DragnetNode node, MantisItemQueryFilter qf, QueryActionType type):base(serviceProvider)
		{
			base.Initialize();

			myPackage = package;
			_qf = qf;

			if( rdt == null )
			{
				rdt = Package.GetGlobalService(typeof (SVsRunningDocumentTable)) as IVsRunningDocumentTable;
				vsUIShell = Package.GetGlobalService(typeof(IVsUIShell)) as IVsUIShell;
			}

			// get the data and create the control
			bReload = false;
			editorControl = new VsipQueryResults(node, qf, type);

			bReload = true;
			// save the node
			_node = node;
			if(_node.Parent != null)
			{
				// The parent is looked up by ID in the project manager's map, and refreshes come
				// from the mapped node; when none is found, the pane does not listen for
				// refreshes.
				DragnetNode temp = _node.ProjectMgr.FindNodeInMap(_node.Parent.ID);
				if(temp != null)
				{
					temp.NotifyRefreshNeeded+=new DragnetNode.RefreshNeeded(_node_NotifyRefreshNeeded);
					_refreshSource = temp;
				}
			}
		}

		/// <summary>
		/// Shows the given items without running the query at construction.
		/// </summary>
		public QueryResultsPane(System.IServiceProvider serviceProvider, DragnetVsipClient package, DragnetNode node, MantisItemQueryFilter qf, MantisItemExpanded[] items, QueryActionType type):base(serviceProvider)
		{
			base.Initialize();

			myPackage = package;
			_qf = qf;

			// get the data and create the control
			editorControl = new VsipQueryResults(items, node, qf, type);
			_node = node;

			if( rdt == null )
			{
				rdt = Package.GetGlobalService(typeof (SVsRunningDocumentTable)) as IVsRunningDocumentTable;
				vsUIShell = Package.GetGlobalService(typeof(IVsUIShell)) as IVsUIShell;
			}

			if(this._node.Parent != null)
			{
				DragnetNode temp = _node.ProjectMgr.FindNodeInMap(_node.Parent.ID);
				if(temp != null)
				{
					temp.NotifyRefreshNeeded+=new DragnetNode.RefreshNeeded(_node_NotifyRefreshNeeded);
					_refreshSource = temp;
				}
			}
		}

		private void _node_NotifyRefreshNeeded()
		{
			// a saved query's results run the query as it is saved now (it may have been edited since they opened)
			if (editorControl.QueryType == QueryActionType.SavedQuery)
			{
				SavedQuery sq = null;
				try
				{
					Vault.Instance.GCI.GetDragnetSavedQuery(_node.QueryID, ref sq);
					if (sq != null)
					{
						editorControl.QueryFilter = sq.QueryFilter;
					}
				}
				catch (Exception e)
				{
					// the results keep the query they have; the failure is shown
					Vault.Instance.GCI.ShowIssueTrackingCommandException(e, editorControl);
				}
			}
			// Reloads in every case, using the old filter if the saved query could not be read.
			editorControl.ReloadItems();
		}


		/// <summary>
		/// Unsubscribes first so a closed pane no longer reloads. The count never goes below zero,
		/// and a failure while saving the widths is ignored before the base close runs.
		/// </summary>
		protected override void OnClose()
		{
			if(_refreshSource != null)
			{
				_refreshSource.NotifyRefreshNeeded-=new DragnetNode.RefreshNeeded(_node_NotifyRefreshNeeded);
				_refreshSource = null;
			}
			try
			{
				if(this._node != null)
				{
					if(this._node.NumQueries > 0)
					{
						this._node.NumQueries--;
					}
				}

				
				// Stored under "VsipQueryResults", the Name that VsipQueryResults sets and
				// QueryResults.OnLoad reads back.
				VaultClientOperationsLib.LocalSettings.SetString("VsipQueryResults", editorControl.GetSettingString());
			}
			catch{}


			base.OnClose ();
		}


		/// <summary>
		/// This property returns the handle to the user control that should
		/// be hosted in the window pane.
		/// </summary>
		override public System.Windows.Forms.IWin32Window Window
		{
			get
			{ 
				return editorControl;
			}
		}


		#region IVSWindowFrameSignals Members

		public int GetInnerObject(ref Guid iid, out IntPtr ppvObject)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int OnDockableChange(int fDockable)
		{
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int OnMove()
		{
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int OnShow(int fShow)
		{
			// Each time the frame is shown after construction, the query runs again.
			if( (bReload && fShow == 1) )
			{
				_node_NotifyRefreshNeeded();
			}
						
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		public int OnSize()
		{
			return Microsoft.VisualStudio.VSConstants.S_OK;
		}

		#endregion



		#region IOleCommandTarget Members
		/// <summary>
		/// Only the refresh command is handled; every other command, even in the package group,
		/// returns OLECMDERR_E_UNKNOWNGROUP.
		/// </summary>
		int  Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			if(pguidCmdGroup.Equals(GuidList.guidDragnetVsipClientCmdSet))
			{
				if(nCmdID == VsipCustomConstants.cmdIRefreshItem.GetHashCode())
				{
					this._node_NotifyRefreshNeeded();
					return Microsoft.VisualStudio.VSConstants.S_OK;
				}
			}

			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;
		}


		/// <summary>
		/// Answers S_OK for any command of the package group. Commands without a case stay
		/// supported but disabled, and refresh is always enabled.
		/// </summary>
		int Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget.QueryStatus(ref Guid pguidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
		{
			int ret = (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_UNKNOWNGROUP;

			if(pguidCmdGroup.Equals(GuidList.guidDragnetVsipClientCmdSet))
			{
				OLECMDF flags = OLECMDF.OLECMDF_SUPPORTED;// disable everything

				// enable some commands
				switch ((int)prgCmds[0].cmdID)
				{
					case (int)VsipCustomConstants.cmdIConnect:
						if(!Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					case (int)VsipCustomConstants.cmdIGotoItem:
						if(Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;

					case (int)VsipCustomConstants.cmdIDisconnect:
					case (int)VsipCustomConstants.cmdIReconnect:
						if(Vault.Instance.IsConnectedToServer)
						{
							flags |= OLECMDF.OLECMDF_ENABLED;
						}
						break;
					
					case (int)VsipCustomConstants.cmdIRefreshItem:
						flags |= OLECMDF.OLECMDF_ENABLED;
						break;
				}


				ret = (int)Microsoft.VisualStudio.VSConstants.S_OK;
				prgCmds[0].cmdf = (uint)flags;
			}
			return ret;
		}

		#endregion
	}
}
