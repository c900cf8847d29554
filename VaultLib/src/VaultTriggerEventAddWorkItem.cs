namespace VaultLib
{
   /// <summary>
   /// A work item was added.
   /// </summary>
   public class VaultTriggerEventAddWorkItem : VaultTriggerEvent
   {
      protected int _nItemID;
      protected string _strCustomLabel1;
      protected string _strCustomLabel2;

      public VaultTriggerEventAddWorkItem()
      {
         _nType = VaultTriggerEventType.AddWorkItem;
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
   }
}
