namespace VaultLib
{
   /// <summary>
   /// Attachments were added to a work item.
   /// </summary>
   public class VaultTriggerEventAddWorkItemAttachment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected VaultTriggerEventAttachment[] _arAttachments;

      public VaultTriggerEventAddWorkItemAttachment()
      {
         _nType = VaultTriggerEventType.AddWorkItemAttachment;
      }

      /// <summary>
      /// The work item the event is about.
      /// </summary>
      public int ItemID
      {
         get { return _nItemID; }
         set { _nItemID = value; }
      }

      public VaultTriggerEventAttachment[] Attachments
      {
         get { return _arAttachments; }
         set { _arAttachments = value; }
      }
   }
}
