namespace VaultLib
{
   /// <summary>
   /// A comment of a work item was changed.
   /// </summary>
   public class VaultTriggerEventModifyWorkItemComment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected int _nMsgID;
      protected VaultTriggerEventWorkItemChange[] _arCommentChange;

      public VaultTriggerEventModifyWorkItemComment()
      {
         _nType = VaultTriggerEventType.ModifyWorkItemComment;
      }

      /// <summary>
      /// The work item the event is about.
      /// </summary>
      public int ItemID
      {
         get { return _nItemID; }
         set { _nItemID = value; }
      }

      public int MsgID
      {
         get { return _nMsgID; }
         set { _nMsgID = value; }
      }

      /// <summary>
      /// The changed parts of the comment (Description, Details).
      /// </summary>
      public VaultTriggerEventWorkItemChange[] CommentChange
      {
         get { return _arCommentChange; }
         set { _arCommentChange = value; }
      }
   }
}
