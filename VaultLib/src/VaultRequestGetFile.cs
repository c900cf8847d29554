namespace VaultLib
{
   /// <summary>
   /// A request to download a file version, as a delta from BaseObjVerID (0 for the full file)
   /// to TargetObjVerID (travels over SOAP).
   /// </summary>
   public class VaultRequestGetFile : VaultRequestItem
   {
      protected long _nBaseObjVerID;

      public VaultRequestGetFile()
      {
      }

      /// <summary>Version the client has (0: none).</summary>
      public long BaseObjVerID
      {
         get { return _nBaseObjVerID; }
         set { _nBaseObjVerID = value; }
      }

      /// <summary>Version the client wants.</summary>
      public long TargetObjVerID;
      /// <summary>Object id of the file.</summary>
      public long ObjID;
      /// <summary>Version number of the file.</summary>
      public long Version;
      /// <summary>Object ids of the folders down to the file, joined by '/'.</summary>
      public string ObjIDPath;
      /// <summary>Name of the file, as the server looks it up in its folder.</summary>
      public string SearchFileName;

      private string _strSearchFolderPath;

      /// <summary>Path of the file's folder, as the server looks it up.</summary>
      public string SearchFolderPath
      {
         get { return _strSearchFolderPath; }
         set { _strSearchFolderPath = value; }
      }

      /// <summary>Key of the folder in the server's table of folders already checked.</summary>
      public int SearchFolderPathHashCode
      {
         get { return (_strSearchFolderPath == null) ? 0 : _strSearchFolderPath.GetHashCode(); }
      }
   }
}
