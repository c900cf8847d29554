using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using VaultLib;

namespace VaultClientOperationsLib
{
	/// <summary>
	/// What the client keeps on disk for one user and one repository, in the folder
	/// LocalStoragePath: the repository tree, the working folder assignments (repository
	/// path to local folder), the check outs, the cloaked paths and the pending change set.
	/// A working folder inherits down the tree: a repository folder without an assignment
	/// of its own lives below its nearest assigned ancestor's local folder.
	/// </summary>
	public class TreeCache
	{
		private string _strLocalStoragePath;
		private VaultClientRepository _repository = new VaultClientRepository();
		private VaultDateTime _dtLastStructureGetTime = null;
		private VaultClientCheckOutList _checkOuts = new VaultClientCheckOutList();
		private VaultDateTime _dtCheckOutListLockDate = null;
		private SortedDictionary<string, string> _workingFolders = new SortedDictionary<string, string>( StringComparer.OrdinalIgnoreCase );
		private SortedDictionary<string, string> _labelWorkingFolders = new SortedDictionary<string, string>( StringComparer.OrdinalIgnoreCase );
		private List<string> _cloakedPaths = new List<string>();
		private ChangeSetItemColl _changeSetItems = new ChangeSetItemColl();
		private string _strChangeSetComment = string.Empty;
		private string _strCommitDialogBugInfo = string.Empty;
		[NonSerialized]
		private VaultRepositoryOptions _repositoryOptions = null;
		private int _nChangeSetChangesDepth = 0;

		/// <summary>
		/// The cache kept in strLocalStoragePath (made if missing); what was saved there is
		/// read back.
		/// </summary>
		/// <summary>
		/// The repository's options as the server last gave them (ClientInstance.Refresh reads
		/// them); null before.
		/// </summary>
		public VaultRepositoryOptions RepositoryOptions
		{
			get { return _repositoryOptions; }
			set { _repositoryOptions = value; }
		}

		public TreeCache( string strLocalStoragePath )
		{
			_strLocalStoragePath = strLocalStoragePath;
			Directory.CreateDirectory( _strLocalStoragePath );
			_repository._tcOwner = this;
			Load();
		}

		#region Cache member files

		/// <summary>The folder that holds this cache's files.</summary>
		public string LocalStoragePath
		{
			get { return _strLocalStoragePath; }
		}

		public string CacheMember_Repository_Filename { get { return Path.Combine( _strLocalStoragePath, "Repository.dat" ); } }
		public string CacheMember_LastStructureGetTime_Filename { get { return Path.Combine( _strLocalStoragePath, "LastStructureGetTime.txt" ); } }
		public string CacheMember_CheckOutList_Filename { get { return Path.Combine( _strLocalStoragePath, "CheckOutList.txt" ); } }
		public string CacheMember_WorkingFolderAssignments_Filename { get { return Path.Combine( _strLocalStoragePath, "WorkingFolderAssignments.txt" ); } }
		public string CacheMember_ChangeSetItems_Filename { get { return Path.Combine( _strLocalStoragePath, "ChangeSetItems.dat" ); } }
		public string CacheMember_ChangeSetComment_Filename { get { return Path.Combine( _strLocalStoragePath, "ChangeSetComment.txt" ); } }
		public string CacheMember_CommitDialogBugInfo_Filename { get { return Path.Combine( _strLocalStoragePath, "CommitDialogBugInfo.txt" ); } }
		public string CacheMember_ExpandedNodes_Filename { get { return Path.Combine( _strLocalStoragePath, "ExpandedNodes.txt" ); } }
		public string CacheMember_KnownChanges_Filename { get { return Path.Combine( _strLocalStoragePath, "KnownChanges.txt" ); } }
		public string CacheMember_PendingLocalDeletions_Filename { get { return Path.Combine( _strLocalStoragePath, "PendingLocalDeletions.txt" ); } }
		public string CacheMember_PendingServerNamespaceChanges_Filename { get { return Path.Combine( _strLocalStoragePath, "PendingServerNamespaceChanges.txt" ); } }
		public string CacheMember_SelectionString_Filename { get { return Path.Combine( _strLocalStoragePath, "SelectionString.txt" ); } }

		#endregion

		/// <summary>The client's copy of the repository tree.</summary>
		public VaultClientRepository Repository
		{
			get { return _repository; }
		}

