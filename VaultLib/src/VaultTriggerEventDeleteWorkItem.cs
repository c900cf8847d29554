namespace VaultLib
{
   /// <summary>
   /// A work item was deleted; WorkItemChanges hold its last field values (old values), since the item no longer exists.
   /// </summary>
   public class VaultTriggerEventDeleteWorkItem : VaultTriggerEvent
   {
      protected int _nItemID;
      protected string _strCustomLabel1;
      protected string _strCustomLabel2;
      protected VaultTriggerEventWorkItemChange[] _arWorkItemChanges;

      public VaultTriggerEventDeleteWorkItem()
      {
         _nType = VaultTriggerEventType.DeleteWorkItem;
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
      /// Title the project gives the first custom field.
      /// </summary>
      public string CustomLabel1
      {
         get { return _strCustomLabel1; }
         set { _strCustomLabel1 = value; }
      }

      /// <summary>
      /// Title the project gives the second custom field.
      /// </summary>
      public string CustomLabel2
      {
         get { return _strCustomLabel2; }
         set { _strCustomLabel2 = value; }
      }

      /// <summary>
      /// The fields that changed, with old and new values.
      /// </summary>
      public VaultTriggerEventWorkItemChange[] WorkItemChanges
      {
         get { return _arWorkItemChanges; }
         set { _arWorkItemChanges = value; }
      }
   }
}
