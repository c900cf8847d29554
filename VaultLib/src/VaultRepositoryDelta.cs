namespace VaultLib
{
   /// <summary>
   /// The changes of a repository's tree from one revision to another (travels over SOAP):
   /// Root is the delta of the root folder "$", holding the deltas below it.
   /// </summary>
   public class VaultRepositoryDelta
   {
      public VaultRepositoryDelta()
      {
      }

      /// <summary>The revision the changes start from.</summary>
      public long BaseRevision;
      /// <summary>The revision the changes lead to.</summary>
      public long TargetRevision;
      /// <summary>The repository's name at the base revision.</summary>
      public string BaseName;
      /// <summary>The repository's name at the target revision.</summary>
      public string TargetName;
      /// <summary>The delta of the root folder; null when nothing changed.</summary>
      public VaultFolderDelta Root;
      /// <summary>The IDs of the objects that are shared.</summary>
      public long[] Shares;
   
      /// <summary>
      /// The delta item at an object path (object IDs from the root, separated by '/'; a first
      /// segment "$" stands for the root), or null. strRepositoryPath gets the item's path by name
      /// ("$/a/b.txt"); null when nothing is found.
      /// </summary>
      public VaultFSObjectDelta FindDeltaItemByObjPath(string strObjPath, out string strRepositoryPath)
      {
         strRepositoryPath = null;
         if (Root == null || string.IsNullOrEmpty(strObjPath))
         {
            return null;
         }
         string[] arIDs = strObjPath.TrimEnd('/').Split('/');
         if (arIDs[0] != "$" && arIDs[0] != Root.ID.ToString())
         {
            return null;
         }
         VaultFSObjectDelta found = Root;
         string strPath = "$";
         for (int i = 1; i < arIDs.Length; i++)
         {
            VaultFolderDelta folder = found as VaultFolderDelta;
            found = null;
            long nID;
            if (folder == null || !long.TryParse(arIDs[i], out nID))
            {
               return null;
            }
            foreach (VaultFolderDelta sub in folder.Folders ?? new VaultFolderDelta[0])
            {
               if (sub.ID == nID)
               {
                  found = sub;
                  break;
               }
            }
            if (found == null && i == arIDs.Length - 1)
            {
               foreach (VaultFileDelta file in folder.Files ?? new VaultFileDelta[0])
               {
                  if (file.ID == nID)
                  {
                     found = file;
                     break;
                  }
               }
            }
            if (found == null)
            {
               return null;
            }
            strPath = strPath + "/" + found.Name;
         }
         strRepositoryPath = strPath;
         return found;
      }
}
}
