using System;

namespace VaultLib
{
   /// <summary>
   /// A record that changes of one item were merged into another, with the merged version ranges.
   /// </summary>
   public class MergeMarker
   {
      /// <summary>An empty MergeMarker, for the XML serializer (the type travels over SOAP).</summary>
      public MergeMarker()
      {
      }
      /// <summary>Marker nMarkerID in repository nRepID from object nOrigObjID into nDestObjID.</summary>
      public MergeMarker(int nMarkerID, int nRepID, long nOrigObjID, long nDestObjID)
      {
         MarkerID = nMarkerID;
         RepID = nRepID;
         OrigObjID = nOrigObjID;
         DestObjID = nDestObjID;
      }
      /// <summary>The marker's ID.</summary>
      public int MarkerID;
      /// <summary>The repository.</summary>
      public int RepID;
      /// <summary>The object merged from.</summary>
      public long OrigObjID;
      /// <summary>The object merged into.</summary>
      public long DestObjID;
      /// <summary>The path merged from.</summary>
      public string OrigItemPath;
      /// <summary>The path merged into.</summary>
      public string DestItemPath;
      /// <summary>The user who merged.</summary>
      public int UserID;
      /// <summary>That user's login.</summary>
      public string UserLogin;
      /// <summary>When the marker was made.</summary>
      public VaultDateTime DateCreated;
      /// <summary>The merged version ranges, each {first, last}.</summary>
      public System.Collections.Generic.List<long[]> MarkerRanges = new System.Collections.Generic.List<long[]>();
   }
}
