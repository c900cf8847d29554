namespace VaultLib
{
   /// <summary>
   /// A client's request to check out an item (travels over SOAP). The server core stores it in typed collections without reading its members.
   /// </summary>
   public class VaultRequestCheckOut : VaultRequestItem
   {
      public VaultRequestCheckOut()
      {
      }

      /// <summary>The lock asked for (a VaultCheckOutTypes value).</summary>
      public byte CheckOutType;
      /// <summary>The version checked out (the one the working copy is based on).</summary>
      public long TargetObjVerID;
      /// <summary>The working copy's local path, shown to other users.</summary>
      public string LocalPath;
      /// <summary>The machine the file is checked out on.</summary>
      public string Hostname;
      public string Comment;
      public string MiscInfo;
   }
}
