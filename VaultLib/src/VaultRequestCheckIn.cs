namespace VaultLib
{
   /// <summary>
   /// A request to check in a file (travels over SOAP).
   /// </summary>
   public class VaultRequestCheckIn : VaultRequestAddFile
   {
      public VaultRequestCheckIn()
      {
         _mtType = VaultRequestType.CheckIn;
      }

      /// <summary>Object id of the file.</summary>
      public long ID;

      /// <summary>Object version the change is based on.</summary>
      public long ObjVerID;
   }
}
