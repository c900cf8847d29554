using System;

namespace VaultLib
{
   /// <summary>
   /// Bit values of the events the server hands to plugins. A plugin subscribes with the OR of the
   /// values it wants (the installer registers the index service with 8 and the notify service
   /// with 27 = login | logout | ENDTX | CheckOutChange).
   /// </summary>
   public class VaultTriggerEventType
   {
      public const ulong login = 0x1;
      public const ulong logout = 0x2;
      public const ulong BEGINTX = 0x4;
      /// <summary>
      /// A committed transaction (the value of BeginTxStatus.Committed).
      /// </summary>
      public const ulong ENDTX = 0x8;
      /// <summary>
      /// A committed transaction seen as a change of the repository.
      /// </summary>
      public const ulong UpdateRepository = ENDTX;
      public const ulong CheckOutChange = 0x10;
      public const ulong AddWorkItem = 0x20;
      public const ulong ModifyWorkItem = 0x40;
      public const ulong DeleteWorkItem = 0x80;
      public const ulong AddWorkItemComment = 0x100;
      public const ulong ModifyWorkItemComment = 0x200;
      public const ulong DeleteWorkItemComment = 0x400;
      public const ulong AddWorkItemAttachment = 0x800;
      public const ulong ModifyWorkItemAttachment = 0x1000;
      public const ulong DeleteWorkItemAttachment = 0x2000;
      /// <summary>
      /// The highest event value; larger values are extended events that are not stored in a
      /// plugin's event mask.
      /// </summary>
      public const ulong VT_EVENT_TYPE_END = DeleteWorkItemAttachment;

      private static readonly ulong[] _arTypes = new ulong[] { login, logout, BEGINTX, ENDTX, CheckOutChange,
                                                               AddWorkItem, ModifyWorkItem, DeleteWorkItem,
                                                               AddWorkItemComment, ModifyWorkItemComment, DeleteWorkItemComment,
                                                               AddWorkItemAttachment, ModifyWorkItemAttachment, DeleteWorkItemAttachment };
      private static readonly string[] _arNames = new string[] { "Login", "Logout", "Begin Transaction", "End Transaction", "Check Out Change",
                                                                 "Add Work Item", "Modify Work Item", "Delete Work Item",
                                                                 "Add Work Item Comment", "Modify Work Item Comment", "Delete Work Item Comment",
                                                                 "Add Work Item Attachment", "Modify Work Item Attachment", "Delete Work Item Attachment" };

      /// <summary>
      /// Readable name of an event value; the names of all set bits joined by ", " for a mask,
      /// "Unknown (n)" for a value with no known bit.
      /// </summary>
      public static string GetTypeName(ulong nType)
      {
         System.Text.StringBuilder sb = new System.Text.StringBuilder();
         for (int i = 0; i < _arTypes.Length; i++)
         {
            if ((nType & _arTypes[i]) == _arTypes[i])
            {
               if (sb.Length > 0)
               {
                  sb.Append(", ");
               }
               sb.Append(_arNames[i]);
            }
         }
         return (sb.Length > 0) ? sb.ToString() : string.Format("Unknown ({0})", nType);
      }
   }
}