		/// <summary>The server time of the last structure request.</summary>
		public VaultDateTime LastStructureGetTime
		{
			get { return _dtLastStructureGetTime; }
			set { _dtLastStructureGetTime = value; }
		}

		/// <summary>The files of the repository that are checked out.</summary>
		public VaultClientCheckOutList CheckOuts
		{
			get { return _checkOuts; }
		}

		/// <summary>The server's check out list revision the CheckOuts are at (0: never fetched).</summary>
		public long CheckOutListRevision
		{
			get { return _checkOuts.Revision; }
			set { _checkOuts.Revision = value; }
		}

		/// <summary>The server time of the last lock change the CheckOuts know of.</summary>
		public VaultDateTime CheckOutListLockDate
		{
			get { return _dtCheckOutListLockDate; }
			set { _dtCheckOutListLockDate = value; }
		}

		/// <summary>The pending change set.</summary>
		public ChangeSetItemColl ChangeSetItems
		{
			get { return _changeSetItems; }
		}

		/// <summary>The comment of the pending change set.</summary>
		public string ChangeSetComment
		{
			get { return _strChangeSetComment; }
			set { _strChangeSetComment = ( value != null ) ? value : string.Empty; SaveChangeSet(); }
		}

		#region Working folders

		private static string NormalizeRepositoryPath( string strRepPath )
		{
			return RepositoryPath.NormalizeFolder( strRepPath.Replace( '\\', '/' ) );
		}

		private static string NormalizeLocalPath( string strLocalPath )
		{
			string strFull = Path.GetFullPath( strLocalPath );
			return ( strFull.Length > 1 ) ? strFull.TrimEnd( Path.DirectorySeparatorChar ) : strFull;
		}

		/// <summary>
		/// Assigns the local folder strLocalPath to the repository folder strRepPath.
		/// </summary>
		public void SetWorkingFolder( string strRepPath, string strLocalPath )
		{
			SetWorkingFolder( strRepPath, strLocalPath, false, false );
		}

		/// <summary>
		/// Assigns a working folder; with bOverrideSubFolders the assignments of the folders
		/// below strRepPath are removed, so they inherit this one.
		/// </summary>
		public void SetWorkingFolder( string strRepPath, string strLocalPath, bool bOverrideSubFolders )
		{
			SetWorkingFolder( strRepPath, strLocalPath, bOverrideSubFolders, false );
		}

		/// <summary>
		/// Assigns a working folder; with bCreateLocalFolder the local folder is made when
		/// missing. The assignments are saved.
		/// </summary>
		public void SetWorkingFolder( string strRepPath, string strLocalPath, bool bOverrideSubFolders, bool bCreateLocalFolder )
		{
			string strRep = NormalizeRepositoryPath( strRepPath );
			if ( bOverrideSubFolders )
			{
				RemoveDescendants( _workingFolders, strRep );
			}
			_workingFolders[strRep] = NormalizeLocalPath( strLocalPath );
			if ( bCreateLocalFolder )
			{
				Directory.CreateDirectory( _workingFolders[strRep] );
			}
			SaveWorkingFolders();
		}

		/// <summary>
		/// Removes the assignment of strRepPath (its folders then inherit from above).
		/// </summary>
		public void RemoveWorkingFolder( string strRepPath )
		{
			RemoveWorkingFolder( strRepPath, false );
		}

		/// <summary>
		/// Removes the assignment of strRepPath, and with bOverrideSubFolders those below it.
		/// </summary>
		public void RemoveWorkingFolder( string strRepPath, bool bOverrideSubFolders )
		{
			string strRep = NormalizeRepositoryPath( strRepPath );
			_workingFolders.Remove( strRep );
			if ( bOverrideSubFolders )
			{
				RemoveDescendants( _workingFolders, strRep );
			}
			SaveWorkingFolders();
		}

		private static void RemoveDescendants( SortedDictionary<string, string> map, string strRep )
		{
			List<string> remove = new List<string>();
			foreach ( string strKey in map.Keys )
			{
				if ( strKey.StartsWith( strRep + "/", StringComparison.OrdinalIgnoreCase ) )
				{
					remove.Add( strKey );
				}
			}
			foreach ( string strKey in remove )
			{
				map.Remove( strKey );
			}
		}

