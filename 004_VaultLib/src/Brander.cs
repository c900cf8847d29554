namespace VaultLib
{
   /// <summary>
   /// Product names and the edition this build is branded as.
   /// </summary>
   public class Brander
   {
      /// <summary>
      /// The editions a build can be branded as.
      /// </summary>
      public enum Mode
      {
         VAULTSTD,
         VAULTPRO
      }

      /// <summary>
      /// This build includes work item tracking, so it is the Professional edition.
      /// </summary>
      private const Mode BUILD_MODE = Mode.VAULTPRO;

      /// <summary>
      /// True for the Standard edition, which counts its own kind of serial numbers.
      /// </summary>
      public static bool IsVaultStd()
      {
         return BUILD_MODE == Mode.VAULTSTD;
      }

      /// <summary>
      /// Full name of this build's edition.
      /// </summary>
      public static string ProductName
      {
         get { return (BUILD_MODE == Mode.VAULTSTD) ? "Vault Standard" : "Vault Professional"; }
      }
   }
}
