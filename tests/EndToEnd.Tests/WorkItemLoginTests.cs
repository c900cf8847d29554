using System;

using MantisLib;
using VaultClientNetLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// The GUI client's work item pane: after the Vault login, the work item service (032 under /VaultPro
	/// beside the server) takes the login's server session as its ticket; no second login is made.
	/// </summary>
	public class WorkItemLoginTests
	{
		[Fact]
		public void VaultLoginIsAcceptedByTheWorkItemService()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			VaultConnection conn = new VaultConnection();
			Assert.Equal( 0, conn.Login( strURL, "admin", Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin" ) );

			Assert.True( conn.DragnetServiceInstance.CheckLoggedIn() );
			MantisProject[] projects;
			Assert.Equal( EnumFuncRetVal.SUCCESS, conn.DragnetServiceInstance.ListProjects( out projects ) );
			conn.Logout();
		}
	}
}
