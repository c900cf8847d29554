using System;
using System.Drawing;
using System.Windows.Forms;

namespace VaultClientUILib
{
	/// <summary>
	/// Tree view whose nodes carry a three-state check box (unchecked, checked, mixed) or none
	/// (transparent), drawn as the node's state image. A click on the box, or the space bar on
	/// the selected node, toggles it with SetChecked and raises AfterCheck for that node. Before
	/// a node's state changes, its old state is kept in its Tag, unless the Tag holds another
	/// object of the caller's.
	/// </summary>
	public class TriStateTreeView : TreeView
	{
		/// <summary>
		/// A node's check state; the value is the index of its image in the state image list.
		/// </summary>
		public enum CheckState
		{
			Unchecked = 0,
			Checked = 1,
			Mixed = 2,
			Transparent = 3
		}

		public TriStateTreeView()
		{
			StateImageList = CreateStateImages();
		}

		/// <summary>
		/// The node's state; a node that has never been set is Unchecked.
		/// </summary>
		public CheckState GetChecked(TreeNode node)
		{
			if (node == null || node.StateImageIndex < 0 || node.StateImageIndex > (int)CheckState.Transparent)
			{
				return CheckState.Unchecked;
			}
			return (CheckState)node.StateImageIndex;
		}

		/// <summary>
		/// Sets the node and all its descendants to state, then gives each ancestor the state of its
		/// children (Mixed when they differ). Transparent nodes below are left as they are.
		/// </summary>
		public void SetChecked(TreeNode node, CheckState state)
		{
			if (node == null)
			{
				return;
			}
			SetCheckedRecursive(node, state);
			for (TreeNode parent = node.Parent; parent != null; parent = parent.Parent)
			{
				if (GetChecked(parent) == CheckState.Transparent)
				{
					break;
				}
				SetCheckedThisNodeOnly(parent, GetChildrenState(parent));
			}
		}

		/// <summary>
		/// Sets the state of this node alone; its children and parents keep theirs.
		/// </summary>
		public void SetCheckedThisNodeOnly(TreeNode node, CheckState state)
		{
			if (node == null)
			{
				return;
			}
			CheckState oldState = GetChecked(node);
			if (node.Tag == null || node.Tag is CheckState)
			{
				node.Tag = oldState;
			}
			node.StateImageIndex = (int)state;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				TreeViewHitTestInfo hit = HitTest(e.Location);
				if (hit.Node != null && hit.Location == TreeViewHitTestLocations.StateImage)
				{
					Toggle(hit.Node, TreeViewAction.ByMouse);
				}
			}
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Space && SelectedNode != null)
			{
				Toggle(SelectedNode, TreeViewAction.ByKeyboard);
				e.Handled = true;
			}
		}

		/// <summary>
		/// A checked node becomes unchecked, an unchecked or mixed one checked; a transparent node
		/// has no box and does not change.
		/// </summary>
		private void Toggle(TreeNode node, TreeViewAction action)
		{
			CheckState state = GetChecked(node);
			if (state == CheckState.Transparent)
			{
				return;
			}
			SetChecked(node, (state == CheckState.Checked) ? CheckState.Unchecked : CheckState.Checked);
			OnAfterCheck(new TreeViewEventArgs(node, action));
		}

		private void SetCheckedRecursive(TreeNode node, CheckState state)
		{
			SetCheckedThisNodeOnly(node, state);
			foreach (TreeNode child in node.Nodes)
			{
				if (GetChecked(child) != CheckState.Transparent)
				{
					SetCheckedRecursive(child, state);
				}
			}
		}

		/// <summary>
		/// Checked or Unchecked when all children with a box agree, Mixed otherwise; the node's own
		/// state when none has a box.
		/// </summary>
		private CheckState GetChildrenState(TreeNode node)
		{
			bool bChecked = false;
			bool bUnchecked = false;
			foreach (TreeNode child in node.Nodes)
			{
				switch (GetChecked(child))
				{
					case CheckState.Checked:	bChecked = true; break;
					case CheckState.Unchecked:	bUnchecked = true; break;
					case CheckState.Mixed:		bChecked = bUnchecked = true; break;
				}
			}
			if (bChecked && bUnchecked)
			{
				return CheckState.Mixed;
			}
			if (bChecked)
			{
				return CheckState.Checked;
			}
			return bUnchecked ? CheckState.Unchecked : GetChecked(node);
		}

		/// <summary>
		/// Box images in CheckState order: empty, ticked, ticked and greyed, none.
		/// </summary>
		private static ImageList CreateStateImages()
		{
			ImageList images = new ImageList();
			images.ImageSize = new Size(16, 16);
			ButtonState[] arrStates = new ButtonState[] { ButtonState.Normal, ButtonState.Checked, ButtonState.Checked | ButtonState.Inactive };
			foreach (ButtonState buttonState in arrStates)
			{
				Bitmap bmp = new Bitmap(16, 16);
				using (Graphics g = Graphics.FromImage(bmp))
				{
					ControlPaint.DrawCheckBox(g, new Rectangle(2, 2, 13, 13), buttonState | ButtonState.Flat);
				}
				images.Images.Add(bmp);
			}
			images.Images.Add(new Bitmap(16, 16));
			return images;
		}
	}
}
