/*
 * Builds a tree of nodes for a Visual Studio hierarchy window in which saved queries and tracked
 * items are shown and opened. Each node links to its parent, first and last child and next
 * sibling, and keeps the same children in the Nodes list; non-root nodes get their item id by
 * registering in the manager's NodeIDMap. Visual Studio reads the tree through GetProperty, which
 * walks those links and the Visible flags. AddChild and Remove keep the chain, the list and the
 * map in step and then notify hierarchy event sinks. The remaining methods open editor panes
 * through a DragnetDocumentManager, replacing _ddm each time, and call the Vault GUI client to
 * list, save, change and delete queries and items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using System.Windows.Forms;
using System.ComponentModel.Design;

using VaultClientPresentationLib;
using MantisLib;

using IServiceProvider = System.IServiceProvider;

namespace ValroNia.DragnetVsipClient
{
	[ComVisible(true)]
	public abstract class DragnetNode : 
		IVsHierarchyEvents,
		Microsoft.VisualStudio.OLE.Interop.IOleCommandTarget,
        IVsHierarchyDeleteHandler,
		IVsUIHierarchy,
		IVsHierarchy
	{
        #region Protected members
        /// <summary>
        /// Tree links. A child is reached from _parentNode._firstChild by following _nextSibling;
        /// there is no back link, so PreviousSibling has to scan.
        /// </summary>
        protected DragnetNode _parentNode;
		protected DragnetNode _nextSibling;
		protected DragnetNode _firstChild;
		protected DragnetNode _lastChild;
        /// <summary>
        /// Only assigned when AddChild puts a visible node at the head of the list. GetProperty
        /// works out the first visible child by its own scan instead of reading this field.
        /// </summary>
        protected DragnetNode _firstVisibleChild;
        /// <summary>
        /// The root of the tree. The root constructor sets it to this node, and the child
        /// constructor sets it to the root passed in. Its NodeIDMap hands out ids and is enumerated
        /// for event notification.
        /// </summary>
        protected DragnetMgrNode _mgr;
        #endregion members

        #region internal members
		private string _Caption;
		private uint _Id;
		private uint _ParentId;
        private int _IconIndex;
        /// <summary>
        /// Running-document cookie. GetProperty returns it for VSHPROPID_ItemDocCookie on every
        /// node except the root.
        /// </summary>
        public  uint        DocCookie;
        private int         _MenuGroupID;
        private object      _tag;
        #endregion internal members

        #region COM members

        /////////////////////////////////////////////////////////////////////
        // Web browser related methods and members
        /////////////////////////////////////////////////////////////////////

        private IVsWebBrowser _webBrowser;
        private IVsWindowFrame _frameWindow;

	    #endregion
		
		protected string _editorCaption;
		private int _projID;
		/// <summary>
		/// Document manager for the editor window tied to this node. The pane-opening methods
		/// replace it with a manager for whichever node the pane was opened for, so Remove closes
		/// whatever was opened last through this node.
		/// </summary>
		protected DragnetDocumentManager _ddm;
		private int _queryID;
        private QueryAction _action = QueryAction.None;
        private string _projectName = string.Empty;
        /// <summary>
        /// Holds the same children as the _firstChild/_nextSibling chain. AddChild appends here and
        /// RemoveChild removes from here; folder lookups in QueryForm and SaveQuery search this
        /// list.
        /// </summary>
        private ArrayList _Nodes = new ArrayList();

        /// <summary>
        /// Hidden nodes stay in the tree but are skipped by OnDragnetItemAdded, reported through
        /// VSHPROPID_IsHiddenItem, and passed over when the first visible child is computed.
        /// </summary>
        public bool Visible = true;
        public bool CanExecuteCommand = true;
        public bool IsClosed;

        public ArrayList Nodes
        {
            get { return _Nodes; }
            set { _Nodes = value; }
        }

        #region Event and delegate definition(s)
        private EventHandler<HierarchyNodeEventArgs> onChildAdded;
        private EventHandler<HierarchyNodeEventArgs> onChildRemoved;
        public delegate void RefreshNeeded();
        #endregion region event definitions

        /// <summary>
        /// Called by DoActionHandler; each concrete node type defines what its command does.
        /// </summary>
        public abstract void DoAction();

        #region Constructor(s)
        /// <summary>
        /// Constructor for the top-level DragnetNode.
        /// </summary>
        /// <param name="caption"></param>
		public DragnetNode(string caption)
		{
			// The root constructor casts this to DragnetMgrNode, so only a DragnetMgrNode subclass
			// can call it without an InvalidCastException. The root takes the fixed VSITEMID_ROOT
			// id instead of an id from the map.
			_Caption = caption;
         
			_ParentId = VSConstants.VSITEMID_ROOT;
			_IconIndex = 0;
            _mgr = (DragnetMgrNode)this;
            _ddm = new DragnetDocumentManager(this);
            this.ID = VSConstants.VSITEMID_ROOT;
		}

        public DragnetNode(DragnetNode root, string caption, uint parentId, int menuGroup, int iconIndex)
		{
            
			// The node registers itself in the root's NodeIDMap here. AddChild later checks that
			// the map entry for this ID still points at this node, so the node must be built
			// before it is added.
			_Caption = caption;
			_ParentId = parentId;
			_IconIndex = iconIndex;
			_MenuGroupID = menuGroup;
            _mgr = (DragnetMgrNode)root;
            _ddm = new DragnetDocumentManager(this);
            // this is the unqiue id generator
            this.ID = _mgr.NodeIDMap.Add(this);
		}
        #endregion Constructors

        #region Properties
        public int QueryID
		{
			get { return _queryID; }
			set { _queryID = value;}
		}

        public string ProjectName
        {
            get
            {
                // A name stored on the node wins. A null or empty name falls back to the manager's
                // ProjectsHash entry for ProjID, which may itself be null.
                if((_projectName != null) && (_projectName != String.Empty))
                    return _projectName;
                else 
                    return (String)(ProjectMgr.ProjectsHash[ProjID]); 
            }
            set { _projectName = value; }
        }

        public string Caption
        {
            get { return _Caption; }
            set { _Caption = value; }
        }

        public string EditorCaption
        {
            get { return _editorCaption; }
            set { _editorCaption = value; }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public uint ID
        {
            get { return _Id; }
            set { _Id = value; }
        }

        public uint ParentID
        {
            get { return _ParentId; }
            set { _ParentId = value; }
        }

        public DragnetNode FirstChild
        {
            get { return _firstChild; }
        }


        /// <summary>
        /// Returns the first Visible Child of this node
        /// </summary>
        public DragnetNode FirstVisibleChild
        {
            get { return _firstVisibleChild; }
        }

        public DragnetNode Parent
        {
            get { return _parentNode; }
        }
        
        public DragnetNode LastChild
        {
            get { return _lastChild; }
        }

        public DragnetNode NextSibling
        {
            get { return _nextSibling; }
        }

        public DragnetMgrNode ProjectMgr
        {
            get { return _mgr; }
        }

        public int IconIndex
        {
            get { return _IconIndex; }
            set { _IconIndex = value; }
        }

        public int ProjID
        {
            get { return _projID; }
            set { _projID = value; }
        }

        public int MenuID
        {
            get { return _MenuGroupID; }
            set { _MenuGroupID = value; }
        }

        public DragnetDocumentManager DocMgr
        {
            get { return _ddm; }
        }

        public string MkDocument
        {
            get { return _mkDoc; }
            set { _mkDoc = value; }
        }
        #endregion

        #region Event definitions 
        /// <summary>
        /// Notify when a child is added. This is used
        /// by the project root to add incrementally.
        /// </summary>
        internal event EventHandler<HierarchyNodeEventArgs> OnChildAdded
        {
            add { onChildAdded += value; }
            remove { onChildAdded -= value; }
        }

        /// <summary>
        /// Notify when a child is removed.
        /// </summary>
        internal event EventHandler<HierarchyNodeEventArgs> OnChildRemoved
        {
            add { onChildRemoved += value; }
            remove { onChildRemoved -= value; }
        }

        public event DragnetNode.RefreshNeeded NotifyRefreshNeeded;
        #endregion


        public QueryAction Action
        {
            get { return _action; }
            set { _action = value; }
        }


        /// <summary>
        /// Always returns an empty string.
        /// </summary>
        public string GetFullIDPath()
        {
            return String.Empty;
        }

        #region AddChild
        /// <summary>
        /// Checks the node's id against the map first, then finds where to insert it in the sibling
        /// chain, links it in, sets its parent, appends it to Nodes and notifies listeners.
        /// </summary>
        public virtual void AddChild(DragnetNode node)
		{
			if (node == null)
			{
				throw new ArgumentNullException("node");
			}
            // The node must already occupy its own slot in NodeIDMap. If the slot is empty and the
            // id is within the map's count, the node is put back into it. Any other mismatch, such
            // as another node holding the id, throws InvalidOperationException.
            Object check = ProjectMgr.NodeIDMap[node.ID];
            if (!Object.ReferenceEquals(node,check as DragnetNode))
            {
                // We have an attempt to insert an item with an existing id, or and id not being in the correct
                // range
                if (check == null && node.ID <= (ulong)(ProjectMgr.NodeIDMap.Count))
                {
                    // The id but the node was misplaced, resurrect it
                    ProjectMgr.NodeIDMap.SetAt(node.ID, node);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }

			// Figure out where to insert it
			DragnetNode prev = null;
			// Nodes are appended at the end unless the insert position is found earlier. Only a
			// DragnetActionQueryNode with CustomQuery action stops early: it stops before the
			// first existing child whose action is neither MyOpen nor None and whose caption sorts
			// after its own. Example: children custom "A", "C" and a new custom "B": at "A" the
			// compare is positive, so prev becomes "A"; at "C" it is negative, so the loop stops
			// and "B" is linked after "A".
			for (DragnetNode tnode = _firstChild; tnode != null; tnode = tnode._nextSibling)
			{
                if (tnode.Action != QueryAction.MyOpen && tnode.Action != QueryAction.None)
                {
                    if (node is DragnetActionQueryNode)
                    {
                        if (node.Action == QueryAction.CustomQuery)
                            if (String.Compare(node.Caption, tnode.Caption) < 0)
                                break;
                    }
                }

				prev = tnode;
			}

			// Insert it
			if (prev != null)
			{
				// Link it in after 'prev'
				node._nextSibling = prev._nextSibling;
				// Adding after prev keeps the rest of the chain behind the new node. _lastChild
				// only moves when prev was the tail.
				prev._nextSibling = node;

				// Up-grade _last if it's the new tail
				if (prev == _lastChild)
				{
					_lastChild = node;
				}
			}
			else
			{
				// It's the new head of the list - link it in
				if (_lastChild == null)
				{
					// An empty list also gets its tail set here, so a single child is both first
					// and last.
					_lastChild = node;
				}
				node._nextSibling = _firstChild;
				_firstChild = node;
				// Only head insertions update the cached first visible child. A visible node
				// appended later leaves the cache unchanged.
				if (node.Visible)
					_firstVisibleChild = node;
			}
			node._parentNode = this;

			// Add it to our map
            _Nodes.Add(node);

			// Notify mgr and shim of new item
            OnDragnetItemAdded(this, node);
		}
        #endregion

        /// <summary>
        /// Reports a new visible child to each entry enumerated from NodeIDMap, passing the child's
        /// previous sibling id (or VSITEMID_NIL when it is first). A sink returning E_NOTIMPL is
        /// ignored; any other failure HRESULT is turned into an exception.
        /// </summary>
        private void OnDragnetItemAdded(DragnetNode parent, DragnetNode child)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");
			if (child == null)
				throw new ArgumentNullException("child");

			// notify only visible items
			if (!child.Visible)
				return;

            // Found by a linear scan of the parent's chain, so this must run after AddChild has
            // linked the node.
            DragnetNode sibling = child.PreviousSibling;
			uint siblingid = (uint) (sibling != null ? sibling.ID : VSConstants.VSITEMID_NIL);

			foreach (IVsHierarchyEvents hierarchyEvent in ProjectMgr.NodeIDMap)
			{
				int returnValue = hierarchyEvent.OnItemAdded(parent.ID, siblingid, child.ID);
				if (ErrorHandler.Failed(returnValue) && returnValue != VSConstants.E_NOTIMPL)
					ErrorHandler.ThrowOnFailure(returnValue);
			}

		}

		/// <summary>
		/// Tears down in a fixed order: close the node's document, report the deletion, remove
		/// children recursively, unlink from the parent, drop the map entry, walk the running
		/// document table, raise onChildRemoved on the parent, and invalidate the parent's items.
		/// </summary>
		public virtual void Remove(bool removeFromStorage)
		{
            if (_ddm != null)
            {
                // The close flag depends on removeFromStorage. If Close returns this particular
                // code, the whole removal stops here and the node stays in the tree and the map.
                if (_ddm.Close(removeFromStorage ? (__FRAMECLOSE)0x10100 : (__FRAMECLOSE)0x10400) == -2147467260)
                    return;
            }

            this.OnDragnetItemRemoved();

            // Remove all children from our parent
			for (DragnetNode child = this.FirstChild; child != null; child = child.NextSibling)
			{
				child.Remove(false);
			}

			// Remove me from my parent
			if (this.Parent != null)
			{
				this.Parent.RemoveChild(this);
			}

            // Remove me from my map
            if (_mgr != null)
            {
                if (_mgr.NodeIDMap != null)
                {
                    // Any exception from removing the map entry is swallowed so the rest of the
                    // teardown still runs.
                    try
                    {
                        _mgr.RemoveFromMap(this._Id);
                    }
                    catch { }
                }
            }

            CloseDocumentWindow(this);

            // Notify to refresh the node tree.
            if (Parent != null && Parent.onChildRemoved != null)
            {
                HierarchyNodeEventArgs args = new HierarchyNodeEventArgs(this);
                Parent.onChildRemoved(Parent, args);
            }

            if (Parent != null)
                OnInvalidateItems(Parent.ID);
		}

    	/// <summary>
    	/// Walks every running-document-table entry one cookie at a time and reads its document
    	/// info, releasing the returned document-data pointer each time. The node argument is not
    	/// used by this code. It throws if the running document table service cannot be found.
    	/// </summary>
    	private void CloseDocumentWindow(DragnetNode node)
		{
			IVsRunningDocumentTable pRdt;
			IEnumRunningDocuments pEnum;

            // use the global Running Document Table service to get the doc cookie
                pRdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;

                if (null == pRdt)
                {
                    throw new InvalidOperationException();
                }

                // The loop only runs when GetRunningDocumentsEnum returns a positive HRESULT. A
                // plain S_OK (0) skips the walk.
                if (pRdt.GetRunningDocumentsEnum(out pEnum) > 0)
                {

                    uint[] cookie = new uint[1];
                    pEnum.Reset();

                    uint celt;
                    while (pEnum.Next(1, cookie, out celt) == VSConstants.S_OK)
                    {
                        uint pdwRDTFlags;
                        string pbstrMkDocument;
                        IntPtr ppunkDocData = System.IntPtr.Zero;
                        IVsHierarchy pHier;
                        uint pitemid = VSConstants.VSITEMID_NIL;
                        uint dwReadLocks;

                        // GetDocumentInfo
                        ErrorHandler.ThrowOnFailure(
                          pRdt.GetDocumentInfo(
                            cookie[0],
                            out pdwRDTFlags,
                            out dwReadLocks,
                            out pdwRDTFlags,
                            out pbstrMkDocument,
                            out pHier,
                            out pitemid,
                            out ppunkDocData
                            )
                          );

                        // GetDocumentInfo hands back an AddRef'd IUnknown pointer, so it is
                        // released at once to keep the reference count balanced.
                        if (ppunkDocData != IntPtr.Zero)
                            Marshal.Release(ppunkDocData);
                    }
                }
            
		}

        /////////////////////////////////////////////////////////////////////
        // IVsHierarchyEvents methods and events
        /////////////////////////////////////////////////////////////////////


        /// <summary>
        /// Tells the hierarchy event handlers that this node was deleted.
        /// </summary>
        public void OnDragnetItemRemoved()
        {
            // Notify listeners of the removed item
            if (this.ProjectMgr.NodeIDMap.Count > 0)
            {
                // The sinks are copied into a list first, so the map is no longer being enumerated
                // while OnItemDeleted runs. Null entries are skipped.
                List<IVsHierarchyEvents> events = new List<IVsHierarchyEvents>();
                foreach (IVsHierarchyEvents hierarchyEvent in this.ProjectMgr.NodeIDMap)
                {
                    if (hierarchyEvent == null)
                        continue;
                    events.Add(hierarchyEvent);
                }
                foreach (IVsHierarchyEvents hierarchyEvent in events)
                {
                    int returnValue = hierarchyEvent.OnItemDeleted(this.ID);
                    if (ErrorHandler.Failed(returnValue) && returnValue != VSConstants.E_NOTIMPL)
                        ErrorHandler.ThrowOnFailure(returnValue);
                }
            }
        }

        /// <summary>
        /// Iterates a copy of Nodes because RemoveChild removes entries from Nodes. Children are
        /// only unlinked and unmapped; no documents are closed and no events are raised.
        /// </summary>
        public void ClearNodes()
        {
            foreach (DragnetNode node in new ArrayList(Nodes))
            {
                RemoveChild(node);
            }
        }

        /// <summary>
        /// Drops the node from NodeIDMap and from Nodes before searching the chain. If the node is
        /// not in the chain, InvalidOperationException is thrown after those two removals have
        /// already happened.
        /// </summary>
        public void RemoveChild(DragnetNode node)
		{

			if (node == null)
			{
				throw new ArgumentNullException("node");
			}

            _mgr.NodeIDMap.Remove(node);
            Nodes.Remove(node);

			// Unlink the node
			DragnetNode prev = null;
			for (DragnetNode tnode = _firstChild; tnode != null; tnode = tnode._nextSibling)
			{
				if (tnode == node)
				{
					if (prev != null)
						prev._nextSibling = tnode._nextSibling;
					// When the tail is removed, its predecessor becomes the new tail.
					if (tnode == _lastChild)
					{
						if (prev == _lastChild)
							_lastChild = null;
						else
							_lastChild = prev;
					}
					// Removing the head moves _firstChild to the next node. _firstVisibleChild is
					// not updated here.
					if (tnode == _firstChild)
						_firstChild = tnode._nextSibling;
					return;
				}
				prev = tnode;
			}
			throw (new InvalidOperationException("Node not found"));
		}



		[System.ComponentModel.Browsable(false)]
		public DragnetNode PreviousSibling
		{
			// Returns null for the first child and for a node with no parent. Scan cost grows with
			// the number of siblings.
			get 
			{
				if (_parentNode == null)
					return null;

				// Find my younger sibling
				DragnetNode prev = null;
				for (DragnetNode tnode = _parentNode._firstChild; tnode != null; tnode = tnode._nextSibling)
				{
					if (tnode == this)
						break;
					prev = tnode;
				}
				return prev;
			}
		}



        /// <summary>
        /// An item id opens that item's editor. Any other goto type runs the filter as a query for
        /// this node's project.
        /// </summary>
        public void ShowGoto(GotoType type, MantisItemQueryFilter qf, int itemid)
        {
            if (type == GotoType.ItemID)
            {
                CreateAndShowItem(itemid);
            }
            else
            {
                this.RunQuery(qf, false);
            }
        }

        /// <summary>
        /// Builds a CustomQuery child for a saved query, links it in caption order through
        /// AddChild, and records its document name as MkDocument. Any exception, from AddChild or
        /// from GetDocName, returns null, even if the node was already linked in.
        /// </summary>
        internal DragnetActionQueryNode AddQueryNode(SavedQuery sq)
        {
            DragnetActionQueryNode node = new DragnetActionQueryNode(this._mgr, sq.Name, this.ID, QueryAction.CustomQuery, ProjID, 516);
            node.ProjID = ProjID;
            node.Visible = true;
            node.QueryID = sq.QueryID;
            try
            {
                string strDoc = null;
                this.AddChild(node);
                _ddm.GetDocName(node, ref strDoc, null);
                node.MkDocument = strDoc;
            }
            catch (Exception)
            {
                return null;
            }
            return node;
        }

        /// <summary>
        /// On a project node the query form is opened for the project's first DragnetQueriesFolder
        /// child instead, so new queries end up under that folder. If there is no such folder, the
        /// form opens for the project node itself.
        /// </summary>
        public void QueryForm()
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            // If this is a project Create the query under Queries node
            DragnetNode node = this;
            if (this is DragnetProjectNode)
            {
                for (int i = 0; i < Nodes.Count; ++i)
                {
                    DragnetNode tmp = (DragnetNode)Nodes[i];
                    if (tmp is DragnetQueriesFolder)
                    {
                        node = tmp;
                        break;
                    }
                }
            }

            // The MkDocument is cleared and the editor caption set before the pane is built, so
            // the document manager names the window from these values.
            node.MkDocument = null;
            node.EditorCaption = " - Query";
            QueryEditorPane pane = new QueryEditorPane(sp, DragnetVsipClient.Package, node, FormMode.Add, null);
            _ddm = new DragnetDocumentManager(node);
            uint flags = 0x500208;
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, flags, String.Empty);
        }

        /// <summary>
        /// Opens the query editor in edit mode with the saved query. MkDocument is cleared first,
        /// as in QueryForm.
        /// </summary>
        public void EditQueryForm(SavedQuery sq)
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            this.MkDocument = null;
            this.EditorCaption = " - " + sq.Name;
            QueryEditorPane pane = new QueryEditorPane(sp, DragnetVsipClient.Package, this, FormMode.Edit, sq);
            _ddm = new DragnetDocumentManager(this);
            uint flags = 0x500200;
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, flags, "Edit");
        }

        protected void Exec_icmdQuery(object sender, EventArgs e)
        {
            QueryForm();
        }

        /// <summary>
        /// Creates a hidden item node under this node so the new-item editor has a hierarchy item
        /// to attach to. The node never shows in the tree because Visible is false before AddChild
        /// runs.
        /// </summary>
        public void AddItem()
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            DragnetItemNode node = new DragnetItemNode(this.ProjectMgr, this.Caption, this.ID, ProjID, 0);
            node.Visible = false;
            node.EditorCaption = " - New Item";
            this.AddChild(node);
            AddItemEditorPane pane = new AddItemEditorPane(sp, DragnetVsipClient.Package, node, FormMode.Add, null);
            _ddm = new DragnetDocumentManager(node);
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, String.Empty);
        }


        protected void Exec_icmdAddItem(object sender, System.EventArgs e)
        {
            this.AddItem();
        }

        protected void Exec_icmdNewQuery(object sender, EventArgs e)
        {
            this.QueryForm();
        }

        /// <summary>
        /// Always returns 0.
        /// </summary>
        public virtual int SaveItem(ref object item)
        {
            return 0;
        }

        /// <summary>
        /// Marks each command as supported and enabled by OR-ing both flags into result, and keeps
        /// bits already set.
        /// </summary>
        protected virtual int QueryStatusOnNode(Guid guidCmdGroup, uint cmd, IntPtr pCmdText, ref int result)
        {
            result |= (int)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_SUPPORTED | (int)Microsoft.VisualStudio.OLE.Interop.OLECMDF.OLECMDF_ENABLED;
            return 0;
        }


        /// <summary>
        /// Generic handler that implements DoAction in the node.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected void DoActionHandler(object sender, EventArgs args)
        {
            DoAction();
        }

        /// <summary>
        /// Raises NotifyRefreshNeeded when at least one handler is attached; with no handlers it
        /// does nothing.
        /// </summary>
        public void RefreshQuery()
        {
            if (NotifyRefreshNeeded != null)
            {
                NotifyRefreshNeeded();
            }
        }

        protected void NotifyRefreshNeededHandler(object sender, EventArgs args)
        {
            if (NotifyRefreshNeeded != null)
            {
                NotifyRefreshNeeded();
            }
        }

        protected void AddMenuCommands(int menuid)
        {
            if (!ProjectMgr.AreMenuItemsConnected(menuid))
            {
                OleMenuCommandService mcs = DragnetVsipClient.Package.GetSvc(typeof(IMenuCommandService)) as OleMenuCommandService;
            }
        }

        /// <summary>
        /// pointerToVariant points to a VARIANT whose 32-bit value packs the click position: the
        /// low 16 bits are x and the high 16 bits are y, each read as a signed short. Example:
        /// 0x00C80064 gives x = 0x64 = 100 and y = 0xC8 = 200.
        /// </summary>
        public virtual int DisplayContextMenu(IntPtr pointerToVariant)
        {
            // Get the variant values to inspect the right click position
           
            if (this == null)
                return 0;

            this.AddMenuCommands(MenuID);
            OleMenuCommandService mcs = DragnetVsipClient.Package.GetSvc(typeof(IMenuCommandService)) as OleMenuCommandService;

            if (mcs != null)
            {
                CommandID menuID = new CommandID(GuidList.guidDragnetVsipClientCmdSet, MenuID);

                try
                {
                    // Any failure while reading the variant or showing the menu is written to the
                    // trace and reported as S_FALSE instead of being thrown.
                    object data = Marshal.GetObjectForNativeVariant(pointerToVariant);
                    uint rawPosition = (uint)data;
                    short x = (short)((rawPosition << 16) >> 16);
                    short y = (short)((rawPosition & 0xffff0000) / 0x00010000);
                    ((MenuCommandService)mcs).ShowContextMenu(menuID, x, y );
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                    return VSConstants.S_FALSE;
                }
            }
			
            return VSConstants.S_OK;
        }




		/// <summary>
		/// Returns true only when the document's hierarchy supports IVsPersistHierarchyItem and
		/// reports the item dirty (fDirty == 1). Without the running document table, or with a
		/// hierarchy that lacks that interface, it returns false and leaves the out values null or
		/// 0.
		/// </summary>
		public bool VerifyFileDirtyInRdt(string document, out IVsHierarchy pHier, out IVsPersistDocData ppDocData, out uint cookie)
		{
			int fDirty = 0;
			pHier = null;
			ppDocData = null;
			cookie = 0;

			IVsRunningDocumentTable pRdt = Package.GetGlobalService(typeof(SVsRunningDocumentTable)) as IVsRunningDocumentTable;
			if (null != pRdt)
			{
				uint dwReadLocks;
				IntPtr docData;
				uint itemid;
				IVsHierarchy hier;

				// RDT_NoLock looks the document up without adding a read or edit lock. A failure
				// HRESULT becomes an exception.
				ErrorHandler.ThrowOnFailure(pRdt.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_NoLock, document, out hier, out itemid, out docData, out dwReadLocks));

				// Defer to document first to check if file was changed outside the environment.
				IVsPersistHierarchyItem pPersistentHierachyItem = hier as IVsPersistHierarchyItem;
				if (pPersistentHierachyItem != null)
				{
					ErrorHandler.ThrowOnFailure(pPersistentHierachyItem.IsItemDirty(itemid, docData, out fDirty));
					cookie = dwReadLocks;
					ppDocData = Marshal.GetObjectForIUnknown(docData) as IVsPersistDocData;
					// The IUnknown from FindAndLockDocument is released after the managed wrapper
					// has been taken.
					Marshal.Release(docData); // Release the lock we put on from FindAndLockDocument
					pHier = hier;
				}
			}
			return fDirty == 1;
		}

		/// <summary>
		/// The first call creates a browser window owned by this node and stores it with its frame.
		/// Later calls reuse that browser and only navigate it. The frame's hierarchy and item-id
		/// properties are set so the window is tied to this item.
		/// </summary>
		public void NavigateTo(string strURL)
		{
			if (_webBrowser == null)
			{
				// Create the Web Browser window
				IVsWebBrowsingService webBrowsingService = Package.GetGlobalService(typeof(SVsWebBrowsingService)) as IVsWebBrowsingService;
				uint createFlags = 0x400;
				Guid ownerGuid = GuidList.guidToolWindowPersistance;
				webBrowsingService.CreateWebBrowser(createFlags, ref ownerGuid, _Caption, strURL, (IVsWebBrowserUser)this, out _webBrowser, out _frameWindow);
				_frameWindow.SetProperty((int)__VSFPROPID.VSFPROPID_Hierarchy, DragnetHierarchy.Hierarchy);
				_frameWindow.SetProperty((int)__VSFPROPID.VSFPROPID_ItemID, _Id);
			}
			else
			{
				_webBrowser.Navigate(0, strURL);
			}

            if (_frameWindow != null)
            {
                _frameWindow.Show();
            }
		}

		#region IVsUIHierarchy Members
		public bool AllowPasteCommand()
		{
			return false;
		}

		public int Exec(ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			throw (new Exception("The method or operation is not implemented."));
		}

		public int QueryStatus(ref Guid pguidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
		{
			// The standard 97 command group is answered with S_FALSE. Any other group gets the
			// fixed error code below.
			if (pguidCmdGroup == VsMenus.guidStandardCommandSet97)
			{
				return VSConstants.S_FALSE;
			}
			return unchecked((int) 0x80040104);
		}
		#endregion

        /// <summary>
        /// Fetches the item's full details from the server. When details come back, it opens them
        /// in an item editor attached to a new hidden child node. When none come back, it shows a
        /// message only while connected to the server.
        /// </summary>
        internal void CreateAndShowItem(int itemID)
        {
            MantisItemFullDetail fullDetails = null;
            ((GUIClientInstance)Vault.Instance.GCI).ListDragnetItemFullDetails(itemID, out fullDetails);
            if (fullDetails != null)
            {
                IVsWindowFrame windowFrame = null;

                IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;
                // The caption combines the project name and the item id, e.g. project "Web" and
                // item 42 give "Web - Item: 42".
                DragnetItemNode node = new DragnetItemNode(this.ProjectMgr, fullDetails.Project + " - Item: " + fullDetails.ID, this.ID, ProjID, 0);
                node.EditorCaption = " - Item: " + fullDetails.ID;
                node.Visible = false;
                this.AddChild(node);

                _ddm = new DragnetDocumentManager(node);
                // this is to fix a problem when the user tries to create a new
                // item from the item_goto - all the project details are actually
                // stored in the config repositories, not in each item; so we are not
                // tracking it in that field. For the edit window to poulate correctly,
                // we need to make sure that node.projectname has the right value
                if (node.ProjectName == null || node.ProjectName == String.Empty)
                    node.ProjectName = fullDetails.Project;
                // The item id text is passed to Open as the last argument, which the document
                // manager receives along with the pane.
                uint flags = 0x500208;
                AddItemEditorPane pane = new AddItemEditorPane(sp, DragnetVsipClient.Package, node, FormMode.Edit, fullDetails);
                _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, flags, fullDetails.ID.ToString());
            }
            else
            {
                if (Vault.Instance.IsConnectedToServer)
                    MessageBox.Show("The requested item does not exist in the selected project.");
            }
        }

        /// <summary>
        /// Opens the At-A-Glance pane attached to a new hidden child node. That child only gets an
        /// editor caption when this node is itself a DragnetActionQueryNode.
        /// </summary>
        internal void DisplayAtAGlance()
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            DragnetActionQueryNode node = new DragnetActionQueryNode(this.ProjectMgr, String.Empty, this.ID, QueryAction.AtAGlance, this.ProjID, 0);
            if (this is DragnetActionQueryNode)
            {
                node.EditorCaption = " - At-A-Glance";
            }
            node.Visible = false;
            this.AddChild(node);
            _ddm = new DragnetDocumentManager(node);

            AtAGlancePane pane = new AtAGlancePane(sp, DragnetVsipClient.Package, node);
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, String.Empty);
        }

        /// <summary>
        /// DisplayRecentAdditions, DisplayRecentComments and DisplayRecentUpdates build the same
        /// filter, differing only in which date is filtered and sorted: at most 20 rows, dated up
        /// to now, limited to this node's ProjID, with one sort on that date column.
        /// </summary>
        internal void DisplayRecentAdditions()
        {
            MantisItemQueryFilter mf = new MantisItemQueryFilter();
            mf.DateItemAreas = MantisItemDateAreaFlag.DateCreated;
			mf.RowLimit = 20;
			mf.DateTo = DateTime.Now;
            mf.ProjectLevelFilterID = ProjID;

			MantisItemQuerySort[] sorts = new MantisItemQuerySort[1];
			sorts[0] = new MantisItemQuerySort("Date Created", false);
            mf.Sorts = sorts;

            DisplayQueryResults(mf, "Recently Added", QueryActionType.NewItems);
        }

        internal void DisplayRecentComments()
        {
            MantisItemQueryFilter mf = new MantisItemQueryFilter();
            mf.DateItemAreas = MantisItemDateAreaFlag.DateCommented;
			mf.RowLimit = 20;
			mf.DateTo = DateTime.Now;
            mf.ProjectLevelFilterID = ProjID;
			
			MantisItemQuerySort[] sorts = new MantisItemQuerySort[1];
			sorts[0] = new MantisItemQuerySort("Date Commented", false);
            mf.Sorts = sorts;

            DisplayQueryResults(mf, "Recently Commented", QueryActionType.Comments);
        }

        internal void DisplayRecentUpdates()
        {
            MantisItemQueryFilter mf = new MantisItemQueryFilter();
            mf.DateItemAreas = MantisItemDateAreaFlag.DateModified;
			mf.RowLimit = 20;
			mf.DateTo = DateTime.Now;
            mf.ProjectLevelFilterID = ProjID;

			MantisItemQuerySort[] sorts = new MantisItemQuerySort[1];
			sorts[0] = new MantisItemQuerySort("Date Modified", false);
			mf.Sorts = sorts;

			DisplayQueryResults(mf, "Recently Updated", QueryActionType.ModifiedItems);
        }

        /// <summary>
        /// Shows rows the caller has already fetched. A null or empty caption becomes " - Query
        /// Results". Unlike DisplayQueryResults, it does not change NumQueries.
        /// </summary>
        internal void DisplaySavedQueryResults(MantisItemExpanded[] items, MantisItemQueryFilter qf, string ecaption)
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            QueryResultsPane pane = null;

            DragnetNode node = this;

            node.MkDocument = null;
            if (ecaption != null && ecaption != String.Empty)
            {
                node.EditorCaption = " - " + ecaption;
            }
            else
            {
                node.EditorCaption = " - Query Results";
            }
            pane = new QueryResultsPane(sp, DragnetVsipClient.Package, node, qf, items, QueryActionType.SavedQuery);
            _ddm = new DragnetDocumentManager(node);
            uint flags = 0x510028;
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, flags, String.Empty);
        }

        /// <summary>
        /// Opens a results pane that receives the filter and action type rather than fetched rows.
        /// NumQueries is incremented after each open.
        /// </summary>
        internal void DisplayQueryResults(MantisItemQueryFilter qf, string ecaption, QueryActionType type)
        {
            IVsWindowFrame windowFrame = null;

            IServiceProvider sp = DragnetVsipClient.Package.GetSvc(typeof(IServiceProvider)) as IServiceProvider;

            QueryResultsPane pane = null;

            DragnetNode node = this;

            node.MkDocument = null;
            if (ecaption != null && ecaption != String.Empty)
            {
                node.EditorCaption = " - " + ecaption;
            }
            else
            {
                node.EditorCaption = " - Query Results";
            }
            pane = new QueryResultsPane(sp, DragnetVsipClient.Package, node, qf, type);
            _ddm = new DragnetDocumentManager(node);
            uint flags = 0x510028;
            _ddm.Open(pane, out windowFrame, WindowFrameShowAction.Show, flags, " New Query");
            node.NumQueries++;
        }

		public int NumQueries;

        /// <summary>
        /// Adds one CustomQuery child for each saved query of ProjID. Nothing is removed first, so
        /// calling this again adds the same queries again as new nodes with new ids. A null result
        /// from the server adds nothing.
        /// </summary>
        public void UpdateQueryNodes()
        {
            SavedQuery[] queries = null;
            ((GUIClientInstance)Vault.Instance.GCI).ListSavedDragnetQueries(ProjID, ref queries);
            if (queries != null)
            {
                DragnetActionQueryNode node;
                foreach (SavedQuery sq in queries)
                {
                    node = new DragnetActionQueryNode(this._mgr, sq.Name, this.ID, QueryAction.CustomQuery, ProjID, 516);
                    node.ProjID = ProjID;
                    node.QueryID = sq.QueryID;
                    this.AddChild(node);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the server accepts the change and 1 when it does not.
        /// </summary>
        internal int ModifyQuery(SavedQuery sq)
        {
            if (!((GUIClientInstance)Vault.Instance.GCI).ModifyDragnetQuery(sq))
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Returns 1 when the server refuses the save. On success it finds the queries folder (this
        /// node, the parent of a query node, or a project's first folder child), adds the new query
        /// node there, and renames the open document to the query's name. A rename failure is
        /// swallowed, including the case where no folder was found, and 0 is still returned.
        /// </summary>
        internal int SaveQuery(string name, MantisItemQueryFilter qf, ref SavedQuery sq)
        {
            if (! ((GUIClientInstance)Vault.Instance.GCI).SaveDragnetQuery(name, qf, ref sq))
            {
                return 1;
            }
            string strDoc;
            DragnetNode queriesNode = null;
            string projectName = this.ProjectName;
            if (this is DragnetQueriesFolder)
                queriesNode = this;
            else if (this is DragnetActionQueryNode)
                queriesNode = Parent;
            else if (this is DragnetProjectNode)
            {
                for (int i = 0; i < Nodes.Count; ++i)
                {
                    DragnetNode tmp = (DragnetNode)Nodes[i];
                    if (tmp is DragnetQueriesFolder)
                    {
                        queriesNode = tmp;
                        break;
                    }
                }
            }
            strDoc = String.Empty;

            if (queriesNode != null)
                queriesNode.AddQueryNode(sq);
            // The edit-mode document name for this node becomes the rename target; the current
            // MkDocument is the source.
            _ddm.GetDocName(this, ref strDoc, "Edit");
            try
            {
                DragnetDocumentManager.RenameDocument(this.MkDocument, strDoc, queriesNode.ID, projectName, sq.Name);
            }
            catch
            {
            }

            return 0;
        }

        /// <summary>
        /// Only fills in project scope when the filter has none. ProjectLevelFilterID is always set
        /// to ProjID, but the Projects array is set only for a positive ProjID, so 0 leaves it
        /// null.
        /// </summary>
        internal void RunQuery(MantisItemQueryFilter qf, bool bSendDetails)
        {
            if (qf.Projects == null)
            {
                qf.ProjectLevelFilterID = ProjID;
                if (ProjID > 0)
                {
                    qf.Projects = new int[] { ProjID };
                }
            }
            DisplayQueryResults(qf, String.Empty, QueryActionType.FilterQuery);
        }


        /////////////////////////////////////////////////////////////////////
        // IVsHierarchyEvents methods and events
        /////////////////////////////////////////////////////////////////////

        public int OnInvalidateIcon(IntPtr hicon)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Notifies every sink registered on the project manager, or on this node when there is
        /// none, using this node's parent id; itemidParent itself is not read. A node without a
        /// parent throws ArgumentNullException. E_NOTIMPL returns from sinks are ignored.
        /// </summary>
        public int OnInvalidateItems(uint itemidParent)
        {
            if (this.Parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            DragnetNode projNode = ProjectMgr == null ? this : ProjectMgr;
            foreach (IVsHierarchyEvents hierarchyEvent in projNode.hierarchyEventSinks)
            {
                int returnValue = hierarchyEvent.OnInvalidateItems(this._parentNode.ID);
                if (ErrorHandler.Failed(returnValue) && returnValue != VSConstants.E_NOTIMPL)
                    ErrorHandler.ThrowOnFailure(returnValue);
            }

            return 0;
        }

        // add node
        public int OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded)
        {
            return 0;
        }

        // delete node
        public int OnItemDeleted(uint itemid)
        {
            return 0;
        }

        public int OnItemsAppended(uint itemidParent)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int OnPropertyChanged(uint itemid, int propid, uint flags)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Deletes the query on the server first, then removes the node with removeFromStorage set,
        /// which picks the other close flag in Remove.
        /// </summary>
        internal void DeleteQuery()
        {
            ((GUIClientInstance)Vault.Instance.GCI).DeleteQuery(this.QueryID);
            this.Remove(true);
        }

        /// <summary>
        /// Loads the saved query by QueryID and opens it in the query editor in edit mode.
        /// </summary>
        public void EditQuery()
        {
            SavedQuery sq = null;
            ((GUIClientInstance)Vault.Instance.GCI).GetDragnetSavedQuery(this.QueryID, ref sq);
            this.EditQueryForm(sq);
        }

        /////////////////////////////////////////////////////////////////////
        // IVsHierarchyDeleteHandler methods

        public int DeleteItem(uint dwDelItemOp, uint itemid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int QueryDeleteItem(uint dwDelItemOp, uint itemid, out int pfCanDelete)
        {
            throw new Exception("The method or operation is not implemented.");
        }
        /////////////////////////////////////////////////////////////////////
        // NOT implemented methods
        /////////////////////////////////////////////////////////////////////
        public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int Close()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int GetCanonicalName(uint itemid, out string pbstrName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int GetGuidProperty(uint itemid, int propid, out Guid pguid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out System.IntPtr ppHierarchyNested, out uint pitemidNested)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Every property request except propid -2032 is written to the trace. The itemid argument
        /// is not used to find a node: all answers describe this node. When pvar is still null at
        /// the end, DISP_E_MEMBERNOTFOUND is returned instead of S_OK.
        /// </summary>
        public int GetProperty(uint itemid, int propid, out object pvar)
        {
            if (propid != -2032)
            {
                string debugStr = String.Format("GetProperty for itemId ({0}) called with propid = {1}", itemid.ToString(), propid.ToString());
                Trace.WriteLine(debugStr);
            }
            pvar = null;
            switch ((__VSHPROPID)propid)
            {
                case __VSHPROPID.VSHPROPID_Parent:
                    #region VSHPROPID_PARENT

                    // The root and any unlinked node report VSITEMID_NIL as parent.
                    pvar = (this.Parent != null) ? this.Parent.ID : VSConstants.VSITEMID_NIL;
                    break;
                #endregion

                case __VSHPROPID.VSHPROPID_FirstChild:
                    #region VSHPROPID_FIRSTCHILD
                    {
                        DragnetNode node = this.FirstChild;
                        if (this.FirstChild != null)
                        {
                            pvar = node.ID;
                        }
                        else
                        {
                            pvar = VSConstants.VSITEMID_NIL;
                        }
                    }
                    break;
                #endregion VSHPROPID_FIRSTCHILD

                case __VSHPROPID.VSHPROPID_NextSibling:
                    #region VSHPROPID_NEXTSIBLING
                    {
                        // Return the next sibling
                        DragnetNode sibling = this.NextSibling;
                        if (sibling != null)
                        {
                            {
                                pvar = sibling.ID;
                            }
                        }
                        else
                        {
                            {
                                pvar = VSConstants.VSITEMID_NIL;
                            }
                        }
                    }
                    break;
                #endregion VSHPROPID_NEXTSIBLING

                case __VSHPROPID.VSHPROPID_Expandable:
                    #region VSHPROPID_Expandable
                    // Hidden children count too, so a node whose only children are hidden is still
                    // reported as expandable.
                    if (this.FirstChild != null)
                    {
                        pvar = true;
                    }
                    else
                    {
                        pvar = false;
                    }
                    break;
                #endregion VSHPROPID_Expandable


                case __VSHPROPID.VSHPROPID_IconIndex:
                    #region VSHPROPID_ICONINDEX
                    pvar = this.IconIndex;
                    break;
                #endregion VSHPROPID_ICONINDEX


                case __VSHPROPID.VSHPROPID_SaveName:
                case __VSHPROPID.VSHPROPID_Caption:
                    #region VSHPROPID_SaveName & CAPTION
                    pvar = this.Caption;
                    break;
                #endregion VSHPROPID_SaveName|CAPTION

                // Leaves pvar null, so the image list request is answered with
                // DISP_E_MEMBERNOTFOUND.
                case __VSHPROPID.VSHPROPID_IconImgList:
                    break;

                case __VSHPROPID.VSHPROPID_CmdUIGuid:
                    #region VSHPROPID_CmdUIGuid
                    pvar = typeof(DragnetVsipClient).GUID;
                    break;
                #endregion VSHPROPID_CmdUIGuid

                case __VSHPROPID.VSHPROPID_FirstVisibleChild:
                    #region VSHPROPID_FirstVisibleChild
                    // Computed by walking the chain, skipping hidden children. A hidden node
                    // reports no visible child at all.
                    if (this.Visible)
                    {
                        DragnetNode child = this.FirstChild;
                        while (child != null && !child.Visible)
                            child = child.NextSibling;
                        pvar = (child != null) ? child.ID : VSConstants.VSITEMID_NIL;
                    }
                    else
                    {
                        pvar = VSConstants.VSITEMID_NIL;
                    }
                    break;
                #endregion VSHPROPID_FirstVisibleChild

                case __VSHPROPID.VSHPROPID_OpenFolderIconIndex:
                    #region VSHPROPID_OpenFolderIconIndex
                    // Non-root nodes always give open-folder icon index 1; the root keeps its own
                    // IconIndex.
                    if (this.ID != VSConstants.VSITEMID_ROOT)
                    {
                        pvar = 1;
                    }
                    else
                    {
                        pvar = this.IconIndex;
                    }
                    break;
                #endregion VSHPROPID_OpenFolderIconIndex

                case __VSHPROPID.VSHPROPID_ItemDocCookie:
                    #region VSHPROPID_ItemDocCookie
                    if (this.ID != VSConstants.VSITEMID_ROOT)
                    {
                        pvar = DocCookie;
                    }
                    else
                    {
                        // The root has no document, so a null pvar here makes the call return
                        // DISP_E_MEMBERNOTFOUND.
                        pvar = null;
                    }
                    break;
                #endregion VSHPROPID_ItemDocCookie

                case __VSHPROPID.VSHPROPID_ShowOnlyItemCaption:
                    #region VSHPROPID_ShowOnlyItemCaption
                    pvar = true;
                    break;
                #endregion VSHPROPID_ShowOnlyItemCaption

                case __VSHPROPID.VSHPROPID_ParentHierarchy:
                    #region VSHPROPID_ParentHierarchy
                    // Only project nodes answer with themselves; any other node leaves pvar null
                    // and gets DISP_E_MEMBERNOTFOUND.
                    if (this is DragnetProjectNode)
                    {
                        pvar = this;
                    }
                    break;
                #endregion VSHPROPID_ParentHierarchy

                case __VSHPROPID.VSHPROPID_UserContext:
                    #region VSHPROPID_UserContext
                    pvar = 1;
                    break;
                #endregion VSHPROPID_UserContext

                case __VSHPROPID.VSHPROPID_IsHiddenItem:
                    #region VSHPROPID_IsHiddenItem
                    pvar = !this.Visible;
                    break;
                #endregion VSHPROPID_IsHiddenItem

                default:
                    pvar = null;
                    break;
            }
            if (pvar == null)
                return VSConstants.DISP_E_MEMBERNOTFOUND;
            return VSConstants.S_OK;
        }

        public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int ParseCanonicalName(string pszName, out uint pitemid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int QueryClose(out int pfCanClose)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int SetGuidProperty(uint itemid, int propid, ref Guid rguid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int SetProperty(uint itemid, int propid, object var)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int UnadviseHierarchyEvents(uint dwCookie)
        {
            throw new Exception("The method or operation is not implemented.");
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
        #region IOleCommandTarget Members

        public int ExecCommand(uint itemid, ref Guid pguidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public int QueryStatusCommand(uint itemid, ref Guid pguidCmdGroup, uint cCmds, Microsoft.VisualStudio.OLE.Interop.OLECMD[] prgCmds, IntPtr pCmdText)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region helpers


        /// <summary>
        /// Returns the same value as the MkDocument property.
        /// </summary>
        internal string GetMkDocument()
        {
            return _mkDoc;
        }

        #endregion
        /// <summary>
        /// Document moniker for this node; it starts empty. Pane-opening methods set it to null
        /// before opening, and AddQueryNode fills it from GetDocName.
        /// </summary>
        string _mkDoc = String.Empty;

        #region Notification Event Handling to Accomplish Incremental Rendering
        /// <summary>
        /// Sinks notified by OnInvalidateItems. OnInvalidateItems reads this collection from the
        /// project manager node rather than from each node.
        /// </summary>
        private EventSinkCollection hierarchyEventSinks = new EventSinkCollection();
        #endregion Event definitions
    }
}
