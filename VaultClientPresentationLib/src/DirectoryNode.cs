/*
 * A WinForms tree node built from its display text, carrying a boolean and a tri-state check value
 * that it never sets itself.
 */
using System.Windows.Forms;
using System.Web.Services.Protocols;

using DevExpress.XtraTreeList.Nodes ;


namespace VaultClientPresentationLib
{
	public class DirectoryNode : System.Windows.Forms.TreeNode
	{
		public bool SubDirectoriesAdded;
		public VaultClientUILib.TriStateTreeView.CheckState wfmodeCheckState;

		public DirectoryNode( string text ) : base( text ) { }
	}
}
