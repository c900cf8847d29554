namespace ValroNia.VaultVsipClient.BasicTree
{
	/// <summary>
	/// I am a helper class that lets me conveniently traverse a tree of TreeNodes.
	/// </summary>
	class TreeCursor
	{
		#region Constructors

		/// <summary>
		/// Fails at construction so the Move methods never dereference a null current node.
		/// </summary>
		public TreeCursor(TreeNode startNode)
		{
			if (startNode == null)
				throw new NullArgumentException("startNode");

			_currentNode = startNode;
		}

		#endregion

		#region Properties

		public TreeNode CurrentNode
		{
			get
			{
				return _currentNode;
			}
			// The setter accepts null, which makes the next Move call throw.
			set
			{
				_currentNode = value;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Move the cursor to the root node of the tree.
		/// </summary>
		public void MoveRoot()
		{
			// Stops at the first node without a parent, which is the root of the tree the cursor
			// is currently in.
			while (_currentNode.Parent != null)
			{
				_currentNode = _currentNode.Parent;
			}
		}

		/// <summary>
		/// Move to the parent node of the current node, if it exists.
		/// </summary>
		/// <returns>Whether or not the cursor was actually moved.</returns>
		public bool MoveParent()
		{
			if (_currentNode.Parent == null)
				return false;

			_currentNode = _currentNode.Parent;
			return true;
		}

		/// <summary>
		/// Move to the first child of the current node, if it exists.
		/// </summary>
		/// <returns>Whether or not the cursor was actually moved.</returns>
		public bool MoveFirstChild()
		{
			if (_currentNode.FirstChild == null)
				return false;

			_currentNode = _currentNode.FirstChild;
			return true;
		}


		/// <summary>
		/// Move to the next sibling of the current node, if it exists.
		/// </summary>
		/// <returns>Whether or not the cursor was actually moved.</returns>
		public bool MoveNextSibling()
		{
			if (_currentNode.NextSibling == null)
				return false;

			_currentNode = _currentNode.NextSibling;
			return true;
		}

		#endregion

		#region Private Members

		private TreeNode _currentNode;

		#endregion
	}
}
