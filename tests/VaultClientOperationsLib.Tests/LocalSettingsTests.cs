/*
 * Checks that local settings persist to a file under the XDG config home and decide where the
 * client keeps its caches and baselines. Each test points XDG_CONFIG_HOME at its own temp folder
 * in the constructor and puts back the previous value in Dispose, so LocalSettings.Init reads and
 * writes only that folder. Every test calls Init before touching a setting. The cache and baseline
 * tests then set a location setting, build a ClientInstance, TreeCache or WorkingFolder, and check
 * which folder the resulting paths fall under.
 */
using System;
using System.IO;

using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	public class LocalSettingsTests : IDisposable
	{
		readonly TempDir _tmp = new TempDir();
		/// <summary>
		/// Field initializers run before the constructor body, so this captures the value from
		/// before the constructor redirects it; it is null if the variable was unset.
		/// </summary>
		readonly string _strOldConfigHome = Environment.GetEnvironmentVariable( "XDG_CONFIG_HOME" );

		public LocalSettingsTests()
		{
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", _tmp.Path );
		}

		public void Dispose()
		{
			// Passing a null captured value removes the variable, which returns the environment to
			// how the test found it.
			Environment.SetEnvironmentVariable( "XDG_CONFIG_HOME", _strOldConfigHome );
			_tmp.Dispose();
		}

		[Fact]
		public void SavedSettingsAreReadBackAndUnsetOnesTakeTheirDefaults()
		{
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			// This guards the rest of the test: the settings file must resolve inside the temp
			// folder, so the real user settings are never written.
			Assert.StartsWith( _tmp.Path, LocalSettingsCore.SettingsFilePath( LocalSettingsCore.LocalSettingsScope.User ) );
			// The angle brackets check that such characters come back unchanged.
			LocalSettings.SetString( "LastProfileName", "work <1>" );
			LocalSettings.SetBool( "ShowSplash", false );
			// A non-numeric text is stored under a key that is read back as an integer below.
			LocalSettings.SetString( "ProxySetting", "not a number" );

			// The reads that follow come after a second Init, so they check the values as reloaded
			// rather than only as just set.
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			Assert.Equal( "work <1>", LocalSettings.GetString( "LastProfileName" ) );
			Assert.False( LocalSettings.GetBool( "ShowSplash" ) );
			// EnableVisualStyles is never set here, so true can only be its default.
			Assert.True( LocalSettings.GetBool( "EnableVisualStyles" ) );
			// The unparsable text from above reads back as 0 rather than throwing.
			Assert.Equal( 0, LocalSettings.GetInt( "ProxySetting" ) );
			// The key lookup ignores case: the lower-case name finds LastProfileName.
			Assert.True( LocalSettingsCore.KeyExists( "lastprofilename" ) );
			// A key that was never set does not exist, even though it may have a default.
			Assert.False( LocalSettingsCore.KeyExists( "BackupLocation" ) );
		}

		[Fact]
		public void TheClientKeepsItsCachesInTheCacheLocationOfTheSettings()
		{
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			string strCache = Path.Combine( _tmp.Path, "cache" );
			// CacheLocation is set before the client is built, so the tree cache created by
			// SetActiveRepositoryID lands under it.
			LocalSettings.SetString( "CacheLocation", strCache );
			ClientInstance ci = new ClientInstance();
			ci.Init( VaultClientNetLib.VaultConnection.AccessLevelType.Normal );
			ci.SetActiveRepositoryID( 7, "admin", "rep7", false, false );
			Assert.StartsWith( strCache, ci.TreeCache.LocalStoragePath );
		}

		[Fact]
		public void ACacheLocationThatCannotBeMadeLeavesTheCachesInTheDefaultFolder()
		{
			string strOldDataHome = Environment.GetEnvironmentVariable( "XDG_DATA_HOME" );
			// The default cache folder is derived from XDG_DATA_HOME, so redirecting it keeps the
			// fallback inside the temp folder; the finally block restores it even when an assert
			// fails.
			Environment.SetEnvironmentVariable( "XDG_DATA_HOME", _tmp.Path );
			try
			{
				LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
				string strFile = Path.Combine( _tmp.Path, "file" );
				File.WriteAllText( strFile, "" );
				// The cache location lies beneath a regular file, so that directory cannot be
				// created and the client must fall back to its default folder under the data home.
				LocalSettings.SetString( "CacheLocation", Path.Combine( strFile, "cache" ) );
				ClientInstance ci = new ClientInstance();
				ci.Init( VaultClientNetLib.VaultConnection.AccessLevelType.Normal );
				ci.SetActiveRepositoryID( 7, "admin", "rep7", false, false );
				Assert.StartsWith( Path.Combine( _tmp.Path, "DorlaRen" ), ci.TreeCache.LocalStoragePath );
			}
			finally
			{
				Environment.SetEnvironmentVariable( "XDG_DATA_HOME", strOldDataHome );
			}
		}

		[Fact]
		public void BaselinesAreKeptWhereTheSettingsSay()
		{
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			TreeCache tc = new TreeCache( _tmp.Sub( "cache" ) );
			string strLocal = _tmp.Sub( "wf" );
			// A new WorkingFolder is built after each change of the setting, and the baseline path
			// follows it.
			LocalSettings.SetBool( "BaselinesInWorkingFolder", true );
			// True puts baselines in the hidden folder inside the working folder.
			Assert.StartsWith( Path.Combine( strLocal, WorkingFolder.HiddenFolderName ), new WorkingFolder( tc, null, strLocal, "joe", null ).GetBaselineFilename( 7, 70 ) );
			LocalSettings.SetBool( "BaselinesInWorkingFolder", false );
			// False puts them under the tree cache storage instead.
			Assert.StartsWith( tc.LocalStoragePath, new WorkingFolder( tc, null, strLocal, "joe", null ).GetBaselineFilename( 7, 70 ) );
		}

		[Fact]
		public void SwitchingWhereBaselinesAreKeptKeepsTheFetchedFilesAndMovesTheirBaselines()
		{
			LocalSettings.Init( LocalSettingsCore.LocalSettingsScope.User );
			TreeCache tc = new TreeCache( _tmp.Sub( "cache" ) );
			string strLocal = _tmp.Sub( "wf" );
			VaultClientFile file = new VaultClientFile();
			file.Name = "a.txt";
			file.ID = 7;
			file.ObjVerID = 70;
			File.WriteAllText( Path.Combine( strLocal, "a.txt" ), "one" );
			LocalSettings.SetBool( "BaselinesInWorkingFolder", false );
			// The first baseline is stored in the cache, with the file content "one" on disk.
			new WorkingFolder( tc, null, strLocal, "joe", null ).SetBaseline( file );
			// Turning the setting on and then off must move the baseline each way while keeping
			// the file Current. With true, the working folder's hidden folder exists and the
			// cache's is empty. With false, the working folder's hidden folder is gone and the
			// cache's holds the baseline again.
			foreach ( bool bInWF in new bool[] { true, false } )
			{
				LocalSettings.SetBool( "BaselinesInWorkingFolder", bInWF );
				WorkingFolder wf = new WorkingFolder( tc, null, strLocal, "joe", null );
				Assert.Equal( WorkingFolderFileStatus.Current, wf.GetStatus( file ) );
				Assert.Equal( "one", File.ReadAllText( wf.GetBaselineFilename( 7, 70 ) ) );
				Assert.Equal( bInWF, Directory.Exists( Path.Combine( strLocal, WorkingFolder.HiddenFolderName ) ) );
				Assert.Equal( bInWF, Directory.GetFileSystemEntries( Path.Combine( tc.LocalStoragePath, WorkingFolder.HiddenFolderName ) ).Length == 0 );
			}
		}
	}
}
