/*
 * Checks how a working folder classifies one file, a.txt with ID 7 and object version 70 under the
 * root folder "$". It compares the disk copy with the baseline recorded at fetch time, with the
 * tree cache's check-out list and with the user options. Each test builds its state in a fixed
 * order: write the file, construct a WorkingFolder and call SetBaseline, then edit the disk copy
 * or raise ObjVerID on the shared _file to stand for a newer server version. xUnit makes a new
 * instance per test, and Dispose removes the temporary directory that holds both the cache and the
 * working folder.
 */
using System;
using System.IO;

using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	public class WorkingFolderStatusTests : IDisposable
	{
		readonly TempDir _tmp = new TempDir();
		readonly TreeCache _tc;
		readonly VaultClientFolder _folder;
		readonly VaultClientFile _file;
		readonly string _strLocal;
		/// <summary>
		/// Every WorkingFolder made here holds this same options object, so options set part way
		/// through a test change the results of later calls on the same instance.
		/// </summary>
		readonly UserOptions _uo = new UserOptions( null );

		public WorkingFolderStatusTests()
		{
			_tc = new TreeCache( _tmp.Sub( "cache" ) );
			_strLocal = _tmp.Sub( "wf" );
			_folder = new VaultClientFolder();
			_folder.Name = "$";
			_file = new VaultClientFile();
			_file.Name = "a.txt";
			_file.ID = 7;
			_file.ObjVerID = 70;
			_file.Version = 1;
			_file.Parent = _folder;
			_folder.Files.Add( _file );
		}

		public void Dispose()
		{
			_tmp.Dispose();
		}

		/// <summary>
		/// Simulates a get: the content is written first and the baseline is then recorded from it,
		/// so the baseline matches the disk copy and the file starts as Current.
		/// </summary>
		WorkingFolder Fetched( string strContent )
		{
			File.WriteAllText( Path.Combine( _strLocal, "a.txt" ), strContent );
			WorkingFolder wf = new WorkingFolder( _tc, _folder, _strLocal, "joe", _uo );
			wf.SetBaseline( _file );
			return wf;
		}

		/// <summary>
		/// Pushes the write time five minutes ahead, so the edit never shares a timestamp with the
		/// fetch written moments before, even when content and length are unchanged.
		/// </summary>
		void Edit( string strContent )
		{
			string s = Path.Combine( _strLocal, "a.txt" );
			File.WriteAllText( s, strContent );
			File.SetLastWriteTimeUtc( s, DateTime.UtcNow.AddMinutes( 5 ) );
		}

		void CheckOutHere()
		{
			// Records a non-exclusive check-out of _file by the same user, machine and working
			// folder path the WorkingFolder was made with. This is what turns an edit into
			// FileModified and a needed merge into Conflict.
			_tc.CheckOuts.Set( new VaultClientCheckOutItem( _file.ID, new VaultClientCheckOutUser[] { new VaultClientCheckOutUser( "joe", Environment.MachineName, _strLocal, _file.FullPath, VaultClientFile.NON_EXCLUSIVE_LOCK ) } ) );
		}

		[Fact]
		public void FetchedFileIsCurrent()
		{
			Assert.Equal( WorkingFolderFileStatus.Current, Fetched( "one" ).GetStatus( _file ) );
		}

		[Fact]
		public void NewerTimeWithSameContentIsAnEditUnlessCRCsCompareIt()
		{
			// With 1500 identical characters, the newer time alone counts as an edit while CRCs
			// are off. Once CRCs are on, the matching checksum overrides the time.
			WorkingFolder wf = Fetched( new string( 'x', 1500 ) );
			Edit( new string( 'x', 1500 ) );
			Assert.True( wf.IsModified( _file ) );
			_uo.SetBool( "DetectModifiedFilesWithCRCs", true );
			Assert.False( wf.IsModified( _file ) );
			Assert.Equal( WorkingFolderFileStatus.Current, wf.GetStatus( _file ) );
			// With the size cap enabled, a limit of 2 still lets the 1500-byte file be compared by
			// CRC, while a limit of 1 falls back to the time check. In whatever default unit
			// applies, 1500 bytes is within 2 of them but more than 1.
			_uo.SetBool( "MaximumSizeForCRCsEnabled", true );
			_uo.SetString( "MaximumSizeForCRCs", "2" );
			Assert.False( wf.IsModified( _file ) );
			_uo.SetString( "MaximumSizeForCRCs", "1" );
			Assert.True( wf.IsModified( _file ) );
		}

		[Fact]
		public void SameLengthOtherContentIsEditedWhenCheckedOutElseRenegade()
		{
			WorkingFolder wf = Fetched( "one" );
			Edit( "two" );
			// Same length, different content and a newer time, but no check-out, so the edit is
			// reported as renegade. The check-out recorded next makes the same disk state
			// FileModified.
			Assert.Equal( WorkingFolderFileStatus.NotLatestRenegade, wf.GetStatus( _file ) );
			CheckOutHere();
			Assert.Equal( WorkingFolderFileStatus.FileModified, wf.GetStatus( _file ) );
		}

		[Fact]
		public void OlderBaselineIsOldOrNeedsMerge()
		{
			WorkingFolder wf = Fetched( "one" );
			// Raising ObjVerID past the baseline's 70 makes the server copy newer. An unedited
			// disk copy is then simply old, an edited one is NotLatestChanged, and an edited one
			// that is checked out is a Conflict.
			_file.ObjVerID = 71;
			Assert.Equal( WorkingFolderFileStatus.LatestNotInWorkingFolder, wf.GetStatus( _file ) );
			Edit( "one, edited" );
			Assert.Equal( WorkingFolderFileStatus.NotLatestChanged, wf.GetStatus( _file ) );
			CheckOutHere();
			Assert.Equal( WorkingFolderFileStatus.Conflict, wf.GetStatus( _file ) );
		}

		[Fact]
		public void MissingUnknownAndNeverFetched()
		{
			// With no baseline and no disk file the status is NotInWorkingFolder; a disk file
			// without a baseline is NotManaged.
			WorkingFolder wf = new WorkingFolder( _tc, _folder, _strLocal, "joe", _uo );
			Assert.Equal( WorkingFolderFileStatus.NotInWorkingFolder, wf.GetStatus( _file ) );
			File.WriteAllText( Path.Combine( _strLocal, "a.txt" ), "x" );
			Assert.Equal( WorkingFolderFileStatus.NotManaged, wf.GetStatus( _file ) );
			wf.SetBaseline( _file );
			File.Delete( Path.Combine( _strLocal, "a.txt" ) );
			// A fresh WorkingFolder over the same cache and path reports the deleted file as
			// Missing, so the baseline set on wf is kept in the shared tree cache and not only in
			// wf.
			Assert.Equal( WorkingFolderFileStatus.Missing, new WorkingFolder( _tc, _folder, _strLocal, "joe", _uo ).GetStatus( _file ) );
		}

		[Fact]
		public void ResolvedMergeIsAnEditOfTheLatest()
		{
			WorkingFolder wf = Fetched( "one" );
			Edit( "one, mine" );
			string strLatest = Path.Combine( _tmp.Path, "latest" );
			File.WriteAllText( strLatest, "one, theirs" );
			_file.ObjVerID = 71;
			_file.Version = 2;
			// Before SetMergePending no merge is recorded for ID 7 at object version 71, so there
			// is nothing to resolve.
			Assert.False( wf.CanResolveMergeStatus( _file.ID, _file.ObjVerID ) );
			wf.SetMergePending( _file, strLatest );
			Assert.Equal( WorkingFolderFileStatus.Merged, wf.GetStatus( _file ) );
			Assert.True( wf.CanResolveMergeStatus( _file.ID, _file.ObjVerID ) );
			// Resolving adopts the latest version as the baseline and keeps the local edit. With a
			// check-out the file is therefore FileModified, and its displayed version is the new
			// Version 2 rather than 1.
			wf.ResolveMergeStatus( _file );
			CheckOutHere();
			Assert.Equal( WorkingFolderFileStatus.FileModified, wf.GetStatus( _file ) );
			Assert.Equal( 2, wf.GetDisplayVersion( _file ) );
		}

		[Fact]
		public void GetOntoAnEditKeepsItOrBacksItUp()
		{
			WorkingFolder wf = Fetched( "one" );
			Edit( "one, mine" );
			string strLatest = Path.Combine( _tmp.Path, "latest" );
			File.WriteAllText( strLatest, "two" );
			_file.ObjVerID = 71;

			// SkipFileIfModified leaves the edit in place and returns false, so the status stays
			// NotLatestChanged. MergeType.None also returns false but records the fetched copy as
			// a pending merge, so the status turns to Merged.
			Assert.False( wf.PlaceFetchedFile( _file, strLatest, MakeWritableType.Off, SetFileTimeType.None, MergeType.SkipFileIfModified ) );
			Assert.Equal( WorkingFolderFileStatus.NotLatestChanged, wf.GetStatus( _file ) );
			Assert.False( wf.PlaceFetchedFile( _file, strLatest, MakeWritableType.Off, SetFileTimeType.None, MergeType.None ) );
			Assert.Equal( WorkingFolderFileStatus.Merged, wf.GetStatus( _file ) );

			// OverWrite replaces the edit with the fetched content and returns true, and with
			// MakeWritableType.Off the placed file is read-only. Under the default options the
			// overwritten edit is kept as one backup, labelled with the baseline's version 1.
			Assert.True( wf.PlaceFetchedFile( _file, strLatest, MakeWritableType.Off, SetFileTimeType.None, MergeType.OverWrite ) );
			Assert.Equal( "two", File.ReadAllText( Path.Combine( _strLocal, "a.txt" ) ) );
			Assert.Equal( WorkingFolderFileStatus.Current, wf.GetStatus( _file ) );
			Assert.True( ( File.GetAttributes( Path.Combine( _strLocal, "a.txt" ) ) & FileAttributes.ReadOnly ) != 0 );
			BackupFile bf = Assert.Single( new BackupDirectory( Path.Combine( _strLocal, WorkingFolder.BackupFolderName ), _file ).GetBackupFiles() );
			Assert.Equal( "one, mine", File.ReadAllText( bf.DiskPath ) );
			Assert.Equal( "1", bf.DisplayVersion );
		}

		[Fact]
		public void OverwritesAreBackedUpOnlyWhenChosenAndAtMostTheNumberKept()
		{
			WorkingFolder wf = Fetched( "one" );
			string strLatest = Path.Combine( _tmp.Path, "latest" );
			File.WriteAllText( strLatest, "new" );
			_uo.SetBool( "LimitBackups", true );
			_uo.SetString( "BackupsToKeep", "1" );
			// Each pass raises the version so the disk copy is out of date, with one backup kept.
			// Passes 2 and 3 back up "mine 2" and then "mine 3", and the limit drops the older.
			// Pass 4 has MakeBackups off, so "mine 4" is overwritten without a backup and "mine 3"
			// remains the only one.
			for ( int i = 2; i <= 4; i++ )
			{
				_uo.SetBool( "MakeBackups", i < 4 );
				Edit( "mine " + i );
				_file.ObjVerID = 70 + i;
				_file.Version = i;
				Assert.True( wf.PlaceFetchedFile( _file, strLatest, MakeWritableType.Off, SetFileTimeType.None, MergeType.OverWrite ) );
			}
			BackupFile bf = Assert.Single( new BackupDirectory( Path.Combine( _strLocal, WorkingFolder.BackupFolderName ), _file ).GetBackupFiles() );
			Assert.Equal( "mine 3", File.ReadAllText( bf.DiskPath ) );
		}
	}
}
