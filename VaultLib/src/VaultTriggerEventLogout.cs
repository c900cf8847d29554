namespace VaultLib
{
   /// <summary>
   /// A user logged out.
   /// </summary>
   public class VaultTriggerEventLogout : VaultTriggerEvent
   {
      protected SourceType _source;

      public VaultTriggerEventLogout()
      {
         _nType = VaultTriggerEventType.logout;
      }

      public VaultTriggerEventLogout(SourceType source, int nUserID, string strUserLogin)
         : base(VaultTriggerEventType.logout, nUserID, strUserLogin)
      {
         _source = source;
      }

      /// <summary>
      /// Whether the session was a desktop client's or a web client's.
      /// </summary>
      public SourceType Source
      {
         get { return _source; }
         set { _source = value; }
      }
   }
}
