namespace VaultLib
{
   /// <summary>
   /// The codes of a folder changes archive request.
   /// </summary>
   public class VaultFolderChangesArchiveDefine
   {
      /// <summary>What bounds one end of the archived changes.</summary>
      public enum EndPointType
      {
         /// <summary>A date.</summary>
         Date = 0,
         /// <summary>A label.</summary>
         Label = 1
      }
   }
}
