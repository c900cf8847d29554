namespace VaultWebLib.DragnetService {
    
    
    /// <summary>
    /// The operations of DragnetWebService.ItemLists.cs and DragnetWebService.ItemChanges.cs raise their Completed events through these
    /// short names; each reads the handlers of its event.
    /// </summary>
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private ListPlatformsCompletedEventHandler aw { get { return this.ListPlatformsCompleted; } }
        private ListTypesCompletedEventHandler ax { get { return this.ListTypesCompleted; } }
        private ListCustomLabelsCompletedEventHandler ay { get { return this.ListCustomLabelsCompleted; } }
        private ListSummariesCompletedEventHandler az { get { return this.ListSummariesCompleted; } }
        private GetOpenItemTagsCompletedEventHandler ba { get { return this.GetOpenItemTagsCompleted; } }
        private ListAtAGlanceCompletedEventHandler bb { get { return this.ListAtAGlanceCompleted; } }
        private IsItemIDValidCompletedEventHandler bc { get { return this.IsItemIDValidCompleted; } }
        private ListItemForEditCompletedEventHandler bd { get { return this.ListItemForEditCompleted; } }
        private ListItemFullDetailsCompletedEventHandler be { get { return this.ListItemFullDetailsCompleted; } }
        private ListOpenItemsCompletedEventHandler bf { get { return this.ListOpenItemsCompleted; } }
        private ListMyOpenItemsCompletedEventHandler bg { get { return this.ListMyOpenItemsCompleted; } }
        private ListAttachmentInfoCompletedEventHandler bh { get { return this.ListAttachmentInfoCompleted; } }
        private ListItemAuditCompletedEventHandler bi { get { return this.ListItemAuditCompleted; } }
        private QueryItemsCompletedEventHandler bj { get { return this.QueryItemsCompleted; } }
        private RunSavedQueryCompletedEventHandler bk { get { return this.RunSavedQueryCompleted; } }
        private ModifyItemFromSCCCompletedEventHandler bl { get { return this.ModifyItemFromSCCCompleted; } }
        private ModifyItemCompletedEventHandler bm { get { return this.ModifyItemCompleted; } }
        private ModifyItem2CompletedEventHandler bn { get { return this.ModifyItem2Completed; } }
        private AddItemCompletedEventHandler bo { get { return this.AddItemCompleted; } }
        private AddItem2CompletedEventHandler bp { get { return this.AddItem2Completed; } }
        private AddItemExternalCompletedEventHandler bq { get { return this.AddItemExternalCompleted; } }
        private UpdateItemsFromSCCCompletedEventHandler br { get { return this.UpdateItemsFromSCCCompleted; } }
        private BatchModifyItemsCompletedEventHandler bs { get { return this.BatchModifyItemsCompleted; } }
        private AddCheckinCommentsCompletedEventHandler bt { get { return this.AddCheckinCommentsCompleted; } }
        private AddItemCommentCompletedEventHandler bu { get { return this.AddItemCommentCompleted; } }
        private ModifyItemCommentCompletedEventHandler bv { get { return this.ModifyItemCommentCompleted; } }
    }
}
