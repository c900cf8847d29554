using System;

namespace VaultLib
{
   /// <summary>
   /// The stored history queries of a user.
   /// </summary>
   public class VaultHistoryFavoriteColl : System.Collections.ArrayList
   {
      /// <summary>The favorite with the given ID; null when there is none.</summary>
      public VaultHistoryFavorite Find(int nID)
      {
         foreach (VaultHistoryFavorite f in this)
         {
            if (f.ID == nID)
            {
               return f;
            }
         }
         return null;
      }
   }
}
