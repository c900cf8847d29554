namespace VaultLib
{
   /// <summary>
   /// A transaction was begun with the given requests (the server raises it when their checks
   /// failed and the transaction was closed again).
   /// </summary>
   public class VaultTriggerEventBeginTx : VaultTriggerEvent
   {
      protected VaultRequestItem[] _arRequests;

      public VaultTriggerEventBeginTx()
      {
         _nType = VaultTriggerEventType.BEGINTX;
      }

      public VaultTriggerEventBeginTx(VaultRequestItem[] arRequests)
         : base(VaultTriggerEventType.BEGINTX, 0, null)
      {
         _arRequests = arRequests;
      }

      /// <summary>
      /// The requests of the transaction, each with its Response.
      /// </summary>
      public VaultRequestItem[] Requests
      {
         get { return _arRequests; }
         set { _arRequests = value; }
      }

      public override string ToString()
      {
         return string.Format("{0}, {1} requests", base.ToString(), (_arRequests == null) ? 0 : _arRequests.Length);
      }
   }
}
