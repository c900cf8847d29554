namespace VaultLib
{
   /// <summary>
   /// A checked-out file and the users who hold it (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutItem
   {
      public VaultCheckOutItem()
      {
      }

      /// <summary>
      /// The checked-out file nFileID, with the first check-out's details (the rest go into
      /// CheckOutUsers).
      /// </summary>
      public VaultCheckOutItem(long nFileID, string strName, byte nLockType, VaultDateTime dtDate, long nVersion, long nObjVerID,
                               string strComment, string strLocalPath, string strHostname, string strMiscInfo, string strCreateUser)
      {
         FileID = nFileID;
         CheckOutUsers = new VaultCheckOutUser[] { new VaultCheckOutUser(strName, nLockType, dtDate, nVersion, nObjVerID, strComment, strLocalPath, strHostname, strMiscInfo, strCreateUser) };
      }

      /// <summary>The checked-out file.</summary>
      public long FileID { get; set; }
      /// <summary>Who has it checked out.</summary>
      public VaultCheckOutUser[] CheckOutUsers { get; set; }
   }
}
