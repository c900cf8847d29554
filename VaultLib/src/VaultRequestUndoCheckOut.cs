namespace VaultLib
{
   /// <summary>
   /// A request to undo a check-out (travels over SOAP).
   /// </summary>
   public class VaultRequestUndoCheckOut : VaultRequestItem
   {
      public VaultRequestUndoCheckOut()
      {
         _mtType = VaultRequestType.UndoCheckOut;
      }

      /// <summary>Object id of the checked-out file.</summary>
      public long ID;

      /// <summary>Machine the check-out was made on.</summary>
      public string Hostname;
   }
}
