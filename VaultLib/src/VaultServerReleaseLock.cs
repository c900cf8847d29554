namespace VaultLib
{
   /// <summary>
   /// A check-out the server releases after a check-in or an undo of the check-out.
   /// </summary>
   public class VaultServerReleaseLock
   {
      /// <summary>Object id of the file.</summary>
      public long ID;
      /// <summary>Machine the check-out was made on.</summary>
      public string Hostname;
      /// <summary>Lower-case path of the file (VaultRequestItem.SearchItemPath).</summary>
      public string SearchItemPath;

      public VaultServerReleaseLock()
      {
      }

      /// <summary>
      /// The lock a check-in from the given machine releases.
      /// </summary>
      public VaultServerReleaseLock(VaultRequestCheckIn vrci, string strHostname)
      {
         ID = vrci.ID;
         Hostname = strHostname;
         SearchItemPath = vrci.SearchItemPath;
      }

      /// <summary>
      /// The lock an undo of the check-out releases.
      /// </summary>
      public VaultServerReleaseLock(VaultRequestUndoCheckOut vruco)
      {
         ID = vruco.ID;
         Hostname = vruco.Hostname;
         SearchItemPath = vruco.SearchItemPath;
      }
   }
}
