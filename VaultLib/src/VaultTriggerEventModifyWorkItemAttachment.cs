namespace VaultLib
{
   /// <summary>
   /// An attachment of a work item was changed.
   /// </summary>
   public class VaultTriggerEventModifyWorkItemAttachment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected VaultTriggerEventAttachment _attNewAttachment;

      public VaultTriggerEventModifyWorkItemAttachment()
      {
         _nType = VaultTriggerEventType.ModifyWorkItemAttachment;
      }

      /// <summary>
      /// The work item the event is about.
      /// </summary>
      public int ItemID
      {
         get { return _nItemID; }
         set { _nItemID = value; }
      }

      /// <summary>
      /// The attachment as it is after the change.
      /// </summary>
      public VaultTriggerEventAttachment NewAttachment
      {
         get { return _attNewAttachment; }
         set { _attNewAttachment = value; }
      }
   }
}
