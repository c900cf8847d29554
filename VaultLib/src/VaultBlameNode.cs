namespace VaultLib
{
   /// <summary>
   /// A run of lines of a file version that the same version and user last changed (travels
   /// over SOAP).
   /// </summary>
   public class VaultBlameNode
   {
      public VaultBlameNode()
      {
      }

      /// <summary>First line of the run (0-based).</summary>
      public int FirstLine;
      /// <summary>Number of lines.</summary>
      public int CountLines;
      /// <summary>Version that last changed them (0: older than the range asked for).</summary>
      public long OriginatingVersion;
      /// <summary>User who made that version.</summary>
      public string UserName;
   }
}
