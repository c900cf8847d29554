namespace VaultLib
{
   /// <summary>
   /// A request to release one check-out (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultCheckOutRelease
   {
      public VaultCheckOutRelease()
      {
      }

      /// <summary>
      /// The release of file nFileID by strName on strHostname at dtDate.
      /// </summary>
      public VaultCheckOutRelease(long nFileID, VaultDateTime dtDate, string strName, string strHostname, string strComment)
      {
         FileID = nFileID;
         ReleaseDate = dtDate;
         Name = strName;
         Hostname = strHostname;
         Comment = strComment;
      }

      /// <summary>The released file.</summary>
      public long FileID { get; set; }
      /// <summary>When it was released.</summary>
      public VaultDateTime ReleaseDate { get; set; }
      /// <summary>The login of the user whose check-out ended.</summary>
      public string Name { get; set; }
      /// <summary>The machine it was checked out on.</summary>
      public string Hostname { get; set; }
      /// <summary>The check-out's comment.</summary>
      public string Comment { get; set; }
   }
}
