namespace VaultLib
{
   /// <summary>
   /// An attachment of a work item, as the work-item events carry it (travels over SOAP).
   /// </summary>
   public class VaultTriggerEventAttachment
   {
      protected int _nAttachmentID;
      protected string _strFileName;
      protected string _strDescription;

      public VaultTriggerEventAttachment()
      {
      }

      public int AttachmentID
      {
         get { return _nAttachmentID; }
         set { _nAttachmentID = value; }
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
   }
}
