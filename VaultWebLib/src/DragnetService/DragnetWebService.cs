namespace VaultWebLib.DragnetService {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    using System.ComponentModel;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="DragnetWebServiceSoap", Namespace="http://www.dorlaren.com/schemas/dragnet")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MantisLib.ItemPost))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(MantisLib.ItemFieldBase))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(System.MarshalByRefObject))]
    public partial class DragnetWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {

        private VaultLib.VaultAuth vaultAuthValueField;

        private System.Threading.SendOrPostCallback GetSavedQueryOperationCompleted;

        private System.Threading.SendOrPostCallback ListSavedQueriesOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteQueryOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyQueryOperationCompleted;

        private System.Threading.SendOrPostCallback SaveQueryOperationCompleted;

        private System.Threading.SendOrPostCallback GetLoggedInUserIDOperationCompleted;

        private System.Threading.SendOrPostCallback LoginPlainTextOperationCompleted;

        private System.Threading.SendOrPostCallback CheckLoggedInOperationCompleted;

        private System.Threading.SendOrPostCallback LogoutOperationCompleted;

        private System.Threading.SendOrPostCallback ListProjectsOperationCompleted;

        private System.Threading.SendOrPostCallback ListUsersOperationCompleted;

        private System.Threading.SendOrPostCallback ListMilestonesOperationCompleted;

        private System.Threading.SendOrPostCallback GetMilestoneOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyMilestoneOperationCompleted;

        private System.Threading.SendOrPostCallback AddMilestoneOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteMilestoneOperationCompleted;

        private System.Threading.SendOrPostCallback ListCategoriesOperationCompleted;

        private System.Threading.SendOrPostCallback GetCategoryOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyCategoryOperationCompleted;

        private System.Threading.SendOrPostCallback AddCategoryOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteCategoryOperationCompleted;

        private System.Threading.SendOrPostCallback ListGroupsOperationCompleted;

        private System.Threading.SendOrPostCallback ListPrioritiesOperationCompleted;

        private System.Threading.SendOrPostCallback ListStatusValuesOperationCompleted;

        private System.Threading.SendOrPostCallback ListPlatformsOperationCompleted;

        private System.Threading.SendOrPostCallback ListTypesOperationCompleted;

        private System.Threading.SendOrPostCallback ListCustomLabelsOperationCompleted;

        private System.Threading.SendOrPostCallback ListSummariesOperationCompleted;

        private System.Threading.SendOrPostCallback GetOpenItemTagsOperationCompleted;

        private System.Threading.SendOrPostCallback ListAtAGlanceOperationCompleted;

        private System.Threading.SendOrPostCallback IsItemIDValidOperationCompleted;

        private System.Threading.SendOrPostCallback ListItemForEditOperationCompleted;

        private System.Threading.SendOrPostCallback ListItemFullDetailsOperationCompleted;

        private System.Threading.SendOrPostCallback ListOpenItemsOperationCompleted;

        private System.Threading.SendOrPostCallback ListMyOpenItemsOperationCompleted;

        private System.Threading.SendOrPostCallback ListAttachmentInfoOperationCompleted;

        private System.Threading.SendOrPostCallback ListItemAuditOperationCompleted;

        private System.Threading.SendOrPostCallback QueryItemsOperationCompleted;

        private System.Threading.SendOrPostCallback RunSavedQueryOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyItemFromSCCOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyItemOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyItem2OperationCompleted;

        private System.Threading.SendOrPostCallback AddItemOperationCompleted;

        private System.Threading.SendOrPostCallback AddItem2OperationCompleted;

        private System.Threading.SendOrPostCallback AddItemExternalOperationCompleted;

        private System.Threading.SendOrPostCallback UpdateItemsFromSCCOperationCompleted;

        private System.Threading.SendOrPostCallback BatchModifyItemsOperationCompleted;

        private System.Threading.SendOrPostCallback AddCheckinCommentsOperationCompleted;

        private System.Threading.SendOrPostCallback AddItemCommentOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyItemCommentOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteItemCommentOperationCompleted;

        private System.Threading.SendOrPostCallback GetProjectOperationCompleted;

        private System.Threading.SendOrPostCallback ModifyProjectOperationCompleted;

        private System.Threading.SendOrPostCallback AddProjectOperationCompleted;

        private System.Threading.SendOrPostCallback DeleteProjectOperationCompleted;

        private System.Threading.SendOrPostCallback ListTimeUnitsOperationCompleted;

        private System.Threading.SendOrPostCallback ListTimeLogTypesOperationCompleted;

        private System.Threading.SendOrPostCallback ListTimeUnitsAndTimeLogTypesOperationCompleted;

        private GetSavedQueryCompletedEventHandler getSavedQueryCompletedField;

        private ListSavedQueriesCompletedEventHandler listSavedQueriesCompletedField;

        private DeleteQueryCompletedEventHandler deleteQueryCompletedField;

        private ModifyQueryCompletedEventHandler modifyQueryCompletedField;

        private SaveQueryCompletedEventHandler saveQueryCompletedField;

        private GetLoggedInUserIDCompletedEventHandler getLoggedInUserIDCompletedField;

        private LoginPlainTextCompletedEventHandler loginPlainTextCompletedField;

        private CheckLoggedInCompletedEventHandler checkLoggedInCompletedField;

        private LogoutCompletedEventHandler logoutCompletedField;

        private ListProjectsCompletedEventHandler listProjectsCompletedField;

        private ListUsersCompletedEventHandler listUsersCompletedField;

        private ListMilestonesCompletedEventHandler listMilestonesCompletedField;

        private GetMilestoneCompletedEventHandler getMilestoneCompletedField;

        private ModifyMilestoneCompletedEventHandler modifyMilestoneCompletedField;

        private AddMilestoneCompletedEventHandler addMilestoneCompletedField;

        private DeleteMilestoneCompletedEventHandler deleteMilestoneCompletedField;

        private ListCategoriesCompletedEventHandler listCategoriesCompletedField;

        private GetCategoryCompletedEventHandler getCategoryCompletedField;

        private ModifyCategoryCompletedEventHandler modifyCategoryCompletedField;

        private AddCategoryCompletedEventHandler addCategoryCompletedField;

        private DeleteCategoryCompletedEventHandler deleteCategoryCompletedField;

        private ListGroupsCompletedEventHandler listGroupsCompletedField;

        private ListPrioritiesCompletedEventHandler listPrioritiesCompletedField;

        private ListStatusValuesCompletedEventHandler listStatusValuesCompletedField;

        private ListPlatformsCompletedEventHandler listPlatformsCompletedField;

        private ListTypesCompletedEventHandler listTypesCompletedField;

        private ListCustomLabelsCompletedEventHandler listCustomLabelsCompletedField;

        private ListSummariesCompletedEventHandler listSummariesCompletedField;

        private GetOpenItemTagsCompletedEventHandler getOpenItemTagsCompletedField;

        private ListAtAGlanceCompletedEventHandler listAtAGlanceCompletedField;

        private IsItemIDValidCompletedEventHandler isItemIDValidCompletedField;

        private ListItemForEditCompletedEventHandler listItemForEditCompletedField;

        private ListItemFullDetailsCompletedEventHandler listItemFullDetailsCompletedField;

        private ListOpenItemsCompletedEventHandler listOpenItemsCompletedField;

        private ListMyOpenItemsCompletedEventHandler listMyOpenItemsCompletedField;

        private ListAttachmentInfoCompletedEventHandler listAttachmentInfoCompletedField;

        private ListItemAuditCompletedEventHandler listItemAuditCompletedField;

        private QueryItemsCompletedEventHandler queryItemsCompletedField;

        private RunSavedQueryCompletedEventHandler runSavedQueryCompletedField;

        private ModifyItemFromSCCCompletedEventHandler modifyItemFromSCCCompletedField;

        private ModifyItemCompletedEventHandler modifyItemCompletedField;

        private ModifyItem2CompletedEventHandler modifyItem2CompletedField;

        private AddItemCompletedEventHandler addItemCompletedField;

        private AddItem2CompletedEventHandler addItem2CompletedField;

        private AddItemExternalCompletedEventHandler addItemExternalCompletedField;

        private UpdateItemsFromSCCCompletedEventHandler updateItemsFromSCCCompletedField;

        private BatchModifyItemsCompletedEventHandler batchModifyItemsCompletedField;

        private AddCheckinCommentsCompletedEventHandler addCheckinCommentsCompletedField;

        private AddItemCommentCompletedEventHandler addItemCommentCompletedField;

        private ModifyItemCommentCompletedEventHandler modifyItemCommentCompletedField;

        private DeleteItemCommentCompletedEventHandler deleteItemCommentCompletedField;

        private GetProjectCompletedEventHandler getProjectCompletedField;

        private ModifyProjectCompletedEventHandler modifyProjectCompletedField;

        private AddProjectCompletedEventHandler addProjectCompletedField;

        private DeleteProjectCompletedEventHandler deleteProjectCompletedField;

        private ListTimeUnitsCompletedEventHandler listTimeUnitsCompletedField;

        private ListTimeLogTypesCompletedEventHandler listTimeLogTypesCompletedField;

        private ListTimeUnitsAndTimeLogTypesCompletedEventHandler listTimeUnitsAndTimeLogTypesCompletedField;

        public DragnetWebService() {
            this.Url = "http://localhost/VaultPro/DragnetWebService.asmx";
        }

        public VaultLib.VaultAuth VaultAuthValue {
            get {
                return this.vaultAuthValueField;
            }
            set {
                this.vaultAuthValueField = value;
            }
        }

        public event GetSavedQueryCompletedEventHandler GetSavedQueryCompleted {
            add {
                GetSavedQueryCompletedEventHandler current = this.getSavedQueryCompletedField;
                GetSavedQueryCompletedEventHandler original;
                do {
                    original = current;
                    GetSavedQueryCompletedEventHandler updated = ((GetSavedQueryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getSavedQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                GetSavedQueryCompletedEventHandler current = this.getSavedQueryCompletedField;
                GetSavedQueryCompletedEventHandler original;
                do {
                    original = current;
                    GetSavedQueryCompletedEventHandler updated = ((GetSavedQueryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getSavedQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ListSavedQueriesCompletedEventHandler ListSavedQueriesCompleted {
            add {
                ListSavedQueriesCompletedEventHandler current = this.listSavedQueriesCompletedField;
                ListSavedQueriesCompletedEventHandler original;
                do {
                    original = current;
                    ListSavedQueriesCompletedEventHandler updated = ((ListSavedQueriesCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listSavedQueriesCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ListSavedQueriesCompletedEventHandler current = this.listSavedQueriesCompletedField;
                ListSavedQueriesCompletedEventHandler original;
                do {
                    original = current;
                    ListSavedQueriesCompletedEventHandler updated = ((ListSavedQueriesCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listSavedQueriesCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event DeleteQueryCompletedEventHandler DeleteQueryCompleted {
            add {
                DeleteQueryCompletedEventHandler current = this.deleteQueryCompletedField;
                DeleteQueryCompletedEventHandler original;
                do {
                    original = current;
                    DeleteQueryCompletedEventHandler updated = ((DeleteQueryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                DeleteQueryCompletedEventHandler current = this.deleteQueryCompletedField;
                DeleteQueryCompletedEventHandler original;
                do {
                    original = current;
                    DeleteQueryCompletedEventHandler updated = ((DeleteQueryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ModifyQueryCompletedEventHandler ModifyQueryCompleted {
            add {
                ModifyQueryCompletedEventHandler current = this.modifyQueryCompletedField;
                ModifyQueryCompletedEventHandler original;
                do {
                    original = current;
                    ModifyQueryCompletedEventHandler updated = ((ModifyQueryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ModifyQueryCompletedEventHandler current = this.modifyQueryCompletedField;
                ModifyQueryCompletedEventHandler original;
                do {
                    original = current;
                    ModifyQueryCompletedEventHandler updated = ((ModifyQueryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event SaveQueryCompletedEventHandler SaveQueryCompleted {
            add {
                SaveQueryCompletedEventHandler current = this.saveQueryCompletedField;
                SaveQueryCompletedEventHandler original;
                do {
                    original = current;
                    SaveQueryCompletedEventHandler updated = ((SaveQueryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.saveQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                SaveQueryCompletedEventHandler current = this.saveQueryCompletedField;
                SaveQueryCompletedEventHandler original;
                do {
                    original = current;
                    SaveQueryCompletedEventHandler updated = ((SaveQueryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.saveQueryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event GetLoggedInUserIDCompletedEventHandler GetLoggedInUserIDCompleted {
            add {
                GetLoggedInUserIDCompletedEventHandler current = this.getLoggedInUserIDCompletedField;
                GetLoggedInUserIDCompletedEventHandler original;
                do {
                    original = current;
                    GetLoggedInUserIDCompletedEventHandler updated = ((GetLoggedInUserIDCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getLoggedInUserIDCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                GetLoggedInUserIDCompletedEventHandler current = this.getLoggedInUserIDCompletedField;
                GetLoggedInUserIDCompletedEventHandler original;
                do {
                    original = current;
                    GetLoggedInUserIDCompletedEventHandler updated = ((GetLoggedInUserIDCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getLoggedInUserIDCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event LoginPlainTextCompletedEventHandler LoginPlainTextCompleted {
            add {
                LoginPlainTextCompletedEventHandler current = this.loginPlainTextCompletedField;
                LoginPlainTextCompletedEventHandler original;
                do {
                    original = current;
                    LoginPlainTextCompletedEventHandler updated = ((LoginPlainTextCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.loginPlainTextCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                LoginPlainTextCompletedEventHandler current = this.loginPlainTextCompletedField;
                LoginPlainTextCompletedEventHandler original;
                do {
                    original = current;
                    LoginPlainTextCompletedEventHandler updated = ((LoginPlainTextCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.loginPlainTextCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event CheckLoggedInCompletedEventHandler CheckLoggedInCompleted {
            add {
                CheckLoggedInCompletedEventHandler current = this.checkLoggedInCompletedField;
                CheckLoggedInCompletedEventHandler original;
                do {
                    original = current;
                    CheckLoggedInCompletedEventHandler updated = ((CheckLoggedInCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.checkLoggedInCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                CheckLoggedInCompletedEventHandler current = this.checkLoggedInCompletedField;
                CheckLoggedInCompletedEventHandler original;
                do {
                    original = current;
                    CheckLoggedInCompletedEventHandler updated = ((CheckLoggedInCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.checkLoggedInCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event LogoutCompletedEventHandler LogoutCompleted {
            add {
                LogoutCompletedEventHandler current = this.logoutCompletedField;
                LogoutCompletedEventHandler original;
                do {
                    original = current;
                    LogoutCompletedEventHandler updated = ((LogoutCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.logoutCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                LogoutCompletedEventHandler current = this.logoutCompletedField;
                LogoutCompletedEventHandler original;
                do {
                    original = current;
                    LogoutCompletedEventHandler updated = ((LogoutCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.logoutCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ListProjectsCompletedEventHandler ListProjectsCompleted {
            add {
                ListProjectsCompletedEventHandler current = this.listProjectsCompletedField;
                ListProjectsCompletedEventHandler original;
                do {
                    original = current;
                    ListProjectsCompletedEventHandler updated = ((ListProjectsCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listProjectsCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ListProjectsCompletedEventHandler current = this.listProjectsCompletedField;
                ListProjectsCompletedEventHandler original;
                do {
                    original = current;
                    ListProjectsCompletedEventHandler updated = ((ListProjectsCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listProjectsCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ListUsersCompletedEventHandler ListUsersCompleted {
            add {
                ListUsersCompletedEventHandler current = this.listUsersCompletedField;
                ListUsersCompletedEventHandler original;
                do {
                    original = current;
                    ListUsersCompletedEventHandler updated = ((ListUsersCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listUsersCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ListUsersCompletedEventHandler current = this.listUsersCompletedField;
                ListUsersCompletedEventHandler original;
                do {
                    original = current;
                    ListUsersCompletedEventHandler updated = ((ListUsersCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listUsersCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ListMilestonesCompletedEventHandler ListMilestonesCompleted {
            add {
                ListMilestonesCompletedEventHandler current = this.listMilestonesCompletedField;
                ListMilestonesCompletedEventHandler original;
                do {
                    original = current;
                    ListMilestonesCompletedEventHandler updated = ((ListMilestonesCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listMilestonesCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ListMilestonesCompletedEventHandler current = this.listMilestonesCompletedField;
                ListMilestonesCompletedEventHandler original;
                do {
                    original = current;
                    ListMilestonesCompletedEventHandler updated = ((ListMilestonesCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listMilestonesCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event GetMilestoneCompletedEventHandler GetMilestoneCompleted {
            add {
                GetMilestoneCompletedEventHandler current = this.getMilestoneCompletedField;
                GetMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    GetMilestoneCompletedEventHandler updated = ((GetMilestoneCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                GetMilestoneCompletedEventHandler current = this.getMilestoneCompletedField;
                GetMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    GetMilestoneCompletedEventHandler updated = ((GetMilestoneCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ModifyMilestoneCompletedEventHandler ModifyMilestoneCompleted {
            add {
                ModifyMilestoneCompletedEventHandler current = this.modifyMilestoneCompletedField;
                ModifyMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    ModifyMilestoneCompletedEventHandler updated = ((ModifyMilestoneCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ModifyMilestoneCompletedEventHandler current = this.modifyMilestoneCompletedField;
                ModifyMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    ModifyMilestoneCompletedEventHandler updated = ((ModifyMilestoneCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event AddMilestoneCompletedEventHandler AddMilestoneCompleted {
            add {
                AddMilestoneCompletedEventHandler current = this.addMilestoneCompletedField;
                AddMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    AddMilestoneCompletedEventHandler updated = ((AddMilestoneCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.addMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                AddMilestoneCompletedEventHandler current = this.addMilestoneCompletedField;
                AddMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    AddMilestoneCompletedEventHandler updated = ((AddMilestoneCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.addMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event DeleteMilestoneCompletedEventHandler DeleteMilestoneCompleted {
            add {
                DeleteMilestoneCompletedEventHandler current = this.deleteMilestoneCompletedField;
                DeleteMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    DeleteMilestoneCompletedEventHandler updated = ((DeleteMilestoneCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                DeleteMilestoneCompletedEventHandler current = this.deleteMilestoneCompletedField;
                DeleteMilestoneCompletedEventHandler original;
                do {
                    original = current;
                    DeleteMilestoneCompletedEventHandler updated = ((DeleteMilestoneCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteMilestoneCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event ListCategoriesCompletedEventHandler ListCategoriesCompleted {
            add {
                ListCategoriesCompletedEventHandler current = this.listCategoriesCompletedField;
                ListCategoriesCompletedEventHandler original;
                do {
                    original = current;
                    ListCategoriesCompletedEventHandler updated = ((ListCategoriesCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listCategoriesCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ListCategoriesCompletedEventHandler current = this.listCategoriesCompletedField;
                ListCategoriesCompletedEventHandler original;
                do {
                    original = current;
                    ListCategoriesCompletedEventHandler updated = ((ListCategoriesCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.listCategoriesCompletedField, updated, original);
                }
                while ((current != original));
            }
        }

        public event GetCategoryCompletedEventHandler GetCategoryCompleted {
            add {
                GetCategoryCompletedEventHandler current = this.getCategoryCompletedField;
                GetCategoryCompletedEventHandler original;
                do {
                    original = current;
                    GetCategoryCompletedEventHandler updated = ((GetCategoryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                GetCategoryCompletedEventHandler current = this.getCategoryCompletedField;
                GetCategoryCompletedEventHandler original;
                do {
                    original = current;
                    GetCategoryCompletedEventHandler updated = ((GetCategoryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.getCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }
        
        public event ModifyCategoryCompletedEventHandler ModifyCategoryCompleted {
            add {
                ModifyCategoryCompletedEventHandler current = this.modifyCategoryCompletedField;
                ModifyCategoryCompletedEventHandler original;
                do {
                    original = current;
                    ModifyCategoryCompletedEventHandler updated = ((ModifyCategoryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                ModifyCategoryCompletedEventHandler current = this.modifyCategoryCompletedField;
                ModifyCategoryCompletedEventHandler original;
                do {
                    original = current;
                    ModifyCategoryCompletedEventHandler updated = ((ModifyCategoryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.modifyCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }
        
        public event AddCategoryCompletedEventHandler AddCategoryCompleted {
            add {
                AddCategoryCompletedEventHandler current = this.addCategoryCompletedField;
                AddCategoryCompletedEventHandler original;
                do {
                    original = current;
                    AddCategoryCompletedEventHandler updated = ((AddCategoryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.addCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                AddCategoryCompletedEventHandler current = this.addCategoryCompletedField;
                AddCategoryCompletedEventHandler original;
                do {
                    original = current;
                    AddCategoryCompletedEventHandler updated = ((AddCategoryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.addCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }
        
        public event DeleteCategoryCompletedEventHandler DeleteCategoryCompleted {
            add {
                DeleteCategoryCompletedEventHandler current = this.deleteCategoryCompletedField;
                DeleteCategoryCompletedEventHandler original;
                do {
                    original = current;
                    DeleteCategoryCompletedEventHandler updated = ((DeleteCategoryCompletedEventHandler)(
                                Delegate.Combine(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
            remove {
                DeleteCategoryCompletedEventHandler current = this.deleteCategoryCompletedField;
                DeleteCategoryCompletedEventHandler original;
                do {
                    original = current;
                    DeleteCategoryCompletedEventHandler updated = ((DeleteCategoryCompletedEventHandler)(
                                Delegate.Remove(original, value)));
                    current = System.Threading.Interlocked.CompareExchange(
                                ref this.deleteCategoryCompletedField, updated, original);
                }
                while ((current != original));
            }
        }
    }
}
