namespace VaultLib
{
   /// <summary>
   /// An attachment was deleted from a work item; the event keeps what the notification needs of it and of its item.
   /// </summary>
   public class VaultTriggerEventDeleteWorkItemAttachment : VaultTriggerEvent
   {
      protected int _nItemID;
      protected int _nMsgID;
      protected VaultTriggerEventAttachment _attAttachment;
      protected string _strFileName;
      protected string _strDescription;
      protected int _nAccessType;
      protected int _nProjectID;
      protected int _nAssigneeID;
      protected string _strAssignee;
      protected int _nResolverID;

      public VaultTriggerEventDeleteWorkItemAttachment()
      {
         _nType = VaultTriggerEventType.DeleteWorkItemAttachment;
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
      /// The deleted attachment.
      /// </summary>
      public VaultTriggerEventAttachment Attachment
      {
         get { return _attAttachment; }
         set { _attAttachment = value; }
      }

      public string FileName
      {
         get { return _strFileName; }
         set { _strFileName = value; }
      }

      public string Description
      {
         get { return _strDescription; }
         set { _strDescription = value; }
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
