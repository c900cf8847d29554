using System;

namespace VaultLib
{
   /// <summary>
   /// One access setting: a user's or group's access to a repository or work-item project.
   /// </summary>
   public class VaultAccessInfo
   {
      /// <summary>What the access setting is for.</summary>
      public enum VaultAccessInfoType
      {
         /// <summary>A repository.</summary>
         Repository = 0,
         /// <summary>A work-item project.</summary>
         Project = 1
      }
      /// <summary>Which side of the setting the list shows.</summary>
      public enum VaultAccessSettingType
      {
         /// <summary>The users or groups of one repository or project.</summary>
         UsersOrGroups = 0,
         /// <summary>The repositories or projects of one user or group.</summary>
         RepositoriesOrProjects = 1
      }
      /// <summary>The ID of the user, group, repository or project.</summary>
      public int ID;
      /// <summary>The group the access comes through; 0 when none.</summary>
      public int GroupID;
      /// <summary>The name of that group.</summary>
      public string GroupName;
      /// <summary>The repository access.</summary>
      public VaultRepositoryAccess AccessLevel;
      /// <summary>Where the access comes from.</summary>
      public VaultAccessType AccessType;
      /// <summary>The work-item project access (a MantisLib.PermissionVal).</summary>
      public int WorkItemProjectAccessLevel;
      /// <summary>Where the project access comes from (a MantisLib.PermissionType).</summary>
      public int WorkItemProjectAccessType;
      /// <summary>Whether this is about a repository or a project.</summary>
      public VaultAccessInfoType RepOrProj;
      /// <summary>Which side of the setting the list shows.</summary>
      public VaultAccessSettingType InfoType;
   }
}
