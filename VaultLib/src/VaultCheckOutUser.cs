namespace VaultLib
{
   /// <summary>
   /// One user's check-out of a file (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutUser
   {
      public VaultCheckOutUser()
      {
      }

      /// <summary>
      /// A check-out by strName (lock type nLockType) of version nVersion (object version
      /// nObjVerID) at dtDate.
      /// </summary>
      public VaultCheckOutUser(string strName, byte nLockType, VaultDateTime dtDate, long nVersion, long nObjVerID,
                               string strComment, string strLocalPath, string strHostname, string strMiscInfo, string strCreateUser)
      {
         Name = strName;
         LockType = nLockType;
         CheckOutDate = dtDate;
         Version = nVersion;
         ObjVerID = nObjVerID;
         Comment = strComment;
         LocalPath = strLocalPath;
         Hostname = strHostname;
         MiscInfo = strMiscInfo;
         CreateUser = strCreateUser;
      }

      /// <summary>The login of the user who checked out.</summary>
      public string Name { get; set; }
      /// <summary>The lock type (VaultLockStatus; 2 exclusive).</summary>
      public byte LockType { get; set; }
      /// <summary>When the item was checked out.</summary>
      public VaultDateTime CheckOutDate { get; set; }
      /// <summary>The version checked out.</summary>
      public long Version { get; set; }
      /// <summary>The object version checked out.</summary>
      public long ObjVerID { get; set; }
      /// <summary>The check-out comment.</summary>
      public string Comment { get; set; }
      /// <summary>The user's working folder.</summary>
      public string LocalPath { get; set; }
      /// <summary>The machine checked out on.</summary>
      public string Hostname { get; set; }
      /// <summary>Extra information of the client.</summary>
      public string MiscInfo { get; set; }
      /// <summary>Who made the check-out entry.</summary>
      public string CreateUser { get; set; }
      /// <summary>Repository path of the checked-out file.</summary>
      public string RepPath { get; set; }
      /// <summary>Object id of the file's folder.</summary>
      public long FolderID { get; set; }

      /// <summary>When the item was checked out (the same as CheckOutDate; not sent over SOAP).</summary>
      public VaultDateTime LockedWhen
      {
         get { return CheckOutDate; }
      }
   }
}
