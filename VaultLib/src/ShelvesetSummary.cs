using System;

namespace VaultLib
{
   /// <summary>
   /// A shelveset as listed.
   /// </summary>
   public class ShelvesetSummary
   {
      /// <summary>The shelveset's ID.</summary>
      public long ShelvesetId;
      /// <summary>Its name.</summary>
      public string Name;
      /// <summary>The ID of the user who made it.</summary>
      public int CreatorId;
      /// <summary>That user's login.</summary>
      public string CreatorLogin;
      /// <summary>The repository it belongs to.</summary>
      public int RepositoryId;
      /// <summary>When it was made.</summary>
      public VaultDateTime ShelveDate;
      /// <summary>The deepest folder holding all its items.</summary>
      public string CommonAncestorPath;
      /// <summary>That folder's path of object IDs.</summary>
      public string CommonAncestorObjPath;
      /// <summary>Its comment.</summary>
      public string Comment;
   }
}
