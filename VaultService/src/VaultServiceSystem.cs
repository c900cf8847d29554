using System;
using VaultLib;
using VaultServiceAPILib;
using VaultServiceBase;
using System.Resources;
using System.Reflection;

namespace VaultService {
  public class VaultServiceSystem {
    /// <summary>
    /// Throws VaultSoapException 1011 when va is null, when its hash does not match, or when the
    /// user ID cannot be read. Otherwise it returns the session user's ID.
    /// </summary>
    internal static int ValidateToken (VaultAuth va) {
      int theUserId = -1;
      bool fail = true;
      if (va != null && va.CheckAuthTokenHash())
      {
        try
        {
          // The user ID comes from the current login, not from va. This line only runs after the
          // hash check has passed.
          theUserId = VaultLoginInfo.Current.LoginVaultUser.UserID;
          fail = false;
        }
        catch (Exception) { }
      }
      if (fail)
      {
          VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, "AuthTokenHash matched, but couldn't get the userid");
          throw new VaultSoapException(1011);
      }
      return theUserId;
    }
    /// <summary>
    /// Same check for a raw token string. A hash mismatch and a failed user lookup are logged
    /// differently, but both throw 1011.
    /// </summary>
    internal static int ValidateToken (string strToken) {
      int theUserId = -1;
      if (VaultAuth.CheckAuthTokenHash (strToken))
      {
        try
        {
          theUserId = VaultLoginInfo.Current.LoginVaultUser.UserID;
        }
        catch (Exception)
        {
          VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, "AuthTokenHash matched, but couldn't get the userid");
          throw new VaultSoapException(1011);
        }
      }
      else
      {
        VaultLogManager.Instance.LogMessage(VaultLogEntryType.Error, "AuthTokenHash did not match");
        throw new VaultSoapException(1011);
      }
      return theUserId;
    }

    /// <summary>
    /// Get the value of the specified string resource
    /// </summary>
    /// <param name="strResource">the name of the resource string to load</param>
    /// <returns>the resource string value</returns>
    public static string GetVaultResourceString (string strResource) {
      // A new ResourceManager is built on every call. Returns null if strResource is not in the
      // resource set.
      ResourceManager rm = new ResourceManager ("VaultService.StringResources.VaultService", Assembly.Load("VaultService"));
      return rm.GetString (strResource);
    }
    /// <summary>
    /// Encrypt a string using the mechanism used to encrypt Vault passwords
    /// </summary>
    /// <param name="str">the string to encrypt</param>
    /// <returns>the encrypted string</returns>
    public static string EncryptVaultString (string str) {
      VaultLib.VaultServiceCrypt c = new VaultLib.VaultServiceCrypt();
      return (c.Encrypt (str)) ;
    }
  }
}
