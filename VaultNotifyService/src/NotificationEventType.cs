namespace VaultNotifyService
{
    using VaultLib;

    /// <summary>
    /// Event types of stored notification events. A stored event keeps the VaultTriggerEventType
    /// value of the trigger event it came from, so each name stands for one trigger value: the two
    /// "SCCItem" user events are login and logout (native ID = user), UndoCheckout is a committed
    /// transaction (native ID = TxID), ChecksumUndoCheckout a check-out list change.
    /// </summary>
    public enum NotificationEventType : uint
    {
        eEventTypeSCCItemAdded = (uint)VaultTriggerEventType.login,
        eEventTypeSCCItemCheckin = (uint)VaultTriggerEventType.logout,
        eEventTypeSCCItemUndoCheckout = (uint)VaultTriggerEventType.ENDTX,
        eEventTypeSCCChecksumUndoCheckout = (uint)VaultTriggerEventType.CheckOutChange,
        eEventTypeWITItemCreated = (uint)VaultTriggerEventType.AddWorkItem,
        eEventTypeWITItemModified = (uint)VaultTriggerEventType.ModifyWorkItem,
        eEventTypeWITItemDelete = (uint)VaultTriggerEventType.DeleteWorkItem,
        eEventTypeWITCommentAdded = (uint)VaultTriggerEventType.AddWorkItemComment,
        eEventTypeWITCommentModified = (uint)VaultTriggerEventType.ModifyWorkItemComment,
        eEventTypeWITCommentDeleted = (uint)VaultTriggerEventType.DeleteWorkItemComment,
        eEventTypeWITAttachmentAdded = (uint)VaultTriggerEventType.AddWorkItemAttachment,
        eEventTypeWITAttachmentModified = (uint)VaultTriggerEventType.ModifyWorkItemAttachment,
        eEventTypeWITAttachmentDelete = (uint)VaultTriggerEventType.DeleteWorkItemAttachment
    }
}
