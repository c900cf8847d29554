using System;
using System.IO;
using System.Linq;
using System.Web.Services.Protocols;

using VaultClientNetLib;
using VaultClientNetLib.ClientService;
using VaultClientOperationsLib;
using VaultLib;
using Xunit;

namespace EndToEnd.Tests
{
	/// <summary>
	/// Blame and line history (ClientInstance.Blame and BlameRegion, as the blame and line history windows call them)
	/// against the server under the web host (VAULT_E2E_URL).
	/// </summary>
	public class BlameTests : IDisposable
	{
		readonly string _strDir = Path.Combine( Path.GetTempPath(), "e2ebl-" + Guid.NewGuid().ToString( "N" ) );

		public void Dispose()
		{
			try { Directory.Delete( _strDir, true ); } catch ( Exception ) { }
		}

		class AdminProxy : VaultAdminService
		{
			const string NS = "http://www.dorlaren.com/schemas/vault";

			[SoapHeader( "VaultAuthValue" )]
			[SoapDocumentMethod( NS + "/AddRepository", RequestNamespace = NS, ResponseNamespace = NS, Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped )]
			public int AddRepository( string strRepName, bool bSecEnabled )
			{
				return (int)Invoke( "AddRepository", new object[] { strRepName, bSecEnabled } )[0];
			}
		}

		/// <summary>Checks the file out, writes strText into its working copy and checks it in.</summary>
		static void CheckIn( ClientInstance ci, string strLocal, string strText, string strComment )
		{
			VaultClientFile f = ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" );
			Assert.Equal( 0, Assert.Single( ci.CheckOut( f, VaultCheckOutTypes.CheckOut, strComment ) ).Status );
			File.SetAttributes( strLocal, FileAttributes.Normal );
			File.WriteAllText( strLocal, strText );
			Assert.True( ci.Commit( ci.InternalChangeSet_GetItems( true ), strComment ) );
		}

		/// <summary>The version blamed for each line (1-based line numbers as the index + 1).</summary>
		static long[] VersionsPerLine( VaultBlameNode[] nodes )
		{
			return nodes.SelectMany( n => Enumerable.Repeat( n.OriginatingVersion, n.CountLines ) ).ToArray();
		}

		[Fact]
		public void BlameOfTwiceEditedFileAttributesLinesToTheirVersions()
		{
			string strURL = Environment.GetEnvironmentVariable( "VAULT_E2E_URL" );
			Assert.False( string.IsNullOrEmpty( strURL ), "VAULT_E2E_URL is not set (tests/run.sh sets it when run as root)" );
			string strPassword = Environment.GetEnvironmentVariable( "VAULT_ADMIN_PASSWORD" ) ?? "admin";

			ClientInstance ci = new ClientInstance();
			ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _strDir, "cache" ) );
			Assert.Equal( 0, ci.Login( strURL, "admin", strPassword ) );
			string strRepName = "e2ebl" + DateTime.Now.Ticks;
			AdminProxy adm = new AdminProxy();
			adm.Url = ci.Connection.AdminService.Url;
			adm.CookieContainer = new System.Net.CookieContainer();
			string strAdminToken = string.Empty;
			Assert.Equal( 0, adm.Login( Environment.MachineName, false, "admin", strPassword, null, ref strAdminToken ) );
			adm.VaultAuthValue = new VaultClientNetLib.ClientService.VaultAuth();
			adm.VaultAuthValue.Token = strAdminToken;
			Assert.Equal( 0, adm.AddRepository( strRepName, false ) );
			VaultRepositoryInfo[] reps = null;
			ci.ListRepositories( ref reps );
			VaultRepositoryInfo rep = Array.Find( reps, r => r.RepName == strRepName );
			ci.SetActiveRepositoryID( rep.RepID, "admin", rep.UniqueRepID, true, true );

			// version 1: a b c; version 2 changes b; version 3 changes a and adds d
			Directory.CreateDirectory( _strDir );
			string strSrc = Path.Combine( _strDir, "a.txt" );
			File.WriteAllText( strSrc, "a\nb\nc\n" );
			ChangeSetItemColl items = new ChangeSetItemColl();
			items.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			items.Add( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, strSrc, "$/docs/a.txt" ) );
			Assert.True( ci.Commit( items, "added a.txt" ) );
			string strWork = Path.Combine( _strDir, "work" );
			Directory.CreateDirectory( strWork );
			ci.TreeCache.SetWorkingFolder( "$/docs", strWork );
			ci.Get( ci.TreeCache.Repository.Root.FindFileRecursive( "$/docs/a.txt" ), true, MakeWritableType.Off, SetFileTimeType.Current, MergeType.OverWrite, null );
			string strLocal = Path.Combine( strWork, "a.txt" );
			CheckIn( ci, strLocal, "a\nB\nc\n", "changed b" );
			CheckIn( ci, strLocal, "A\nB\nc\nd\n", "changed a, added d" );

			VaultBlameNode[] nodes = ci.Blame( "$/docs/a.txt", 0, -1 );
			Assert.Equal( new long[] { 3, 2, 1, 3 }, VersionsPerLine( nodes ) );
			Assert.All( nodes, n => Assert.Equal( "admin", n.UserName ) );
			// the blame as of version 2, and the line history of lines 2-3 of version 3
			Assert.Equal( new long[] { 1, 2, 1 }, VersionsPerLine( ci.Blame( "$/docs/a.txt", 0, 2 ) ) );
			VaultBlameNode[] region = ci.BlameRegion( "$/docs/a.txt", 3, 1, 2 );
			Assert.Equal( new long[] { 2, 1 }, VersionsPerLine( region ) );
			Assert.Equal( 1, region[0].FirstLine );
			// a folder has no blame: the server's refusal comes back as its SoapException
			Assert.Throws<SoapException>( () => ci.Blame( "$/docs", 0, -1 ) );
			// and VaultWeb's blame page (the folder menu's Blame) says so
			Assert.Contains( "The object at $/docs is a folder.  Blame can only be used on files.",
				ServerJobTests.WebGet( strURL, strPassword, "VaultWeb/Blame.aspx?repid=" + rep.RepID + "&path=%24%2fdocs&version=-1&includedversions=0" ) );
			// a file that isn't there: the refusal's status comes back as the status code's text
			VaultClientException eNone = Assert.Throws<VaultClientException>( () => ci.BlameRegion( "$/docs/none.txt", 3, 1, 2 ) );
			Assert.Equal( "BlameRegion: The object does not exist.", eNone.Message );
		}
	}
}
