using System.Collections.Generic;

namespace VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>A tracker project in the tree of projects: its parent (null for the root) and children by ID.</summary>
	public class AxosoftOnTimeProject
	{
		/// <summary>The project's ID (0 for the root that holds the top projects).</summary>
		public int ProjectId;
		/// <summary>Its name.</summary>
		public string Name;
		/// <summary>The project it is part of; null for the root.</summary>
		public AxosoftOnTimeProject ParentProject;
		/// <summary>Its projects, by ID.</summary>
		public Dictionary<int, AxosoftOnTimeProject> Children = new Dictionary<int, AxosoftOnTimeProject>();

		public AxosoftOnTimeProject( int nProjectId, string strName, AxosoftOnTimeProject parent )
		{
			ProjectId = nProjectId;
			Name = ( strName != null ) ? strName : string.Empty;
			ParentProject = parent;
		}

		/// <summary>
		/// The tree of projects (each under its parent; one whose parent is unknown under the
		/// root), with a root of ID 0.
		/// </summary>
		public static AxosoftOnTimeProject BuildTree( ProjectService.Project[] projects )
		{
			AxosoftOnTimeProject root = new AxosoftOnTimeProject( 0, string.Empty, null );
			Dictionary<int, AxosoftOnTimeProject> all = new Dictionary<int, AxosoftOnTimeProject>();
			foreach ( ProjectService.Project p in projects )
			{
				all[p.ProjectId] = new AxosoftOnTimeProject( p.ProjectId, p.Name, null );
			}
			foreach ( ProjectService.Project p in projects )
			{
				AxosoftOnTimeProject parent;
				if ( p.ParentId == p.ProjectId || all.TryGetValue( p.ParentId, out parent ) == false )
				{
					parent = root;
				}
				all[p.ProjectId].ParentProject = parent;
				parent.Children[p.ProjectId] = all[p.ProjectId];
			}
			return root;
		}
	}
}
