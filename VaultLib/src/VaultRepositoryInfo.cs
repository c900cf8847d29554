namespace VaultLib
{
   /// <summary>
   /// Settings and current revision of one repository (travels over SOAP).
   /// </summary>
   public class VaultRepositoryInfo
   {
      protected int _nRepID;
      protected string _strUniqueRepID;
      protected string _strRepName;
      protected long _nRevID;
      protected bool _bFolderSecurityEnabled;
      protected bool _bRequireCheckInComments;
      protected bool _bRequireExclusiveLocks;
      protected long _nRootVersion;
      protected VaultRepositoryAccess _repDefaultAccess = VaultRepositoryAccess.NoAccess;

      public VaultRepositoryInfo()
      {
      }

      public VaultRepositoryInfo(int nRepID, string strUniqueRepID, string strRepName, long nRevID, bool bFolderSecurityEnabled,
                                 bool bRequireCheckInComments, bool bRequireExclusiveLocks, long nRootVersion,
                                 VaultRepositoryAccess repDefaultAccess)
      {
         _nRepID = nRepID;
         _strUniqueRepID = strUniqueRepID;
         _strRepName = strRepName;
         _nRevID = nRevID;
         _bFolderSecurityEnabled = bFolderSecurityEnabled;
         _bRequireCheckInComments = bRequireCheckInComments;
         _bRequireExclusiveLocks = bRequireExclusiveLocks;
         _nRootVersion = nRootVersion;
         _repDefaultAccess = repDefaultAccess;
      }

      public int RepID
      {
         get { return _nRepID; }
         set { _nRepID = value; }
      }

      /// <summary>
      /// Identifier of the repository that stays the same across servers.
      /// </summary>
      public string UniqueRepID
      {
         get { return _strUniqueRepID; }
         set { _strUniqueRepID = value; }
      }

      public string RepName
      {
         get { return _strRepName; }
         set { _strRepName = value; }
      }

      /// <summary>
      /// The latest revision (transaction) of the repository tree.
      /// </summary>
      public long RevID
      {
         get { return _nRevID; }
         set { _nRevID = value; }
      }

      public bool FolderSecurityEnabled
      {
         get { return _bFolderSecurityEnabled; }
         set { _bFolderSecurityEnabled = value; }
      }

      public bool RequireCheckInComments
      {
         get { return _bRequireCheckInComments; }
         set { _bRequireCheckInComments = value; }
      }

      public bool RequireExclusiveLocks
      {
         get { return _bRequireExclusiveLocks; }
         set { _bRequireExclusiveLocks = value; }
      }

      /// <summary>
      /// Version of the root folder "$".
      /// </summary>
      public long RootVersion
      {
         get { return _nRootVersion; }
         set { _nRootVersion = value; }
      }

      /// <summary>
      /// Access of users that have no access entry of their own for the repository.
      /// </summary>
      public VaultRepositoryAccess DefaultRepositoryAccess
      {
         get { return _repDefaultAccess; }
         set { _repDefaultAccess = value; }
      }

      /// <summary>
      /// A repository as the repository list gives it (spgetrepositories' columns).
      /// </summary>
      public VaultRepositoryInfo(int nRepID, string strRepName, string strDescription, long nRevID, int nFileCount, int nFolderCount,
                                 long nDbSize, bool bFolderSecurityEnabled, bool bRequireCheckInComments, bool bRequireExclusiveLocks,
                                 int nDeletedCount, long nRootVersion, VaultRepositoryAccess repDefaultAccess)
         : this(nRepID, null, strRepName, nRevID, bFolderSecurityEnabled, bRequireCheckInComments, bRequireExclusiveLocks, nRootVersion, repDefaultAccess)
      {
         Description = strDescription;
         FileCount = nFileCount;
         FolderCount = nFolderCount;
         DbSize = nDbSize;
         DeletedCount = nDeletedCount;
      }

      /// <summary>
      /// A repository with all its figures (spgetrepositoryinfoall's columns).
      /// </summary>
      public VaultRepositoryInfo(int nRepID, string strRepName, string strDescription, long nRevID, int nFileCount, int nFolderCount,
                                 long nDbSize, long nTreeSize, int nDeletedFileCount, int nDeletedFolderCount,
                                 bool bFolderSecurityEnabled, bool bRequireCheckInComments, bool bRequireExclusiveLocks,
                                 int nDeletedCount, long nRootVersion, VaultRepositoryAccess repDefaultAccess)
         : this(nRepID, strRepName, strDescription, nRevID, nFileCount, nFolderCount, nDbSize, bFolderSecurityEnabled,
                bRequireCheckInComments, bRequireExclusiveLocks, nDeletedCount, nRootVersion, repDefaultAccess)
      {
         TreeSize = nTreeSize;
         DeletedFileCount = nDeletedFileCount;
         DeletedFolderCount = nDeletedFolderCount;
      }

      /// <summary>The repository's description.</summary>
      public string Description { get; set; }
      /// <summary>Files in the current tree.</summary>
      public int FileCount { get; set; }
      /// <summary>Folders in the current tree.</summary>
      public int FolderCount { get; set; }
      /// <summary>Bytes the repository's file data takes in the database.</summary>
      public long DbSize { get; set; }
      /// <summary>Bytes of the files in the current tree.</summary>
      public long TreeSize { get; set; }
      /// <summary>Deleted objects.</summary>
      public int DeletedCount { get; set; }
      /// <summary>Deleted files.</summary>
      public int DeletedFileCount { get; set; }
      /// <summary>Deleted folders.</summary>
      public int DeletedFolderCount { get; set; }
   }
}
