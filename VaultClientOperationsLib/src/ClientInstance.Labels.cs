using System;
using System.IO;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// Getting items as a label recorded them (a label applied to the item or to a folder
	/// above it), outside the working folders.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>
		/// The label strLabel's version of the item strItemPath: the server's tree of it (a
		/// folder's in rd, a file's in fd), and the label's ID.
		/// </summary>
		private long GetLabelStructure( string strItemPath, string strLabel, out VaultRepositoryDelta rd, out VaultFileDelta fd )
		{
			long nLabelID = 0;
			string strLabelName = strLabel;
			string[] arLabelPaths, arObjLabelPaths;
			long nRootID;
			VaultDateTime dtLastModified;
			CheckStatus( _connection.Service.GetLabelStructure( _nActiveRepositoryID, strItemPath, ref nLabelID, ref strLabelName, string.Empty, out arLabelPaths,
				out arObjLabelPaths, out nRootID, out dtLastModified, out rd, out fd ), "GetLabelStructure" );
			return nLabelID;
		}

		/// <summary>
		/// Gets the version of file that the label strLabel recorded into the folder strPath;
		/// strPath then names the file written.
		/// </summary>
		public VaultGetResponse[] GetLabeledFileToNonWorkingFolder( VaultClientFile file, string strLabel, OverwritePrompt prompt, ref string strPath )
		{
			VaultRepositoryDelta rd;
			VaultFileDelta fd;
			long nLabelID = GetLabelStructure( file.FullPath, strLabel, out rd, out fd );
			if ( fd == null )
			{
				throw new GetLatestVersionFailedException( "The label " + strLabel + " has no version of " + file.FullPath + "." );
			}
			VaultClientFile labeled = new VaultClientFile( fd, file.Parent );
			string strFolder = strPath;
			string strWritten = Path.Combine( strFolder, labeled.Name );
			VaultGetResponse[] ret = DownloadLabeled( new VaultClientFile[] { labeled }, file.FullPath, nLabelID, labeled.Parent.FullPath, strFolder );
			strPath = strWritten;
			return ret;
		}

		/// <summary>
		/// Gets the files of folder (bRecursive: and of the folders below it) as the label
		/// strLabel recorded them into the folder strPath, each keeping its place below the folder.
		/// </summary>
		public VaultGetResponse[] GetLabeledFolderToNonWorkingFolder( VaultClientFolder folder, string strLabel, OverwritePrompt prompt, ref string strPath, bool bRecursive )
		{
			VaultRepositoryDelta rd;
			VaultFileDelta fd;
			long nLabelID = GetLabelStructure( folder.FullPath, strLabel, out rd, out fd );
			if ( rd == null || rd.Root == null )
			{
				throw new GetLatestVersionFailedException( "The label " + strLabel + " has no version of " + folder.FullPath + "." );
			}
			VaultClientFolder labeled = new VaultClientFolder( rd.Root, folder.Parent );
			labeled.Labeled = true;
			return DownloadLabeled( FilesOf( labeled, bRecursive ), folder.FullPath, nLabelID, labeled.FullPath, strPath );
		}

		/// <summary>
		/// Downloads label versions of files (of the label nLabelID applied at strLabelItemPath)
		/// into strLocalFolder, placed relative to the repository folder strRepFolderPath.
		/// </summary>
		private VaultGetResponse[] DownloadLabeled( VaultClientFile[] files, string strLabelItemPath, long nLabelID, string strRepFolderPath, string strLocalFolder )
		{
			return Download( files, true, delegate( VaultClientFile f ) { return null; }, delegate( VaultClientFile f, string strFetched )
			{
				string strRel = RepositoryPath.NormalizeFolder( f.Parent.FullPath );
				string strBase = RepositoryPath.NormalizeFolder( strRepFolderPath );
				strRel = ( strRel.Length > strBase.Length && strRel.StartsWith( strBase + "/", StringComparison.OrdinalIgnoreCase ) ) ? strRel.Substring( strBase.Length + 1 ) : string.Empty;
				string strFolder = ( strRel.Length > 0 ) ? Path.Combine( strLocalFolder, strRel.Replace( '/', Path.DirectorySeparatorChar ) ) : strLocalFolder;
				string strDisk = Path.Combine( strFolder, f.Name );
				Directory.CreateDirectory( strFolder );
				if ( File.Exists( strDisk ) )
				{
					File.SetAttributes( strDisk, FileAttributes.Normal );
				}
				File.Copy( strFetched, strDisk, true );
			}, delegate( VaultRequestGetFile[] requests, ref string strDownloadID )
			{
				VaultRequestGetFile[] answered = (VaultRequestGetFile[])requests.Clone();
				CheckStatus( _connection.Service.BeginDownloadLabelFiles( _nActiveRepositoryID, strLabelItemPath, nLabelID, ref answered, ref strDownloadID ), "BeginDownloadLabelFiles" );
				for ( int i = 0; i < requests.Length; i++ )
				{
					requests[i].Response = answered[i].Response;
				}
			} );
		}
	}
}
