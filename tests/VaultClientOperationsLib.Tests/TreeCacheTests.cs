/*
 * Tests how TreeCache maps repository paths to local folders and how it keeps a repository tree
 * built from deltas. Each test builds a TreeCache on a fresh storage folder. The key checks then
 * open a second TreeCache on the same LocalStoragePath, so they cover what was saved rather than
 * what is only held in memory.
 */
using System;
using System.IO;

using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	public class TreeCacheTests : IDisposable
	{
		readonly TempDir _tmp = new TempDir();

		public void Dispose()
		{
			_tmp.Dispose();
		}

		[Fact]
		public void RepositoryPathsMapToLocalPathsThroughTheNearestWorkingFolder()
		{
			TreeCache tc = new TreeCache( _tmp.Sub( "cache" ) );
			string strTop = _tmp.Sub( "top" );
			string strDeep = _tmp.Sub( "elsewhere" );
			tc.SetWorkingFolder( "$/a", strTop );
			// The deeper working folder points outside the first one, so a path under $/a/b/c must
			// follow it rather than the $/a mapping.
			tc.SetWorkingFolder( "$/a/b/c", strDeep );

			// $/a/b/x.txt has no folder of its own; the nearest mapping is $/a, so the remainder
			// b/x.txt is appended to the top folder.
			Assert.Equal( Path.Combine( strTop, "b", "x.txt" ), tc.GetBestWorkingFolder( "$/a/b/x.txt" ) );
			// Matching ignores case: $/A/B/C/d resolves through $/a/b/c to the deep folder plus d.
			Assert.Equal( Path.Combine( strDeep, "d" ), tc.GetBestWorkingFolder( "$/A/B/C/d" ) );
			Assert.Null( tc.GetBestWorkingFolder( "$/other" ) );
			Assert.Equal( "$/a/b/c/d/y.txt", tc.GetCorrespondingRepositoryPath( Path.Combine( strDeep, "d", "y.txt" ) ) );
			// The temp root lies outside every working folder, so the reverse lookup gives null.
			Assert.Null( tc.GetCorrespondingRepositoryPath( _tmp.Path ) );

			// After the call with the extra true argument, $/a/b/c resolves under the top folder
			// again. A new TreeCache on the same storage agrees, so the change was saved.
			tc.SetWorkingFolder( "$/a", strTop, true );
			Assert.Equal( Path.Combine( strTop, "b", "c" ), tc.GetBestWorkingFolder( "$/a/b/c" ) );
			Assert.Equal( Path.Combine( strTop, "b", "c" ), new TreeCache( tc.LocalStoragePath ).GetBestWorkingFolder( "$/a/b/c" ) );
		}

		static VaultFileDelta FileDelta( long nID, string strName, int nChange )
		{
			VaultFileDelta fd = new VaultFileDelta();
			fd.ID = nID;
			// The version is derived from the ID, for example ID 3 gives version 30.
			fd.ObjVerID = nID * 10;
			fd.Name = strName;
			fd.Change = nChange;
			// The fixed CRC and date let the test confirm these fields survive saving and
			// reloading.
			fd.FileCRC = 0xDEADBEEF;
			fd.TxDate = new VaultDateTime( 2024, 1, 2, 3, 4, 5 );
			return fd;
		}

		[Fact]
		public void DeltasBuildTheTreeAndTheCacheKeepsIt()
		{
			VaultFolderDelta src = new VaultFolderDelta();
			src.ID = 2;
			src.Name = "src";
			src.Change = VaultChange.added;
			src.Files = new VaultFileDelta[] { FileDelta( 3, "a.cs", VaultChange.added ), FileDelta( 4, "b.cs", VaultChange.added ) };
			VaultRepositoryDelta full = new VaultRepositoryDelta();
			full.Root = new VaultFolderDelta();
			full.Root.ID = 1;
			full.Root.Name = "$";
			full.Root.Folders = new VaultFolderDelta[] { src };
			full.TargetRevision = 5;

			TreeCache tc = new TreeCache( _tmp.Sub( "cache" ) );
			// The full delta builds $ holding folder src with a.cs (ID 3) and b.cs (ID 4) at
			// revision 5.
			tc.Repository.Update( full, false );

			VaultFolderDelta srcChange = new VaultFolderDelta();
			srcChange.ID = 2;
			srcChange.Name = "source";
			srcChange.Change = VaultChange.renamed;
			srcChange.Files = new VaultFileDelta[] { FileDelta( 3, "a.cs", VaultChange.deleted ), FileDelta( 4, "c.cs", VaultChange.renamed ) };
			VaultRepositoryDelta change = new VaultRepositoryDelta();
			change.Root = new VaultFolderDelta();
			change.Root.ID = 1;
			change.Root.Name = "$";
			change.Root.Folders = new VaultFolderDelta[] { srcChange };
			change.TargetRevision = 6;
			// The change delta renames src to source, deletes a.cs and renames b.cs to c.cs,
			// taking the tree to revision 6.
			tc.Repository.Update( change, true );

			// Reloading from storage proves the updated tree was written, not only changed in
			// memory.
			VaultClientRepository r = new TreeCache( tc.LocalStoragePath ).Repository;
			Assert.Equal( 6, r.RevID );
			Assert.Null( r.Root.FindFileRecursive( "$/source/a.cs" ) );
			VaultClientFile c = r.Root.FindFileRecursive( "$/source/c.cs" );
			Assert.Equal( 4, c.ID );
			Assert.Equal( 0xDEADBEEF, c.FileCRC );
			Assert.Equal( 2024, c.TxDate.Year );
			// Lookup by ID returns the same object as lookup by path, so both indexes agree after
			// the update.
			Assert.Same( c, r.Root.FindFileRecursive( 4 ) );
		}
	}
}
