/*
 * Node that holds child nodes, switching its icon between expanded and collapsed and showing no
 * tab page.
 */
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
    public class ContainerNode : FortressTreeNode
    {
        public ContainerNode(string name, string projName, FortressTreeNode[] children)
            : base(name, projName, children)
        {
        }

        public 	override void SetExpandedImage()
        {
            // Call after expanding or collapsing; index 1 means open, 0 closed, and both indices
            // match so selection keeps the icon.
            if (base.IsExpanded)
            {
                this.ImageIndex = 1;
                this.SelectedImageIndex = 1;
            }
            else
            {
                this.ImageIndex = 0;
                this.SelectedImageIndex = 0;
            }
        }

        public override void ShowTabPage(object tabMgr)
        {
        }
    }
}
