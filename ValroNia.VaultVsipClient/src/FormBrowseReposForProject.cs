using System;
using VaultClientOperationsLib;

namespace ValroNia.VaultVsipClient
{
	/// <summary>
	/// Lets the user pick the repository folder that holds a project: only a folder holding a
	/// file of the project file's name may be chosen.
	/// </summary>
	internal class FormBrowseReposForProject : FormReposFolderBrowser
	{
		private readonly string _projectFileName;

		public FormBrowseReposForProject(string projectFileName)
		{
			_projectFileName = projectFileName;
			this.labelPrompt.Text = string.Format("Select the repository folder that holds {0}:", projectFileName);
			UpdateOK();
		}

		protected override bool IsAcceptable(VaultClientFolder folder)
		{
			return _projectFileName != null && folder.Files != null && folder.Files.Get(_projectFileName) != null;
		}
	}
}
