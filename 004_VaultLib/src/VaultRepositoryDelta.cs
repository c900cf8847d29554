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
   }
}
