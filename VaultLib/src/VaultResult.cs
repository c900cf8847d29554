namespace VaultLib
{
   /// <summary>
   /// Result codes of the server's tree, cache and transaction helpers.
   /// </summary>
   public class VaultResult
   {
      /// <summary>Succeeded.</summary>
      public const int Success = 0;
      /// <summary>Succeeded (COM-style name).</summary>
      public const int S_OK = Success;
      /// <summary>The query found nothing.</summary>
      public const int NoData = 1700;
      /// <summary>The item does not exist.</summary>
      public const int ItemNotFound = 1701;
      /// <summary>The item id is not valid.</summary>
      public const int InvalidItemID = 1702;
      /// <summary>A folder is required here.</summary>
      public const int FolderRequired = 1703;
      /// <summary>The user lacks the right.</summary>
      public const int AccessDenied = 1704;
      /// <summary>The name is longer than a path may be.</summary>
      public const int NameTooLong = 1705;
      /// <summary>An item of that name already exists.</summary>
      public const int ItemDuplicateName = 1706;
      /// <summary>A transaction could not begin.</summary>
      public const int UnableBeginTrans = 1707;
      /// <summary>A transaction could not commit.</summary>
      public const int UnableCommitTrans = 1708;
      /// <summary>A value is out of range.</summary>
      public const int ParamRange = 1709;
      /// <summary>The item cannot be promoted into the label.</summary>
      public const int NotPromotable = 1710;
      /// <summary>The label's root cannot be changed.</summary>
      public const int LabelRootMod = 1711;
      /// <summary>Adding to the cache failed.</summary>
      public const int CacheAddFailed = 1712;
      /// <summary>The client must fetch the whole file again.</summary>
      public const int ResetFile = 1590;
   }
}
