/*
 * Runs one unit of queued notification work on a thread-pool thread and then hands the worker back
 * to the manager's pool. Both public methods are WaitCallback targets that take their arguments as
 * an object array. Each one returns the worker in a finally block, so the worker goes back to the
 * pool even when the work fails or throws. ProcessEvent stores the trigger event through the
 * manager method for its type. It then runs a shared pass that sends e-mails, records application
 * notifications and marks the event processed, in that order. Failures are logged here and never
 * reach the thread pool.
 */
namespace VaultNotifyService
{
    using System;
    using System.Collections.Generic;
    using VaultClientOperationsLib;
    using VaultLib;

    /// <summary>
    /// A worker of the notification manager's pool. The manager marks it BUSY and queues one of its
    /// methods on the thread pool; when the work is done the worker returns itself to the pool.
    /// </summary>
    public class NotifyServiceProcessWorkerThread
    {
        /// <summary>
        /// Whether the worker is free for the next request.
        /// </summary>
        public enum ProcessThreadState
        {
            /// <summary>
            /// A worker starts IDLE through its field initializer; this class only reads the state
            /// through the property and never changes it.
            /// </summary>
            IDLE = 0,
            BUSY = 1
        }

        private ProcessThreadState _state = ProcessThreadState.IDLE;

        /// <summary>
        /// Set by the manager under its pool lock.
        /// </summary>
        public ProcessThreadState ThreadState
        {
            get { return _state; }
            set { _state = value; }
        }

        /// <summary>
        /// Processes one trigger event (WaitCallback): stores it as a notification event, sends the
        /// e-mails it causes, records the in-client notifications and marks the event processed.
        /// </summary>
        /// <param name="objParms">object[] { VaultNotifyManager manager, VaultTriggerEvent vte }.</param>
        public void ProcessWorkRequest(object objParms)
        {
            // Array order matters: index 0 must be the manager and index 1 the trigger event, or
            // the casts throw InvalidCastException.
            object[] arParms = (object[])objParms;
            VaultNotifyManager manager = (VaultNotifyManager)arParms[0];
            VaultTriggerEvent vte = (VaultTriggerEvent)arParms[1];
            try
            {
                int nStatus = ProcessEvent(manager, vte);
                if (nStatus != 0)
                {
                    SimpleLogger.Log.WriteLine(null, string.Format("Processing the notification event {0} failed with status {1}.", vte, nStatus));
                }
            }
            catch (Exception ex)
            {
                // Catching every exception keeps a failed event from ending the pool thread; the
                // finally below still runs.
                SimpleLogger.Log.WriteLine(null, string.Format("Processing the notification event {0} failed.", vte), ex);
            }
            finally
            {
                // Returning the worker here is the only way it leaves this method, so skipping it
                // would leave the worker out of the pool for good.
                manager.ReturnProcessWorkerThreadToPool(this);
            }
        }

        /// <summary>
        /// Sends the collected e-mail digests (WaitCallback).
        /// </summary>
        /// <param name="objParms">object[] { VaultNotifyManager manager }.</param>
        public void ProcessEmailDigest(object objParms)
        {
            // Only index 0 is read; any further elements are ignored.
            VaultNotifyManager manager = (VaultNotifyManager)((object[])objParms)[0];
            try
            {
                int nStatus = manager.SendEmailDigests();
                if (nStatus != 0)
                {
                    SimpleLogger.Log.WriteLine(null, string.Format("Sending the e-mail digests failed with status {0}.", nStatus));
                }
            }
            catch (Exception ex)
            {
                SimpleLogger.Log.WriteLine(null, "Sending the e-mail digests failed.", ex);
            }
            finally
            {
                manager.ReturnProcessWorkerThreadToPool(this);
            }
        }

