namespace VaultLib
{
   /// <summary>
   /// A user logged in.
   /// </summary>
   public class VaultTriggerEventLogin : VaultTriggerEvent
   {
      protected int _nLoginEvent;

      public VaultTriggerEventLogin()
      {
         _nType = VaultTriggerEventType.login;
      }

      /// <summary>
      /// nLoginEvent is the server's log event code of the login (desktop client or web client).
      /// </summary>
      public VaultTriggerEventLogin(int nLoginEvent, int nUserID, string strUserLogin)
         : base(VaultTriggerEventType.login, nUserID, strUserLogin)
      {
         _nLoginEvent = nLoginEvent;
      }

      /// <summary>
      /// The server's log event code of the login.
      /// </summary>
      public int LoginEvent
      {
         get { return _nLoginEvent; }
         set { _nLoginEvent = value; }
      }
   }
}
