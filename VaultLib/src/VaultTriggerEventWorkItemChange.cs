namespace VaultLib
{
   /// <summary>
   /// One field of a work item that changed: its name and old/new value, with the ID behind the value for list fields (travels over SOAP).
   /// </summary>
   public class VaultTriggerEventWorkItemChange
   {
      protected string _strFieldName;
      protected int _nOldID;
      protected string _strOldValue;
      protected int _nNewID;
      protected string _strNewValue;

      public VaultTriggerEventWorkItemChange()
      {
      }

      public string FieldName
      {
         get { return _strFieldName; }
         set { _strFieldName = value; }
      }

      public int OldID
      {
         get { return _nOldID; }
         set { _nOldID = value; }
      }

      public string OldValue
      {
         get { return _strOldValue; }
         set { _strOldValue = value; }
      }

      public int NewID
      {
         get { return _nNewID; }
         set { _nNewID = value; }
      }

      public string NewValue
      {
         get { return _strNewValue; }
         set { _strNewValue = value; }
      }
   }
}
