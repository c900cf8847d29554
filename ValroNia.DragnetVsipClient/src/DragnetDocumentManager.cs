using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace ValroNia.DragnetVsipClient
{
	/// <summary>
	/// Opens a node's editor pane (query editor, item editor, results, At-A-Glance) as a document
	/// window owned by the tree hierarchy and the node's item id, and closes, looks up and renames
	/// that document. A node's document name (moniker) comes from its place in the tree.
	/// </summary>
	public class DragnetDocumentManager
	{
		/// <summary>
		/// Prefix of every document name, so the names never clash with files.
		/// </summary>
		public const string MonikerPrefix = "dragnet://";

		private DragnetNode _node;
		private IVsWindowFrame _frame;

		public DragnetDocumentManager(DragnetNode node)
		{
			_node = node;
		}

		/// <summary>
		/// Builds the document name of node: the captions from the project down to the node,
		/// joined by '/', with the suffix (for example "Edit" or an item id) as a last part.
		/// Example: project "Web", folder "Queries", suffix "Edit" gives "dragnet://Web/Queries/Edit".
		/// </summary>
		public void GetDocName(DragnetNode node, ref string strDoc, string suffix)
		{
			List<string> parts = new List<string>();
			// The root's caption is the product name, the same for every node, so it is left out.
			for (DragnetNode n = node; n != null && !(n is DragnetMgrNode); n = n.Parent)
			{
				if (!String.IsNullOrEmpty(n.Caption))
					parts.Insert(0, n.Caption.Trim());
			}
			if (suffix != null && suffix.Trim().Length > 0)
				parts.Add(suffix.Trim());
			strDoc = MonikerPrefix + String.Join("/", parts.ToArray());
		}

		/// <summary>
		/// Opens pane as a document window with no creation flags.
		/// </summary>
		public int Open(WindowPane pane, out IVsWindowFrame windowFrame, WindowFrameShowAction action, string suffix)
		{
			return Open(pane, out windowFrame, action, 0, suffix);
		}

		/// <summary>
		/// Opens pane as a document window for the node. A node without a document name gets one
		/// from GetDocName; a name already in the running document table gets " (2)", " (3)", ...
		/// so every window has its own document. flags are the shell's document-window creation
		/// flags. Returns the shell's HRESULT; windowFrame is null on failure.
		/// </summary>
		public int Open(WindowPane pane, out IVsWindowFrame windowFrame, WindowFrameShowAction action, uint flags, string suffix)
		{
			windowFrame = null;
			IVsUIShell shell = Package.GetGlobalService(typeof(SVsUIShell)) as IVsUIShell;
			if (shell == null || pane == null)
				return VSConstants.E_FAIL;

			if (String.IsNullOrEmpty(_node.MkDocument))
			{
				string strDoc = null;
				GetDocName(_node, ref strDoc, suffix);
				_node.MkDocument = MakeUnique(strDoc);
			}

			string ownerCaption = _node.ProjectName;
			if (String.IsNullOrEmpty(ownerCaption))
				ownerCaption = _node.Caption;
			string editorCaption = _node.EditorCaption == null ? String.Empty : _node.EditorCaption;

			Guid editorType = Guid.Empty;
			Guid cmdUI = GuidList.guidDragnetVsipClientCmdSet;
			IntPtr punkView = Marshal.GetIUnknownForObject(pane);
			try
			{
				// The pane is both the view and the document data of its window.
				int hr = shell.CreateDocumentWindow(flags, _node.MkDocument, DragnetHierarchy.Hierarchy, _node.ID,
					punkView, punkView, ref editorType, null, ref cmdUI, null, ownerCaption, editorCaption, null, out windowFrame);
				if (ErrorHandler.Failed(hr) || windowFrame == null)
				{
					windowFrame = null;
					return ErrorHandler.Failed(hr) ? hr : VSConstants.E_FAIL;
				}
			}
			finally
			{
				Marshal.Release(punkView);
			}

			_frame = windowFrame;
			_node.IsClosed = false;
			object cookie;
			if (ErrorHandler.Succeeded(windowFrame.GetProperty((int)__VSFPROPID.VSFPROPID_DocCookie, out cookie)) && cookie != null)
				_node.DocCookie = Convert.ToUInt32(cookie);

			switch (action)
			{
				case WindowFrameShowAction.Show:
					return windowFrame.Show();
				case WindowFrameShowAction.ShowNoActivate:
					return windowFrame.ShowNoActivate();
				case WindowFrameShowAction.Hide:
					return windowFrame.Hide();
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Closes the window this manager opened. Returns the shell's HRESULT: E_ABORT
		/// (0x80004004) when the user cancelled the close, S_OK when there was no window.
		/// </summary>
		public int Close(__FRAMECLOSE options)
		{
			if (_frame == null)
				return VSConstants.S_OK;

			int hr = _frame.CloseFrame((uint)options);
			if (ErrorHandler.Succeeded(hr))
			{
				_frame = null;
				_node.DocCookie = 0;
				_node.IsClosed = true;
			}
			return hr;
		}

		/// <summary>
		/// Looks the node's document up in the running document table. isOpenedByUs is true when
		/// the open document belongs to this node of the tree hierarchy.
		/// </summary>
		public void GetDocInfo(out bool isOpen, out bool isDirty, out bool isOpenedByUs, out uint docCookie, out IVsPersistDocData persistDocData)
		{
			isOpen = isDirty = isOpenedByUs = false;
			docCookie = 0;
			persistDocData = null;

			IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (rdt == null || String.IsNullOrEmpty(_node.MkDocument))
				return;

			IVsHierarchy hier;
			uint itemid;
			IntPtr docData = IntPtr.Zero;
			try
			{
				if (ErrorHandler.Failed(rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, _node.MkDocument, out hier, out itemid, out docData, out docCookie)) || docCookie == 0)
					return;

				isOpen = true;
				isOpenedByUs = hier != null && object.ReferenceEquals(hier, DragnetHierarchy.Hierarchy) && itemid == _node.ID;
				if (docData != IntPtr.Zero)
				{
					persistDocData = Marshal.GetObjectForIUnknown(docData) as IVsPersistDocData;
					int dirty;
					if (persistDocData != null && ErrorHandler.Succeeded(persistDocData.IsDocDataDirty(out dirty)))
						isDirty = dirty != 0;
				}
			}
			finally
			{
				if (docData != IntPtr.Zero)
					Marshal.Release(docData);
			}
		}

		/// <summary>
		/// Renames an open document (for example after a new query or item is saved and gets its
		/// server name or id), moves it to item itemidNew of the tree hierarchy, and sets the
		/// window's captions: projectName as owner caption when given, caption as editor caption.
		/// </summary>
		public static void RenameDocument(string oldName, string newName, uint itemidNew, string projectName, string caption)
		{
			IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (rdt == null || String.IsNullOrEmpty(oldName) || String.IsNullOrEmpty(newName))
				return;

			IntPtr punkHier = DragnetHierarchy.Hierarchy == null ? IntPtr.Zero : Marshal.GetIUnknownForObject(DragnetHierarchy.Hierarchy);
			try
			{
				ErrorHandler.ThrowOnFailure(rdt.RenameDocument(oldName, newName, punkHier, itemidNew));
			}
			finally
			{
				if (punkHier != IntPtr.Zero)
					Marshal.Release(punkHier);
			}

			IVsUIShellOpenDocument openDoc = Package.GetGlobalService(typeof(SVsUIShellOpenDocument)) as IVsUIShellOpenDocument;
			if (openDoc == null)
				return;

			Guid logicalView = Guid.Empty;
			IVsUIHierarchy hier;
			uint[] itemid = new uint[1];
			IVsWindowFrame frame;
			int open;
			if (ErrorHandler.Succeeded(openDoc.IsDocumentOpen(null, VSConstants.VSITEMID_NIL, newName, ref logicalView,
				(uint)__VSIDOFLAGS.IDO_IgnoreLogicalView, out hier, itemid, out frame, out open)) && open != 0 && frame != null)
			{
				if (!String.IsNullOrEmpty(projectName))
					frame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, projectName);
				if (caption != null)
					frame.SetProperty((int)__VSFPROPID.VSFPROPID_EditorCaption, caption);
			}
		}

		/// <summary>
		/// strDoc itself when no open document has that name, else the first free "strDoc (n)".
		/// </summary>
		private static string MakeUnique(string strDoc)
		{
			IVsRunningDocumentTable rdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (rdt == null)
				return strDoc;

			string candidate = strDoc;
			for (int n = 2; IsInRdt(rdt, candidate); n++)
				candidate = String.Format("{0} ({1})", strDoc, n);
			return candidate;
		}

		private static bool IsInRdt(IVsRunningDocumentTable rdt, string moniker)
		{
			IVsHierarchy hier;
			uint itemid;
			IntPtr docData;
			uint cookie;
			int hr = rdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, moniker, out hier, out itemid, out docData, out cookie);
			if (docData != IntPtr.Zero)
				Marshal.Release(docData);
			return ErrorHandler.Succeeded(hr) && cookie != 0;
		}
	}
}
