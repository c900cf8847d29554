namespace VaultLib
{
   /// <summary>
   /// What applying a label gave: the new label's id, or, when the item already has a label of
   /// that name, the version and name that label is on (travels over SOAP).
   /// </summary>
   public class VaultLabelResult
   {
      public VaultLabelResult()
      {
      }

      /// <summary>Id of the label made.</summary>
      public long LabelID;
      /// <summary>On a name clash: object version the existing label is on.</summary>
      public long OtherObjVerID;
      /// <summary>On a name clash: name of the item the existing label is on.</summary>
      public string OtherObjName;
   }
}
