using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Shelvesets: pending changes saved on the server under a name without committing them
	/// (each item holds its change, serialized, and the content of added, edited and checked out
	/// files), and bringing them back (unshelving) into the working folders and the pending change set.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The serialized form of a change, as a shelveset item keeps it.</summary>
		public static byte[] SerializeShelvesetItem( ChangeSetItem item )
		{
			using ( MemoryStream ms = new MemoryStream() )
			{
				new BinaryFormatter().Serialize( ms, item );
				return ms.ToArray();
			}
		}

		/// <summary>The change a shelveset item holds; null when it holds none.</summary>
		public static ChangeSetItem DeserializeShelvesetItem( ShelvesetItem item )
		{
			if ( item == null || item.SerializedContents == null || item.SerializedContents.Length == 0 )
			{
				return null;
			}
			using ( MemoryStream ms = new MemoryStream( item.SerializedContents ) )
			{
				return (ChangeSetItem)new BinaryFormatter().Deserialize( ms );
			}
		}

		/// <summary>The changes of a shelveset, in the order of its items (items that hold none are left out).</summary>
		public ChangeSetItemColl DeserializeShelvesetContents( ShelvesetDetails ss )
		{
			ChangeSetItemColl ret = new ChangeSetItemColl();
			if ( ss != null && ss.Items != null )
			{
				foreach ( ShelvesetItem si in ss.Items )
				{
					ChangeSetItem item = DeserializeShelvesetItem( si );
					if ( item != null )
					{
						ret.Add( item );
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Saves items as the shelveset strName of the user in the active repository
		/// (bReplace: over one of that name) with strComment. Added, edited and checked out
		/// (unmodified) files send their working copies. Returns the shelveset's ID.
		/// </summary>
		public long Shelve( string strName, string strComment, ChangeSetItemColl items, bool bReplace )
		{
			return Shelve( strName, strComment, items, bReplace, null );
		}

		/// <summary>
		/// Shelve as above; caretLines are the lines (1 and up; others unknown) the IDE's carets
		/// are on, by the disk path of the open document (null: none). An added or edited file
		/// open there keeps its line as the item's IDEClientRowNum, which unshelving hands back.
		/// </summary>
		public long Shelve( string strName, string strComment, ChangeSetItemColl items, bool bReplace, IDictionary<string, int> caretLines )
		{
			ShelvesetDetails ss = new ShelvesetDetails();
			ss.Name = strName;
			ss.Comment = ( strComment != null ) ? strComment : string.Empty;
			ss.RepositoryId = _nActiveRepositoryID;
			ss.CreatorLogin = _connection.UserLogin;
			ss.ShelveDate = VaultDateTime.Now;
			ss.BugIds = new int[0];
			ShelvesetItem[] arItems = new ShelvesetItem[items.Count];
			string[] arDiskFiles = new string[items.Count];
			for ( int i = 0; i < items.Count; i++ )
			{
				ChangeSetItem item = items[i];
				ShelvesetItem si = new ShelvesetItem();
				si.SSItemID = i;
				si.Name = item.DisplayName;
				// where the object is now: a rename or move keeps it at its old path until committed
				si.RepositoryPath = ( item is ChangeSetItemNamespaceChange ) ? ( (ChangeSetItemNamespaceChange)item ).SourceReposPath : item.DisplayRepositoryPath;
				// a branch, snapshot or share names its source (not yet its destination): unshelving pends it from the item's name
				string strSource = ( item is ChangeSetItem_Snapshot ) ? ( (ChangeSetItem_Snapshot)item ).RepositoryPath : ( item is ChangeSetItem_CopyBranch ) ? ( (ChangeSetItem_CopyBranch)item ).RepositoryPath
					: ( item is ChangeSetItem_ShareBranch ) ? ( (ChangeSetItem_ShareBranch)item ).RepositoryPath : ( item is ChangeSetItem_Share ) ? ( (ChangeSetItem_Share)item ).RepositoryPath : null;
				if ( strSource != null )
				{
					si.Name = si.RepositoryPath = strSource;
				}
				si.Details = item.TypeString;
				si.Comment = item.Comment;
				si.ModifiedDate = item.Time;
				si.SerializedContents = SerializeShelvesetItem( item );
				si.Type = ShelvesetItemType.Modified;
				si.FileToken = Guid.NewGuid().ToString( "N" );
				ChangeSetItem_Modified m = item as ChangeSetItem_Modified;
				ChangeSetItem_Unmodified u = item as ChangeSetItem_Unmodified;
				arDiskFiles[i] = ( item is ChangeSetItem_AddFile ) ? ( (ChangeSetItem_AddFile)item ).DiskFile
					: ( m != null ) ? m.DiskFile : ( u != null ) ? u.DiskFile : null;
				if ( m != null || u != null )
				{
					si.ObjId = ( m != null ) ? m.FileID : u.FileID;
					VaultClientFile f = Repository.Root.FindFileRecursive( si.ObjId );
					WorkingFolder wf = ( f != null ) ? GetWorkingFolder( f ) : null;
					si.ObjVerId = ( wf != null ) ? wf.GetBaselineVersion( f ) : ( m != null ) ? m.FileObjVerID : u.FileObjVerID;
				}
				if ( arDiskFiles[i] != null && File.Exists( arDiskFiles[i] ) )
				{
					si.Type = ( item is ChangeSetItem_AddFile ) ? ShelvesetItemType.NonVaultedNew
						: ( u != null ) ? ShelvesetItemType.Unchanged : ShelvesetItemType.OutofDateReplace;
					si.FileLength = new FileInfo( arDiskFiles[i] ).Length;
					si.FileCRC = new FileCRC32().GetCRC( arDiskFiles[i] );
					si.IDEClientRowNum = CaretLine( caretLines, arDiskFiles[i] );
				}
				else
				{
					arDiskFiles[i] = null;
				}
				arItems[i] = si;
			}
			ss.Items = arItems;

			string strShelveID;
			CheckStatus( _connection.BeginSaveShelveSet( ss, bReplace, out strShelveID ), "BeginSaveShelveSet" );
			string strTempFolder = Path.Combine( Path.GetTempPath(), "vaultshelve-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( strTempFolder );
			try
			{
				for ( int i = 0; i < arItems.Length; i++ )
				{
					if ( arDiskFiles[i] != null )
					{
						// The content goes as a VCDIFF delta from nothing, as a commit sends it: the
						// server checks it against FileCRC (the full file's) and keeps the delta as
						// sent, handing it back as such on download (see Download, bShelved).
						TxRequest r = FileRequest( new VaultRequestAddFile(), arItems[i].RepositoryPath, arDiskFiles[i], null, ss.Comment, strTempFolder, items[i] );
						_connection.UploadShelvedFile( strShelveID, arItems[i].FileToken, r.DeltaFile );
					}
				}
			}
			finally
			{
				Directory.Delete( strTempFolder, true );
			}
			long nShelvesetID;
			CheckStatus( _connection.EndSaveShelveSet( strShelveID, out nShelvesetID ), "EndSaveShelveSet" );
			return nShelvesetID;
		}

		/// <summary>The caret line caretLines has for the disk file strDiskFile; 0 when none is known.</summary>
		private static int CaretLine( IDictionary<string, int> caretLines, string strDiskFile )
		{
			if ( caretLines != null )
			{
				string strFull = Path.GetFullPath( strDiskFile );
				foreach ( KeyValuePair<string, int> kv in caretLines )
				{
					if ( kv.Value > 0 && string.IsNullOrEmpty( kv.Key ) == false
						&& string.Compare( Path.GetFullPath( kv.Key ), strFull, StringComparison.OrdinalIgnoreCase ) == 0 )
					{
						return kv.Value;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Looks at each shelveset item before it is unshelved: its change (from the item, or
		/// the one of csic at the same repository path), the repository object now at its path,
		/// its working folder, and what stands in the way. A complication is: an edit of a file
		/// the repository no longer has, or that someone else holds exclusively checked out; an add
		/// where the repository already has the path; a change the pending change set already
		/// has for the path. With bRequireCheckout an edit of a file not checked out here is marked
		/// for check out.
		/// </summary>
		public UnshelveItem[] AnalyzeItemsForUnshelve( ChangeSetItemColl csic, ShelvesetItem[] items, bool bRequireCheckout )
		{
			List<UnshelveItem> ret = new List<UnshelveItem>();
			ChangeSetItemColl pending = PendingItems;
			foreach ( ShelvesetItem si in items )
			{
				ChangeSetItem cs = DeserializeShelvesetItem( si );
				for ( int i = 0; cs == null && csic != null && i < csic.Count; i++ )
				{
					if ( RepositoryPath.AreEqual( csic[i].DisplayRepositoryPath, si.RepositoryPath ) )
					{
						cs = csic[i];
					}
				}
				if ( cs == null )
				{
					continue;
				}
				UnshelveItem ui = new UnshelveItem( cs, si );
				ui.VaultObject = ( Repository.Root != null ) ? Repository.Root.FindTreeObjectRecursive( si.RepositoryPath ) : null;
				WorkingFolder wf = ( ui.VaultObject is VaultClientFile ) ? GetWorkingFolder( (VaultClientFile)ui.VaultObject )
					: ( ui.VaultObject is VaultClientFolder ) ? GetWorkingFolder( (VaultClientFolder)ui.VaultObject ) : null;
				ui.HasWorkingFolder = ( wf != null );
				ui.NonWorkingFolderPath = ( wf != null ) ? wf.GetLocalFolderPath() : null;

				if ( ui.TransType == UnshelveItem.TransactionType.Modify )
				{
					VaultClientFile file = ui.VaultObject as VaultClientFile;
					if ( file == null )
					{
						AddComplication( ui, si.RepositoryPath + " is no longer in the repository." );
					}
					else if ( IsCheckedOutExclusiveByAnyoneButMe( file ) )
					{
						AddComplication( ui, si.RepositoryPath + " is checked out exclusively by another user." );
					}
					else if ( bRequireCheckout && IsCheckedOutByMeOnThisMachine( file ) == false )
					{
						ui.DoCheckOut = true;
					}
					// the shelved edit goes onto its own baseline: a missing or unmodified working copy of another version is got at that one first
					if ( file != null && wf != null && ( wf.Exists( file ) == false || ( wf.IsModified( file ) == false && wf.GetBaselineVersion( file ) != si.ObjVerId ) ) )
					{
						ui.RollbackBaseline = true;
					}
					// a modified working copy would be overwritten: the user is asked first
					if ( file != null && wf != null && wf.IsModified( file ) && wf.Exists( file ) )
					{
						ui.IsDiskFileModified = true;
						ui.ComplicationFound = true;
					}
				}
				else if ( ui.TransType == UnshelveItem.TransactionType.Add && ui.VaultObject != null )
				{
					AddComplication( ui, si.RepositoryPath + " is already in the repository." );
				}
				foreach ( ChangeSetItem p in pending )
				{
					if ( p.Type == cs.Type && RepositoryPath.AreEqual( p.DisplayRepositoryPath, cs.DisplayRepositoryPath ) )
					{
						AddComplication( ui, "A pending " + p.TypeString + " of " + p.DisplayRepositoryPath + " already exists." );
						break;
					}
				}
				ret.Add( ui );
			}
			return ret.ToArray();
		}

		private static void AddComplication( UnshelveItem ui, string strWhy )
		{
			ui.ComplicationFound = true;
			ui.Complication = ( ui.Complication.Length > 0 ) ? ui.Complication + " " + strWhy : strWhy;
		}

		/// <summary>
		/// Fetches the shelved content of ui (an added, edited or checked out file) into
		/// ui.NonWorkingFolderPath, replacing the file there (a read-only one only with
		/// bOverwriteReadOnly); mwt, sftt say how it is left. A working copy in its working folder
		/// then shows as edited (unmodified when CRCs tell the content is its baseline's, see
		/// WorkingFolder.IsModified). mt is accepted for
		/// callers: shelved content always replaces.
		/// </summary>
		public VaultGetResponse[] Unshelve( UnshelveItem ui, bool bOverwriteReadOnly, MakeWritableType mwt, SetFileTimeType sftt, MergeType mt )
		{
			if ( ui.NonWorkingFolderPath == null )
			{
				throw new InvalidOperationException( ui.SItem.RepositoryPath + " has no folder to be unshelved to." );
			}
			VaultClientFile file = ( ui.VaultObject is VaultClientFile ) ? new VaultClientFile( (VaultClientFile)ui.VaultObject ) : new VaultClientFile();
			if ( ui.VaultObject == null )
			{
				file.Name = RepositoryPath.GetLeafName( ui.SItem.RepositoryPath );
			}
			ShelvesetItem si = ui.SItem;
			return Download( new VaultClientFile[] { file }, true, delegate( VaultClientFile f ) { return null; }, delegate( VaultClientFile f, string strFetched )
			{
				string strDisk = Path.Combine( ui.NonWorkingFolderPath, f.Name );
				if ( File.Exists( strDisk ) )
				{
					if ( ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 && bOverwriteReadOnly == false && mwt != MakeWritableType.FileGetReadWrite )
					{
						throw new GetLatestVersionFailedException( strDisk + " is read-only and was not overwritten." );
					}
					File.SetAttributes( strDisk, FileAttributes.Normal );
				}
				Directory.CreateDirectory( ui.NonWorkingFolderPath );
				File.Copy( strFetched, strDisk, true );
				if ( sftt == SetFileTimeType.Modification && si.ModifiedDate != null )
				{
					File.SetLastWriteTime( strDisk, si.ModifiedDate.GetDateTime() );
				}
				if ( mwt == MakeWritableType.Off )
				{
					File.SetAttributes( strDisk, File.GetAttributes( strDisk ) | FileAttributes.ReadOnly );
				}
				_eventEngine.fireEvent( new WorkingFileUpdatedEvent( strDisk ) );
			}, delegate( VaultRequestGetFile[] requests, ref string strDownloadID )
			{
				VaultRequestGetShelvedFile[] shelved = new VaultRequestGetShelvedFile[requests.Length];
				for ( int i = 0; i < requests.Length; i++ )
				{
					shelved[i] = new VaultRequestGetShelvedFile();
					shelved[i].ItemPath = si.RepositoryPath;
					shelved[i].Item = si;
					shelved[i].SsId = si.SSID;
					shelved[i].RepId = _nActiveRepositoryID;
				}
				CheckStatus( _connection.BeginDownloadShelvedFiles( _nActiveRepositoryID, si.SSID, ref shelved, ref strDownloadID ), "BeginDownloadShelvedFiles" );
				for ( int i = 0; i < requests.Length; i++ )
				{
					requests[i].Response = shelved[i].Response;
				}
			}, true );
		}
	}
}
