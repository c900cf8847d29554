using System.Xml.Serialization;

namespace VaultLib
{
   /// <summary>
   /// One request of a transaction, sent by the client and answered by a Response (travels over
   /// SOAP; the kinds of request are listed so they travel in one array).
   /// </summary>
   [XmlInclude(typeof(VaultRequestAddFile)), XmlInclude(typeof(VaultRequestAddFolder)), XmlInclude(typeof(VaultRequestCheckIn)),
    XmlInclude(typeof(VaultRequestDelete)), XmlInclude(typeof(VaultRequestUndelete)), XmlInclude(typeof(VaultRequestMove)),
    XmlInclude(typeof(VaultRequestRename)), XmlInclude(typeof(VaultRequestShare)), XmlInclude(typeof(VaultRequestBranch)),
    XmlInclude(typeof(VaultRequestCopyBranch)), XmlInclude(typeof(VaultRequestSnapshot)), XmlInclude(typeof(VaultRequestPin)),
    XmlInclude(typeof(VaultRequestUnpin)), XmlInclude(typeof(VaultRequestRollback)), XmlInclude(typeof(VaultRequestChangeProperty)),
    XmlInclude(typeof(VaultRequestObliterate)), XmlInclude(typeof(VaultRequestUndoCheckOut)), XmlInclude(typeof(VaultRequestGetFile)),
    XmlInclude(typeof(VaultRequestChangeExtProperty)), XmlInclude(typeof(VaultRequestCheckOut))]
   public class VaultRequestItem
   {
      protected string _strItemPath;
      protected VaultResponseItem _vrItem;
      protected int _mtType;

      public VaultRequestItem()
      {
      }

      /// <summary>Repository path of the item the request is about.</summary>
      public string ItemPath
      {
         get { return _strItemPath; }
         set { _strItemPath = value; }
      }

      /// <summary>The server's answer.</summary>
      public VaultResponseItem Response
      {
         get { return _vrItem; }
         set { _vrItem = value; }
      }

      /// <summary>Kind of request (VaultRequestType).</summary>
      public int Type
      {
         get { return _mtType; }
         set { _mtType = value; }
      }

      /// <summary>
      /// The item path in the form the server's path lookups use: paths compare without regard
      /// to case, so it is lower case.
      /// </summary>
      public string SearchItemPath
      {
         get { return (_strItemPath == null) ? null : _strItemPath.ToLowerInvariant(); }
      }
   }
}