        /// <summary>
        /// Returns 0 on success or for ignored event types; otherwise it returns the first nonzero
        /// status from storing the event, from application notifications or from marking it
        /// processed.
        /// </summary>
        private static int ProcessEvent(VaultNotifyManager manager, VaultTriggerEvent vte)
        {
            int nStatus = 0;
            int nEventID = -1;
            // nRepID and nItemID stay -1 for event types that have no repository or work item, and
            // are passed on unchanged.
            int nRepID = -1;
            int nItemID = -1;
            // Starts as the trigger's user; only ENDTX replaces it, with the transaction's user
            // once the event is stored.
            int nEventUserID = vte.UserID;
            string strRepositoryName = null;
            VaultTxDetail txDetails = null;
            // Filled only by the ENDTX case; it is null for every other type in both notification
            // passes below.
            Dictionary<int, Dictionary<string, List<UserChange>>> hashChangeUsers = null;

            switch (vte.Type)
            {
                case VaultTriggerEventType.login:
                    nStatus = manager.ProcessLoginEvent((VaultTriggerEventLogin)vte, out nEventID);
                    break;
                case VaultTriggerEventType.logout:
                    nStatus = manager.ProcessLogoutEvent((VaultTriggerEventLogout)vte, out nEventID);
                    break;
                case VaultTriggerEventType.CheckOutChange:
                    nStatus = manager.ProcessCheckoutListChangeEvent((VaultTriggerEventCheckOutChange)vte, out nEventID);
                    break;
                case VaultTriggerEventType.ENDTX:
                    VaultTriggerEventEndTx vteEndTx = (VaultTriggerEventEndTx)vte;
                    nRepID = vteEndTx.RepID;
                    nStatus = manager.ProcessEndTxEvent(vteEndTx, out nEventID, out txDetails, out strRepositoryName, out hashChangeUsers);
                    if (nStatus == 0)
                    {
                        nEventUserID = txDetails.UserID;
                    }
                    break;
                case VaultTriggerEventType.AddWorkItem:
                    nItemID = ((VaultTriggerEventAddWorkItem)vte).ItemID;
                    nStatus = manager.ProcessAddWorkItemEvent((VaultTriggerEventAddWorkItem)vte, out nEventID);
                    break;
                case VaultTriggerEventType.ModifyWorkItem:
                    nItemID = ((VaultTriggerEventModifyWorkItem)vte).ItemID;
                    nStatus = manager.ProcessModifyWorkItemEvent((VaultTriggerEventModifyWorkItem)vte, out nEventID);
                    break;
                case VaultTriggerEventType.DeleteWorkItem:
                    nItemID = ((VaultTriggerEventDeleteWorkItem)vte).ItemID;
                    nStatus = manager.ProcessDeleteWorkItemEvent((VaultTriggerEventDeleteWorkItem)vte, out nEventID);
                    break;
                case VaultTriggerEventType.AddWorkItemComment:
                    nItemID = ((VaultTriggerEventAddWorkItemComment)vte).ItemID;
                    nStatus = manager.ProcessAddWorkItemCommentEvent((VaultTriggerEventAddWorkItemComment)vte, out nEventID);
                    break;
                case VaultTriggerEventType.ModifyWorkItemComment:
                    nItemID = ((VaultTriggerEventModifyWorkItemComment)vte).ItemID;
                    nStatus = manager.ProcessModifyWorkItemCommentEvent((VaultTriggerEventModifyWorkItemComment)vte, out nEventID);
                    break;
                case VaultTriggerEventType.DeleteWorkItemComment:
                    nItemID = ((VaultTriggerEventDeleteWorkItemComment)vte).ItemID;
                    nStatus = manager.ProcessDeleteWorkItemCommentEvent((VaultTriggerEventDeleteWorkItemComment)vte, out nEventID);
                    break;
                case VaultTriggerEventType.AddWorkItemAttachment:
                    // One stored event per attachment; the e-mail pass below walks all the event's attachments itself.
                    VaultTriggerEventAddWorkItemAttachment vteAdd = (VaultTriggerEventAddWorkItemAttachment)vte;
                    nItemID = vteAdd.ItemID;
                    // With no attachments nothing is stored and the event is treated as done.
                    if (vteAdd.Attachments == null || vteAdd.Attachments.Length == 0)
                    {
                        return 0;
                    }
                    // Walks backwards so that index 0 is the last one stored and its event ID
                    // stays in nEventID for the shared pass. With 3 attachments, indexes 2 and 1
                    // are stored, notified and marked at once, and index 0 goes to the e-mail
                    // pass. A nonzero status stops the loop, and the shared pass is then skipped.
                    for (int i = vteAdd.Attachments.Length - 1; i >= 0 && nStatus == 0; i--)
                    {
                        nStatus = manager.ProcessAddWorkItemAttachmentEvent(vteAdd, vteAdd.Attachments[i].AttachmentID, out nEventID);
                        if (nStatus == 0 && i > 0)
                        {
                            // The statuses of these two calls are ignored, so they cannot stop the
                            // loop or change the result.
                            manager.ProcessApplicationNotifications(nEventID, (int)vte.Type, vte.EventOccurred, nEventUserID, null);
                            manager.MarkEventProcessed(nEventID);
                        }
                    }
                    break;
                case VaultTriggerEventType.ModifyWorkItemAttachment:
                    nItemID = ((VaultTriggerEventModifyWorkItemAttachment)vte).ItemID;
                    nStatus = manager.ProcessModifyWorkItemAttachmentEvent((VaultTriggerEventModifyWorkItemAttachment)vte, out nEventID);
                    break;
                case VaultTriggerEventType.DeleteWorkItemAttachment:
                    nItemID = ((VaultTriggerEventDeleteWorkItemAttachment)vte).ItemID;
                    nStatus = manager.ProcessDeleteWorkItemAttachmentEvent((VaultTriggerEventDeleteWorkItemAttachment)vte, out nEventID);
                    break;
                default:
                    // Events the service does not notify about (e.g. begin transaction).
                    return 0;
            }

            // The shared pass runs only for a stored event with a positive ID; a nonzero status or
            // an ID of -1 returns at once.
            if (nStatus == 0 && nEventID > 0)
            {
                int nEmailStatus = manager.ProcessEmailNotifications(nEventID, vte, txDetails, nRepID, nItemID, strRepositoryName, hashChangeUsers);
                // An e-mail failure is only logged; it does not change the status returned.
                if (nEmailStatus != 0)
                {
                    SimpleLogger.Log.WriteLine(null, string.Format("E-mail notifications for event {0} failed with status {1}.", nEventID, nEmailStatus));
                }
                nStatus = manager.ProcessApplicationNotifications(nEventID, (int)vte.Type, vte.EventOccurred, nEventUserID, hashChangeUsers);
                // Always called once the pass is reached, even when the application notifications
                // failed.
                int nMarkStatus = manager.MarkEventProcessed(nEventID);
                if (nStatus == 0)
                {
                    // The application status comes first: if notifications return 3 and marking
                    // returns 5, the result is 3; if notifications return 0 and marking returns 5,
                    // it is 5.
                    nStatus = nMarkStatus;
                }
            }
            return nStatus;
        }
    }
}
