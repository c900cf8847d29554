namespace VaultLib
{
   /// <summary>
   /// One label and the item it is applied to (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultLabelItemX
   {
      public VaultLabelItemX()
      {
      }

      /// <summary>The label's kind.</summary>
      public ushort LabelType { get; set; }
      /// <summary>The label's ID; -1 when none.</summary>
      public long LabelID { get; set; }
      /// <summary>The labelled root object.</summary>
      public long RootID { get; set; }
      /// <summary>The transaction that made the label.</summary>
      public long TxID { get; set; }
      /// <summary>The labelled object.</summary>
      public long ID { get; set; }
      /// <summary>The object's type (VaultObjectType).</summary>
      public ushort Type { get; set; }
      /// <summary>The labelled version number.</summary>
      public long Version { get; set; }
      /// <summary>The labelled object version.</summary>
      public long ObjVerID { get; set; }
      /// <summary>When the label was made.</summary>
      public VaultDateTime LabelDate { get; set; }
      /// <summary>Who made it.</summary>
      public int UserID { get; set; }
      /// <summary>That user's name.</summary>
      public string UserName { get; set; }
      /// <summary>That user's login.</summary>
      public string UserLogin { get; set; }
      /// <summary>The label's name.</summary>
      public string Label { get; set; }
      /// <summary>The path the label was made at.</summary>
      public string LabelCreationPath { get; set; }
      /// <summary>The labelled item's path in the label.</summary>
      public string LabelPath { get; set; }
      /// <summary>The item's current path.</summary>
      public string CurrentPath { get; set; }
      /// <summary>How often the label was changed.</summary>
      public int NumberChanges { get; set; }
      /// <summary>When it was last changed.</summary>
      public VaultDateTime LastChange { get; set; }
      /// <summary>The label's comment.</summary>
      public string Comment { get; set; }
   }
}
