using System;
using System.IO;

using VaultClientNetLib;
using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// What a diff or the properties dialog reads: other versions of items fetched outside the
	/// working folders, an item's properties, the repository's options, and the arguments of
	/// an outside diff program.
	/// </summary>
	public partial class ClientInstance
	{
		/// <summary>The placeholder of a diff program's arguments for the first (original) file.</summary>
		public const string DIFF_ARG_LEFT_PATH = "%LEFT_PATH%";
		/// <summary>The placeholder for the first file's caption.</summary>
		public const string DIFF_ARG_LEFT_LABEL = "%LEFT_LABEL%";
		/// <summary>The placeholder for the second (working) file.</summary>
		public const string DIFF_ARG_RIGHT_PATH = "%RIGHT_PATH%";
		/// <summary>The placeholder for the second file's caption.</summary>
		public const string DIFF_ARG_RIGHT_LABEL = "%RIGHT_LABEL%";

		/// <summary>
		/// Gets the version of file that its display version (Version) names into strLocalFolder,
		/// below which it keeps its place relative to strRepFolderPath: the server looks the
		/// version up by the object and its version number. An existing file there is replaced.
		/// </summary>
		public VaultGetResponse[] GetByDisplayVersionToNonWorkingFolder( VaultClientFile file, MakeWritableType mwt, SetFileTimeType sftt,
			string strRepFolderPath, string strLocalFolder, OverwritePrompt prompt )
		{
			VaultClientFile byVersion = new VaultClientFile( file );
			byVersion.ObjVerID = 0;
			return GetToNonWorkingFolder( byVersion, true, true, mwt, sftt, ( strRepFolderPath != null ) ? strRepFolderPath : file.Parent.FullPath, strLocalFolder, prompt );
		}

		/// <summary>
		/// Gets the files of the folder version that the object stands for (bRecursive: also
		/// those of its subfolders) into strLocalFolder, replacing what is there.
		/// </summary>
		public VaultGetResponse[] GetByDisplayVersionToNonWorkingFolder( VaultClientFolder folder, bool bRecursive, MakeWritableType mwt, SetFileTimeType sftt,
			string strLocalFolder, OverwritePrompt prompt )
		{
			return GetToNonWorkingFolder( folder, bRecursive, true, true, mwt, sftt, strLocalFolder, prompt );
		}

		/// <summary>
		/// A diff program's arguments with the placeholders (%LEFT_PATH%, %LEFT_LABEL%,
		/// %RIGHT_PATH%, %RIGHT_LABEL%, in any case, and those of the custom external programs'
		/// legend: %1, %t1, %2, %t2) replaced by the two files and their captions.
		/// </summary>
		public string ReplaceDiffArgs( string strArgs, string strOrigFile, string strOrigCaption, string strWorkFile, string strWorkCaption )
		{
			if ( strArgs == null )
			{
				return string.Empty;
			}
			string strRet = strArgs.Replace( "%t1", strOrigCaption ).Replace( "%t2", strWorkCaption ).Replace( "%1", strOrigFile ).Replace( "%2", strWorkFile );
			strRet = ReplaceNoCase( strRet, DIFF_ARG_LEFT_PATH, strOrigFile );
			strRet = ReplaceNoCase( strRet, DIFF_ARG_LEFT_LABEL, strOrigCaption );
			strRet = ReplaceNoCase( strRet, DIFF_ARG_RIGHT_PATH, strWorkFile );
			return ReplaceNoCase( strRet, DIFF_ARG_RIGHT_LABEL, strWorkCaption );
		}

		private static string ReplaceNoCase( string str, string strOld, string strNew )
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			int nStart = 0;
			int nAt;
			while ( ( nAt = str.IndexOf( strOld, nStart, StringComparison.OrdinalIgnoreCase ) ) >= 0 )
			{
				sb.Append( str, nStart, nAt - nStart ).Append( strNew );
				nStart = nAt + strOld.Length;
			}
			return sb.Append( str, nStart, str.Length - nStart ).ToString();
		}

		/// <summary>
		/// The properties of the folder strPath at the object version nObjVerID (with its file
		/// and folder counts when the server gives them).
		/// </summary>
		public VaultFolderProperties GetFolderProperties( string strPath, long nObjVerID )
		{
			VaultObjectProperties props = new VaultFolderProperties();
			CheckStatus( _connection.Service.GetObjectProperties( _nActiveRepositoryID, strPath, nObjVerID, ref props ), "GetObjectProperties" );
			VaultFolderProperties ret = props as VaultFolderProperties;
			if ( ret == null && props != null )
			{
				ret = new VaultFolderProperties( props.ObjID, props.ObjVerID, props.Name, props.ModDate, props.CreateDate, props.LatestVersion, 0, 0, props.Size, props.Comment );
				ret.LabeledOrigin = props.LabeledOrigin;
			}
			return ret;
		}

		/// <summary>
		/// Reads the active repository's options (its bug tracking URL among them) from the
		/// server into the tree cache (TreeCache.RepositoryOptions).
		/// </summary>
		public VaultRepositoryOptions RefreshRepositoryOptions()
		{
			VaultRepositoryOptions opts = new VaultRepositoryOptions();
			opts.RepID = _nActiveRepositoryID;
			opts.DefaultAccess = VaultRepositoryAccess.NoAccess;
			CheckStatus( _connection.Service.GetRepositoryOptions( ref opts ), "GetRepositoryOptions" );
			_treeCache.RepositoryOptions = opts;
			return opts;
		}

		/// <summary>
		/// Looks at the working copy of the file at the repository path strFilePath (full, or
		/// relative to folder) again: when it is checked
		/// out here, its Modified, Unmodified or CheckedOutMissing item is brought up to date
		/// (bNotify: and the listeners hear of it).
		/// </summary>
		public void UpdateKnownChanges_File( VaultClientTreeObject folder, string strFilePath, bool bNotify )
		{
			VaultClientFile file = ( folder is VaultClientFolder ) ? ( (VaultClientFolder)folder ).FindFileRecursive( strFilePath ) : null;
			if ( file == null && Repository.Root != null )
			{
				file = Repository.Root.FindFileRecursive( strFilePath );
			}
			WorkingFolder wf = ( file != null ) ? GetWorkingFolder( file ) : null;
			if ( wf == null || wf.IsCheckedOutByMeOnThisMachine( file ) == false )
			{
				return;
			}
			UpdateKnownChanges_File( _treeCache.ChangeSetItems, wf, file );
			_treeCache.SaveChangeSet();
			if ( bNotify )
			{
				NotifyChangeSetItemsChanged();
			}
		}
	}
}
