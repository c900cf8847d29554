using System;

namespace VaultLib
{
   /// <summary>
   /// A group as listed in the admin tool.
   /// </summary>
   public class VaultGroupSummary
   {
      /// <summary>The group's ID.</summary>
      public int GroupID;
      /// <summary>The group's name.</summary>
      public string Name;
      /// <summary>The group's description.</summary>
      public string Description;
      /// <summary>The owner's ID.</summary>
      public int OwnerID;
      /// <summary>The owner's kind (one letter).</summary>
      public string OwnerType;
      /// <summary>The owner's name.</summary>
      public string OwnerName;
      /// <summary>The group's access to the repository or project listed.</summary>
      public VaultAccessInfo AccessInfo;

      /// <summary>
      /// The group's fully-qualified name: a group owned by a repository or project is named
      /// after its owner ("Owner\Group"); any other group (global, or owned by a user) goes by its own name.
      /// </summary>
      public string FullName
      {
         get { return string.IsNullOrEmpty(OwnerName) || (OwnerType != "R" && OwnerType != "P") ? Name : OwnerName + "\\" + Name; }
      }
   }
}
