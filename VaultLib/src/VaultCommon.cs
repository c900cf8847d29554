namespace VaultLib
{
   /// <summary>
   /// Values shared by the server's tree and delta code.
   /// </summary>
   public class VaultCommon
   {
      /// <summary>Longest path a client file system accepts.</summary>
      public const int MAX_PATH = 260;
      /// <summary>Revision meaning "the latest".</summary>
      public const long Rev_GetLatest = -1;
      /// <summary>Delta change type of an added item.</summary>
      public const int DeltaChangeType_Add = 1;
      /// <summary>Delta change type of a deleted item.</summary>
      public const int DeltaChangeType_Delete = 2;
   }
}
