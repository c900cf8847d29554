namespace VaultLib
{
   /// <summary>
   /// Rights of one user or group on one folder (travels over SOAP).
   /// </summary>
   public class VaultFolderRightsItem : System.IComparable
   {
      protected long _nFolderID;
      protected int _nUserID;
      protected int _nGroupID;
      protected string _strPath;

      public VaultFolderRightsItem()
      {
      }

      public long FolderID
      {
         get { return _nFolderID; }
         set { _nFolderID = value; }
      }

      /// <summary>
      /// The user the rights belong to, when they are a user's.
      /// </summary>
      public int UserID
      {
         get { return _nUserID; }
         set { _nUserID = value; }
      }

      /// <summary>
      /// The group the rights belong to, when they are a group's.
      /// </summary>
      public int GroupID
      {
         get { return _nGroupID; }
         set { _nGroupID = value; }
      }

      /// <summary>
      /// Repository path of the folder.
      /// </summary>
      public string Path
      {
         get { return _strPath; }
         set { _strPath = value; }
      }

      /// <summary>
      /// The rights nRights on folder nFolderID at strPath for user nUserID or group nGroupID.
      /// </summary>
      public VaultFolderRightsItem(long nFolderID, int nUserID, int nGroupID, uint nRights, string strPath)
      {
         _nFolderID = nFolderID;
         _nUserID = nUserID;
         _nGroupID = nGroupID;
         FolderRights = nRights;
         _strPath = strPath;
      }

      /// <summary>The rights bits.</summary>
      public uint FolderRights { get; set; }
      /// <summary>The repository.</summary>
      public int RepID { get; set; }
      /// <summary>The user's name.</summary>
      public string UserName { get; set; }
      /// <summary>The group's name.</summary>
      public string GroupName { get; set; }

      /// <summary>Orders by user name, then group name (the order the rights lists sort to).</summary>
      public int CompareTo(object obj)
      {
         VaultFolderRightsItem other = (VaultFolderRightsItem)obj;
         int n = string.Compare(UserName, other.UserName, System.StringComparison.OrdinalIgnoreCase);
         return (n != 0) ? n : string.Compare(GroupName, other.GroupName, System.StringComparison.OrdinalIgnoreCase);
      }
   }
}
