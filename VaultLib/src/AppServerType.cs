namespace VaultLib
{
   /// <summary>
   /// Ids of the server applications that ask for check-out list changes.
   /// </summary>
   public class AppServerType
   {
      /// <summary>The main service.</summary>
      public const int App_VaultService = 1;
   }
}
