/*
 * Exercises the pending change set of a ClientInstance. Append hands a batch of ChangeSetItems to
 * InternalChangeSet_Append, which folds them into the items already pending, and
 * InternalChangeSet_GetItems reads the merged list back. The constructor points the instance at a
 * cache folder under a temporary directory, then selects repository 1 as user joe, before any
 * change is appended. Pending changes are written to that cache: a second instance over the same
 * folder reads them back. With true, GetItems also reports changes found in the working folder of
 * checked-out files.
 */
using System;
using System.IO;

using VaultClientNetLib;
using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	public class ChangeSetTests : IDisposable
	{
		readonly TempDir _tmp = new TempDir();
		readonly ClientInstance _ci = new ClientInstance();

		public ChangeSetTests()
		{
			_ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			_ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
		}

		public void Dispose()
		{
			_tmp.Dispose();
		}

		/// <summary>
		/// All items of one call go in one collection, so they are merged as a single batch.
		/// </summary>
		void Append( params ChangeSetItem[] items )
		{
			ChangeSetItemColl coll = new ChangeSetItemColl();
			coll.AddRange( items );
			_ci.InternalChangeSet_Append( coll );
		}

		[Fact]
		public void DeletingAPendingAddLeavesNothing()
		{
			Append( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/new" ),
				new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, "/tmp/x.txt", "$/new/x.txt" ) );
			// Deleting the folder whose creation is still pending cancels both the folder and the
			// file added inside it, so nothing remains to send.
			Append( new ChangeSetItem_DeleteFolder( VaultDateTime.Now, null, null, 5, "$/new" ) );
			Assert.Empty( _ci.InternalChangeSet_GetItems( false ) );
		}

		[Fact]
		public void RenameOfARenamedItemIsOneRenameFromTheCommittedName()
		{
			Append( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, 9, "$/src/a.cs", "b.cs" ) );
			Append( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, 9, "$/src/b.cs", "c.cs" ) );
			ChangeSetItemColl items = _ci.InternalChangeSet_GetItems( false );
			ChangeSetItem_Rename r = Assert.IsType<ChangeSetItem_Rename>( Assert.Single( items ) );
			Assert.Equal( "$/src/a.cs", r.SourceReposPath );
			Assert.Equal( "$/src/c.cs", r.DestReposPath );

			// Renaming back to a name that differs from the committed a.cs only in case cancels
			// the rename entirely.
			Append( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, 9, "$/src/c.cs", "A.cs" ) );
			Assert.Empty( _ci.InternalChangeSet_GetItems( false ) );
		}

		[Fact]
		public void DeletingARenamedItemDeletesItAtItsCommittedPath()
		{
			Append( new ChangeSetItem_Rename( VaultDateTime.Now, null, null, 9, "$/src/a.cs", "b.cs" ) );
			// The delete replaces the pending rename of the same object and targets the committed
			// path a.cs, not the pending name b.cs.
			Append( new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, 9, "$/src/b.cs" ) );
			ChangeSetItem_DeleteFile d = Assert.IsType<ChangeSetItem_DeleteFile>( Assert.Single( _ci.InternalChangeSet_GetItems( false ) ) );
			Assert.Equal( "$/src/a.cs", d.RepositoryPath );
		}

		[Fact]
		public void RenameOntoAPendingAddIsAConflict()
		{
			// An add and a rename onto the same path b.cs are both kept, and the rename is flagged
			// with a namespace conflict.
			Append( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, "/tmp/b.cs", "$/src/b.cs" ),
				new ChangeSetItem_Rename( VaultDateTime.Now, null, null, 9, "$/src/a.cs", "b.cs" ) );
			ChangeSetItemColl items = _ci.InternalChangeSet_GetItems( false );
			Assert.Equal( 2, items.Count );
			Assert.True( ( (ChangeSetItem_Rename)items[1] ).HasNamespaceConflict );
		}

		[Fact]
		public void PendingChangesAreReadBackByTheNextClient()
		{
			Append( new ChangeSetItem_Move( VaultDateTime.Now, "why", null, 4, "$/a/f.txt", "$/b" ),
				new ChangeSetItem_Pin( VaultDateTime.Now, null, null, 44, "$/a/g.txt" ) );
			// A fresh instance over the same cache folder and repository reads the pending items
			// written by the first.
			ClientInstance ci2 = new ClientInstance();
			ci2.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, Path.Combine( _tmp.Path, "cache" ) );
			ci2.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			ChangeSetItemColl items = ci2.InternalChangeSet_GetItems( false );
			Assert.Equal( 2, items.Count );
			ChangeSetItem_Move m = (ChangeSetItem_Move)items[0];
			// The move's destination is built from the target folder and the file name: "$/b" plus
			// "f.txt" gives "$/b/f.txt".
			Assert.Equal( "$/b/f.txt", m.DestReposPath );
			Assert.Equal( "why", m.Comment );
			Assert.Equal( 44, ( (ChangeSetItem_Pin)items[1] ).ObjVerID );
		}

		[Fact]
		public void APendingDeleteOfTheWorkingCopyKeepsItsChoiceButShowsNoFlagInItsDetails()
		{
			ChangeSetItem_DeleteFile d = new ChangeSetItem_DeleteFile( VaultDateTime.Now, null, null, 9, "$/src/a.cs" );
			// The working-folder choice survives the pending list, yet Properties stays empty,
			// both directly and after a round trip through shelveset serialisation.
			d.ShouldPerformInWorkingFolder = true;
			Append( d );
			ChangeSetItem_DeleteFile pending = Assert.IsType<ChangeSetItem_DeleteFile>( Assert.Single( _ci.InternalChangeSet_GetItems( true ) ) );
			Assert.True( pending.ShouldPerformInWorkingFolder );
			Assert.Equal( string.Empty, pending.Properties );
			ShelvesetItem si = new ShelvesetItem();
			si.SerializedContents = ClientInstance.SerializeShelvesetItem( pending );
			Assert.Equal( string.Empty, ClientInstance.DeserializeShelvesetItem( si ).Properties );
		}

		[Fact]
		public void KnownChangesOfCheckedOutFilesComeFromTheWorkingFolder()
		{
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			// Builds a one-file tree by hand: file ID 3, ObjVerID 30, under root "$".
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 3;
			f.ObjVerID = 30;
			f.Parent = root;
			root.Files.Add( f );
			_ci.TreeCache.Repository.Root = root;
			string strLocal = _tmp.Sub( "wf" );
			_ci.TreeCache.SetWorkingFolder( "$", strLocal );
			File.WriteAllText( Path.Combine( strLocal, "a.txt" ), "one" );
			// Records the current "one" content as the baseline that later content is compared
			// with.
			_ci.GetWorkingFolder( root ).SetBaseline( f );
			// The check-out names user joe and this machine's name with the local folder, matching
			// the instance's setup, so the file counts as checked out here.
			_ci.TreeCache.CheckOuts.Set( new VaultClientCheckOutItem( 3, new VaultClientCheckOutUser[] { new VaultClientCheckOutUser( "joe", Environment.MachineName, strLocal, "$/a.txt", 1 ) } ) );

			// Unchanged content gives Unmodified. The rewrite below makes the same call report
			// Modified.
			Assert.IsType<ChangeSetItem_Unmodified>( Assert.Single( _ci.InternalChangeSet_GetItems( true ) ) );
			File.WriteAllText( Path.Combine( strLocal, "a.txt" ), "one more" );
			Assert.IsType<ChangeSetItem_Modified>( Assert.Single( _ci.InternalChangeSet_GetItems( true ) ) );
		}
	}
}
