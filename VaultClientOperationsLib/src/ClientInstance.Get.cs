using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Getting file versions from the server: into the working folders (Get) or into any
	/// local folder (GetToNonWorkingFolder). Each file comes as a VCDIFF delta from the
	/// version its baseline holds (or from nothing), is rebuilt, checked against the server's
	/// CRC, and put in place.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The response status of a file the server prepared for download.</summary>
		public const int STATUS_READY_FOR_DOWNLOAD = 1590;

		/// <summary>
		/// Gets the current versions of files into their working folders (see
		/// WorkingFolder.PlaceFetchedFile for modified working files; prompt, when given, is asked
		/// first). With bOverwriteReadOnly a read-only working file that is not the baseline
		/// is replaced as well; without it such a file is kept.
		/// </summary>
		public VaultGetResponse[] Get( VaultClientFile[] files, bool bOverwriteReadOnly, MakeWritableType mwt, SetFileTimeType sftt, MergeType mt, OverwritePrompt prompt )
		{
			// the server gives a renamed or moved file a new version of the same content and sends
			// nothing for it from the old baseline: an unmodified working copy of it takes that version,
			// as does a working copy with no baseline (its baselines cleared) that holds it
			foreach ( VaultClientFile f in files )
			{
				WorkingFolder wf = GetWorkingFolder( f );
				if ( wf != null && File.Exists( wf.GetWorkingFilename( f ) ) && wf.GetDisplayVersion( f ) < f.Version && wf.IsModified( f ) == false
					&& new FileCRC32().GetCRC( wf.GetWorkingFilename( f ) ) == f.FileCRC )
				{
					wf.SetBaseline( f );
				}
			}
			return Download( files, false, delegate( VaultClientFile file )
			{
				// A missing working file comes whole: from a baseline at the requested version the
				// server would send nothing; so does a modified one at that version, to be placed
				// again. The server's deltas only lead forward: a baseline newer than the requested
				// version is no base either.
				WorkingFolder wf = GetWorkingFolder( file );
				if ( wf != null && file.ObjVerID > 0 && wf.GetBaselineVersion( file ) > file.ObjVerID )
				{
					return null;
				}
				return ( wf != null && wf.HasManagedFile( file ) && File.Exists( wf.GetBaselineFilename( file.ID, wf.GetBaselineVersion( file ) ) )
					&& File.Exists( wf.GetWorkingFilename( file ) )
					&& ( wf.GetDisplayVersion( file ) < file.Version || ( wf.GetDisplayVersion( file ) == file.Version && wf.IsModified( file ) == false ) ) )
					? wf.GetBaselineFilename( file.ID, wf.GetBaselineVersion( file ) ) : null;
			}, delegate( VaultClientFile file, string strFetched )
			{
				WorkingFolder wf = GetWorkingFolder( file );
				if ( wf == null )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, file.FullPath + " has no working folder." ) );
					return;
				}
				string strDisk = wf.GetWorkingFilename( file );
				MergeType merge = mt;
				if ( File.Exists( strDisk ) && wf.HasManagedFile( file ) && wf.IsModified( file ) )
				{
					if ( prompt != null && prompt.Prompt( wf, file, strDisk, strFetched, ref merge ) == false )
					{
						throw new OperationCanceledException();
					}
				}
				else if ( File.Exists( strDisk ) && bOverwriteReadOnly == false && wf.HasManagedFile( file ) == false
					&& ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0 )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, strDisk + " is read-only and not managed; it was kept." ) );
					return;
				}
				if ( wf.PlaceFetchedFile( file, strFetched, mwt, sftt, merge ) )
				{
					EmitMessage( new ProgressMessage( "Got " + strDisk ) );
					_eventEngine.fireEvent( new WorkingFileUpdatedEvent( strDisk ) );
				}
				else
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, strDisk + " was modified and kept." ) );
				}
			} );
		}

		/// <summary>
		/// Gets one file's current version into its working folder (see the overload for files).
		/// </summary>
		public VaultGetResponse[] Get( VaultClientFile file, bool bOverwriteReadOnly, MakeWritableType mwt, SetFileTimeType sftt, MergeType mt, OverwritePrompt prompt )
		{
			return Get( new VaultClientFile[] { file }, bOverwriteReadOnly, mwt, sftt, mt, prompt );
		}

		/// <summary>
		/// Gets one file's current version into strLocalFolder (see the overload for files).
		/// </summary>
		public VaultGetResponse[] GetToNonWorkingFolder( VaultClientFile file, bool bOverwriteReadOnly, bool bOverwrite, MakeWritableType mwt, SetFileTimeType sftt,
			string strRepFolderPath, string strLocalFolder, OverwritePrompt prompt )
		{
			return GetToNonWorkingFolder( new VaultClientFile[] { file }, bOverwriteReadOnly, bOverwrite, mwt, sftt, strRepFolderPath, strLocalFolder, prompt );
		}

		/// <summary>
		/// Gets the current versions of a folder's files (with bRecursive those of all folders
		/// below it, not the cloaked ones) into their working folders.
		/// </summary>
		public VaultGetResponse[] Get( VaultClientFolder folder, bool bRecursive, bool bOverwriteReadOnly, MakeWritableType mwt, SetFileTimeType sftt, MergeType mt, OverwritePrompt prompt )
		{
			return Get( FilesOf( folder, bRecursive ), bOverwriteReadOnly, mwt, sftt, mt, prompt );
		}

		/// <summary>
		/// Gets the current versions of files into strLocalFolder, below which each keeps its
		/// place relative to the repository folder strRepFolderPath. No baseline is kept. An
		/// existing file is replaced only with bOverwrite (and, when read-only, bOverwriteReadOnly).
		/// </summary>
		public VaultGetResponse[] GetToNonWorkingFolder( VaultClientFile[] files, bool bOverwriteReadOnly, bool bOverwrite, MakeWritableType mwt, SetFileTimeType sftt,
			string strRepFolderPath, string strLocalFolder, OverwritePrompt prompt )
		{
			return Download( files, true, delegate( VaultClientFile file ) { return null; }, delegate( VaultClientFile file, string strFetched )
			{
				string strRel = RepositoryPath.NormalizeFolder( file.Parent.FullPath );
				string strBase = RepositoryPath.NormalizeFolder( strRepFolderPath );
				strRel = ( strRel.Length > strBase.Length && strRel.StartsWith( strBase + "/", StringComparison.OrdinalIgnoreCase ) ) ? strRel.Substring( strBase.Length + 1 ) : string.Empty;
				string strFolder = ( strRel.Length > 0 ) ? Path.Combine( strLocalFolder, strRel.Replace( '/', Path.DirectorySeparatorChar ) ) : strLocalFolder;
				string strDisk = Path.Combine( strFolder, file.Name );
				if ( File.Exists( strDisk ) )
				{
					bool bReadOnly = ( File.GetAttributes( strDisk ) & FileAttributes.ReadOnly ) != 0;
					if ( bOverwrite == false || ( bReadOnly && bOverwriteReadOnly == false ) )
					{
						EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, strDisk + " exists and was kept." ) );
						return;
					}
					File.SetAttributes( strDisk, FileAttributes.Normal );
				}
				Directory.CreateDirectory( strFolder );
				File.Copy( strFetched, strDisk, true );
				VaultDateTime dt = ( sftt == SetFileTimeType.Modification ) ? file.ModifiedDate : ( sftt == SetFileTimeType.CheckIn ) ? file.TxDate : null;
				if ( dt != null )
				{
					File.SetLastWriteTime( strDisk, dt.GetDateTime() );
				}
				if ( mwt == MakeWritableType.Off )
				{
					File.SetAttributes( strDisk, File.GetAttributes( strDisk ) | FileAttributes.ReadOnly );
				}
				_eventEngine.fireEvent( new WorkingFileUpdatedEvent( strDisk ) );
			} );
		}

		/// <summary>
		/// Gets a folder's files (with bRecursive all below it) into strLocalFolder, keeping
		/// their places below the folder.
		/// </summary>
		public VaultGetResponse[] GetToNonWorkingFolder( VaultClientFolder folder, bool bRecursive, bool bOverwriteReadOnly, bool bOverwrite, MakeWritableType mwt, SetFileTimeType sftt,
			string strLocalFolder, OverwritePrompt prompt )
		{
			return GetToNonWorkingFolder( FilesOf( folder, bRecursive ), bOverwriteReadOnly, bOverwrite, mwt, sftt, folder.FullPath, strLocalFolder, prompt );
		}

		private VaultClientFile[] FilesOf( VaultClientFolder folder, bool bRecursive )
		{
			VaultClientFileColl files = new VaultClientFileColl();
			if ( bRecursive )
			{
				folder.GetFilesRecursive( _treeCache, ref files );
			}
			else
			{
				files.AddRange( folder.Files );
			}
			return (VaultClientFile[])files.ToArray( typeof( VaultClientFile ) );
		}

		private delegate string BaselineOf( VaultClientFile file );
		private delegate void PlaceFile( VaultClientFile file, string strFetched );

		/// <summary>
		/// Downloads files (as deltas from the copies baselineOf names, whole when none or with
		/// bWholeFiles) and hands each rebuilt file to place. The download is ended on every path.
		/// </summary>
		private VaultGetResponse[] Download( VaultClientFile[] files, bool bWholeFiles, BaselineOf baselineOf, PlaceFile place )
		{
			return Download( files, bWholeFiles, baselineOf, place, null );
		}

		/// <summary>
		/// Starts a download of requests; strDownloadID names it. Each request gets its response.
		/// </summary>
		private delegate void BeginFetch( VaultRequestGetFile[] requests, ref string strDownloadID );

		/// <summary>
		/// Download (see the other overload), the download started by begin (null: the files of
		/// the active repository, BeginDownloadFiles).
		/// </summary>
		private VaultGetResponse[] Download( VaultClientFile[] files, bool bWholeFiles, BaselineOf baselineOf, PlaceFile place, BeginFetch begin )
		{
			return Download( files, bWholeFiles, baselineOf, place, begin, false );
		}

		/// <summary>
		/// Download as above; with bShelved the files are shelved ones, which the server keeps
		/// and sends as they were uploaded (a VCDIFF delta from nothing): the CRC and length it
		/// gives for them are those of the bytes it stores, so they are checked against the bytes
		/// received, not against the rebuilt file.
		/// </summary>
		private VaultGetResponse[] Download( VaultClientFile[] files, bool bWholeFiles, BaselineOf baselineOf, PlaceFile place, BeginFetch begin, bool bShelved )
		{
			VaultGetResponse[] ret = new VaultGetResponse[files.Length];
			if ( files.Length == 0 )
			{
				return ret;
			}
			VaultRequestGetFile[] requests = new VaultRequestGetFile[files.Length];
			string[] baselines = new string[files.Length];
			for ( int i = 0; i < files.Length; i++ )
			{
				baselines[i] = bWholeFiles ? null : baselineOf( files[i] );
				requests[i] = new VaultRequestGetFile();
				requests[i].ItemPath = files[i].FullPath;
				requests[i].ObjID = files[i].ID;
				requests[i].TargetObjVerID = files[i].ObjVerID;
				requests[i].Version = files[i].Version;
				requests[i].BaseObjVerID = ( baselines[i] != null ) ? BaselineObjVerID( baselines[i] ) : 0;
			}
			string strDownloadID = string.Empty;
			if ( begin != null )
			{
				begin( requests, ref strDownloadID );
			}
			else
			{
				_connection.BeginDownloadFiles( _nActiveRepositoryID, ref requests, ref strDownloadID );
			}

			Dictionary<string, int> pending = new Dictionary<string, int>();
			for ( int i = 0; i < files.Length; i++ )
			{
				VaultResponseGetFile resp = (VaultResponseGetFile)requests[i].Response;
				ret[i] = new VaultGetResponse( files[i], resp );
				if ( resp != null && resp.Status == STATUS_READY_FOR_DOWNLOAD )
				{
					pending[resp.FileToken] = i;
				}
			}

			string strTempFolder = Path.Combine( Path.GetTempPath(), "vaultget-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( strTempFolder );
			try
			{
				while ( pending.Count > 0 )
				{
					int nGot = 0;
					using ( HttpWebResponse http = _connection.GetDownloadFileStream( strDownloadID, false ) )
					using ( Stream s = http.GetResponseStream() )
					{
						// A file comes as one or more pieces with its token, each a VCDIFF delta
						// from what the pieces before it rebuilt (the first from the baseline
						// copy, or from nothing).
						string strToken = null;
						string strCurrent = null;
						int nPiece = 0;
						uint nReceivedCRC = 0xFFFFFFFFu;
						long nReceived = 0;
						while ( true )
						{
							string strPiece = Path.Combine( strTempFolder, "piece" );
							string strPieceToken;
							long nBytes = 0;
							uint nCRC;
							bool bRead;
							using ( FileStream fs = new FileStream( strPiece, FileMode.Create, FileAccess.Write ) )
							{
								bRead = _connection.ReadDownloadFileFromStream( s, fs, out strPieceToken, 0, ref nBytes, null, false, out nCRC );
							}
							if ( bRead == false && strPieceToken != null )
							{
								throw new GetLatestVersionFailedException( "The download stream ended inside " + strPieceToken + "." );
							}
							if ( strToken != null && strPieceToken != strToken )
							{
								FinishDownloadedFile( pending, ret, files, strToken, strCurrent, place, bShelved, nReceived, nReceivedCRC ^ 0xFFFFFFFFu );
								nGot++;
								strToken = null;
							}
							if ( bRead == false )
							{
								break;
							}
							int i;
							if ( strToken == null )
							{
								if ( pending.TryGetValue( strPieceToken, out i ) == false )
								{
									continue;
								}
								strToken = strPieceToken;
								strCurrent = baselines[i];
								nReceivedCRC = 0xFFFFFFFFu;
								nReceived = 0;
							}
							if ( bShelved )
							{
								nReceived += nBytes;
								nReceivedCRC = UpdateCRC( nReceivedCRC, strPiece );
							}
							string strNext = Path.Combine( strTempFolder, "rebuilt" + ( nPiece++ ).ToString() );
							Rebuild( strCurrent, strPiece, strNext );
							if ( strCurrent != null && strCurrent.StartsWith( strTempFolder ) )
							{
								File.Delete( strCurrent );
							}
							strCurrent = strNext;
						}
					}
					if ( nGot == 0 && pending.Count > 0 )
					{
						throw new GetLatestVersionFailedException( "The server sent none of the " + pending.Count.ToString() + " files still due." );
					}
				}
			}
			finally
			{
				try
				{
					_connection.EndDownloadFiles( strDownloadID );
				}
				catch ( Exception e )
				{
					EmitMessage( new ProgressMessage( ProgressMessage.MessageLevel.Warning, "Ending the download: " + e.Message ) );
				}
				Directory.Delete( strTempFolder, true );
			}
			return ret;
		}

		/// <summary>
		/// Checks a rebuilt file against the CRC the server gave for it and puts it in place. A
		/// shelved file (bShelved) is checked by the nReceived bytes received and their CRC
		/// nReceivedCRC instead, when the server gives a length (it reports the length and CRC
		/// the shelveset item carries; an item that carries none, length 0, has none to check).
		/// </summary>
		private void FinishDownloadedFile( Dictionary<string, int> pending, VaultGetResponse[] ret, VaultClientFile[] files, string strToken, string strRebuilt, PlaceFile place,
			bool bShelved, long nReceived, uint nReceivedCRC )
		{
			int i = pending[strToken];
			pending.Remove( strToken );
			VaultResponseGetFile resp = (VaultResponseGetFile)ret[i].Response;
			if ( bShelved ? ( resp.FileLength != 0 && ( nReceived != resp.FileLength || nReceivedCRC != resp.FileCRC ) )
				: new FileCRC32().GetCRC( strRebuilt ) != resp.FileCRC )
			{
				throw new GetLatestVersionFailedException( ( bShelved ? "The downloaded " : "The rebuilt " ) + files[i].FullPath + " does not match the server's CRC." );
			}
			place( files[i], strRebuilt );
		}

		/// <summary>
		/// The running CRC-32 nCRC (not yet finished) carried on over the bytes of strFile.
		/// </summary>
		private static uint UpdateCRC( uint nCRC, string strFile )
		{
			byte[] buf = new byte[64 * 1024];
			using ( FileStream fs = new FileStream( strFile, FileMode.Open, FileAccess.Read ) )
			{
				int nRead;
				while ( ( nRead = fs.Read( buf, 0, buf.Length ) ) > 0 )
				{
					nCRC = FileCRC32.Update( nCRC, buf, nRead );
				}
			}
			return nCRC;
		}

		/// <summary>
		/// The object version of a baseline copy (its file name ends with "_objverid").
		/// </summary>
		private static long BaselineObjVerID( string strBaselineCopy )
		{
			string strName = Path.GetFileName( strBaselineCopy );
			return long.Parse( strName.Substring( strName.LastIndexOf( '_' ) + 1 ) );
		}

		/// <summary>
		/// Rebuilds a file version from a VCDIFF delta against strSource (nothing when null).
		/// </summary>
		private static void Rebuild( string strSource, string strDelta, string strTarget )
		{
			VCDiff.VCDiff dif = new VCDiff.VCDiff();
			using ( FileStream fsDelta = new FileStream( strDelta, FileMode.Open, FileAccess.Read ) )
			using ( FileStream fsTarget = new FileStream( strTarget, FileMode.Create, FileAccess.ReadWrite ) )
			using ( FileStream fsSource = ( strSource != null ) ? new FileStream( strSource, FileMode.Open, FileAccess.Read ) : null )
			{
				if ( fsSource != null )
				{
					dif.SetSource( fsSource );
				}
				else
				{
					dif.SetSource();
				}
				dif.SetDelta( fsDelta );
				dif.SetTarget( fsTarget );
				if ( dif.Apply() == false )
				{
					throw new GetLatestVersionFailedException( "The downloaded delta could not be applied." );
				}
			}
		}
	}
}
