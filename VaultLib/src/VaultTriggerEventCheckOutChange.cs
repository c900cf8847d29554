namespace VaultLib
{
   /// <summary>
   /// Check-out lists changed (files checked out, checked in or undone).
   /// </summary>
   public class VaultTriggerEventCheckOutChange : VaultTriggerEvent
   {
      protected int[] _arCOListIDs;

      public VaultTriggerEventCheckOutChange()
      {
         _nType = VaultTriggerEventType.CheckOutChange;
      }

      public VaultTriggerEventCheckOutChange(int nCOListID, int nUserID)
         : this(new int[] { nCOListID }, nUserID)
      {
      }

      public VaultTriggerEventCheckOutChange(int[] arCOListIDs, int nUserID)
         : base(VaultTriggerEventType.CheckOutChange, nUserID, null)
      {
         _arCOListIDs = arCOListIDs;
      }

      /// <summary>
      /// IDs of the check-out lists that changed.
      /// </summary>
      public int[] COListID
      {
         get { return _arCOListIDs; }
         set { _arCOListIDs = value; }
      }
   }
}