		/// <summary>
		/// The explicit assignments: repository paths and their local folders, in the same
		/// order.
		/// </summary>
		public void GetWorkingFolderAssignments( ref string[] strRepPaths, ref string[] strLocalPaths )
		{
			strRepPaths = new string[_workingFolders.Count];
			strLocalPaths = new string[_workingFolders.Count];
			_workingFolders.Keys.CopyTo( strRepPaths, 0 );
			_workingFolders.Values.CopyTo( strLocalPaths, 0 );
		}

		/// <summary>
		/// The local folder assigned to strRepPath itself, or null (nothing is inherited).
		/// </summary>
		public string GetWorkingFolder( string strRepPath )
		{
			string strLocal;
			return _workingFolders.TryGetValue( NormalizeRepositoryPath( strRepPath ), out strLocal ) ? strLocal : null;
		}

		private static string BestFolder( SortedDictionary<string, string> map, string strRepPath )
		{
			string strRep = NormalizeRepositoryPath( strRepPath );
			string strTail = string.Empty;
			while ( strRep.Length > 0 )
			{
				string strLocal;
				if ( map.TryGetValue( strRep, out strLocal ) )
				{
					return ( strTail.Length == 0 ) ? strLocal : Path.Combine( strLocal, strTail );
				}
				string strLeaf = RepositoryPath.GetLeafName( strRep );
				strTail = ( strTail.Length == 0 ) ? strLeaf : Path.Combine( strLeaf, strTail );
				strRep = RepositoryPath.GetFolder( strRep );
			}
			return null;
		}

		/// <summary>
		/// The local path of a repository path: its own assignment, or its nearest assigned
		/// ancestor's local folder with the rest of the path below it. Null when no folder
		/// above it has a working folder.
		/// </summary>
		public string GetBestWorkingFolder( string strRepPath )
		{
			return BestFolder( _workingFolders, strRepPath );
		}

		/// <summary>
		/// The local folder of a repository folder (see GetBestWorkingFolder(string)).
		/// </summary>
		public string GetBestWorkingFolder( VaultClientFolder folder )
		{
			return ( folder != null ) ? GetBestWorkingFolder( folder.FullPath ) : null;
		}

		/// <summary>
		/// Where a repository file is in its working folder, or null when it has none.
		/// </summary>
		public string PhysicalPath( VaultClientFile file )
		{
			string strFolder = GetBestWorkingFolder( file.Parent );
			return ( strFolder != null ) ? Path.Combine( strFolder, file.Name ) : null;
		}

		/// <summary>
		/// The repository path of a local path, through the working folder that holds it
		/// (the deepest one); null when no working folder holds it.
		/// </summary>
		public string GetCorrespondingRepositoryPath( string strLocalPath )
		{
			string strLocal = NormalizeLocalPath( strLocalPath );
			string strBestRep = null;
			int nBestLength = -1;
			foreach ( KeyValuePair<string, string> kv in _workingFolders )
			{
				bool bSame = string.Compare( strLocal, kv.Value, StringComparison.OrdinalIgnoreCase ) == 0;
				if ( ( bSame || strLocal.StartsWith( kv.Value + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase ) ) && kv.Value.Length > nBestLength )
				{
					nBestLength = kv.Value.Length;
					strBestRep = bSame ? kv.Key : RepositoryPath.Combine( kv.Key, strLocal.Substring( kv.Value.Length + 1 ).Replace( Path.DirectorySeparatorChar, '/' ) );
				}
			}
			return strBestRep;
		}

		/// <summary>
		/// Assigns a local folder to a folder for getting labelled versions.
		/// </summary>
		public void SetLabelWorkingFolder( VaultClientFolder folder, string strLocalPath, bool bOverrideSubFolders )
		{
			string strRep = NormalizeRepositoryPath( folder.FullPath );
			if ( bOverrideSubFolders )
			{
				RemoveDescendants( _labelWorkingFolders, strRep );
			}
			_labelWorkingFolders[strRep] = NormalizeLocalPath( strLocalPath );
			SaveWorkingFolders();
		}

