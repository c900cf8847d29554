using System;
using System.Collections;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Tree view that saves and restores which nodes are expanded and selected by their paths
	/// (TreeNode.FullPath, parts joined by PathSeparator, compared without regard to case), and
	/// finds a node by its tag.
	/// </summary>
	public class SGTreeView : TreeView
	{
		/// <summary>
		/// The path of the selected node, or null when none is selected.
		/// </summary>
		public string GetSelectedNodePath()
		{
			return (SelectedNode != null) ? SelectedNode.FullPath : null;
		}

		/// <summary>
		/// Selects the node with the path strPath, expanding its parents; false, with the selection
		/// unchanged, when no node has that path.
		/// </summary>
		public bool SetSelectedNodeByPath(string strPath)
		{
			TreeNode node = FindNodeByPath(strPath);
			if (node != null)
			{
				node.EnsureVisible();
				SelectedNode = node;
			}
			return (node != null);
		}

		/// <summary>
		/// Adds the path of every expanded node to arrPaths, parents before their children.
		/// </summary>
		public void GetExpandedNodePaths(ArrayList arrPaths)
		{
			AddExpandedNodePaths(Nodes, arrPaths);
		}

		/// <summary>
		/// Expands the nodes whose paths arrPaths holds; paths of nodes that no longer exist are
		/// skipped. Null expands nothing.
		/// </summary>
		public void SetExpandedNodePaths(ArrayList arrPaths)
		{
			if (arrPaths == null)
			{
				return;
			}
			foreach (string strPath in arrPaths)
			{
				TreeNode node = FindNodeByPath(strPath);
				if (node != null)
				{
					node.Expand();
				}
			}
		}

		/// <summary>
		/// The first node, depth first, whose Tag equals objTag (by Equals), or null.
		/// </summary>
		public TreeNode FindNodeUsingEquals(object objTag)
		{
			return FindNodeUsingEquals(Nodes, objTag);
		}

		private static TreeNode FindNodeUsingEquals(TreeNodeCollection nodes, object objTag)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.Tag != null && node.Tag.Equals(objTag))
				{
					return node;
				}
				TreeNode found = FindNodeUsingEquals(node.Nodes, objTag);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private static void AddExpandedNodePaths(TreeNodeCollection nodes, ArrayList arrPaths)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.IsExpanded)
				{
					arrPaths.Add(node.FullPath);
					AddExpandedNodePaths(node.Nodes, arrPaths);
				}
			}
		}

		/// <summary>
		/// Walks down from the roots one path part at a time; null for an empty path or one that
		/// leads nowhere.
		/// </summary>
		private TreeNode FindNodeByPath(string strPath)
		{
			if (string.IsNullOrEmpty(strPath))
			{
				return null;
			}
			string[] arrParts = strPath.Split(new string[] { PathSeparator }, StringSplitOptions.None);
			TreeNodeCollection nodes = Nodes;
			TreeNode found = null;
			foreach (string strPart in arrParts)
			{
				found = null;
				foreach (TreeNode node in nodes)
				{
					if (string.Compare(node.Text, strPart, true) == 0)
					{
						found = node;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				nodes = found.Nodes;
			}
			return found;
		}
	}
}
