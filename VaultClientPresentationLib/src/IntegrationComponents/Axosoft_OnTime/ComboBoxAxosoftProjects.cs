using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using VaultClientOperationsLib.IntegrationComponents.Axosoft_OnTime;

namespace VaultClientPresentationLib.IntegrationComponents.Axosoft_OnTime
{
	/// <summary>
	/// This is a special combobox control to use when selecting an Axosoft project.
	/// It adds some built-in functionality for loading in projects.
	/// </summary>
	public class ComboBoxAxosoftProjects : ComboBox
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		public ComboBoxAxosoftProjects()
			: base()
		{ }
		
		/// <summary>
		/// Adds all projects to the combobox control.
		/// </summary>
		/// <param name="bIncludeRootProject">Should we add an entry for indicating the root project? If yes, the root project's ID is used for that entry.</param>
		/// <returns>The index of the selected item in the combobox (0 if none is selected)</returns>
		public int AddAllProjects(AxosoftOnTimeProject projAllProjects, AxosoftOnTimeProject projSel, bool bIncludeRootProject, Dictionary<int, AxosoftOnTimeProject> hashExcludedProjects)
		{
			// A null root leaves the existing items in place and returns 0.
			if (projAllProjects != null)
				Items.Clear();

			//start with the first project
			AxosoftOnTimeProject proj = projAllProjects;
			int nIndent = 0;
			int nIndex = -1;
			// Stays 0 when the selected project is not found or is excluded, so the caller cannot
			// tell that case from a match on the first item.
			int nSelIndex = 0;
			Stack<ProjectStackItem> sStack = new Stack<ProjectStackItem>();

			//loop until we have run out of projects
			while (proj != null)
			{
				//add this project
				ComboBoxItem cbItem = null;
				if (proj.ParentProject != null)
				{
					StringBuilder sb = new StringBuilder();
					for (int i = 0; i < nIndent; i++)
						sb.Append("   ");
					cbItem = new ComboBoxItem(sb.ToString() + proj.Name, proj.ProjectId);
				}
				else if (bIncludeRootProject)
				{
					// The root is listed only when asked for, and then under its own project ID;
					// when it is not listed, the indent is not raised, so its children start at
					// indent zero.
					cbItem = new ComboBoxItem("[ROOT LEVEL PROJECT]", proj.ProjectId);
				}

				bool bExcludedProject = (hashExcludedProjects != null && hashExcludedProjects.ContainsKey(proj.ProjectId));

				if (cbItem != null && !bExcludedProject)
				{
					// Excluded projects are skipped along with their whole subtree, since their
					// children are never pushed.
					nIndex = Items.Add(cbItem);

					if (projSel != null && projSel == proj)
						nSelIndex = nIndex;
				}

				//add any children
				if (!bExcludedProject && proj.Children != null && proj.Children.Count > 0)
				{
					//add a level
					if (cbItem != null)
						nIndent++;

					//sort the children, then add them to the stack in reverse order
					SortedList sortedProjects = new SortedList();
					foreach (KeyValuePair<int, AxosoftOnTimeProject> pair in proj.Children)
					{
						// Appending the ID keeps two children with the same name from landing on
						// one key and overwriting each other, while the name prefix still drives
						// the order.
						string sKey = string.Format("{0}:{1}", pair.Value.Name, pair.Value.ProjectId);	//use the name as the key (so we get the children sorted despite the ID)
						sortedProjects[sKey] = pair.Value;
					}
					
					//add all the children to the stack in reverse order
					for (int i = sortedProjects.Count - 1; i >= 0; i--)
					{
						// Pushing in reverse means the alphabetically first child is popped first,
						// so the list reads as a depth-first tree with each level sorted by name.
						sStack.Push(new ProjectStackItem((AxosoftOnTimeProject)sortedProjects.GetByIndex(i), nIndent));
					}

					//use the first project on the stack as our next project
					ProjectStackItem psi = sStack.Pop();
					proj = psi.Project;
					nIndent = psi.Indent;
				}
				//process the projects on the stack
				else if (sStack.Count > 0)
				{
					ProjectStackItem psi = sStack.Pop();
					proj = psi.Project;
					nIndent = psi.Indent;
				}
				else
				{
					proj = null;
					nIndent = 0;
				}
			}

			return nSelIndex;
		}


		private class ProjectStackItem
		{
			public AxosoftOnTimeProject Project;
			public int Indent;

			/// <summary>
			/// Class constructor
			/// </summary>
			public ProjectStackItem(AxosoftOnTimeProject proj, int indent)
			{
				Project = proj;
				Indent = indent;
			}
		}
	}
}
