/*
 * Abstract base for tree nodes that carry a project name and a query action type. Subclasses must
 * supply the expanded-image switching and the tab-page display.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace VaultClientPresentationLib
{
	public abstract class FortressTreeNode : TreeNode
	{
		/// <summary>
		/// No setter exists, so only subclasses assign this; QueryType exposes it read-only.
		/// </summary>
		protected QueryActionType _type;
		protected string _projectName = String.Empty;

	    public QueryActionType QueryType
	    {
	        get { return _type; }
	    }

	    public string ProjectName
		{
			get{ return _projectName; }
			set{ _projectName = value; }
		}
	    		
	   	//constructor
		public FortressTreeNode()
		{
			
		}

	    public FortressTreeNode(string name, string projName)
			: base(name)
		{
			_projectName = projName;
		   
		}

	    public FortressTreeNode(string name, string projName, FortressTreeNode[] children)
			: base(name, children)
		{
			_projectName = projName;
		   
		}
		
		public abstract void SetExpandedImage();
		public abstract void ShowTabPage(object tabMgr);
	
	}
}
