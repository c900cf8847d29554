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
         VAULTPRO,
         /// <summary>The source-control product on its own (GetProductName).</summary>
         MODE_VAULT,
         /// <summary>The work-item tracking product (GetProductName).</summary>
         MODE_DRAGNET,
         /// <summary>The source-control plugin a solution is bound to (solution rebinding).</summary>
         Vault,
         /// <summary>The work-item tracking plugin a solution is bound to (solution rebinding).</summary>
         Fortress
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
      /// True for the Professional edition.
      /// </summary>
      public static bool IsVaultPro()
      {
         return BUILD_MODE == Mode.VAULTPRO;
      }

      /// <summary>
      /// Full name of this build's edition.
      /// </summary>
      public static string ProductName
      {
         get { return (BUILD_MODE == Mode.VAULTSTD) ? "Vault Standard" : "Vault Professional"; }
      }

      private static Brander _instance;

      /// <summary>
      /// Company name followed by the edition's name, as window titles and menus show it.
      /// </summary>
      public static string CompanyWithProductName
      {
         get { return "DorlaRen " + ProductName; }
      }

      /// <summary>
      /// The product's name without the edition.
      /// </summary>
      public static string ShortProductName
      {
         get { return GetProductName(Mode.MODE_VAULT); }
      }

      /// <summary>
      /// Name of the product (or edition) that mode stands for.
      /// </summary>
      public static string GetProductName(Mode mode)
      {
         switch (mode)
         {
            case Mode.VAULTSTD:
               return "Vault Standard";
            case Mode.VAULTPRO:
               return "Vault Professional";
            case Mode.MODE_DRAGNET:
            case Mode.Fortress:
               return "Fortress";
            default:
               return "Vault";
         }
      }

      /// <summary>
      /// Virtual directory of the work-item tracking web application, beside VaultService.
      /// </summary>
      public static string VirtualWorkItemDirName
      {
         get { return "VaultPro"; }
      }

      /// <summary>
      /// The server's key under HKEY_LOCAL_MACHINE (install settings and the crypto values).
      /// </summary>
      public static string RegistryLocalMachineSoftwareCompanyServerKey
      {
         get { return @"SOFTWARE\DorlaRen\Vault Server"; }
      }

      /// <summary>
      /// File name of the client installer that the server's home page links to.
      /// </summary>
      public static string ClientInstallerFileName
      {
         get { return (BUILD_MODE == Mode.VAULTSTD) ? "VaultClient.msi" : "VaultProClient.msi"; }
      }

      /// <summary>
      /// The icon the server's web pages name as their shortcut icon.
      /// </summary>
      public static string FavIconName
      {
         get { return (BUILD_MODE == Mode.VAULTSTD) ? "favicon.ico" : "favicon_pro.ico"; }
      }

      /// <summary>
      /// The product's web site, which the licence page links to.
      /// </summary>
      public static string ProductURL
      {
         get { return "http://www.dorlaren.com/vault"; }
      }

      /// <summary>
      /// The start page of the server's help (under its help/ folder).
      /// </summary>
      public static string HtmlHelpFilename
      {
         get { return (BUILD_MODE == Mode.VAULTSTD) ? "vaultserver.html" : "vaultproserver.html"; }
      }

      /// <summary>
      /// The one Brander, for the instance members (the edition's images).
      /// </summary>
      public static Brander getInstance()
      {
         if (_instance == null)
         {
            _instance = new Brander();
         }
         return _instance;
      }

      /// <summary>
      /// The application icon for windows, made from getIconBitmap16().
      /// </summary>
      public System.Drawing.Icon getIcon()
      {
         return System.Drawing.Icon.FromHandle(getIconBitmap16().GetHicon());
      }

      /// <summary>
      /// The 16x16 application icon as a bitmap (a blank placeholder image: the product's
      /// artwork is not in the tree).
      /// </summary>
      public System.Drawing.Bitmap getIconBitmap16()
      {
         return new System.Drawing.Bitmap(16, 16);
      }

      /// <summary>
      /// The 32x32 application icon as a bitmap (a blank placeholder image, as getIconBitmap16).
      /// </summary>
      public System.Drawing.Bitmap getIconBitmap32()
      {
         return new System.Drawing.Bitmap(32, 32);
      }
   }
}
