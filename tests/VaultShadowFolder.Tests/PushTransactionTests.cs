using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using VaultShadowFolder;
using Xunit;

/// <summary>
/// A shadow folder added on the admin page after the repository's worker started is filled at once.
/// </summary>
public class PushTransactionTests
{
	[Fact]
	public void TheAdminPagesForcedPassReadsAShadowFolderAddedAfterTheWorkerStarted()
	{
		string strWeb = Path.Combine(Path.GetTempPath(), "vsf-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(strWeb);
		File.WriteAllText(Path.Combine(strWeb, "web.config"), "<configuration><appSettings /><WorkingFolderAssociations /></configuration>");
		VaultShadowFolderManager mgr = VaultShadowFolderManager.CreateVaultShadowFolderManager();
		try
		{
			// a commit starts the worker while the repository has no shadow folder
			mgr.PushTransaction(strWeb, 77, 5, WindowsIdentity.GetCurrent());

			// the page adds one, then sends the forced pass (transaction 0)
			ShadowFolderAssociation sfa = new ShadowFolderAssociation();
			sfa.RepID = 77;
			sfa.RepositoryPath = "$/src";
			sfa.LocalPath = Path.Combine(strWeb, "shadow");
			VaultShadowFolderService.UpdateWorkingFolderAssociations(strWeb, 77, new ArrayList { sfa });
			mgr.PushTransaction(strWeb, 77, 0, WindowsIdentity.GetCurrent());

			object vsfr = ((Hashtable)typeof(VaultShadowFolderManager).GetField("_ht", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mgr))[77];
			ArrayList associations = (ArrayList)vsfr.GetType().GetField("_associations", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(vsfr);
			Assert.Equal("$/src", ((ShadowFolderAssociation)Assert.Single(associations)).RepositoryPath);
		}
		finally
		{
			mgr.SetExitFlag();
			Directory.Delete(strWeb, true);
		}
	}
}
