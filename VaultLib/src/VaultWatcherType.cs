namespace VaultLib
{
   /// <summary>
   /// Kind of a watch on a repository object, as stored in the watcher tables. Item/Folder are the
   /// notify service's names of stored values 0/1; Checkout/Shared the server's names of the same values.
   /// </summary>
   public enum VaultWatcherType
   {
      Item = 0,
      Folder = 1,
      Checkout = 0,
      Shared = 1,
      /// <summary>
      /// A user's e-mail watch on a file or folder (Tools - Options - Notifications).
      /// </summary>
      EmailWatcher = 2
   }
}
