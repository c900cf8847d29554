using System.Collections.Generic;
using System.Text;
using VaultClientOperationsLib;
using VaultClientNetLib;
using VaultLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// A node object holding information for a Solution or Project-related file system entity.
	/// </summary>
	class AddSolutionTreeNode : BasicTree.TreeNode
	{
		#region Factory Methods

		/// <summary>
		/// Derive an AddSolutionTreeNode tree from a WorkingFolderTreeNode tree.
		/// </summary>
		/// <param name="wftNode">A reference to the same tree, but a WorkingFolderTree tree.
		/// Must never be null, but the root's 'setWorkingFolderHere' must be true.</param>
		/// <param name="setWorkingFolderHere">Whether or not to copy the value from the wftnode.
		/// Non-root nodes should pass false.</param>
		/// <param name="parent">The new parent to use.</param>
		/// <returns>Either the top new node (if false == setWorkingFolderHere)
		/// or the second-from-top new node (if true == setWorkingFolderHere)</returns>
		public static AddSolutionTreeNode BuildFromWorkingFolderTree(
			WorkingFolderTreeNode wftNode, bool setWorkingFolderHere, AddSolutionTreeNode parent)
		{
			// The node's name is the cleaned repository part, not the disk part.
			AddSolutionTreeNode asNode = new AddSolutionTreeNode(wftNode.ReposPathPart, wftNode, setWorkingFolderHere);

			asNode._parent = parent;

			if (wftNode.FirstChild != null)
			{
				// Children and siblings get false, so only the node this call starts from can be
				// marked for a working folder.
				asNode._firstChild = BuildFromWorkingFolderTree((WorkingFolderTreeNode)wftNode.FirstChild, false, asNode);
			}

			if (wftNode.NextSibling != null)
			{
				// A sibling keeps the same parent, not this node.
				asNode._nextSibling = BuildFromWorkingFolderTree((WorkingFolderTreeNode)wftNode.NextSibling, false, parent);
			}

			return asNode;
		}
		#endregion

		#region Constructors

		/// <summary>
		/// Do boring initialization.
		/// </summary>
		/// <param name="name">The name to use for this node.</param>
		/// <param name="wftNode">Link back to original WorkingFolderTreeNode</param>
		/// <param name="setWorkingFolderHere">Whether or not to set the working folder of this node.</param>
		private AddSolutionTreeNode(string name, WorkingFolderTreeNode wftNode, bool setWorkingFolderHere)
		{
			_name = name;
			_wftNode = wftNode;
			_setWorkingFolderHere = setWorkingFolderHere;
		}
		#endregion

		#region Properties

		/// <summary>
		/// I am the relative path (rooted from the repository path root)
		/// to this tree node.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
		}

		public WorkingFolderTreeNode WftNode
		{
			get
			{
				return _wftNode;
			}
		}

		public bool SetWorkingFolderHere
		{
			get
			{
				return _setWorkingFolderHere;
			}
		}
		#endregion

		#region Methods

		/// <summary>
		/// I am the method for constructing a relative repository path from the root path of the tree.
		/// </summary>
		/// <returns>The relative repository path.</returns>
		public string GetRelativeRepositoryPath()
		{
			StringBuilder reposPath = new StringBuilder();
			AddSolutionTreeNode asNode = this;
			// The root node's name is never included, so the path is relative to the root; the
			// root itself gives an empty string.
			while (asNode.Parent != null)
			{
				if (reposPath.Length > 0)
				{
					reposPath.Insert(0, '/');
				}
				reposPath.Insert(0, asNode.Name);
				asNode = (AddSolutionTreeNode)asNode.Parent;
			}
			return reposPath.ToString();
		}

		/// <summary>
		/// I am the method for finding in a tree all nodes where the
		/// working folder should be set.
		/// </summary>
		/// <returns>List of all nodes.</returns>
		public List<AddSolutionTreeNode> GetNodesWhereWorkingFolderShouldBeSet()
		{
			List<AddSolutionTreeNode> workingFolderAssignmentNodes = new List<AddSolutionTreeNode>();
			GetNodesWhereWorkingFolderShouldBeSetRecursive(this, workingFolderAssignmentNodes);
			return workingFolderAssignmentNodes;
		}

		private static void GetNodesWhereWorkingFolderShouldBeSetRecursive(
			AddSolutionTreeNode currentNode,
			List<AddSolutionTreeNode> workingFolderAssignmentNodes)
		{
			// Visits the node first, then its children, then its later siblings, so the list
			// follows tree order.
			if (currentNode._setWorkingFolderHere)
			{
				workingFolderAssignmentNodes.Add(currentNode);
			}
			// Recursion goes through both child and sibling links, so long sibling lists make the
			// stack deep.
			if (currentNode.FirstChild != null)
			{
				GetNodesWhereWorkingFolderShouldBeSetRecursive(
					(AddSolutionTreeNode)currentNode.FirstChild,
					workingFolderAssignmentNodes);
			}
			if (currentNode.NextSibling != null)
			{
				GetNodesWhereWorkingFolderShouldBeSetRecursive(
					(AddSolutionTreeNode)currentNode.NextSibling,
					workingFolderAssignmentNodes);
			}
		}
		#endregion

		#region Members

		private string _name;
		private WorkingFolderTreeNode _wftNode;
		private bool _setWorkingFolderHere;
		#endregion
	}
}
