using System;

namespace VaultLib
{
   /// <summary>
   /// A stored history query of a user.
   /// </summary>
   public class VaultHistoryFavorite
   {
      /// <summary>An empty favorite.</summary>
      public VaultHistoryFavorite()
      {
      }
      /// <summary>A favorite with the given ID, name and query type.</summary>
      public VaultHistoryFavorite(int nID, string strName, byte nQueryType)
      {
         ID = nID;
         Name = strName;
         QueryType = nQueryType;
      }
      /// <summary>The favorite's ID.</summary>
      public int ID;
      /// <summary>Its name.</summary>
      public string Name;
      /// <summary>The kind of query.</summary>
      public byte QueryType;
      /// <summary>The stored query.</summary>
      public VaultHistoryQueryRequest QueryRequest;
   }
}
