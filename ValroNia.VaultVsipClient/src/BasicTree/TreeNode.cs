namespace ValroNia.VaultVsipClient.BasicTree
{
	/// <summary>
	/// A generic tree node.
	/// </summary>
	class TreeNode
	{
		#region Properties

		/// <summary>
		/// I am the parent of the current node.
		/// </summary>
		public TreeNode Parent
		{
			get
			{
				return _parent;
			}
		}

		/// <summary>
		/// I am the first child of the current node.
		/// </summary>
		public TreeNode FirstChild
		{
			get
			{
				return _firstChild;
			}
		}

		/// <summary>
		/// I am the next sibling of the current node.
		/// </summary>
		public TreeNode NextSibling
		{
			get
			{
				return _nextSibling;
			}
		}

		/// <summary>
		/// I am the root node's relative depth in a tree: the root node is 0 deep.
		/// </summary>
		public uint Depth
		{
			// Found by walking up the parents, so the cost grows with depth; a node directly under
			// the root returns 1.
			get
			{
				uint depth = 0;
				TreeNode iterativeNode = this;
				while (iterativeNode.Parent != null)
				{
					iterativeNode = iterativeNode.Parent;
					depth++;
				}
				return depth;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// I am the method for replacing the current node in a tree with a new node.
		/// </summary>
		/// <param name="newNode">The new node.</param>
		public void Replace(TreeNode newNode)
		{
			// The replacement must be detached, or its old links would be overwritten and its
			// former tree left corrupt.
			EnsureNodeIsNew(newNode);

			// transplant the children pointers
			newNode._parent = _parent;
			newNode._firstChild = _firstChild;
			newNode._nextSibling = _nextSibling;

			if (_parent != null)
			{
				// reset my parent's first child pointer, or reset my (older) sibling's next sibling pointer.
				if (_parent._firstChild == this)
				{
					_parent._firstChild = newNode;
				}
				else
				{
					// find my previous sibling
					TreeCursor previousSibling = new TreeCursor(_parent.FirstChild);
					// Walks the parent's singly linked child list; there are no back links between
					// siblings.
					while (previousSibling.CurrentNode.NextSibling != this
						&& previousSibling.CurrentNode.NextSibling != null)
					{
						previousSibling.MoveNextSibling();
					}
					VsipUtility.Assert(previousSibling.CurrentNode.NextSibling == this,
						"Unable to find parent or previous sibling.");

					previousSibling.CurrentNode._nextSibling = newNode;
				}
			}

			if (_firstChild != null)
			{
				// all my children have the wrong parent
				TreeCursor children = new TreeCursor(_firstChild);
				// Every child is re-parented because the children keep a parent pointer but the
				// list itself is handed over as it is.
				do
				{
					children.CurrentNode._parent = newNode;
				}
				while (children.MoveNextSibling());
			}

			// remove me from the tree entirely
			_parent = null;
			_firstChild = null;
			_nextSibling = null;
		}

		/// <summary>
		/// I am the method to insert a node in a tree, as a sibling next to the current node.
		/// </summary>
		/// <param name="newSibling">The new node.</param>
		public void InsertSibling(TreeNode newSibling)
		{
			// Only the sibling's links are set; a newSibling that already has children keeps them.
			TreeNode oldNextSibling = _nextSibling;

			_nextSibling = newSibling;
			newSibling._nextSibling = oldNextSibling;
			newSibling._parent = _parent;
		}

		/// <summary>
		/// I am the method to insert a node in a tree, as a child of the current node.
		/// The child will be created as the the first child.
		/// </summary>
		/// <param name="newChild">The new node.</param>
		public void InsertChild(TreeNode newChild)
		{
			// Prepends, so children end up in the reverse of their insertion order.
			TreeNode oldFirstChild = _firstChild;

			_firstChild = newChild;
			newChild._nextSibling = oldFirstChild;
			newChild._parent = this;
		}


		/// <summary>
		/// Verify that a node is not already in a tree.
		/// </summary>
		/// <param name="testNode">Node to verify as new.</param>
		private static void EnsureNodeIsNew(TreeNode testNode)
		{
			if (testNode._firstChild != null
				|| testNode._nextSibling != null
				|| testNode._parent != null)
			{
				throw new VsipClientException("Node is already in tree.");
			}
		}

		#endregion

		#region Protected members

		protected TreeNode _parent;
		protected TreeNode _firstChild;
		protected TreeNode _nextSibling;

		#endregion
	}
}
