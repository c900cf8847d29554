namespace VaultLib
{
   /// <summary>
   /// A comment was deleted from a work item; the event keeps what the notification needs of it and of its item.
   /// </summary>
   public class VaultTriggerEventDeleteWorkItemComment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected int _nMsgID;
      protected string _strSubject;
      protected string _strComment;
      protected int _nAccessType;
      protected int _nProjectID;
      protected int _nAssigneeID;
      protected string _strAssignee;
      protected int _nResolverID;

      public VaultTriggerEventDeleteWorkItemComment()
      {
         _nType = VaultTriggerEventType.DeleteWorkItemComment;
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

      /// <summary>
      /// Access type of the item (1 public, 2 private).
      /// </summary>
      public int AccessType
      {
         get { return _nAccessType; }
         set { _nAccessType = value; }
      }

      public int ProjectID
      {
         get { return _nProjectID; }
         set { _nProjectID = value; }
      }

      public int AssigneeID
      {
         get { return _nAssigneeID; }
         set { _nAssigneeID = value; }
      }

      public string Assignee
      {
         get { return _strAssignee; }
         set { _strAssignee = value; }
      }

      public int ResolverID
      {
         get { return _nResolverID; }
         set { _nResolverID = value; }
      }
   }
}
