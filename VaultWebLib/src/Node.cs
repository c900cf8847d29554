using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using VaultServiceAPILib;
using VaultServiceSQL;
using System.Web.Security;
using System.Web.SessionState;
using VaultWebLib;

namespace VaultWebLib {
    [Serializable]
    public class Node : TreeNode, IComparable {
        public Node() : this(null, false) { } // Mono rebuilds the nodes from view state through this one

        public Node(RepositoryTree tv, bool isroot) : base() { // the tree takes the node when it is added (Mono lacks TreeNode(TreeView, bool))
            ImageUrl = "../Style/Images/bluefolder.png";
            Expanded = false;
        }

        /// <summary>
        /// A folder with no children starts expanded, so the tree shows it as a leaf with nothing
        /// left to load; a folder with children starts collapsed.
        /// </summary>
        public Node(RepositoryTree tv, bool isroot, RepositoryHierarchicalData rd) : this(tv, isroot) {
            // Text carries a leading non-breaking space and the HTML-encoded name for display, while
            // Value keeps the bare name, so path lookups should use Value.
            Text = String.Format("&nbsp;{0}", HttpUtility.HtmlEncode(rd.Text));
            Value = rd.Text;
            if (rd.HasChildren) {
                Expanded = false;
            } else {
                Expanded = true;
            }
        }

        public Node(RepositoryTree tv, bool isroot, ExternalHierarchicalData rd) : this(tv, isroot) {
            Text = String.Format("&nbsp;{0}", HttpUtility.HtmlEncode(rd.Text));
            Value = rd.Text;
            if (rd.HasChildren) {
                Expanded = false;
            } else {
                Expanded = true;
            }
        }

        private static VaultServiceBase.VaultFolder GetVaultFolder(VaultServiceBase.VaultRepository rep, string path) {
            int vaultFSObjectsSize;
            VaultServiceBase.VaultFSObjects parentFSObjects = null;
            rep.GetObjectsByPath(path, out parentFSObjects, out vaultFSObjectsSize);
            // A null or empty result means the path resolved to nothing. Otherwise the last object
            // in the result is taken as the target folder, and it is null when that object is not
            // a folder.
            if(parentFSObjects == null || parentFSObjects.Count <= 0) {
                return null;
            } else {
                return parentFSObjects[parentFSObjects.Count-1] as VaultServiceBase.VaultFolder;
            }
        }

        #region IComparable Members
        /// <summary>
        /// This is a case-insensitive comparison on the displayed Text. Passing anything other than
        /// a Node throws an InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return String.Compare(Text, ((Node)obj).Text, true);
        }
        #endregion
    }
}
