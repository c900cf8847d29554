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
   
      /// <summary>
      /// Writes the promotion and its items to a stream (optional strings after a presence flag,
      /// the date as UTC ticks, 0 for none); Deserialize reads it back.
      /// </summary>
      public void Write(System.IO.BinaryWriter bw)
      {
         bw.Write(LabelID);
         bw.Write(UserID);
         WriteOptionalString(bw, UserLogin);
         bw.Write((ModDate != null) ? ModDate.ToUniversalTime().Ticks : 0L);
         WriteOptionalString(bw, Comment);
         WriteOptionalString(bw, MiscInfo);
         VaultLabelPromotionItem[] items = PromotionItems ?? new VaultLabelPromotionItem[0];
         bw.Write(items.Length);
         foreach (VaultLabelPromotionItem item in items)
         {
            WriteOptionalString(bw, item.ItemName);
            bw.Write(item.ID);
            bw.Write(item.ObjVerID);
            bw.Write(item.Version);
            bw.Write(item.ChangeType);
            WriteOptionalString(bw, item.ItemPath);
         }
      }

      /// <summary>
      /// Reads a promotion that Write wrote.
      /// </summary>
      public static VaultLabelPromotion Deserialize(System.IO.BinaryReader br)
      {
         VaultLabelPromotion vlp = new VaultLabelPromotion();
         vlp.LabelID = br.ReadInt64();
         vlp.UserID = br.ReadInt32();
         vlp.UserLogin = ReadOptionalString(br);
         long nTicks = br.ReadInt64();
         vlp.ModDate = (nTicks != 0) ? new VaultDateTime(nTicks).ToLocalTime() : null;
         vlp.Comment = ReadOptionalString(br);
         vlp.MiscInfo = ReadOptionalString(br);
         vlp.PromotionItems = new VaultLabelPromotionItem[br.ReadInt32()];
         for (int i = 0; i < vlp.PromotionItems.Length; i++)
         {
            string strItemName = ReadOptionalString(br);
            long nID = br.ReadInt64();
            long nObjVerID = br.ReadInt64();
            long nVersion = br.ReadInt64();
            int nChangeType = br.ReadInt32();
            vlp.PromotionItems[i] = new VaultLabelPromotionItem(strItemName, nID, nObjVerID, nVersion, nChangeType, ReadOptionalString(br));
         }
         return vlp;
      }

      private static void WriteOptionalString(System.IO.BinaryWriter bw, string strValue)
      {
         bw.Write(strValue != null);
         if (strValue != null)
         {
            bw.Write(strValue);
         }
      }

      private static string ReadOptionalString(System.IO.BinaryReader br)
      {
         return br.ReadBoolean() ? br.ReadString() : null;
      }
}
}
