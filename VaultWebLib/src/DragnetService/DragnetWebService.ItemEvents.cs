namespace VaultWebLib.DragnetService {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using MantisLib;
    
    
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public event ListGroupsCompletedEventHandler ListGroupsCompleted;
        
        /// <remarks/>
        public event ListPrioritiesCompletedEventHandler ListPrioritiesCompleted;
        
        /// <remarks/>
        public event ListStatusValuesCompletedEventHandler ListStatusValuesCompleted;
        
        /// <remarks/>
        public event ListPlatformsCompletedEventHandler ListPlatformsCompleted;
        
        /// <remarks/>
        public event ListTypesCompletedEventHandler ListTypesCompleted;
        
        /// <remarks/>
        public event ListCustomLabelsCompletedEventHandler ListCustomLabelsCompleted;
        
        /// <remarks/>
        public event ListSummariesCompletedEventHandler ListSummariesCompleted;
        
        /// <remarks/>
        public event GetOpenItemTagsCompletedEventHandler GetOpenItemTagsCompleted;
        
        /// <remarks/>
        public event ListAtAGlanceCompletedEventHandler ListAtAGlanceCompleted;
        
        /// <remarks/>
        public event IsItemIDValidCompletedEventHandler IsItemIDValidCompleted;
        
        /// <remarks/>
        public event ListItemForEditCompletedEventHandler ListItemForEditCompleted;
        
        /// <remarks/>
        public event ListItemFullDetailsCompletedEventHandler ListItemFullDetailsCompleted;
        
        /// <remarks/>
        public event ListOpenItemsCompletedEventHandler ListOpenItemsCompleted;
        
        /// <remarks/>
        public event ListMyOpenItemsCompletedEventHandler ListMyOpenItemsCompleted;
        
        /// <remarks/>
        public event ListAttachmentInfoCompletedEventHandler ListAttachmentInfoCompleted;
        
        /// <remarks/>
        public event ListItemAuditCompletedEventHandler ListItemAuditCompleted;
        
        /// <remarks/>
        public event QueryItemsCompletedEventHandler QueryItemsCompleted;
        
        /// <remarks/>
        public event RunSavedQueryCompletedEventHandler RunSavedQueryCompleted;
        
        /// <remarks/>
        public event ModifyItemFromSCCCompletedEventHandler ModifyItemFromSCCCompleted;
        
        /// <remarks/>
        public event ModifyItemCompletedEventHandler ModifyItemCompleted;
        
        /// <remarks/>
        public event ModifyItem2CompletedEventHandler ModifyItem2Completed;
        
        /// <remarks/>
        public event AddItemCompletedEventHandler AddItemCompleted;
        
        /// <remarks/>
        public event AddItem2CompletedEventHandler AddItem2Completed;
        
        /// <remarks/>
        public event AddItemExternalCompletedEventHandler AddItemExternalCompleted;
        
        /// <remarks/>
        public event UpdateItemsFromSCCCompletedEventHandler UpdateItemsFromSCCCompleted;
        
        /// <remarks/>
        public event BatchModifyItemsCompletedEventHandler BatchModifyItemsCompleted;
        
        /// <remarks/>
        public event AddCheckinCommentsCompletedEventHandler AddCheckinCommentsCompleted;
        
        /// <remarks/>
        public event AddItemCommentCompletedEventHandler AddItemCommentCompleted;
        
        /// <remarks/>
        public event ModifyItemCommentCompletedEventHandler ModifyItemCommentCompleted;
    }
}
