using System;

namespace VaultLib
{
   /// <summary>
   /// A request to label an item.
   /// </summary>
   public class VaultLabelItem
   {
      /// <summary>The label's name.</summary>
      public string Label;
      /// <summary>The item's path.</summary>
      public string ItemPath;
      /// <summary>The item version labelled.</summary>
      public long ObjVerID;
      /// <summary>The date the label is made at; empty for now.</summary>
      public VaultDateTime LabelDate;
      /// <summary>The label's comment.</summary>
      public string Comment;
      /// <summary>Whether the items below are labelled too.</summary>
      public bool Recursive;
      /// <summary>Whether the label comes from an import.</summary>
      public bool IsImportLabel;
      /// <summary>The item's path at import.</summary>
      public string ImportItemPath;
      /// <summary>Result of applying the label.</summary>
      public VaultLabelResult LabelResult;

      /// <summary>The item path as the server looks it up (lower case).</summary>
      public string SearchItemPath
      {
         get { return (ItemPath == null) ? null : ItemPath.ToLowerInvariant(); }
      }

      /// <summary>Records the label made (its id).</summary>
      public void SetLabelResult(long nLabelID)
      {
         LabelResult = new VaultLabelResult();
         LabelResult.LabelID = nLabelID;
      }

      /// <summary>Records a name clash: the version and name the existing label is on.</summary>
      public void SetLabelResult(long nOtherObjVerID, string strOtherObjName)
      {
         LabelResult = new VaultLabelResult();
         LabelResult.OtherObjVerID = nOtherObjVerID;
         LabelResult.OtherObjName = strOtherObjName;
      }
   }
}
