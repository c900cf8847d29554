namespace VaultLib
{
   /// <summary>
   /// A work item was changed; a change comment may have been added with the change.
   /// </summary>
   public class VaultTriggerEventModifyWorkItem : VaultTriggerEvent
   {
      protected int _nItemID;
      protected string _strCustomLabel1;
      protected string _strCustomLabel2;
      protected VaultTriggerEventWorkItemChange[] _arWorkItemChanges;
      protected bool _bChangeCommentExists;
      protected int _nChangeCommentID;

      public VaultTriggerEventModifyWorkItem()
      {
         _nType = VaultTriggerEventType.ModifyWorkItem;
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

      /// <summary>
      /// True when the change came with a comment (ChangeCommentID).
      /// </summary>
      public bool ChangeCommentExists
      {
         get { return _bChangeCommentExists; }
         set { _bChangeCommentExists = value; }
      }

      public int ChangeCommentID
      {
         get { return _nChangeCommentID; }
         set { _nChangeCommentID = value; }
      }
   }
}
