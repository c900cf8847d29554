namespace VaultLib
{
   /// <summary>
   /// A comment was added to a work item.
   /// </summary>
   public class VaultTriggerEventAddWorkItemComment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected int _nMsgID;
      protected string _strSubject;
      protected string _strComment;

      public VaultTriggerEventAddWorkItemComment()
      {
         _nType = VaultTriggerEventType.AddWorkItemComment;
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
      /// The new comment.
      /// </summary>
      public int MsgID
      {
         get { return _nMsgID; }
         set { _nMsgID = value; }
      }

      public string Subject
      {
         get { return _strSubject; }
         set { _strSubject = value; }
      }

      public string Comment
      {
         get { return _strComment; }
         set { _strComment = value; }
      }
   }
}
