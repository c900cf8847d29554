namespace VaultLib
{
   /// <summary>
   /// A database backup file (travels over SOAP).
   /// </summary>
   public class VaultBackup
   {
      protected string _strFileName;

      public VaultBackup()
      {
      }

      public string FileName
      {
         get { return _strFileName; }
         set { _strFileName = value; }
      }

      /// <summary>A description of the backup.</summary>
      public string Description { get; set; }
      /// <summary>When it was made.</summary>
      public VaultDateTime BackupDate { get; set; }
   }
}