		/// <summary>
		/// Removes a folder's label working folder.
		/// </summary>
		public void RemoveLabelWorkingFolder( VaultClientFolder folder, bool bOverrideSubFolders )
		{
			string strRep = NormalizeRepositoryPath( folder.FullPath );
			_labelWorkingFolders.Remove( strRep );
			if ( bOverrideSubFolders )
			{
				RemoveDescendants( _labelWorkingFolders, strRep );
			}
			SaveWorkingFolders();
		}

		/// <summary>
		/// The label working folder of a folder, inherited as working folders are.
		/// </summary>
		public string GetBestLabelWorkingFolder( VaultClientFolder folder )
		{
			return ( folder != null ) ? BestFolder( _labelWorkingFolders, folder.FullPath ) : null;
		}

		#endregion

		#region Cloaks, shares, merge

		/// <summary>
		/// Replaces the cloaked repository paths (as the server lists them for the user).
		/// </summary>
		public void SetCloakedPaths( string[] strPaths )
		{
			_cloakedPaths.Clear();
			foreach ( string strPath in strPaths )
			{
				_cloakedPaths.Add( NormalizeRepositoryPath( strPath ) );
			}
		}

		/// <summary>
		/// True when the folder at strPath, or a folder above it, is cloaked.
		/// </summary>
		public bool IsFolderCloaked( string strPath )
		{
			string strRep = NormalizeRepositoryPath( strPath );
			foreach ( string strCloak in _cloakedPaths )
			{
				if ( string.Compare( strRep, strCloak, StringComparison.OrdinalIgnoreCase ) == 0 || strRep.StartsWith( strCloak + "/", StringComparison.OrdinalIgnoreCase ) )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the folder is cloaked (nID is the folder's object ID, kept for callers).
		/// </summary>
		public bool IsFolderCloaked( string strPath, long nID )
		{
			return IsFolderCloaked( strPath );
		}

		/// <summary>
		/// True when the file lies in a cloaked folder.
		/// </summary>
		public bool IsFileCloaked( string strPath, long nID )
		{
			return IsFolderCloaked( RepositoryPath.GetFolder( NormalizeRepositoryPath( strPath ) ) );
		}

		/// <summary>
		/// True when the object appears in more than one place of the tree.
		/// </summary>
		public bool IsShared( long nID )
		{
			return _repository.Shares.ContainsKey( nID );
		}

		/// <summary>
		/// True when the server keeps the file as mergeable text.
		/// </summary>
		public bool IsMergeable( VaultClientFile file )
		{
			return file != null && file.Mergable != 0;
		}

		#endregion

		#region Change set

		/// <summary>
		/// Starts a batch of change set edits: saving waits until the matching
		/// ChangeSetItems_EndChanges.
		/// </summary>
		public void ChangeSetItems_BeginChanges()
		{
			_nChangeSetChangesDepth++;
		}

		/// <summary>
		/// Ends a batch of change set edits and saves the change set when it is the outermost.
		/// </summary>
		public void ChangeSetItems_EndChanges()
		{
			if ( _nChangeSetChangesDepth > 0 )
			{
				_nChangeSetChangesDepth--;
			}
			SaveChangeSet();
		}

		/// <summary>
		/// Saves the pending change set and its comment unless a batch is open.
		/// </summary>
		public void SaveChangeSet()
		{
			if ( _nChangeSetChangesDepth > 0 )
			{
				return;
			}
			using ( FileStream fs = new FileStream( CacheMember_ChangeSetItems_Filename, FileMode.Create, FileAccess.Write ) )
			{
				BinaryWriter bw = new BinaryWriter( fs );
				bw.Write( _changeSetItems.Count );
				foreach ( ChangeSetItem item in _changeSetItems )
				{
					bw.Write( item.GetType().FullName + ", " + item.GetType().Assembly.GetName().Name );
					item.WriteVersion2( bw );
				}
				bw.Flush();
			}
			File.WriteAllText( CacheMember_ChangeSetComment_Filename, _strChangeSetComment, Encoding.UTF8 );
		}

		private void LoadChangeSet()
		{
			_changeSetItems.Clear();
			if ( File.Exists( CacheMember_ChangeSetItems_Filename ) )
			{
				using ( FileStream fs = new FileStream( CacheMember_ChangeSetItems_Filename, FileMode.Open, FileAccess.Read ) )
				{
					BinaryReader br = new BinaryReader( fs );
					int nCount = br.ReadInt32();
					for ( int i = 0; i < nCount; i++ )
					{
						Type t = Type.GetType( br.ReadString(), true );
						ChangeSetItem item = (ChangeSetItem)System.Runtime.Serialization.FormatterServices.GetUninitializedObject( t );
						item.ReadVersion2( br );
						_changeSetItems.Add( item );
					}
				}
			}
			if ( File.Exists( CacheMember_ChangeSetComment_Filename ) )
			{
				_strChangeSetComment = File.ReadAllText( CacheMember_ChangeSetComment_Filename, Encoding.UTF8 );
			}
		}

		/// <summary>
		/// Keeps the bug tracking entries of the commit dialog for the next commit.
		/// </summary>
		public void SetCommitDialogBugInfo( string strBugList, bool bMarkCompleted, bool bAddComment )
		{
			_strCommitDialogBugInfo = string.Format( "{0}\n{1}\n{2}", bMarkCompleted, bAddComment, strBugList );
			File.WriteAllText( CacheMember_CommitDialogBugInfo_Filename, _strCommitDialogBugInfo, Encoding.UTF8 );
		}

		/// <summary>
		/// The bug entries SetCommitDialogBugInfo kept last; false when none are kept.
		/// </summary>
		public bool GetCommitDialogBugInfo( out string strBugList, out bool bMarkCompleted, out bool bAddComment )
		{
			strBugList = string.Empty;
			bMarkCompleted = false;
			bAddComment = false;
			if ( !File.Exists( CacheMember_CommitDialogBugInfo_Filename ) )
			{
				return false;
			}
			string[] lines = File.ReadAllText( CacheMember_CommitDialogBugInfo_Filename, Encoding.UTF8 ).Split( new char[] { '\n' }, 3 );
			if ( lines.Length > 0 )
			{
				Boolean.TryParse( lines[0].Trim(), out bMarkCompleted );
			}
			if ( lines.Length > 1 )
			{
				Boolean.TryParse( lines[1].Trim(), out bAddComment );
			}
			if ( lines.Length > 2 )
			{
				strBugList = lines[2].Trim();
			}
			return true;
		}

		/// <summary>
		/// Forgets the kept bug list, keeping bMarkCompleted as the commit dialog's choice to
		/// mark the bugs completed.
		/// </summary>
		public void ResetCommitDialogBugInfo( bool bMarkCompleted )
		{
			SetCommitDialogBugInfo( string.Empty, bMarkCompleted, false );
		}

		/// <summary>
		/// Forgets the kept bug tracking entries.
		/// </summary>
		public void ResetCommitDialogBugInfo()
		{
			_strCommitDialogBugInfo = string.Empty;
			if ( File.Exists( CacheMember_CommitDialogBugInfo_Filename ) )
			{
				File.Delete( CacheMember_CommitDialogBugInfo_Filename );
			}
		}

		#endregion

		#region Save and load

		/// <summary>
		/// Writes the tree, the last structure time, the check outs, the working folders and
		/// the change set.
		/// </summary>
		public void Save()
		{
			string strTemp = CacheMember_Repository_Filename + ".tmp";
			using ( FileStream fs = new FileStream( strTemp, FileMode.Create, FileAccess.Write ) )
			{
				_repository.Write( new BinaryWriter( fs ) );
			}
			if ( File.Exists( CacheMember_Repository_Filename ) )
			{
				File.Delete( CacheMember_Repository_Filename );
			}
			File.Move( strTemp, CacheMember_Repository_Filename );

			if ( _dtLastStructureGetTime != null )
			{
				File.WriteAllText( CacheMember_LastStructureGetTime_Filename, _dtLastStructureGetTime.GetDateTime().ToUniversalTime().Ticks.ToString() );
			}

			StringBuilder sb = new StringBuilder();
			sb.AppendFormat( "#\t{0}\t{1}\n", _checkOuts.Revision, ( _dtCheckOutListLockDate != null ) ? _dtCheckOutListLockDate.GetDateTime().ToUniversalTime().Ticks : 0 );
			foreach ( VaultClientCheckOutItem item in _checkOuts )
			{
				foreach ( VaultClientCheckOutUser u in item.CheckOutUsers )
				{
					sb.AppendFormat( "{0}\t{1}\t{2}\t{3}\t{4}\t{5}\n", item.FileID, u.Name, u.Hostname, u.LocalPath, u.RepPath, u.LockType );
				}
			}
			File.WriteAllText( CacheMember_CheckOutList_Filename, sb.ToString(), Encoding.UTF8 );

			SaveWorkingFolders();
			SaveChangeSet();
		}

		private void SaveWorkingFolders()
		{
			StringBuilder sb = new StringBuilder();
			foreach ( KeyValuePair<string, string> kv in _workingFolders )
			{
				sb.AppendFormat( "W\t{0}\t{1}\n", kv.Key, kv.Value );
			}
			foreach ( KeyValuePair<string, string> kv in _labelWorkingFolders )
			{
				sb.AppendFormat( "L\t{0}\t{1}\n", kv.Key, kv.Value );
			}
			File.WriteAllText( CacheMember_WorkingFolderAssignments_Filename, sb.ToString(), Encoding.UTF8 );
		}

		private void Load()
		{
			if ( File.Exists( CacheMember_Repository_Filename ) )
			{
				using ( FileStream fs = new FileStream( CacheMember_Repository_Filename, FileMode.Open, FileAccess.Read ) )
				{
					_repository.Read( new BinaryReader( fs ) );
				}
			}
			if ( File.Exists( CacheMember_LastStructureGetTime_Filename ) )
			{
				long nTicks = long.Parse( File.ReadAllText( CacheMember_LastStructureGetTime_Filename ).Trim() );
				_dtLastStructureGetTime = new VaultDateTime( new DateTime( nTicks, DateTimeKind.Utc ).ToLocalTime(), VaultDateTime.LocalKind );
			}
			if ( File.Exists( CacheMember_CheckOutList_Filename ) )
			{
				Dictionary<long, List<VaultClientCheckOutUser>> users = new Dictionary<long, List<VaultClientCheckOutUser>>();
				foreach ( string strLine in File.ReadAllLines( CacheMember_CheckOutList_Filename, Encoding.UTF8 ) )
				{
					string[] parts = strLine.Split( '\t' );
					if ( parts.Length == 3 && parts[0] == "#" )
					{
						_checkOuts.Revision = long.Parse( parts[1] );
						long nTicks = long.Parse( parts[2] );
						_dtCheckOutListLockDate = ( nTicks > 0 ) ? new VaultDateTime( new DateTime( nTicks, DateTimeKind.Utc ).ToLocalTime(), VaultDateTime.LocalKind ) : null;
					}
					else if ( parts.Length == 6 )
					{
						long nFileID = long.Parse( parts[0] );
						if ( users.ContainsKey( nFileID ) == false )
						{
							users[nFileID] = new List<VaultClientCheckOutUser>();
						}
						users[nFileID].Add( new VaultClientCheckOutUser( parts[1], parts[2], parts[3], parts[4], int.Parse( parts[5] ) ) );
					}
				}
				foreach ( KeyValuePair<long, List<VaultClientCheckOutUser>> kv in users )
				{
					_checkOuts.Add( new VaultClientCheckOutItem( kv.Key, kv.Value.ToArray() ) );
				}
			}
			if ( File.Exists( CacheMember_WorkingFolderAssignments_Filename ) )
			{
				foreach ( string strLine in File.ReadAllLines( CacheMember_WorkingFolderAssignments_Filename, Encoding.UTF8 ) )
				{
					string[] parts = strLine.Split( '\t' );
					if ( parts.Length == 3 )
					{
						( parts[0] == "L" ? _labelWorkingFolders : _workingFolders )[parts[1]] = parts[2];
					}
				}
			}
			LoadChangeSet();
		}

		/// <summary>
		/// Forgets the cached tree (it is fetched whole again) and the last structure time.
		/// </summary>
		public void ResetRepositoryCache()
		{
			int nRepID = _repository.RepID;
			string strRepName = _repository.RepName;
			_repository = new VaultClientRepository();
			_repository._tcOwner = this;
			_repository.RepID = nRepID;
			_repository.RepName = strRepName;
			_dtLastStructureGetTime = null;
			foreach ( string strFile in new string[] { CacheMember_Repository_Filename, CacheMember_LastStructureGetTime_Filename } )
			{
				if ( File.Exists( strFile ) )
				{
					File.Delete( strFile );
				}
			}
		}

		#endregion
	}
}
