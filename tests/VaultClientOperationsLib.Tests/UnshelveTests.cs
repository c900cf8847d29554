/*
 * Tests how unshelve analysis flags conflicts and how change set items serialize. The constructor
 * gives the client a cache in the temp folder, active repository 1, an in-memory tree holding only
 * $/a.txt (ID 3, version 30), and a working folder for $. Each shelved change is therefore judged
 * against one known file. Shelved packs a change set item the way a shelveset stores it, as its
 * display path plus serialized contents.
 */
using System;
using System.IO;

using VaultClientNetLib;
using VaultLib;
using Xunit;

namespace VaultClientOperationsLib.Tests
{
	public class UnshelveTests : IDisposable
	{
		readonly TempDir _tmp = new TempDir();
		readonly ClientInstance _ci = new ClientInstance();

		public UnshelveTests()
		{
			_ci.InitFromShadowFolders( VaultConnection.AccessLevelType.Normal, _tmp.Sub( "cache" ) );
			_ci.SetActiveRepositoryID( 1, "joe", "guid-1", false, false );
			VaultClientFolder root = new VaultClientFolder();
			root.Name = "$";
			VaultClientFile f = new VaultClientFile();
			f.Name = "a.txt";
			f.ID = 3;
			f.ObjVerID = 30;
			f.Parent = root;
			root.Files.Add( f );
			_ci.TreeCache.Repository.Root = root;
			_ci.TreeCache.SetWorkingFolder( "$", _tmp.Sub( "wf" ) );
		}

		public void Dispose()
		{
			_tmp.Dispose();
		}

		static ShelvesetItem Shelved( ChangeSetItem item )
		{
			ShelvesetItem si = new ShelvesetItem();
			si.RepositoryPath = item.DisplayRepositoryPath;
			si.SerializedContents = ClientInstance.SerializeShelvesetItem( item );
			return si;
		}

		[Fact]
		public void AnalysisFlagsWhatStandsInTheWayOfEachShelvedChange()
		{
			ChangeSetItemColl pending = new ChangeSetItemColl();
			pending.Add( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) );
			// A pending create of $/docs is put in the client's change set, so the shelved create
			// of the same folder collides with it.
			_ci.InternalChangeSet_Append( pending );

			// Results come back in input order. The first modify names the known file, so it is
			// clean, needs a checkout and has a working folder. The second modify names ID 4,
			// which is absent, so it has no object. The add names a path that already exists, and
			// the folder create duplicates the pending one; each of these three is flagged as a
			// complication.
			UnshelveItem[] uia = _ci.AnalyzeItemsForUnshelve( null, new ShelvesetItem[] {
				Shelved( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, 3, 30, "/x/a.txt", "$/a.txt" ) ),
				Shelved( new ChangeSetItem_Modified( VaultDateTime.Now, null, null, 4, 40, "/x/gone.txt", "$/gone.txt" ) ),
				Shelved( new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, "/x/a.txt", "$/a.txt" ) ),
				Shelved( new ChangeSetItem_CreateFolder( VaultDateTime.Now, null, null, "$/docs" ) ) }, true );

			Assert.Equal( 4, uia.Length );
			Assert.Equal( UnshelveItem.TransactionType.Modify, uia[0].TransType );
			Assert.True( uia[0].DoCheckOut );
			Assert.True( uia[0].HasWorkingFolder );
			Assert.False( uia[0].ComplicationFound );
			Assert.True( uia[1].ComplicationFound );
			Assert.Null( uia[1].VaultObject );
			Assert.Equal( UnshelveItem.TransactionType.Add, uia[2].TransType );
			Assert.True( uia[2].ComplicationFound );
			Assert.True( uia[3].ComplicationFound );
		}

		[Fact]
		public void AKindAlsoNamedAsHistoryNamesItKeepsItsPendingChangeName()
		{
			// The two enum names have equal values, yet the item still reports its pending-change
			// name "Add File".
			Assert.Equal( ChangeSetItemType.Add, ChangeSetItemType.AddFile );
			Assert.Equal( "Add File", new ChangeSetItem_AddFile( VaultDateTime.Now, null, null, "/x/a.txt", "$/a.txt" ).TypeString );
		}

		[Fact]
		public void AnImportedAddRecordsWhereItsDeltaLengthIsSoAWriterCanPatchIt()
		{
			ChangeSetItem_AddFile_Import add = new ChangeSetItem_AddFile_Import( VaultDateTime.Now, 7, 2, 70, 100, 1234, 50, 0, 0, 99, null, "c", "", "$/a.txt" );
			MemoryStream ms = new MemoryStream();
			BinaryWriter bw = new BinaryWriter( ms );
			// Writing records DeltaLengthStreamPos. The test seeks there and overwrites it with a
			// long, which is what a writer does once the delta length is known.
			add.WriteVersion2( bw );
			long nEnd = ms.Position;
			ms.Seek( add.DeltaLengthStreamPos, SeekOrigin.Begin );
			bw.Write( (long)60 );
			ms.Seek( 0, SeekOrigin.Begin );

			// An item built from nulls and zeros is filled entirely by ReadVersion2.
			ChangeSetItem_AddFile_Import back = new ChangeSetItem_AddFile_Import( null, 0, 0, 0, 0, 0, 0, 0, 0, 0, null, null, null, string.Empty );
			back.ReadVersion2( new BinaryReader( ms ) );
			// The reader stops exactly where the writer ended, so patching a long in place kept
			// the record's length, and the patched 60 is what reads back.
			Assert.Equal( nEnd, ms.Position );
			Assert.Equal( 60, back.DeltaLength );
			Assert.Equal( 70, back.FileObjVerID );
			Assert.Equal( "$/a.txt", back.RepositoryPath );
		}
	}
}
