namespace VaultLib
{
   /// <summary>
   /// A user's watch on a repository object, at one of the paths where the object appears (travels over SOAP).
   /// </summary>
   public class VaultWatcher
   {
      private long _nID;
      private string _strFullPath;
      private int _nUserID;
      private VaultWatcherType _wt;

      public VaultWatcher()
      {
      }

      /// <summary>
      /// ObjID of the watched file or folder.
      /// </summary>
      public long ID
      {
         get { return _nID; }
         set { _nID = value; }
      }

      /// <summary>
      /// Repository path of the watched object ($/...).
      /// </summary>
      public string FullPath
      {
         get { return _strFullPath; }
         set { _strFullPath = value; }
      }

      /// <summary>
      /// The user who watches the object.
      /// </summary>
      public int UserID
      {
         get { return _nUserID; }
         set { _nUserID = value; }
      }

      public VaultWatcherType WatcherType
      {
         get { return _wt; }
         set { _wt = value; }
      }
   }
}
