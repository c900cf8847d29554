namespace VaultLib
{
   /// <summary>
   /// Kinds of login a login event reports.
   /// </summary>
   public enum VaultServiceLogEvent
   {
      /// <summary>A login from a client program.</summary>
      EVENT_LOGIN_VAULT = 1,
      /// <summary>A login from the web client.</summary>
      EVENT_LOGIN_WEB = 2
   }
}
