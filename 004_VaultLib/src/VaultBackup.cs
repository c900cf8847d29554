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
   }
}
