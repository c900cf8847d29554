namespace VaultLib
{
   /// <summary>
   /// Change of one file system object between two revisions (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultFSObjectDelta
   {
      public VaultFSObjectDelta()
      {
      }

      /// <summary>The object's ID.</summary>
      public long ID;
      /// <summary>The ID of the object's version at the target revision.</summary>
      public long ObjVerID;
      /// <summary>The object's version number.</summary>
      public long Version;
      /// <summary>The object's name at the target revision.</summary>
      public string Name;
      /// <summary>The object's other name (its name at the base revision, or a path the query gave).</summary>
      public string Name2;
      /// <summary>What happened to the object: a change code of the delta query (added, deleted, modified, renamed).</summary>
      public int Change;
      /// <summary>The version the object is pinned at; 0 when not pinned.</summary>
      public long PinFromObjVerID;
      /// <summary>The modification time of this version.</summary>
      public VaultDateTime ModifiedDate;
      /// <summary>The time of the transaction that made this version.</summary>
      public VaultDateTime TxDate;
      /// <summary>In how many places the object is (2 when it is shared).</summary>
      public int RefCount;
      public bool Snapshot;
      public bool Branched;
      public bool Virtual;

      /// <summary>
      /// Values of Change.
      /// </summary>
      public sealed class ChangeType
      {
         public const int Add = VaultCommon.DeltaChangeType_Add;
         public const int Delete = VaultCommon.DeltaChangeType_Delete;
      }
   }
}
