using System;

namespace VaultLib
{
   /// <summary>
   /// One promotion of items into a label: who did it, when, and the items.
   /// </summary>
   public class VaultLabelPromotion
   {
      /// <summary>An empty one (for SOAP).</summary>
      public VaultLabelPromotion()
      {
      }

      /// <summary>A promotion into label nLabelID by user nUserID at dtModDate.</summary>
      public VaultLabelPromotion(long nLabelID, int nUserID, string strUserLogin, VaultDateTime dtModDate, string strComment, string strMiscInfo)
      {
         LabelID = nLabelID;
         UserID = nUserID;
         UserLogin = strUserLogin;
         ModDate = dtModDate;
         Comment = strComment;
         MiscInfo = strMiscInfo;
      }
      /// <summary>The label.</summary>
      public long LabelID;
      /// <summary>The user who promoted.</summary>
      public int UserID;
      /// <summary>That user's login.</summary>
      public string UserLogin;
      /// <summary>When the promotion was made.</summary>
      public VaultDateTime ModDate;
      /// <summary>The promotion's comment.</summary>
      public string Comment;
      /// <summary>Extra information; null when none.</summary>
      public string MiscInfo;
      /// <summary>The promoted items.</summary>
      public VaultLabelPromotionItem[] PromotionItems;
   }
}
